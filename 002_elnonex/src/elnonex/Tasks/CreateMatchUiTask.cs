/*
 * Drives the create-match lobby screen. It builds the lobby view, the chat area and the
 * invite-friends and share-room popups, then keeps them in step with CreateMatchService. Nearly
 * all work arrives as events registered in the constructor: UI events become service calls, and
 * service events such as CreateMatch_MemberChanged and CreateMatch_OptionsChanged redraw the view
 * from service state. HandleMemberChanged is the central redraw; it rebuilds both teams' slots and
 * then refreshes the ready, start, change-team and team-size controls. Child views are created
 * lazily on the first Show(true), so Update and most handlers rely on that call having run. Owners
 * and non-owners get different controls, and the two popups close each other so only one is open
 * at a time.
 */
using System.Collections.Generic;
using ri.MainGame;
using ELNONEX.CreateMatch;
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Tasks;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using ELNONEX.StateManagement;
using UnityEngine;
using static ELNONEX.HTTPRequests.GetFriends;
using ELNONEX.RB.Data;
using ELNONEX.Common;

namespace ELNONEX.Tasks
{
    /// <summary>
    /// A Task whose screen stays hidden until Show(true); Pause and Resume only flip Visible and
    /// leave lobby state untouched.
    /// </summary>
    public class CreateMatchUiTask : Task
	{
        /// <summary>
        /// tag team size
        /// </summary>
        public const int TAG_OPTION_TEAMSIZE = 1;
        /// <summary>
        /// tag map
        /// </summary>
        public const int TAG_OPTION_MAP = 2;
        /// <summary>
        /// tag duration
        /// </summary>
        public const int TAG_OPTION_DURATION = 3;

        /// <summary>
        /// Item indices of the team-size dropdown. The players per side is the index plus one, so
        /// TAG_TEAMSIZE_3V3 (2) corresponds to SetTeamSize(3).
        /// </summary>
        public const int TAG_TEAMSIZE_1V1 = 0;
        public const int TAG_TEAMSIZE_2V2 = 1;
        public const int TAG_TEAMSIZE_3V3 = 2;

        /// <summary>
        /// Values given to a popup's Go button as its event data; the invite list receives
        /// TAG_POPUP_LIST_INVITE_FRIEND once it finishes preloading.
        /// </summary>
        public const int TAG_POPUP_LIST_INVITE_FRIEND = 1;
        public const int TAG_POPUP_LIST_SHARE_ROOM = 2;

        const int OPEN_INVITE_BTN_ORDER = 1;
        /// <summary>
        /// Sorting order passed to SetShareBtnOrderLayer each time the share-room popup opens.
        /// </summary>
        const int OPEN_SHARE_BTN_ORDER = 10;

        /// <summary>
        /// ui view
        /// </summary>
        private CreateMatchView m_uiView;

        /// <summary>
        /// chat bar view
        /// </summary>
        private ChatMessageAreaView m_chatMessageAreaView;

        /// <summary>
        /// Popup listing online friends who are not yet in the room. It is created once in
        /// CreateInitUiElement and afterwards only transitioned in and out.
        /// </summary>
        private CreateMatchInviteFriendListView m_inviteFriendPopupListView;

        private CreateMatchShareRoomListView m_shareRoomPopupListView;

        /// <summary>
        /// Track whether each popup is transitioned in. Every TransitionIn or TransitionOut of a
        /// popup must be paired with flipping its flag, because the toggle handlers decide between
        /// opening and closing from these values alone.
        /// </summary>
        private bool m_inviteFriendsPopupListIsShowing = false;

        private bool m_shareRoomPopupListIsShowing = false;

        /// <summary>
        /// Hard-currency price of starting the match. UpdateMatchCostText sets it when the owner
        /// picks a team size, and until then it stays 0, so HandleOnUiStartClicked checks a cost of
        /// 0.
        /// </summary>
        private int m_matchCost = 0;

        /// <summary>
        /// create match system
        /// </summary>
        private CreateMatchService m_createMatchService;

        /// <summary>
        /// removing player's (user) id
        /// </summary>
        private long m_prepareRemovePlayerId = 0L;

        /// <summary>
        /// my team
        /// </summary>
        private TeamType m_myTeam = TeamType.NONE;

        /// <summary>
        /// my member data index in the UIs
        /// </summary>
        private int m_myMemberUiIndex = -1;

        /// <summary>
        /// color for local player's name,
        /// this player is you, and the name color is green,
        /// so the easiest wayy to identiry is through a green name color.
        /// </summary>
        private Color m_localPlayerNameColor = new Color(90f / 255f, 1f, 84f / 255f);

