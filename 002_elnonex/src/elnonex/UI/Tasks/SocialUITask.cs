/*
 * Runs the social screen, a paged view that holds chat, friends, match stats and system pages, and
 * switches between them by tab. The constructor fetches and preloads the main view and subscribes
 * to tab, notification and player-popup events. The pages themselves are built lazily by
 * CreateUIViews the first time the screen is shown or an initial tab is set. The last chosen tab
 * is kept in m_tabType and applied again on each Show(true), so Pause followed by Resume returns
 * to the same page. The player-popup handlers send friend, mute, details and analytics actions and
 * then close the popup.
 */
using System.Collections;
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.StateManagement;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.UI.Tasks
{
    public class SocialUITask : Task
    {
        public const string UI_PREFAB_PATH = "Popup/SocialUI.prefab";
        public const string FRIEND_UI_PREFAB_PATH = "Popup/FriendsUi.prefab";

        /// <summary>
        /// These stay null until CreateUIViews runs, which is why Destroy and the hide path check
        /// each one before use.
        /// </summary>
        private SocialUIView _uiView = null;
        private NewChatUiTask _uiNewChatUiTask = null;
        private FriendsUIView _uiFriendsUiView = null;

        private FriendsUITask m_friendsUITask = null;
        private MatchStatsUITask m_matchStatsUITask = null;
        private SystemUITask m_systemUITask = null;

        /// <summary>
        /// Set by OnSetInitialTab and OnTabClick. NONE means no tab has been chosen yet, and in
        /// that case Show(true) does not force a page.
        /// </summary>
        private SocialTabType m_tabType = SocialTabType.NONE;

        public SocialUITask()
        {
            _uiView = MainUiManager.Instance.GetView<SocialUIView>(UI_PREFAB_PATH);
            // The preload callback OnUiViewPreloaded is empty, so readiness is not tracked here,
            // and the pages are built later in CreateUIViews.
            _uiView.Preload(OnUiViewPreloaded);

            InitEvent();
        }

        /// <summary>
        /// Child tasks and views exist only if CreateUIViews has run, hence the null checks.
        /// base.Destroy is called last, after every child has been torn down.
        /// </summary>
        public override void Destroy()
        {
            if (_uiView != null)
            {
                _uiView.Destroy();
            }

            if(_uiNewChatUiTask != null)
            {
                _uiNewChatUiTask.Destroy();
            }

            if(m_friendsUITask != null)
            {
                m_friendsUITask.Destroy();
            }

            if(m_matchStatsUITask != null)
            {
                m_matchStatsUITask.Destroy();
            }

            if(m_systemUITask != null)
            {
                m_systemUITask.Destroy();
            }

            base.Destroy();
        }

        public override void Pause()
        {
            Show(false);
        }

        public override void Resume()
        {
            Show(true);
        }

        /// <summary>
        /// Showing builds any missing pages before the view transitions in, so OnTabClick can use
        /// every page object when it applies the saved tab again.
        /// </summary>
        public override void Show(bool show)
        {
            if (show)
            {
                CreateUIViews();
                _uiView.TransitionIn();
                if(m_tabType != SocialTabType.NONE)
                {
                    // Turns the saved tab type back into a zero-based page index by subtracting
                    // one, the inverse of the cast in OnTabClick.
                    OnTabClick((int)m_tabType - 1);
                }
            }
            else
            {
                // Hiding only sends each existing page out and destroys nothing, so a later
                // Show(true) reuses the same objects.
                if(m_friendsUITask != null)
                {
                    m_friendsUITask.Show(false);
                }

                if(_uiNewChatUiTask != null)
                {
                    _uiNewChatUiTask.Pause();
                }                                

                if (_uiView != null)
                {
                    _uiView.TransitionOut();
                }

                if(m_matchStatsUITask != null)
                {
                    m_matchStatsUITask.Show(false);
                }

                if(m_systemUITask != null)
                {
                    m_systemUITask.Show(false);
                }
            }

        }
                
        public override void Update(float deltaTime)
        {
            // Only the main view and an active friends task receive per-frame updates. The chat,
            // match stats and system tasks are not ticked here.
            _uiView.OnUpdate(deltaTime);

            if(m_friendsUITask != null && m_friendsUITask.Active)
            {
                m_friendsUITask.Update(deltaTime);
            }
        }

        /// <summary>
        /// Safe to call repeatedly, since each piece is created only while it is still null. Chat
        /// goes on page 0 and friends on page 1 of the view. The match stats and system tasks are
        /// parented under the same page anchor and paused right away, so they start hidden.
        /// </summary>
        private void CreateUIViews()
        {
            if(_uiNewChatUiTask == null)
            {
                CreateChatUI();
                _uiView.SetPage(_uiNewChatUiTask.CurrentGameObject, 0);                
            }

            if(_uiFriendsUiView == null)
            {
                CreateFriendsUI();
            }

            if(m_matchStatsUITask == null)
            {
                m_matchStatsUITask = new MatchStatsUITask(_uiView.GetPageAnchor());
                m_matchStatsUITask.Pause();
            }

            if(m_systemUITask == null)
            {
                m_systemUITask = new SystemUITask(_uiView.GetPageAnchor());
                m_systemUITask.Pause();
            }
        }

        /// <summary>
        /// Every handler is registered once, from the constructor. OnSetInitialTab builds the pages
        /// itself, while the tab-click handlers expect them to exist already.
        /// </summary>
        private void InitEvent()
        {
            ListenForEvent(EGameEvents.Lobby_SocialUiSetInitialTab, OnSetInitialTab, true);
            ListenForEvent(EGameEvents.Lobby_SocialBackClicked, OnSocialBackClicked);
            ListenForEvent(EGameEvents.FriendRequestListUpdate, OnFriendRequestListUpdate);
            ListenForEvent(EGameEvents.FriendSwitchToChatPage, OnFriendSwitchToChatPage);
            ListenForEvent(EGameEvents.Chat_NotificationsUpdate, OnChatNotificationUpdate);
            ListenForEvent(EGameEvents.Chat_MatchNotifications, OnMatchNotification);
            ListenForEvent(EGameEvents.UI_Social_ChatTabClick, OnChatTabClick);
            ListenForEvent(EGameEvents.UI_Social_FriendsTabClick, OnFriendsTabClick);
            ListenForEvent(EGameEvents.UI_Social_MatchTabClick, OnMatchTabClick);
            ListenForEvent(EGameEvents.UI_Social_SystemTabClick, OnSystemTabClick);
            // EVENTS - PLAYER POPUP

            // PROFILE PIC FRAME 
            ListenForEvent(EGameEvents.UI_Chat_ButtonPlayerIconClicked, ShowPlayerPopupPanel);

            // CLOSE POPUP
            ListenForEvent(EGameEvents.UI_Social_PlayerPopupClicked, HidePlayerPopupPanel);

            // CHALLENGE
            ListenForEvent(EGameEvents.UI_Social_PlayerPopupChallengeClicked, OnChallegenClicked);

            // ADD FRIEND
            ListenForEvent(EGameEvents.UI_Social_PlayerPopupAddFriendClicked, OnAddFriendClicked);

            // DETAILS
            ListenForEvent(EGameEvents.UI_Social_PlayerPopupDetailsClicked, OnDetailsClicked);

            // BLOCK
            ListenForEvent(EGameEvents.UI_Social_PlayerPopupBlockClicked, OnBlockClicked);

            // UN- FRIEND
            ListenForEvent(EGameEvents.UI_Social_PlayerPopupUnFriendClicked, OnUnFriendClicked);

            // UN-BLOCK
            ListenForEvent(EGameEvents.UI_Social_PlayerPopupUnBlockClicked, OnUnBlockClicked);
        }

        private void OnUiViewPreloaded()
        {

        }

        private void CreateChatUI()
        {
            _uiNewChatUiTask = new NewChatUiTask(_uiView.GetPageAnchor());
        }

        private void CreateFriendsUI()
        {
            _uiFriendsUiView = MainUiManager.Instance.GetView<FriendsUIView>(FRIEND_UI_PREFAB_PATH);
            // The friends view is parented under the shared page anchor and preloaded before it is
            // assigned to page 1.
            _uiFriendsUiView.SetParent(_uiView.GetPageAnchor());
            _uiFriendsUiView.Preload();
            _uiView.SetPage(_uiFriendsUiView.gameObject, 1);

            // Created from the view just built, so m_friendsUITask and _uiFriendsUiView are always
            // set together.
            m_friendsUITask = new FriendsUITask(_uiFriendsUiView);
        }

        /// <summary>
        /// Builds the pages first because this event can arrive before the screen has been shown.
        /// The payload is a zero-based tab index, and adding one gives the tab type. The switch
        /// matches OnTabClick, except that the view is told through OnTab rather than OnTabClicked.
        /// </summary>
        private EventResult OnSetInitialTab(object eventData)
        {
            CreateUIViews();

            int tabIndex = (int)eventData;

            _uiView.OnTab(tabIndex);

            SocialTabType tabType = (SocialTabType) (tabIndex + 1);
            m_tabType = tabType;

            switch (tabType)
            {
                case SocialTabType.Chat:
                    // If the chat message pool is not ready, a downloading indicator is shown and
                    // ChangeToSystemChat becomes the pool-creation callback, with the tab type as
                    // user data. Otherwise it runs at once. Both paths select the "Live_Public"
                    // channel.
                    if(!_uiNewChatUiTask.IsPoolReady)
                    {
                        Services.Get<EventManager>().SendEvent(EGameEvents.UI_Social_DownloadingMessage, true);

                        _uiNewChatUiTask.CreateMessagePool(ChangeToSystemChat, tabType, "Live_Public");
                    }
                    else
                    {
                        ChangeToSystemChat(tabType, "Live_Public");
                    }

                    m_matchStatsUITask.Pause();
                    m_systemUITask.Pause();

                    break;
                case SocialTabType.Friends:
                    // Marking the friends task active makes Update tick it. Its view transitions
                    // in only if it is currently hidden.
                    m_friendsUITask.Active = true;

                    if(!_uiFriendsUiView.IsShow)
                    {
                        _uiFriendsUiView.TransitionIn();
                    }

                    _uiNewChatUiTask.Pause();

                    m_matchStatsUITask.Pause();
                    m_systemUITask.Pause();
                    break;
                // Match and System both pause chat and send the friends view out, then resume
                // exactly one of the two remaining tasks and pause the other.
                case SocialTabType.Match:
                    _uiNewChatUiTask.Pause();
                    _uiFriendsUiView.TransitionOut();

                    m_matchStatsUITask.Resume();
                    m_systemUITask.Pause();
                    break;
                case SocialTabType.System:
                    _uiNewChatUiTask.Pause();
                    _uiFriendsUiView.TransitionOut();

                    m_matchStatsUITask.Pause();
                    m_systemUITask.Resume();
                    break;
                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// While the pool is not ready, this reschedules itself through TimerManager every 0.1
        /// seconds until it is. Once ready, it clears the downloading indicator, deactivates the
        /// friends task, resumes chat if it is hidden, sends the friends view out and switches chat
        /// to channelId.
        /// </summary>
        private void ChangeToSystemChat(object userData, string channelId)
        {
            if (!_uiNewChatUiTask.IsPoolReady)
            {
                Services.Get<TimerManager>().Schedule(0.1f, delegate
                {
                    ChangeToSystemChat(userData, channelId);
                });

                return;
            }

            Services.Get<EventManager>().SendEvent(EGameEvents.UI_Social_DownloadingMessage, false);

            // Deactivating the friends task stops Update from ticking it while chat is on screen.
            m_friendsUITask.Active = false;

            if (!_uiNewChatUiTask.IsShow)
            {
                _uiNewChatUiTask.Resume();
            }

            _uiFriendsUiView.TransitionOut();

            _uiNewChatUiTask.SetChannel(channelId);
        }

        /// <summary>
        /// Only asks for the main front end to open. Hiding this screen is left to whatever handles
        /// that event.
        /// </summary>
        private EventResult OnSocialBackClicked(object eventData)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.FrontEnd_Open_Main, null);
            return null;
        }

        private EventResult OnFriendRequestListUpdate(object eventData)
        {
            _uiView.OnFriendRequestListUpdate();
            if (_uiFriendsUiView != null)
            {
                // The friends view's chat icon is lit when the chat manager reports at least one
                // private chat: a count of 2 shows it, 0 hides it.
                _uiFriendsUiView.SetChatNotifIcon(Services.Get<ChatManager>().GetPrivateChatCount() > 0);
            }
            return null;
        }

        private EventResult OnFriendSwitchToChatPage(object eventData)
        {
            _uiView.OnFriendSwitchToChatPage();
            return null;
        }        

        private EventResult OnChatNotificationUpdate(object eventData)
        {
            _uiView.OnChatNotificationUpdate();
            return null;
        }

        private EventResult OnMatchNotification(object eventData)
        {
            _uiView.OnMatchNotificationUpdate();
            return null;
        }

        private EventResult OnChatTabClick(object eventData)
        {
            // Each tab-click event maps its tab type to a zero-based page index by subtracting
            // one, and OnTabClick adds the one back.
            OnTabClick((int)SocialTabType.Chat - 1);
            return null;
        }

        private EventResult OnFriendsTabClick(object eventData)
        {
            OnTabClick((int)SocialTabType.Friends - 1);
            return null;
        }

        private EventResult OnMatchTabClick(object eventData)
        {
            OnTabClick((int)SocialTabType.Match - 1);
            return null;
        }

        private EventResult OnSystemTabClick(object eventData)
        {
            OnTabClick((int)SocialTabType.System - 1);
            return null;
        }
        
        /// <summary>
        /// Records the clicked tab in m_tabType so that Show(true) can restore it, then shows that
        /// page and pauses or hides the others, using the same rules as OnSetInitialTab.
        /// </summary>
        private void OnTabClick(int pageIndex)
        {            
            _uiView.OnTabClicked(pageIndex);

            SocialTabType tabType = (SocialTabType)(pageIndex + 1);

            m_tabType = tabType;

            switch (tabType)
            {
                case SocialTabType.Chat:
                    if (!_uiNewChatUiTask.IsPoolReady)
                    {
                        Services.Get<EventManager>().SendEvent(EGameEvents.UI_Social_DownloadingMessage, true);
                        _uiNewChatUiTask.CreateMessagePool(ChangeToSystemChat, tabType, "Live_Public");
                    }
                    else
                    {
                        ChangeToSystemChat(tabType, "Live_Public");
                    }

                    m_matchStatsUITask.Pause();
                    m_systemUITask.Pause();

                    break;
                case SocialTabType.Friends:
                    m_friendsUITask.Active = true;

                    if (!_uiFriendsUiView.IsShow)
                    {
                        _uiFriendsUiView.TransitionIn();
                    }

                    _uiNewChatUiTask.Pause();

                    m_matchStatsUITask.Pause();
                    m_systemUITask.Pause();
                    break;
                case SocialTabType.Match:
                    _uiNewChatUiTask.Pause();
                    _uiFriendsUiView.TransitionOut();

                    m_matchStatsUITask.Resume();
                    m_systemUITask.Pause();
                    break;
                case SocialTabType.System:
                    _uiNewChatUiTask.Pause();
                    _uiFriendsUiView.TransitionOut();

                    m_matchStatsUITask.Pause();
                    m_systemUITask.Resume();
                    break;
                default:
                    break;
            }


        }

        #region Player Popup
        
        /// <summary>
        /// Returns early when the current chat channel is "Live_Sys", when there is no payload, or
        /// when the clicked user is the local player. The payload is a Hashtable: its "userID"
        /// entry is unboxed as a long and its "transform" entry holds the clicked icon's Transform.
        /// </summary>
        private EventResult ShowPlayerPopupPanel(object data)
        {
            // System Chat don't have Popup
            if(_uiNewChatUiTask != null && _uiNewChatUiTask.CurrentChnnelId.Equals("Live_Sys"))
            {
                return null;
            }

            if (data == null)
            {
                return null;
            }

            Hashtable info = (Hashtable)data;
            long userId = (long)info["userID"];
            Transform iconTranform = info["transform"] as Transform;

            if (userId == Services.Get<PlayerManager>().GetLocalPlayer(false).UserId)
            {
                return null;
            }            

            // The popup is moved next to the icon only while the chat or friends page is visible.
            // Otherwise its position is not changed here.
            if (_uiNewChatUiTask.IsShow || _uiFriendsUiView.IsShow)
            {
                SetPopUINewPosByTabType(iconTranform.localPosition);
            }

            Services.Get<CountlyService>().SendChatViewProfile();
            _uiView.SetPlayerPopupUI(true, userId);

            return null;
        }

        /// <summary>
        /// Positions the popup at the page's root position plus the icon's local position, shifted
        /// in x by the popup width and a constant that differs per page. A resulting y above zero
        /// sets the upper-corner flag, and each case gets its own y offset. Example for Chat: root
        /// (0,200), icon (100,50) and popup width 400 give x = 100+400-1080 = -580 and y = 250,
        /// which is above zero, so y becomes 285. Tabs other than Chat and Friends log an error and
        /// pass Vector3.zero with the flag true.
        /// </summary>
        private void SetPopUINewPosByTabType(Vector3 iconPosition)
        {
            Vector3 popupPosition = Vector3.zero;            
            bool isUpCornerPopUp = true;
            
            switch(m_tabType)
            {
                case SocialTabType.Chat:
                    popupPosition = _uiNewChatUiTask.GetMessageRootPos() + new Vector3(iconPosition.x + _uiView.GetPopupUISize().x - 1080f, iconPosition.y);
                    isUpCornerPopUp = popupPosition.y > 0;
                    if(isUpCornerPopUp)
                    {
                        popupPosition.y += 35f;
                    }
                    else
                    {
                        popupPosition.y += 370f;
                    }
                    break;
                case SocialTabType.Friends:
                    popupPosition = _uiFriendsUiView.GetCurrectRootPos() + new Vector3(iconPosition.x + _uiView.GetPopupUISize().x + 85f, iconPosition.y);
                    isUpCornerPopUp = popupPosition.y > 0;
                    if(isUpCornerPopUp)
                    {
                        popupPosition.y += -230f;
                    }
                    else
                    {
                        popupPosition.y += 90f;
                    }
                    break;
                default:
                    RiDebug.LogError("Unassigned Popup-Set-Postion pattern in SocailUITask");
                    break;
            }

            _uiView.SetPlayerPopUIPos(popupPosition, isUpCornerPopUp);
        }
        
        /// <summary>
        /// Closing passes user id 0 together with false.
        /// </summary>
        private EventResult HidePlayerPopupPanel(object data)
        {
            _uiView.SetPlayerPopupUI(false, 0);
            return null;
        }

        private EventResult OnChallegenClicked(object data)
        {
            // The raw payload goes to the view unchanged, and the popup is closed afterwards.
            _uiView.OnChallegenClicked(data);
            HidePlayerPopupPanel(null);
            return null;
        }

        private EventResult OnAddFriendClicked(object data)
        {
            // The payload is unboxed as a long user id. The request is sent, recorded in analytics
            // with the "Chat" source, and then the popup closes.
            long userId = (long)data;
            HTTPRequests.SendFriendRequest.Send(userId);
            Services.Get<CountlyService>().SendFriendRequest("Chat");
            HidePlayerPopupPanel(null);
            return null;
        }

        private EventResult OnUnFriendClicked(object data)
        {
            long userID = (long)data;

            // The display name is read from the friends list before the dialog opens, so the
            // dialog's closure captures it. This expects the user to be in that list.
            string tempName = Services.Get<FriendsService>().GetFriendsList().Find(x => x.user.userId == userID).user.appDisplayName;

            PopupManager.Instance.LoadDialoguePopup(delegate (DialoguePopup p_popup)
            {
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize(LocalizeConsts.CONFIRM_REMOVE_FRIEND_TITLE_ID));
                p_popup.SetBodyText(string.Format(LocalizationManager.Localize(LocalizeConsts.CONFIRM_REMOVE_FRIEND_BODY_ID), tempName));
                p_popup.SetButtonCount(2);

                // Only the right button of the two-button confirmation removes the friend. The
                // player popup is hidden straight away, before any choice is made.
                p_popup.SetRightButtonCallback(delegate ()
                {
                    Services.Get<FriendsService>().RemoveFriend(userID);
                });
            }, false);

            HidePlayerPopupPanel(null);
            return null;
        }

        private EventResult OnDetailsClicked(object data)
        {
            long userId = (long)data;
            // Details only raises a coming-soon popup for the chosen user.
            Services.Get<EventManager>().SendEvent(EGameEvents.ComingSoon_ShowPopup, userId);
            HidePlayerPopupPanel(null);
            return null;
        }

        private EventResult OnBlockClicked(object data)
        {
            long userId = (long)data;
            // Sends the opposite of the user's current mute state, so the action toggles: a user
            // who is already muted gets unmuted. Block also records an analytics event before
            // showing its confirmation message.
            Services.Get<EventManager>().SendEvent(EGameEvents.Chat_Mute_User, new GameEventTypes.MuteClickedData() { userId = userId, mute = !Services.Get<ChatManager>().IsMutedUser(userId) });
            Services.Get<CountlyService>().SendChatPlayerBlocked(userId);
            HidePlayerPopupPanel(null);

            PopupManager.Instance.ShowStatusMessagePopup(LocalizationManager.Localize(LocalizeConsts.CHAT_BLOCKUSER_CONFIRMATION_POPUP_ID));

            return null;
        }

        private EventResult OnUnBlockClicked(object data)
        {
            long userId = (long)data;
            // Same toggle as OnBlockClicked, but with no analytics event and a different
            // confirmation message.
            Services.Get<EventManager>().SendEvent(EGameEvents.Chat_Mute_User, new GameEventTypes.MuteClickedData() { userId = userId, mute = !Services.Get<ChatManager>().IsMutedUser(userId) });
            HidePlayerPopupPanel(null);

            PopupManager.Instance.ShowStatusMessagePopup(LocalizationManager.Localize(LocalizeConsts.CHAT_UNBLOCK_CONFIRMATION_POPUP_ID));

            return null;
        }
        #endregion
    }
}
