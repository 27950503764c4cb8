/*
 * Drives the social screen. It handles tab switching between two pages, notification badges, a
 * player popup with challenge, friend and block buttons, and a forced player-name edit. Preload
 * must run first, because it creates the event listener that the name-edit flow uses. Show
 * refreshes badges and screen title and opens the name editor while the profile still has an
 * automatic display name. Confirming the editor waits for Network_GotProfile, then OnGotProfile
 * runs Show again. Popup buttons carry the selected user id as event data, which
 * OnChallegenClicked casts back to long.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.UI;

using ELNONEX.HTTPRequests;
using static ELNONEX.HTTPRequests.GetProfile;
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;
using ELNONEX.UI.Tasks;

namespace ELNONEX.UI.Views
{
    public class SocialUIView : MonoBehaviour, IView
    {
        [SerializeField] private TabScreen m_tabScreenTemplate;
        [SerializeField] private Transform m_pageAnchor;

        //tag friend
        [SerializeField] private GameObject m_friendNotifIconImage;
        [SerializeField] private Text m_numOfFriendNotification;

        //tag chat
        [SerializeField] private GameObject m_chatNotifIcon;
        [SerializeField] private Text m_textChatNotif;


        //tag match
        [SerializeField] private GameObject m_matchNotifIconImage;

        [Header("PlayerPopup")]
        [SerializeField] private GameObject m_playerPopupPanel;
        [SerializeField] private GameObject m_playerPopupUI;
        [SerializeField] private GameObject m_playerPopupArrow;
        [SerializeField] private RIButtonAction m_buttonChallenge;
        [SerializeField] private RIButtonAction m_buttonAddFriend;
        [SerializeField] private RIButtonAction m_buttonDetails;
        [SerializeField] private RIButtonAction m_buttonBlock;
        [SerializeField] private RIButtonAction m_buttonUnFriend;
        [SerializeField] private RIButtonAction m_buttonUnBlock;

        /// <summary>
        /// Two pages supplied by SetPage: index 0 serves the Chat and Match tabs and index 1 the
        /// Friends tab.
        /// </summary>
        private GameObject[] m_pages = new GameObject[2];
        /// <summary>
        /// Cached popup size; a zero vector means it has not been read yet.
        /// </summary>
        private Vector3 m_playerPopUISize = Vector3.zero;

        private GameEventListener m_gameEventListener = null;
        
        /// <summary>
        /// Creates the event listener that the name-edit flow in Show depends on.
        /// </summary>
        public void Preload(IViewDelegates.OnPreloaded callback = null)
        {
            InitPage();
            if (callback != null)
                callback();
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        public void Destroy()
        {
            // Releases the event listener before destroying the object so no Network_GotProfile
            // handler stays registered.
            if (m_gameEventListener != null)
            {
                m_gameEventListener.Destroy();
                m_gameEventListener = null;
            }

            GameObject.Destroy(gameObject);
        }

        public void OnUpdate(float deltaTime)
        {
        }

        public void TransitionIn(IViewDelegates.TransitionDone callback = null)
        {
            // Full transition in also runs Show to refresh badges and title; the back transitions
            // below only show or hide the transform without Show or Hide.
            MainUiManager.Instance.ShowUI(transform);
            Show();
            if (callback != null)
                callback();
        }

        public void TransitionOut(IViewDelegates.TransitionDone callback = null)
        {
            MainUiManager.Instance.HideUI(transform);
            // Hide closes the player popup.
            Hide();
            if (callback != null)
                callback();
        }

        public void TransitionBackIn(IViewDelegates.TransitionDone callback)
        {
            MainUiManager.Instance.ShowUI(transform);
            if (callback != null)
                callback();
        }

        public void TransitionBackOut(IViewDelegates.TransitionDone callback)
        {
            MainUiManager.Instance.HideUI(transform);
            if (callback != null)
                callback();
        }

        private void InitPage()
        {
            m_gameEventListener = new GameEventListener();
        }

        public void OnTabClicked(int clickIndex)
        {
            OnTab(clickIndex);
        }

        public void Show()
        {
            EventManager evtManager = Services.Get<EventManager>();
            // The wait screen is allowed while the screen shows, and switched off only when the
            // name editor opens instead.
            evtManager.SendEvent(EGameEvents.Network_WaitScreenCanBeShown, true);
            if (Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().autoAppDisplayName)
            {
                ShowEditPlayerNameWindow();
                evtManager.SendEvent(EGameEvents.Network_WaitScreenCanBeShown, false);
            }

            OnFriendRequestListUpdate();
            OnChatNotificationUpdate();

            // The match badge is cleared on each show and set again only by
            // OnMatchNotificationUpdate.
            m_matchNotifIconImage.SetActive(false);

            Services.Get<EventManager>().SendEvent(EGameEvents.MainUI_UpdateSocialIcon, true);

            Services.Get<EventManager>().SendEvent(EGameEvents.UI_ChangeTitle, 171);
            Services.Get<EventManager>().SendEvent(EGameEvents.MainUI_UpdateButton, false);
        }

        public void Hide()
        {
            SetPlayerPopupUI(false);
        }

        public void SetPage(GameObject page, int index)
        {
            m_pages[index] = page;
        }

        public void OnFriendRequestListUpdate()
        {
            if (null != m_friendNotifIconImage)
            {
                // The friend badge shows when there is a pending friend request or at least one
                // private chat.
                bool showNotif = Services.Get<FriendsService>().HasRequest() || Services.Get<ChatManager>().GetPrivateChatCount() > 0;
                m_friendNotifIconImage.SetActive(showNotif);
            }

            // The count is written only while the badge is active; 2 private chats and 1 friend
            // request give "3".
            if (null != m_numOfFriendNotification && null != m_friendNotifIconImage && m_friendNotifIconImage.activeSelf)
            {
                int notifCount = Services.Get<ChatManager>().GetPrivateChatCount();
                notifCount += Services.Get<FriendsService>().NumOfFriendRequest();
                m_numOfFriendNotification.text = notifCount.ToString();
            }
        }

        public void OnFriendSwitchToChatPage()
        {
            // Tab indexes are one below the SocialTabType values, so Chat minus 1 is the Chat
            // tab's index.
            OnTab((int)(SocialTabType.Chat - 1));
        }

        public void OnChatNotificationUpdate() 
        {
            // The chat badge always reads "!", whatever the count.
            m_chatNotifIcon.SetActive(Services.Get<ChatManager>().GetTotalNotifCount() > 0);
            m_textChatNotif.text = "!";
        }

        public void OnMatchNotificationUpdate()
        {
            m_matchNotifIconImage.SetActive(true);
        }

        public void OnTab(int clickIndex)
        {
            m_tabScreenTemplate.OnToggle(clickIndex);

            // The click index is shifted up by one to get the tab type; Chat and Match share page
            // 0, Friends shows page 1, and any other value leaves the pages untouched.
            SocialTabType newTab = (SocialTabType)(clickIndex + 1);
            if (newTab == SocialTabType.Match)
            {
                m_matchNotifIconImage.SetActive(false);
            }

            switch (newTab)
            {
                case SocialTabType.Chat:
                case SocialTabType.Match:
                    {
                        m_pages[0].SetActive(true);
                        m_pages[1].SetActive(false);
                    } break;
                case SocialTabType.Friends:
                    {
                        m_pages[0].SetActive(false);
                        m_pages[1].SetActive(true);
                    } break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A userId of 0, the default, only shows or hides the panel without refreshing its
        /// buttons.
        /// </summary>
        public void SetPlayerPopupUI(bool isShow, long userId = 0)
        {
            m_playerPopupPanel.SetActive(isShow);

            if (userId != 0)
                SetPlayerPopupInfo(userId);
        }

        public void SetPlayerPopUIPos(Vector3 pos, bool isArrowUp)
        {
            // The local position is applied first, then the anchored x is fixed at 600, so only
            // the y of pos is kept.
            m_playerPopupUI.transform.localPosition = pos;

            Vector2 vec = m_playerPopupUI.GetComponent<RectTransform>().anchoredPosition;
            vec.x = 600;
            m_playerPopupUI.GetComponent<RectTransform>().anchoredPosition = vec;

            if (isArrowUp)
            {
                // The arrow is offset from pos by half the popup size plus fixed amounts. For a
                // 400 by 600 popup, the offset is (-4, -35) when pointing up and (-4, -340) when
                // pointing down, and its anchored x is then fixed at 573.
                m_playerPopupArrow.transform.localPosition = pos + new Vector3(-GetPopupUISize().x / 2 + 196, GetPopupUISize().y / 2 - 335);
            }
            else
            {
                m_playerPopupArrow.transform.localPosition = pos + new Vector3(-GetPopupUISize().x / 2 + 196, GetPopupUISize().y / 2 - 640);
            }

            vec = m_playerPopupArrow.GetComponent<RectTransform>().anchoredPosition;
            vec.x = 573;
            m_playerPopupArrow.GetComponent<RectTransform>().anchoredPosition = vec;
        }

        public void OnChallegenClicked(object data)
        {
            long userID = (long)data;

            LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer();
            ProfileDataRoot player = Services.Get<PlayerManager>().GetProfile(userID);

            // If the cost for a team count of 6 in hard currency brings up the not-enough-currency
            // dialog, the challenge stops here.
            if (PopupManager.Instance.NeedToShowNotEnoughCurrencyDialog(Services.Get<MainGameDataManager>().m_GroupMatchCostData.GetDataByTeamNum(6).cost, "hard_currency"))
            {
                return;
            }

            // For a player in another matchmaking region, a two-button confirmation is shown, and
            // only its right button goes on to issue the challenge.
            if (localPlayer.GetProfile().data.matchmaking_region != player.data.matchmaking_region)
            {
                PopupManager.Instance.LoadDialoguePopup(delegate(DialoguePopup p_popup)
                {
                    p_popup.transform.SetAsLastSibling();//set the dialog popup at the very top
                    p_popup.SetTitleText(LocalizationManager.Localize(141));
                    p_popup.SetBodyText(LocalizationManager.Localize(142));
                    p_popup.SetButtonCount(2);
                    p_popup.SetLeftButtonText(LocalizationManager.Localize(139));
                    p_popup.SetRightButtonCallback
                        (
                        delegate() 
                            {
                                ExecuteButtonPlayClick(userID); 
                            }
                        );
                });
            }
            else
            {
                ExecuteButtonPlayClick(userID);
            }
        }

        public Vector3 GetPopupUISize()
        {
            // The size is read once from the popup's sizeDelta and cached; a zero-size rect is
            // read again on every call.
            if (m_playerPopUISize == Vector3.zero)
                m_playerPopUISize = m_playerPopupUI.GetComponent<RectTransform>().sizeDelta;

            return m_playerPopUISize;
        }

        public Transform GetPageAnchor()
        {
            return m_pageAnchor;
        }

        void SetPlayerPopupInfo(long userID)
        {
            // Every popup button carries the same user id, so its handler knows which player was
            // picked.
            m_buttonChallenge.EventData = userID;
            m_buttonAddFriend.EventData = userID;
            m_buttonDetails.EventData = userID;
            m_buttonBlock.EventData = userID;
            m_buttonUnFriend.EventData = userID;
            m_buttonUnBlock.EventData = userID;


            List<long> friendIds = Services.Get<FriendsService>().GetFriendIds();

            // Unfriend and add friend are mutually exclusive, as are unblock and block; a null
            // list counts as not containing the user.
            if (friendIds != null && friendIds.Contains(userID))
            {
                m_buttonUnFriend.gameObject.SetActive(true);
                m_buttonAddFriend.gameObject.SetActive(false);
            }
            else
            {
                m_buttonUnFriend.gameObject.SetActive(false);
                m_buttonAddFriend.gameObject.SetActive(true);
            }

            List<long> blockList = Services.Get<ChatManager>().GetMutedUserList();
            if (blockList != null && blockList.Contains(userID))
            {
                m_buttonUnBlock.gameObject.SetActive(true);
                m_buttonBlock.gameObject.SetActive(false);
            }
            else
            {
                m_buttonUnBlock.gameObject.SetActive(false);
                m_buttonBlock.gameObject.SetActive(true);
            }

            OnlineStatusChecker.UserStatus status = Services.Get<OnlineStatusChecker>().GetUserStatus(userID);
            bool allowChallenge = Services.Get<OnlineStatusChecker>().GetUserAllowChallenge(userID);

            // Challenge is enabled only for an online user who allows challenges.
            if (status == OnlineStatusChecker.UserStatus.Online)
            {
                m_buttonChallenge.GetComponent<Button>().interactable = allowChallenge;
            }
            else
            {
                m_buttonChallenge.GetComponent<Button>().interactable = false;
            }

        }

        void ExecuteButtonPlayClick(long userID)
        {
            
            // Inside a match room this sends ClickKick with the user id; otherwise it shows the
            // loading icon and sends a challenge to that player.
            if (Services.Get<CreateMatchService>().IsInMatchRoom())
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.ClickKick, userID);
            }
            else
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.MainUI_UpdateLoadingIcon, true);
                Services.Get<CreateMatchService>().ChallengePlayer(userID);
            }
            
        }

        void ShowEditPlayerNameWindow()
        {
            PopupManager.Instance.LoadFromResThenShowWindowAsync<EditPlayerNameUI>
            (
                "Assets/Bundles/UIPrefabs/EditPlayerNameUI.prefab",
                delegate(EditPlayerNameUI p_popup) 
                {
                    p_popup.OnOkClickedCallback = delegate() 
                    {
                        MainUiManager.Instance.ShowLoadingWindow(delegate() 
                        {
                            // The handler is registered only if not already listening, so repeated
                            // confirmations do not add duplicate handlers.
                            if (!m_gameEventListener.isListeningForEvent(EGameEvents.Network_GotProfile))
                            {
                                m_gameEventListener.ListenForEvent(EGameEvents.Network_GotProfile, OnGotProfile);
                            }
                        });
                    };
                },
                "ui_editplayername"
            );
        }

        /// <summary>
        /// Closes the loading window, stops listening so the handler runs once per confirmation,
        /// and re-runs Show to apply the new profile.
        /// </summary>
        EventResult OnGotProfile(object evtData)
        {
            MainUiManager.Instance.HideLoadingWindow();
            m_gameEventListener.StopListeningForEvent(EGameEvents.Network_GotProfile);
            Show();

            return null;
        }
    }
}