        /// <summary>
        /// Preloads the main view with a callback that transitions it straight out, so it stays
        /// hidden until Show(true). The service is fetched once here and reused by every handler.
        /// </summary>
        public CreateMatchUiTask()
        {
            m_uiView = new CreateMatchView();
            m_uiView.Preload(OnUiViewPreloaded);

            m_createMatchService = Services.Get<CreateMatchService>();

			// Each subscription maps a lobby, chat, drag-and-drop or mic event to a handler below.
			// Handlers return null unless they answer with an EventResult.
			ListenForEvent(EGameEvents.CreateMatch_MemberChanged, HandleMemberChanged);
			ListenForEvent(EGameEvents.CreateMatch_OptionsChanged, HandleOptionsChanged);
			ListenForEvent(EGameEvents.UI_CreateMatch_OnJoinTeamClicked, HandleOnUiJoinTeamClicked);
			ListenForEvent(EGameEvents.UI_CreateMatch_OnOptionValueChanged, HandleOnUiOptionsChanged);
			ListenForEvent(EGameEvents.UI_CreateMatch_OnBackClicked, HandleOnUiBackClicked);
			ListenForEvent(EGameEvents.UI_CreateMatch_OnQuitClicked, HandleOnUiQuitClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnStartClicked, HandleOnUiStartClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnShareRoomClicked, HandleOnUiShareRoomClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnInviteFriendsClicked, HandleOnUiInviteFriendsClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnToggleFriendClicked, HandleOnUiToggleFriendClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnToggleListFacebookClicked, HandleOnFacebookListClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnToggleListGameClicked, HandleOnGameListClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnPopupListGoClicked, HandleOnPopupListGoClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_ShareRoom_OnButtonGoClicked, HandleOnGoClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_ShareRoom_OnToggleCopyToChatClicked, HandleOnCopyToChatClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_ShareRoom_OnToggleViaEmailClicked, HandleOnViaEmailClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_ShareRoom_OnToggleSmsMessageClicked, HandleOnSmsMessageClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_ShareRoom_OnToggleCopyToClipboardClicked, HandleOnCopyToClipboardClicked);
            ListenForEvent(EGameEvents.Chat_ReceviedDisplayMessage, HandleMsgReceived);
            ListenForEvent(EGameEvents.UI_CreateMatch_ShareRoom_OnClose, OnShareRoomClosed);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnPopupListClose, OnFriendListClosed);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnChatInputChanged, OnChatInputChanged);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnSendChatClicked, OnSendChatClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnEmojiClicked, OnEmojiBoxClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnRemovePlayerClicked, OnRemovePlayerClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnSlideChatInOrOut, OnClickSlideButton);

            ListenForEvent(EGameEvents.Chat_OnEmojiClicked, HandleEmojiClicked);
			ListenForEvent(EGameEvents.DropHandler_OnDrop, OnDropMember);

            ListenForEvent(EGameEvents.UI_CreateMatch_OnMicOnClick, OnMicOnClick);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnMicOffClick, OnMicOffClick);
            ListenForEvent(EGameEvents.MainGame_MicRecordStatusChanged, OnMicStatusChange);
            ListenForEvent(EGameEvents.Chat_SetMessage, OnSetMessage);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnFacebookLoginClicked, OnFacebookLoginClicked);
            ListenForEvent(EGameEvents.FB_LOGIN_SUCCESS, OnFacebookLoginSuccess);
            ListenForEvent(EGameEvents.CreateMatch_CloseUI, OnCloseUI);
            ListenForEvent(EGameEvents.CreateMatch_GetInviteFriendsListCount, OnGetInviteFriendsListCount);
            ListenForEvent(EGameEvents.CreateMatch_GroupChannelChanged, OnGroupChannelChanged);
            ListenForEvent(EGameEvents.CreateMatch_PlayerLeft, OnPlayerLeft);

            // The three HUD buttons are registered with the extra arguments false and 99. Their
            // handlers return a non-null EventResult only after showing the leave dialog to a
            // non-owner.
            ListenForEvent(EGameEvents.UI_HUD_SettingsPressed, OnHudSettingsPressed, false, 99);
            ListenForEvent(EGameEvents.UI_HUD_CurrencyCoinPressed, OnHudCurrencyCoinPressed, false, 99);
            ListenForEvent(EGameEvents.UI_HUD_CurrencyGoldPressed, OnHudCurrencyGoldPressed, false, 99);

            ListenForEvent(EGameEvents.UI_CreateMatch_OnAddAIClicked, OnAddAIClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnReadyClicked, OnReadyClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnNotReadyClicked, OnNotReadyClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnChangeTeamClicked, OnChangeTeamClicked);
        }

        /// <summary>
        /// Runs the base teardown first, then destroys the main view when it exists.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();

            if (m_uiView != null)
            {
                m_uiView.Destroy();
            }
        }

        public override void Pause()
        {
            // Hides the screen through Visible without resetting teams or chat, so Resume shows
            // the same state again.
            Visible = false;
        }

        public override void Resume()
        {
            Visible = true;
        }

        /// <summary>
        /// When showing, child views are built only the first time, with m_chatMessageAreaView
        /// serving as the marker. The chat area is then re-parented under the view's chat anchor
        /// before it transitions in. SetupUiElements redraws everything from the service, and the
        /// four events put the menu into match-lobby mode with the main HUD on and the local HUD
        /// off. When hiding, the chat area is reset before both views transition out, and the null
        /// checks cover a hide that comes before the first show.
        /// </summary>
        public override void Show(bool show)
        {
            if (show)
            {
                if (m_chatMessageAreaView == null)
                {
                    CreateInitUiElement(); 
                }

                MainUiManager.Instance.ShowMainBg(true);

                m_uiView.TransitionIn(null);
                m_chatMessageAreaView.ReSetParent(m_uiView.GetAnchorChatMessageAreaUI().transform);
                m_chatMessageAreaView.TransitionIn(null);

                SetupUiElements();

				Services.Get<EventManager>().SendEvent(EGameEvents.MainMenuSocial_HideAddFriendsStick, null);
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_MainMenu_ShowHUD, true);
                Services.Get<EventManager>().SendEvent(EGameEvents.MainMenu_SetMode, (int)MenuMode.MatchLobby);
				Services.Get<EventManager>().SendEvent(EGameEvents.HUD_ShowHUDLocal, false);
            }
            else
            {
                if (m_chatMessageAreaView != null)
                {
                    m_chatMessageAreaView.Reset();
                }

                if (m_uiView != null)
                {
                    m_uiView.TransitionOut(null);
                }

                if (m_chatMessageAreaView != null)
                {
                    m_chatMessageAreaView.TransitionOut(null);
                }
            }
        }

        /// <summary>
        /// Called every frame. It refreshes the share button's countdown and advances the chat
        /// view, so it assumes Show(true) has already created the chat view.
        /// </summary>
        public override void Update(float deltaTime)
        {
            UpdateButtonShareRoomStatus();

            m_chatMessageAreaView.Update(deltaTime);
        }

		/// <summary>
		/// Preload callback that hides the main view as soon as it loads, so the lobby is not
		/// visible before Show.
		/// </summary>
		private void OnUiViewPreloaded()
		{
			m_uiView.TransitionOut(null);
		}

        /// <summary>
        /// Builds the fixed UI once: two team panels, the three option dropdowns, the emoji and
        /// chat-loading UI, then the chat area and both popups. The default item indices passed
        /// here are replaced by the service's values in SetupUiElements on every show. Both popups
        /// are parented to scene objects found by the names AnchorInviteFriends and
        /// AnchorShareRoom, so those objects must exist when the first Show runs.
        /// </summary>
        private void CreateInitUiElement()
        {
            m_uiView.CreateTeamUi((int)TeamType.Red);
            m_uiView.CreateTeamUi((int)TeamType.Blue);

            m_uiView.CreateOption(TAG_OPTION_TEAMSIZE, new List<string>() { "1V1", "2v2", "3v3" }, TAG_TEAMSIZE_2V2);
            m_uiView.CreateOption(TAG_OPTION_MAP, new List<string>() { LocalizationManager.Localize("ui.create.match.option.map.school"), LocalizationManager.Localize("ui.create.match.option.map.desert"), LocalizationManager.Localize("ui.create.match.option.map.city") }, 2);
            m_uiView.CreateOption(TAG_OPTION_DURATION, new List<string>() { "1:00", "3:00", "5:00" }, 3);

            m_uiView.CreateEmoji();
            m_uiView.CreateChatLoadingUI();

            CreateChatMessageAreaView();
            CreateInviteFriendsPopupListView();
            CreateShareRoomPopupListView();

            m_uiView.SetChatStatus();

            m_uiView.InitVSFX();
        }

        private void CreateChatMessageAreaView()
        {
            // Parents the chat area under the view's chat anchor; Show re-parents it to the same
            // anchor on each later show.
            m_chatMessageAreaView = new ChatMessageAreaView(m_uiView.GetAnchorChatMessageAreaUI().transform);
            m_chatMessageAreaView.Preload(OnUiChatMessageAreaPreloaded);
        }

        private void OnUiChatMessageAreaPreloaded()
        {
        }

        private void CreateInviteFriendsPopupListView()
        {
            // Each popup is preloaded and immediately transitioned out, which matches its showing
            // flag starting as false.
            m_inviteFriendPopupListView = new CreateMatchInviteFriendListView(GameObject.Find("AnchorInviteFriends").transform);
            m_inviteFriendPopupListView.Preload(OnUiInviteFriendsPopupListViewPreloaded);
            m_inviteFriendPopupListView.TransitionOut(null);
        }

        /// <summary>
        /// Once loaded, tags the Go button with the invite-list value and shows the Facebook login
        /// section only while FaceBookManager reports no successful login.
        /// </summary>
        private void OnUiInviteFriendsPopupListViewPreloaded()
        {
            m_inviteFriendPopupListView.SetButtonGoEventData(TAG_POPUP_LIST_INVITE_FRIEND);
            m_inviteFriendPopupListView.ShowFacebook(!ServiceLocator<SDK.FaceBookManager>.Instance.IsLogInSuccess);
        }

        private void CreateShareRoomPopupListView()
        {
            m_shareRoomPopupListView = new CreateMatchShareRoomListView(GameObject.Find("AnchorShareRoom").transform);
            m_shareRoomPopupListView.Preload(OnUiShareRoomPopupListViewPreloaded);
            m_shareRoomPopupListView.TransitionOut(null);
        }

        private void OnUiShareRoomPopupListViewPreloaded()
        {

        }

        /// <summary>
        /// Full redraw run on every show. It clears teams and chat, sets the room code, rebuilds
        /// member slots through HandleMemberChanged and loads the three option indices from the
        /// service.
        /// </summary>
        private void SetupUiElements()
        {
            ResetUiElements();

			m_uiView.SetTextRoomCode(m_createMatchService.GetMatchKey());

            HandleMemberChanged(null);

            m_uiView.SetOptionValue(TAG_OPTION_TEAMSIZE, m_createMatchService.GetOptionTeamSizeIndex());
            m_uiView.SetOptionValue(TAG_OPTION_MAP, m_createMatchService.GetOptionMapIndex());
            m_uiView.SetOptionValue(TAG_OPTION_DURATION, m_createMatchService.GetOptionDurationIndex());

            // The dropdowns, their arrows, and the invite, share, start, quit and add-AI buttons
            // are enabled only for the owner.
            m_uiView.SetOptionInteractable(TAG_OPTION_TEAMSIZE, m_createMatchService.IsMatchOwner());
            m_uiView.SetOptionInteractable(TAG_OPTION_MAP, m_createMatchService.IsMatchOwner());
            m_uiView.SetOptionInteractable(TAG_OPTION_DURATION, m_createMatchService.IsMatchOwner());

            m_uiView.ShowOptionDropdownArrow(TAG_OPTION_TEAMSIZE, m_createMatchService.IsMatchOwner());
            m_uiView.ShowOptionDropdownArrow(TAG_OPTION_MAP, m_createMatchService.IsMatchOwner());
            m_uiView.ShowOptionDropdownArrow(TAG_OPTION_DURATION, m_createMatchService.IsMatchOwner());

            var isOwner = m_createMatchService.IsMatchOwner();
            m_uiView.ShowButtonInviteFriends(isOwner);
            m_uiView.ShowButtonShareRoom(isOwner);
            m_uiView.ShowButtonStart(isOwner);
            m_uiView.ShowButtonQuit(isOwner);

            // Non-owners get the Ready button, and Not Ready is hidden. These calls come after
            // HandleMemberChanged, so their result is what shows until the next member redraw.
            m_uiView.ShowButtonReady(!isOwner);
            m_uiView.ShowButtonNotReady(false);

            m_uiView.ShowTeamButtonAddAI((int)TeamType.Blue, isOwner);
            m_uiView.ShowTeamButtonAddAI((int)TeamType.Red, isOwner);

            // Chat history is replayed after the reset above, and the loading overlay covers the
            // screen while the match has no channel id.
            ShowMessages();
            CheckAndShowChannelStatus();
        }

        /// <summary>
        /// reset ui elements
        /// </summary>
        private void ResetUiElements()
        {
            // Resets a team panel for every value of the TeamType enum, then clears the chat
            // bubbles.
            foreach (TeamType t in System.Enum.GetValues(typeof(TeamType)))
            {
                m_uiView.ResetTeam((int)t);
            }

            m_chatMessageAreaView.Reset();
        }

        private void ResetShareRoomListUI()
        {
            // Turns all three share toggles off. It is called when the popup opens and again after
            // a share is sent, so earlier choices never carry over.
            m_shareRoomPopupListView.SetToggleCopyToChatIsOn(false);
            m_shareRoomPopupListView.SetToggleCopyToAppIsOn(false);
            m_shareRoomPopupListView.SetToggleCopyToClipboardIsOn(false);
        }

        /// <summary>
        /// chat messages.
        /// </summary>
        private void ShowMessages()
        {
            // Replays each stored message of the match's chat channel in order; nothing is shown
            // when the channel is not found.
            var channel = Services.Get<ChatManager>().GetChannel(m_createMatchService.GetChannelId());
            if (channel != null)
            {
                var numMessage = channel.GetNumMessages();
                for (int i = 0; i < numMessage; i++)
                {
                    ShowMessage(channel.GetMessage(i));
                }
            }
        }

        void ShowMessage(GameEventTypes.ChatMessage chatMessage)
        {
            // Accepts only messages on the match's channel. The bubble is built inside the
            // GetProfile callback, so it appears only once the sender's profile is delivered.
            if (chatMessage != null && chatMessage.channelId.Equals(m_createMatchService.GetChannelId()))
            {
                Services.Get<PlayerManager>().GetProfile(chatMessage.userId, (profile) =>
                {
                    var message = chatMessage.message;
                    var rmsg = ChatManager.ReadRichMsg(message);
                    // Room-created rich messages are shown only to the owner. Their text is
                    // rebuilt from the localized template using the sender's display name and the
                    // match key, while all other messages keep their raw text.
                    if (rmsg != null && rmsg.type == RichMsgType.CreatedRoom)
                    {
                        if (!m_createMatchService.IsMatchOwner())
                        {
                            return;
                        }
                        var roommsg = (RichMsgCreatedRoom)rmsg;

                        message = string.Format(LocalizationManager.Localize("ui.chat_room_create_message"), profile.appDisplayName, roommsg.matchKey);
                    }

                    // The local player's messages use the self bubble. After each bubble the list
                    // position is set to 0 through SetVerticalNormalizedPosition.
                    if (Services.Get<PlayerManager>().GetLocalPlayerUserID().Equals(chatMessage.userId))
                    {
                        m_chatMessageAreaView.CreateBubbleMessageSelf(chatMessage.userId, message, profile.appDisplayName);
                    }
                    else
                    {
                        m_chatMessageAreaView.CreateBubbleMessage(chatMessage.userId, message, profile.appDisplayName);
                    }

                    ReCalcMessageRootSize();
                    m_chatMessageAreaView.SetVerticalNormalizedPosition(0);
                });
            }
        }

        private void ReCalcMessageRootSize()
        {
        }

        /// <summary>
        /// These mic helpers swap the on and off buttons and raise the matching record event. Click
        /// and press both show the off button, and release brings back the on button.
        /// </summary>
        private void OnMicOnClicked()
        {
            m_uiView.VisibleMicOn(false);
            m_uiView.VisibleMicOff(true);

            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_MicRecord_StartRecording, null);
        }

        private void OnMicOnReleased()
        {
            m_uiView.VisibleMicOn(true);
            m_uiView.VisibleMicOff(false);

            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_MicRecord_EndRecording, null);
        }

        private void OnMicOnPressed()
        {
            m_uiView.VisibleMicOn(false);
            m_uiView.VisibleMicOff(true);

            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_MicRecord_PressDown, null);
        }

        /// <summary>
        /// Runs after the leave is confirmed. It reports the number of humans across all drawn
        /// teams before calling Quit, then clears the owner achievement flag and the chat input.
        /// The screen closes only when IsMatchOwner is false after the quit.
        /// </summary>
        private void OnLeaveCreateMatchOK()
        {
            Services.Get<CountlyService>().SendCreateMatchQuitRoom(m_uiView.GetNumHumanAllTeam());
            m_createMatchService.Quit(false);
            Services.Get<PlayerManager>().GetLocalPlayer().AchievementCreateMatchOwner = false;
            m_uiView.SetChatInputTxt(string.Empty);
            if (!m_createMatchService.IsMatchOwner()) { Close(); }
        }

        private void OnConfirmRemovePlayer()
        {
            // Removes the player whose id OnRemovePlayerClicked stored before opening the confirm
            // dialog, then resets the stored id to 0.
            m_createMatchService.RemovePlayer(m_prepareRemovePlayerId);
            m_prepareRemovePlayerId = 0;
        }

        private void AdjustChatSize()
        {
            // Resizes the chat anchor for the emoji box, but only once at least 6 message objects
            // exist. With the box visible the area shrinks by 140 and moves up by 70, and with it
            // hidden the reverse is applied. Each change is relative to the current rect, so the
            // method must run once per box toggle and after VisibleEmojiBox has set the new state.
            // Example: a 600-high area becomes 460 when the box opens and returns to 600 when it
            // closes.
            if (m_chatMessageAreaView.GetNumMessageGameObjs() < 6) { return; }
            RectTransform rect = m_uiView.GetAnchorChatMessageAreaUI().GetComponent<RectTransform>();
            var delta = rect.sizeDelta;
            var anchor = rect.anchoredPosition;
            if (m_uiView.GetEmojiBoxVisible())
            {
                delta.y -= 140;
                anchor.y += 70;
            }
            else
            {
                delta.y += 140;
                anchor.y -= 70;
            }
            rect.sizeDelta = delta;
            rect.anchoredPosition = anchor;
            if (m_uiView.GetEmojiBoxVisible())
            {
                m_chatMessageAreaView.SetVerticalNormalizedPosition(0);
            }
        }

        private void UpdateMatchCostText(int num)
        {
            // num is the player count of both teams together (2, 4 or 6). The matching row's cost
            // is stored in m_matchCost, and if no row is found the previous cost is kept.
            GroupMatchCostData data = Services.Get<MainGameDataManager>().m_GroupMatchCostData.GetDataByTeamNum(num);
            if (data != null)
            {
                m_matchCost = data.cost;
            }
        }

        private void UpdateButtonShareRoomStatus()
        {
            // While sharing is on cooldown the button shows a countdown instead of its label. The
            // remaining time is floored, so 12.7 seconds left reads as 12.
            bool available = m_createMatchService.IsShareRoomAvailable();
            m_uiView.ShowShareRoomText(available);
            m_uiView.ShowShareRoomCountdown(!available);
            if (!available)
            {
                int seconds = Mathf.FloorToInt(m_createMatchService.GetShareRoomCountdownRemainTime());
                m_uiView.SetShareRoomCountdownText(string.Format(LocalizationManager.Localize("ui.create.match.button.share.room.countdown"), seconds));
            }
        }

        /// <summary>
        /// just tell parent to close us.
        /// </summary>
        private void Close()
        {
            // close create match loading first
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_CreateLoadingShow, false);

            // Raises CreateMatch_Start, which is the same event the owner's back button sends.
            Services.Get<EventManager>().SendEvent(EGameEvents.CreateMatch_Start, null);
        }

        /// <summary>
        /// check if channel id is exist.
        /// </summary>
        private void CheckAndShowChannelStatus()
        {
            // Shows the loading UI while the channel id is null or empty; OnGroupChannelChanged
            // calls this again whenever the channel changes.
            bool blocked = string.IsNullOrEmpty(m_createMatchService.GetChannelId());
            m_uiView.ShowLoadingUI(blocked);
        }

        private bool IsMatchOwnerId(long userId)
        {
            return userId == m_createMatchService.GetMatchOwnerId();
        }

        private void UpdateButtonReadyStatus()
        {
            if (m_createMatchService.IsMatchOwner())
            {
                // owner can't change ready status
                return;
            }
            // For a non-owner found among the members, exactly one of the two buttons is shown:
            // Ready while not ready, Not Ready once ready. If the local player is not found, the
            // buttons stay as they were.
            TeamType t;
            Member m = m_createMatchService.GetMembers().Get(Services.Get<PlayerManager>().GetLocalPlayerUserID(), out t);
            if (m != null)
            {
                m_uiView.ShowButtonReady(!m.ready);
                m_uiView.ShowButtonNotReady(m.ready);
            }
        }

        private void UpdateButtonPlayStatus()
        {
            // Start is interactable only while the service reports the match ready to start.
            m_uiView.SetButtonStartInteractable(m_createMatchService.IsReadyToStart());
        }

        private void UpdateButtonChangeTeamStatus()
        {
            // Relies on the local slot recorded by HandleMemberChanged, meaning the team is not
            // NONE and the index is not -1. The button is enabled only while the local player is
            // not ready and the other team still has room. Example: with team size 2, the local
            // player on Blue and Red already holding 2 players, 2 >= 2 disables the button.
            if (m_myTeam != TeamType.NONE && m_myMemberUiIndex != -1)
            {
                bool isInteractable = false;
                TeamType t;
                Member m = m_createMatchService.GetMembers().Get(Services.Get<PlayerManager>().GetLocalPlayerUserID(), out t);
                if (m != null)
                {
                    isInteractable = !m.ready;
                    if (isInteractable)
                    {
                        // check number of players in the target team
                        switch (t)
                        {
                            case TeamType.Blue:
                                if (m_createMatchService.GetNumRedPlayers() >= m_createMatchService.GetTeamSize())
                                {
                                    isInteractable = false;
                                }
                                break;

                            case TeamType.Red:
                                if (m_createMatchService.GetNumBluePlayers() >= m_createMatchService.GetTeamSize())
                                {
                                    isInteractable = false;
                                }
                                break;
                        }
                    }
                }
                m_uiView.SetTeamMemberButtonChangeTeamInteractable((int)m_myTeam, m_myMemberUiIndex, isInteractable);
            }
        }

        private void UpdateOptionTeamSizeItemsStatus()
        {
            // Owner only: greys out every team size smaller than the fuller team. Example: Blue
            // has 3 players and Red has 1, so the maximum is 3 and both 1v1 and 2v2 are disabled,
            // leaving only 3v3.
            if (m_createMatchService.IsMatchOwner())
            {
                List<int> unavailable = new List<int>();

                int maxPlayerInTeam = System.Math.Max(m_createMatchService.GetNumBluePlayers(), m_createMatchService.GetNumRedPlayers());
                if (maxPlayerInTeam > 1)
                {
                    // need to leave at least 1 for another team
                    unavailable.Add(TAG_TEAMSIZE_1V1);
                }
                if (maxPlayerInTeam > 2)
                {
                    // need to leave at least 2 for another team
                    unavailable.Add(TAG_TEAMSIZE_2V2);
                }

                m_uiView.SetOptionItemNotInteractable(TAG_OPTION_TEAMSIZE, unavailable);
            }
        }

        /// <summary>
        /// create match members changed.
        /// </summary>
        /// <param name="eventData"></param>
        private EventResult HandleMemberChanged(object eventData)
        {
            // Cleared first so they stay NONE and -1 unless the local player is found in a team
            // below; UpdateButtonChangeTeamStatus depends on that.
            m_myTeam = TeamType.NONE;
            m_myMemberUiIndex = -1;

            long localPlayerId = Services.Get<PlayerManager>().GetLocalPlayerUserID();
            bool isOwner = m_createMatchService.GetMatchOwnerId() == localPlayerId;

            // Both panels are sized to the current team size before any slot is filled.
            m_uiView.SetupTeamNumber((int)TeamType.Red, m_createMatchService.GetTeamSize());
            m_uiView.SetupTeamNumber((int)TeamType.Blue, m_createMatchService.GetTeamSize());

            var teamList = new List<TeamType>() { TeamType.Blue, TeamType.Red };


            foreach (var teamType in teamList)
            {
                int i = 0;
                // Every slot is first emptied, and slots beyond the team size are hidden, so rows
                // left over from a larger size or from departed members do not remain.
                for (i = 0; i < m_uiView.GetNumMemberUisPerTeam(); i++)
                {
                    m_uiView.ShowTeamMember((int)teamType, i, i < m_createMatchService.GetTeamSize());
                    m_uiView.ShowTeamMemberButtonRemove((int)teamType, i, false);
                    m_uiView.SetupTeamMemberUi((int)teamType, i, null);
                }

                var members = m_createMatchService.GetMembers().GetMembersByTeam(teamType);
                var maxNum = 0;
                if (members != null)
                {
                    maxNum = members.Count;
                }
                else
                {
                    maxNum = 0;
                }

                // For the owner, the remove button shows on every human row except the owner's
                // own. For others visReamove stays false, so they see no remove buttons on human
                // rows.
                bool visReamove = false;
                for (i = 0; i < maxNum; i++)
                {
                    if(isOwner)
                    {
                        visReamove = !(members[i].id == localPlayerId);
                    }
                    
                    m_uiView.SetupTeamMemberUi((int)teamType, i, members[i]);
                    m_uiView.ShowTeamMember((int)teamType, i, true);
                    m_uiView.ShowTeamMemberButtonRemove((int)teamType, i, visReamove);
                    // Only the local player's row gets the change-team button and the green name,
                    // and its team and index are recorded for later checks.
                    m_uiView.ShowTeamMemberButtonChangeTeam((int)teamType, i, (members[i].id == localPlayerId));
                    m_uiView.SetTeamMemberNameColor((int)teamType, i, (members[i].id == localPlayerId) ? m_localPlayerNameColor : Color.white);

                    if (members[i].id == localPlayerId)
                    {
                        m_myTeam = teamType;
                        m_myMemberUiIndex = i;
                    }
                }

                // AI rows follow the humans. Each is a new ready Member carrying this team's fixed
                // id and placed at slot maxNum + i, and the owner sees remove buttons on them.
                // Example: with team size 3 and Red holding 1 human and 2 AIs, the AIs take slots
                // 1 and 2.
                int numAIs = 0;
                long aiId = 0;
                visReamove = isOwner;
                switch (teamType)
                {
                    case TeamType.Red:
                        numAIs = m_createMatchService.GetNumRedAIs();
                        aiId = -99L;
                        break;
                    case TeamType.Blue:
                        numAIs = m_createMatchService.GetNumBlueAIs();
                        aiId = -98L;
                        break;
                }

                int teamIndex = 0;
                for (i = 0; i < numAIs; i++)
                {
                    teamIndex = maxNum + i;
                    Member mem = new Member();
                    mem.id = aiId;
                    mem.ready = true;
                    m_uiView.SetupTeamMemberUi((int)teamType, teamIndex, mem, true);
                    m_uiView.ShowTeamMember((int)teamType, teamIndex, true);
                    m_uiView.ShowTeamMemberButtonRemove((int)teamType, teamIndex, visReamove);
                    m_uiView.SetTeamMemberNameColor((int)teamType, teamIndex, Color.white);
                } 
            }

            // The dependent controls are refreshed only after both teams are drawn and the local
            // slot is known.
            UpdateButtonReadyStatus();
            UpdateButtonPlayStatus();
            UpdateButtonChangeTeamStatus();
            UpdateOptionTeamSizeItemsStatus();

            return null;
        }

        /// <summary>
        /// create match's option changed.
        /// </summary>
        /// <param name="eventData"></param>
		private EventResult HandleOptionsChanged(object eventData)
		{
			// Re-applies the service's three option indices to the dropdowns.
			m_uiView.SetOptionValue(TAG_OPTION_MAP, m_createMatchService.GetOptionMapIndex());
			m_uiView.SetOptionValue(TAG_OPTION_DURATION, m_createMatchService.GetOptionDurationIndex());
			m_uiView.SetOptionValue(TAG_OPTION_TEAMSIZE, m_createMatchService.GetOptionTeamSizeIndex());
			return null;
		}

        /// <summary>
        /// request join team
        /// </summary>
        /// <param name="eventData"></param>
        private EventResult HandleOnUiJoinTeamClicked(object eventData)
        {
            // eventData is a team value boxed as an int. The local player is moved through the
            // service, and raising CreateMatch_MemberChanged triggers the redraw.
            int srcTeam = (int)eventData;

            m_createMatchService.SwapMember((TeamType)srcTeam, Services.Get<PlayerManager>().GetLocalPlayerUserID());
            Services.Get<EventManager>().SendEvent(EGameEvents.CreateMatch_MemberChanged, null);

            return null;
        }

        /// <summary>
        /// callback on option value changed
        /// </summary>
        /// <param name="eventData"></param>
        private EventResult HandleOnUiOptionsChanged(object eventData)
        {
            // eventData is the option tag. The team-size handlers may refuse and snap the dropdown
            // back, so the index is saved to the service only when they return true. Map and
            // duration indices are saved as they are, and unknown tags are logged and ignored.
            int tag = (int)eventData;
            int value = 0;

            switch (tag)
            {
                case TAG_OPTION_TEAMSIZE:
                    value = m_uiView.GetOptionValue(tag);
                    bool handled = false;

                    if (value == TAG_TEAMSIZE_1V1)
                    {
                        handled = HandleOnToggleTeamSize1v1Clicked();
                    }
                    else if (value == TAG_TEAMSIZE_2V2)
                    {
                        handled = HandleOnToggleTeamSize2v2Clicked();
                    }
                    else if (value == TAG_TEAMSIZE_3V3)
                    {
                        handled = HandleOnToggleTeamSize3v3Clicked();
                    }

                    if (handled)
                    {
                        m_createMatchService.SetOptionTeamSizeIndex(value);
                    }
                    break;

                case TAG_OPTION_MAP:
                    value = m_uiView.GetOptionValue(tag);
                    m_createMatchService.SetOptionMapIndex(value);
                    break;

                case TAG_OPTION_DURATION:
                    value = m_uiView.GetOptionValue(tag);
                    m_createMatchService.SetOptionDurationIndex(value);
                    break;

                default:
                    RiDebug.LogWarning("[CreateMatch] un-handled option tag=" + tag);
                    return null;
            }

            return null;
        }

        /// <summary>
        /// call normal quit function
        /// </summary>
        /// <param name="eventData"></param>
        private EventResult HandleOnUiBackClicked(object eventData)
        {
            // Both paths first put the mic buttons into the not-recording state. A non-owner goes
            // through the normal quit flow with its confirmation, while the owner only leaves the
            // screen through CreateMatch_Start without calling Quit.
            OnMicStatusChange(false);
            OnMicOffClick(null);
            if (!m_createMatchService.IsMatchOwner())
            {
                HandleOnUiQuitClicked(null);
            }
            else
            {
				Services.Get<EventManager>().SendEvent(EGameEvents.CreateMatch_Start, null);
            }
            return null;
        }

        /// <summary>
        /// quit menu
        /// </summary>
        private EventResult HandleOnUiQuitClicked(object eventData)
        {
            // When eventData is true the confirmation is skipped and the player leaves at once.
            // Null or false shows the confirm dialog, with OnLeaveCreateMatchOK passed as its
            // callback.
            OnMicStatusChange(false);
            OnMicOffClick(null);

            if (eventData != null)
            {
                bool quitWithoutConfirm = (bool)eventData;
                if (quitWithoutConfirm) { OnLeaveCreateMatchOK(); return null; }
            }

            //leave create match, confirm dialog
            m_createMatchService.ShowConfirmLeaveDialog(OnLeaveCreateMatchOK);
            return null;
        }


        /// <summary>
        /// if data is satisfied, start a match
        /// </summary>
        /// <param name="eventData"></param>
        private EventResult HandleOnUiStartClicked(object eventData)
        {
            // Runs three checks in order. First there must be enough hard currency for
            // m_matchCost. Second, there must be no more members than two full teams: 5 members
            // with team size 2 exceeds 4 and shows the swap dialog. Last comes the network check,
            // and StartPressed runs only from its callback when it reports OK.
            if (PopupManager.Instance.NeedToShowNotEnoughCurrencyDialog(m_matchCost, "hard_currency"))
            {
                return null;
            }
            
            if (m_createMatchService.GetMembers().GetNumMembers() > m_createMatchService.GetTeamSize() * 2)
            {
                PopupManager.Instance.LoadDialoguePopup((p_popup) =>
                {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize("ui.create_match.swap_team_member.title"));
                    p_popup.SetBodyText(LocalizationManager.Localize("ui.create_match.swap_team_member.body"));
                    p_popup.SetButtonCount(117);
                });
                return null;
            }

            Services.Get<NetworkDataManager>().CheckNetworkEnviroment(
                (isOK) => 
                {
                    if(isOK)
                    {
                        m_createMatchService.StartPressed();
                    }
                });

            return null;
        }

        private EventResult HandleOnUiShareRoomClicked(object eventData)
        {
            // The whole toggle is ignored while sharing is on cooldown.
            if (!m_createMatchService.IsShareRoomAvailable())
            {
                return null;
            }

            // if show frinds, close it first
            if (m_inviteFriendsPopupListIsShowing)
            {
                // Closes the invite popup first so only one popup is open at a time.
                HandleOnUiInviteFriendsClicked(null);
            }
            
            if (!m_shareRoomPopupListIsShowing)
            {
                // Opening resets the toggles and raises the share button's order layer.
                ResetShareRoomListUI();

                m_shareRoomPopupListView.TransitionIn(null);
                m_uiView.SetShareBtnOrderLayer(OPEN_SHARE_BTN_ORDER);
            }
            else
            {
                m_shareRoomPopupListView.TransitionOut(null);
            }

            m_shareRoomPopupListIsShowing = !m_shareRoomPopupListIsShowing;

            return null;
        }

        private EventResult HandleOnUiInviteFriendsClicked(object eventData)
        {
            // if show share room code, close it first
            if (m_shareRoomPopupListIsShowing)
            {
                HandleOnUiShareRoomClicked(null);
            }

            if (!m_inviteFriendsPopupListIsShowing)
            {             
                // Each opening rebuilds the list from scratch with friends who are online and not
                // already in the room. The Go button shows only when at least one friend
                // qualifies; otherwise the no-friends message shows.
                m_inviteFriendPopupListView.ClearList();
                var friends = Services.Get<FriendsService>().GetFriendsList();
                if (friends != null)
                {
                    int numOnlineFriends = 0;
                    long userId = 0L;
                    for (int i = 0; i < friends.Count; i++)
                    {
                        userId = friends[i].user.userId;
                        if (Services.Get<OnlineStatusChecker>().GetUserStatus(userId) == OnlineStatusChecker.UserStatus.Online
                            && m_createMatchService.IsPlayerInRoom(userId) == false)
                        {
                            numOnlineFriends++;
                            string friendFacebookID = Services.Get<ProfileImageService>().AvatarToFacebookID(friends[i].user.avatar);
                            // Level stays 1 when no profile or profile data is available for the
                            // friend.
                            int friendLevel = 1;
                            var friendProfile = Services.Get<PlayerManager>().GetProfile(friends[i].user.userId);
                            if (friendProfile != null && friendProfile.data != null)
                            {
                                friendLevel = friendProfile.data.level;
                            }
							m_inviteFriendPopupListView.CreateFriend(friends[i].user.userId, friends[i].user.appDisplayName, friends[i].user.userId, friendFacebookID, friendLevel);
                        }
                    }
                    m_inviteFriendPopupListView.ShowButtonGo(numOnlineFriends > 0);
                    m_inviteFriendPopupListView.ShowNoFriendsAvaliable(numOnlineFriends <= 0);
				    m_inviteFriendPopupListView.ReSetUI();

					m_inviteFriendPopupListView.ShowFacebookList();
                }

                // The popup opens even when the friends list is null, and in that case it stays
                // empty after ClearList.
                m_inviteFriendPopupListView.TransitionIn(null);

				//For FBLogin
				m_inviteFriendPopupListView.ShowFacebook(!ServiceLocator<SDK.FaceBookManager>.Instance.IsLogInSuccess);
            }
            else
            {
                m_inviteFriendPopupListView.TransitionOut(null);
            }

            m_inviteFriendsPopupListIsShowing = !m_inviteFriendsPopupListIsShowing;

            return null;
        }

        private EventResult HandleOnUiToggleFriendClicked(object eventData)
        {
            // eventData wraps the friend's user id and the toggle state. The popup's invite count
            // moves by +1 on each add and by -1 on each removal.
            var data = (GameEventTypes.ToggleActionDataObject)eventData;
            long userId = (long)data.eventData;
            if(data.isOn)
            {
                m_createMatchService.AddInviteFriendId(userId);
                m_inviteFriendPopupListView.SetInviteCount(1);
            }
            else
            {
                m_createMatchService.RemoveInviteFriendId(userId);
                m_inviteFriendPopupListView.SetInviteCount(-1);
            }

            return null;
        }

        private EventResult HandleOnPopupListGoClicked(object eventData)
        {
            // Go reuses the invite toggle handler, which closes the popup while it is showing.
            HandleOnUiInviteFriendsClicked(eventData);
            return null;
        }

		private EventResult HandleOnFacebookListClicked(object eventData)
		{
			m_inviteFriendPopupListView.ShowFacebookList();
			return null;
		}

		private EventResult HandleOnGameListClicked(object eventData)
		{
			m_inviteFriendPopupListView.ShowGameList();
			return null;
		}

        private EventResult HandleOnGoClicked(object eventData)
        {
            // Sends the room through every channel whose toggle is on. The popup is toggled first,
            // closing it while open, but the toggles are still read before ResetShareRoomListUI
            // clears them; doing the reset first would send nothing. The cooldown timer starts
            // even when no toggle was on.
            if (m_createMatchService.IsShareRoomAvailable())
            {
                HandleOnUiShareRoomClicked(null);

                if (m_shareRoomPopupListView.GetToggleCopyToChatIsOn())
                {
                    m_createMatchService.CopyToChat();
					Services.Get<CountlyService>().SendCreateMatchShareRoom("chat");
                }

                if (m_shareRoomPopupListView.GetToggleCopyToAppIsOn())
                {
                    m_createMatchService.CopyToApp();
					Services.Get<CountlyService>().SendCreateMatchShareRoom("app");
                }

                if (m_shareRoomPopupListView.GetToggleCopyToClipboardIsOn())
                {
                    LaunchUrl.CopyRoomUrlToClipboard(m_createMatchService.GetMatchKey());
					Services.Get<CountlyService>().SendCreateMatchShareRoom("cb");
                }

                ResetShareRoomListUI();

                m_createMatchService.StartShareRoomCountdownTimer();
            }
            return null;
        }

        /// <summary>
        /// Close share room list， when share room hit full
        /// </summary>
        /// <param name="eventData"></param>
        private EventResult OnShareRoomClosed(object eventData)
        {
            // Goes through the normal toggle handler so the popup and its showing flag change
            // together.
            HandleOnUiShareRoomClicked(null);

            return null;
        }

        /// <summary>
        /// friend list closed when hit start
        /// </summary>
        /// <param name="eventData"></param>
        private EventResult OnFriendListClosed(object eventData)
        {
            // Acts only while the list is showing, so the popup and its flag stay in step.
            if (m_inviteFriendsPopupListIsShowing)
            {
                m_inviteFriendPopupListView.TransitionOut(null);
                m_inviteFriendsPopupListIsShowing = !m_inviteFriendsPopupListIsShowing;
            }

            return null;
        }

        private EventResult HandleOnCopyToChatClicked(object eventData)
        {
            // One-tap share to chat: closes the popup, posts the room, reports the share and
            // starts the cooldown without going through Go. The clipboard handler below follows
            // the same steps.
            if (m_createMatchService.IsShareRoomAvailable())
            {
                HandleOnUiShareRoomClicked(null);

                m_createMatchService.CopyToChat();
                Services.Get<CountlyService>().SendCreateMatchShareRoom("chat");

                ResetShareRoomListUI();
                m_createMatchService.StartShareRoomCountdownTimer();
            }

            return null;
        }

        private EventResult HandleOnViaEmailClicked(object eventData)
        {
            return null;
        }

        private EventResult HandleOnSmsMessageClicked(object eventData)
        {
            return null;
        }

        private EventResult HandleOnCopyToClipboardClicked(object eventData)
        {
            if (m_createMatchService.IsShareRoomAvailable())
            {
                HandleOnUiShareRoomClicked(null);

                LaunchUrl.CopyRoomUrlToClipboard(m_createMatchService.GetMatchKey());
                Services.Get<CountlyService>().SendCreateMatchShareRoom("cb");

                ResetShareRoomListUI();
                m_createMatchService.StartShareRoomCountdownTimer();
            }
            return null;
        }

        private EventResult HandleMsgReceived(object eventData)
        {
            // eventData must be a ChatMessage; ShowMessage drops any message from another channel.
            GameEventTypes.ChatMessage chatMessage = (GameEventTypes.ChatMessage)eventData;
            ShowMessage(chatMessage);
            return null;
        }

        private EventResult OnChatInputChanged(object eventData)
        {
            // The raw input is passed through ChatManager.TransferMessage, and the result is kept
            // as the text to send.
            string inputTxt = m_uiView.GetInputTxt();
            m_uiView.SetChatMsgTxt(Services.Get<ChatManager>().TransferMessage(inputTxt));
            return null;
        }

        private EventResult OnSendChatClicked(object eventData)
        {
            // Sends only when the raw input is non-empty, and the transformed text is what goes to
            // the service. An open emoji box is closed and the chat area is resized back.
            if (m_uiView.GetInputTxt().Length > 0)
            {
                m_createMatchService.SendChatMsg(m_uiView.GetChatMsgTxt());
                m_uiView.ClearInputTxt();
                if (m_uiView.GetEmojiBoxVisible())
                {
                    m_uiView.VisibleEmojiBox(false, true);
                    AdjustChatSize();
                }
                Services.Get<CountlyService>().SendChatMessage(false);
            }

            return null;
        }

        private EventResult OnEmojiBoxClicked(object eventData)
        {
            // Flips the emoji box first, so AdjustChatSize reads the new state when it resizes.
            m_uiView.VisibleEmojiBox(!m_uiView.GetEmojiBoxVisible(), true);
            AdjustChatSize();
            return null;
        }

        private EventResult HandleEmojiClicked(object eventData)
        {
            // eventData is the emoji caption string, which is passed to the view's input.
            string emojiCaption = (string)eventData;
            m_uiView.SetEmojiTxt(emojiCaption);
            return null;
        }

        private bool HandleOnToggleTeamSize1v1Clicked()
        {
            //check is enough user could be changed to 1v1
            if (m_createMatchService.GetNumBluePlayers() <= 1 && m_createMatchService.GetNumRedPlayers() <= 1)
            {
                m_createMatchService.SetTeamSize(1);

                UpdateMatchCostText(2);

                // switch player if teamSize == 1, old:teamSize > 1
                if (m_createMatchService.GetMembers().GetMembersByTeam(TeamType.Blue) != null
                    && m_createMatchService.GetMembers().GetMembersByTeam(TeamType.Red) != null)
                {
                    int blueCount = m_createMatchService.GetMembers().GetMembersByTeam(TeamType.Blue).Count;
                    int redCount = m_createMatchService.GetMembers().GetMembersByTeam(TeamType.Red).Count;

                    // If the teams are uneven and one holds more than the size allows, the first
                    // non-local member of the larger team is moved into the first free slot of the
                    // smaller one. SwapMember receives the larger team as source and the smaller
                    // team's member count as the destination index.
                    if (blueCount != redCount)
                    {
                        if (blueCount > 1 || redCount > 1)
                        {
                            List<Member> members = blueCount > redCount ? m_createMatchService.GetMembers().GetMembersByTeam(TeamType.Blue) : m_createMatchService.GetMembers().GetMembersByTeam(TeamType.Red);
                            TeamType srcTeam = blueCount > redCount ? TeamType.Red : TeamType.Blue;
                            TeamType destTeam = srcTeam == TeamType.Blue ? TeamType.Red : TeamType.Blue;
                            for(int i = 0 ; i < members.Count ; i++)
                            {
                                if (members[i].id != Services.Get<PlayerManager>().GetLocalPlayerUserID())
                                {
                                    SwapMember(destTeam, srcTeam, i, srcTeam == TeamType.Blue ? blueCount : redCount);
                                    break;
                                }
                            }
                        }
                    }

                    Services.Get<EventManager>().SendEvent(EGameEvents.CreateMatch_MemberChanged, null);
                }

                return true;
            }
            else
            {
                // Maps the current size 1, 2 or 3 to dropdown index 0, 1 or 2; any other size
                // gives 0.
                int teamTypeIndex = 0;
                switch (m_createMatchService.GetTeamSize())
                {
                    case 1: teamTypeIndex = 0; break;
                    case 2: teamTypeIndex = 1; break;
                    case 3: teamTypeIndex = 2; break;
                }

                m_uiView.SetOptionValue(TAG_OPTION_TEAMSIZE, teamTypeIndex);

                PopupManager.Instance.LoadDialoguePopup((p_popup) =>
                {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize("ui.create_match.swap_team_member.title"));
                    p_popup.SetBodyText(LocalizationManager.Localize("ui.create_match.swap_team_member.body"));
                    p_popup.SetButtonCount((int)ButtonFlags.OK);
                });

                return false;
            }
        }

        private bool HandleOnToggleTeamSize2v2Clicked()
        {
            // Same flow as 1v1, with a limit of 2 players per team and the cost for 4 players.
            // Example: Blue 2 and Red 3 is refused, the dropdown snaps back and the dialog opens.
            if (m_createMatchService.GetNumBluePlayers() <= 2 && m_createMatchService.GetNumRedPlayers() <= 2)
            {
                m_createMatchService.SetTeamSize(2);
                UpdateMatchCostText(4);

                // switch player if teamSize == 2
                if (m_createMatchService.GetMembers().GetMembersByTeam(TeamType.Blue) != null
                    && m_createMatchService.GetMembers().GetMembersByTeam(TeamType.Red) != null)
                {
                    int blueCount = m_createMatchService.GetMembers().GetMembersByTeam(TeamType.Blue).Count;
                    int redCount = m_createMatchService.GetMembers().GetMembersByTeam(TeamType.Red).Count;

                    if (blueCount != redCount)
                    {
                        if (blueCount > 2 || redCount > 2)
                        {
                            List<Member> members = blueCount > redCount ? m_createMatchService.GetMembers().GetMembersByTeam(TeamType.Blue) : m_createMatchService.GetMembers().GetMembersByTeam(TeamType.Red);
                            TeamType srcTeam = blueCount > redCount ? TeamType.Red : TeamType.Blue;
                            TeamType destTeam = srcTeam == TeamType.Blue ? TeamType.Red : TeamType.Blue;
                            for (int i = 0; i < members.Count; i++)
                            {
                                if (members[i].id != Services.Get<PlayerManager>().GetLocalPlayerUserID())
                                {
                                    SwapMember(destTeam, srcTeam, i, srcTeam == TeamType.Blue ? blueCount : redCount);
                                    break;
                                }
                            }
                        }
                    }

                    Services.Get<EventManager>().SendEvent(EGameEvents.CreateMatch_MemberChanged, null);
                }

                return true;
            }
            else
            {
                int teamTypeIndex = 0;
                switch (m_createMatchService.GetTeamSize())
                {
                    case 1: teamTypeIndex = 0; break;
                    case 2: teamTypeIndex = 1; break;
                    case 3: teamTypeIndex = 2; break;
                }

                m_uiView.SetOptionValue(TAG_OPTION_TEAMSIZE, teamTypeIndex);

                PopupManager.Instance.LoadDialoguePopup((p_popup) =>
                {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize("ui.create_match.swap_team_member.title"));
                    p_popup.SetBodyText(LocalizationManager.Localize("ui.create_match.swap_team_member.body"));
                    p_popup.SetButtonCount((int)ButtonFlags.OK);
                });

                return false;
            }
        }

        private bool HandleOnToggleTeamSize3v3Clicked()
        {
            // 3v3 has no player-count check and raises no member redraw; the cost is looked up for
            // 6 players.
            m_createMatchService.SetTeamSize(3);

            UpdateMatchCostText(6);


            return true;
        }

        /// <summary>
        /// 輸入 以前的訊息
        /// </summary>
        /// <param name="eventData"></param>
        private EventResult OnSetMessage(object eventData)
        {
            // eventData is a string that is placed into the chat input field.
            string msg = (string)eventData;
            m_uiView.SetChatInputTxt(msg);
            return null;
        }

        /// <summary>
        /// 當 mic 狀態改變
        /// </summary>
        /// <param name="eventData"></param>
        private EventResult OnMicStatusChange(object eventData)
        {
            // eventData must be a boxed bool. True shows the off button while recording, and false
            // restores the on button.
            bool isRecord = (bool)eventData;
            m_uiView.VisibleMicOn(!isRecord);
            m_uiView.VisibleMicOff(isRecord);
            return null;
        }

        /// <summary>
        /// 點下 mic on 錄下開始音效
        /// </summary>
        /// <param name="eventData"></param>
        private EventResult OnMicOnClick(object eventData)
        {
            OnMicOnClicked();
            return null;
        }

        private EventResult OnMicOffClick(object eventData)
        {
            return null;
        }

        private void SwapMember(TeamType srcTeam, TeamType destTeam, int srcIndex, int destIndex)
        {
            // Moves the member at srcIndex of srcTeam into destTeam and, when the slot at
            // destIndex holds a member, moves that member the other way. Member data are read from
            // the view's slots, so the indices refer to the rows as currently drawn. Both ids are
            // uploaded together and a redraw is raised.
            Member src = m_uiView.GetTeamMemberData((int)srcTeam, srcIndex);
            if (src == null)
            {
                RiDebug.LogErrorFormat("can't get src member data team = {0}, index = {1}", srcTeam, srcIndex);
                return;
            }
            Member dest = m_uiView.GetTeamMemberData((int)destTeam, destIndex);
            m_createMatchService.SwapMember(destTeam, src.id);
            if (dest != null)
            {
                m_createMatchService.SwapMember(srcTeam, dest.id);
            }

            // only compare id
            List<long> updateList = new List<long>();
            if (src != null)
            {
                updateList.Add(src.id);
            }
            if (dest != null)
            {
                updateList.Add(dest.id);
            }
            if (updateList.Count > 0)
            {
                m_createMatchService.UploadTeamData(updateList);
            }

            Services.Get<EventManager>().SendEvent(EGameEvents.CreateMatch_MemberChanged, null);
        }

        private EventResult OnDropMember(object eventData)
        {
            // Handles a drag between member slots; eventData carries CreateMatchMemberDropData for
            // both the source and the target. Drops within one team are ignored. Otherwise the
            // dragged member joins the target team and any member in the target slot goes back to
            // the source team, then both ids are uploaded and the teams redrawn.
            GameEventTypes.EventDropData dropData = (GameEventTypes.EventDropData)eventData;

            CreateMatchMemberDropData scrData = (CreateMatchMemberDropData)dropData.ScrData;
            CreateMatchMemberDropData destData = (CreateMatchMemberDropData)dropData.DestData;
            if (scrData.Team == destData.Team)
            {
                return null;
            }

            Member src = m_uiView.GetTeamMemberData((int)scrData.Team, scrData.Index);
            if (src == null)
            {
                RiDebug.LogErrorFormat("can't get src member data team = {0}, index = {1}", scrData.Team, scrData.Index);
                return null;
            }
            Member dest = m_uiView.GetTeamMemberData((int)destData.Team, destData.Index);
            m_createMatchService.SwapMember(destData.Team, src.id);
            if (dest != null)
            {
                m_createMatchService.SwapMember(scrData.Team, dest.id);
            }

            // only compare id
            List<long> updateList = new List<long>();
            if (scrData != null)
            {
                updateList.Add(src.id);
            }
            if (dest != null)
            {
                updateList.Add(dest.id);
            }
            if (updateList.Count > 0)
            {
                m_createMatchService.UploadTeamData(updateList);
            }

            Services.Get<EventManager>().SendEvent(EGameEvents.CreateMatch_MemberChanged, null);

            return null;
        }

		private EventResult OnFacebookLoginClicked(object eventData)
		{
			// Starts the SDK login; OnFacebookLoginSuccess then hides the invite popup's login
			// section when the popup exists.
			ServiceLocator<SDK.FaceBookManager>.Instance.LoginFb();
			return null;
		}

		private EventResult OnFacebookLoginSuccess(object eventData)
		{
			if(m_inviteFriendPopupListView != null)
			{
				m_inviteFriendPopupListView.ShowFacebook(false);
			}
			return null;
		}

        private EventResult OnCloseUI(object eventData)
        {
            // Lets other code close the screen by raising CreateMatch_CloseUI.
            Close();
            return null;
        }

        private EventResult OnGetInviteFriendsListCount(object eventData)
        {
            // Replies to the sender with the invite popup's list count inside the EventResult.
            return new EventResult(true, m_inviteFriendPopupListView.GetListCount());
        }

        private EventResult OnGroupChannelChanged(object eventData)
        {
            CheckAndShowChannelStatus();
            return null;
        }

        private EventResult OnPlayerLeft(object eventData)
        {
            // eventData is the departing user's id, and only the local player's departure closes
            // the screen.
            long userId = (long)eventData;

            // if local player is left, then exit
            if (userId == Services.Get<PlayerManager>().GetLocalPlayerUserID()) { Close(); }
            return null;
        }

        private EventResult OnRemovePlayerClicked(object eventData)
        {
            // The id is kept so the confirm callback knows which player to remove.
            m_prepareRemovePlayerId = (long)eventData;
            m_createMatchService.ShowConfirmRemovePlayer(OnConfirmRemovePlayer, m_prepareRemovePlayerId);
            return null;
        }

        private EventResult OnHudSettingsPressed(object eventData)
        {
            // The owner's HUD presses return null and are not handled here. A non-owner must first
            // confirm leaving the match, and a non-null result is returned. The coin and gold
            // handlers below follow the same rule.
            if (m_createMatchService.IsMatchOwner()) { return null; }

            m_createMatchService.ShowConfirmLeaveDialog(OnLeaveCreateMatchOK);
            return new EventResult(true, null);
        }

        private EventResult OnHudCurrencyCoinPressed(object eventData)
        {
            if (m_createMatchService.IsMatchOwner()) { return null; }

            m_createMatchService.ShowConfirmLeaveDialog(OnLeaveCreateMatchOK);
            return new EventResult(true, null);
        }

        private EventResult OnHudCurrencyGoldPressed(object eventData)
        {
			if (m_createMatchService.IsMatchOwner()) { return null; }

			m_createMatchService.ShowConfirmLeaveDialog(OnLeaveCreateMatchOK);
            return new EventResult(true, null);
        }

        private EventResult OnClickSlideButton(object eventData)
        {
            // Clicks during a slide animation are ignored; otherwise the chat slides in when
            // hidden and out when shown.
            if (!m_uiView.isSliding)
            {
                if (m_uiView.isChatHide)
                {
                    m_uiView.SlideInChat();
                }
                else
                {
                    m_uiView.SlideOutChat();
                }
            }

            return null;
        }

        private EventResult OnAddAIClicked(object eventData)
        {
            // eventData is a team value boxed as an int; values other than Red and Blue add
            // nothing.
            int tag = (int)eventData;
            switch(tag)
            {
                case (int)TeamType.Red:
                    m_createMatchService.AddRedAI();
                    break;
                case (int)TeamType.Blue:
                    m_createMatchService.AddBlueAI();
                    break;
            }

            return null;
        }

        private EventResult OnReadyClicked(object eventData)
        {
            m_createMatchService.SetImReady();
            return null;
        }

        private EventResult OnNotReadyClicked(object eventData)
        {
            m_createMatchService.SetNotReady();
            return null;
        }

        private EventResult OnChangeTeamClicked(object eventData)
        {
            m_createMatchService.SendChangeTeam();
            return null;
        }
    }
}
