/*
 * Drives a chat window that shows one channel at a time: a public live channel, or group channels
 * created, edited and joined through Sendbird. Awake looks up child objects and subscribes to game
 * events, and each handler either changes the view or calls SendbirdChat and the chat services.
 * All visible rows are pooled ChatMessageUI objects kept in m_chatUIList. The same rows serve for
 * chat messages and for the tickable player rows of the create, edit and invite screens. New rows
 * are stacked downward from m_nextMessageY with 10 units of spacing, and the scroll content height
 * is kept in step through AddViewHeight. m_curChannelId records the shown channel or pseudo-tab,
 * and ChangeChannel uses it to skip reloading a channel that is already shown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using TMPro;
using ELNONEX.Utils;
using ELNONEX.Common;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using static ELNONEX.HTTPRequests.GetFriends;
using ELNONEX.Service;
using ELNONEX.Challenge;
using ELNONEX.Pool;
using ELNONEX.SDK;


namespace ELNONEX.UI
{
    public class ChatUI : ChatBaseUI
    {
        [SerializeField]
        private ChatEmojiBox m_emojiBox;
        [SerializeField]
        private ChatStickerBox m_stickerBox;
        [SerializeField]
        private ChatChannelTabsRootUI m_channelTabsRootUI;
        [SerializeField]
        private GameObject m_inputFieldGameObj;
        [SerializeField]
        private GameObject m_maskGameObj;
        [SerializeField]
        private GameObject m_publicChannelMaskAnchor;
        [SerializeField]
        private GameObject m_groupChannelMaskAnchor;
        [SerializeField]
        private GameObject m_groupChannelContentRoot;
        [SerializeField]
        private newInputField m_chatInput;
        [SerializeField]
        private Text m_chatMessage;
        [SerializeField]
        private Scrollbar m_scrollbar;
        [SerializeField]
        private ChatUIEmojiList m_emojiList;
        [SerializeField]
        private Toggle m_allowChallengeToggleRoot;
        [SerializeField]
        private Transform m_allowChallengeTab;
        [SerializeField]
        private Image m_allowChallengeTabImage;
        [SerializeField]
        private TextMeshProUGUI m_allowChallengeToggleText;
        [SerializeField]
        private GameObject m_challengeFTUE;

        [SerializeField]
        private GameObject _micOnButton;

        [SerializeField]
        private GameObject _micOffButton;

        /// <summary>
        /// Created in Awake and kept until OnDestroy. The incoming-message and delete-row
        /// subscriptions are added in OnEnable and removed in OnDisable; every other subscription
        /// lasts for the whole lifetime.
        /// </summary>
        private ELNONEX.Event.GameEventListener m_eventListener;

        private InputField m_inputField;

        /// <summary>
        /// Static, so it is shared by every ChatUI instance. While an OnEnable call is running, a
        /// nested OnEnable on any instance returns at once.
        /// </summary>
        private static bool isTryingToEnable = false;

        /// <summary>
        /// The tab id of the "+" tab. HandleChannelTabClicked compares the lowercased clicked id
        /// with it, so it has to stay lowercase.
        /// </summary>
        private const string CHANNEL_NEW_GROUP = "new teams";
        public const string CHANNEL_NEW_GROUP_DEFAULT_NAME = "team";
        /// <summary>
        /// The edit and invite values are pseudo channel ids. They are stored in m_curChannelId
        /// while the member or friend list is shown.
        /// </summary>
        private const string CHANNEL_EDIT = "edit";
        private const string CHANNEL_INVITE = "invite";

        /// <summary>
        /// The rows on screen, in display order from top to bottom. Positions, deletion, ticking
        /// and time-ago refresh all walk this list, so it has to match the pooled objects under the
        /// messages root.
        /// </summary>
        private List<ChatMessageUI> m_chatUIList = new List<ChatMessageUI>();
        /// <summary>
        /// User ids ticked on the create-group screen. Ticking adds an id and unticking removes one
        /// occurrence. The list is cleared whenever a player list is shown.
        /// </summary>
        private List<string> m_selectedUserIds = new List<string>();

        private string m_curChannelId = string.Empty;
        /// <summary>
        /// Set by HandleReportClicked and read later by SendReportToServer when the confirm button
        /// of the dialog is pressed.
        /// </summary>
        private long currentReportMessageID;
        /// <summary>
        /// The next id for messages made locally, counting down -1, -2, ... so that each one is
        /// distinct. Without that, AddMessage's duplicate-id check would drop them.
        /// </summary>
        private long m_nextLocalMessageId = -1;

        /// <summary>
        /// When true, the row list holds player rows instead of messages, and HandleMsgReceived
        /// ignores incoming chat.
        /// </summary>
        private bool m_showingPlayerList = false;
        /// <summary>
        /// The realtimeSinceStartup of the last time-ago refresh. UpdateTimeAgo compares against it
        /// to refresh once per 60 seconds.
        /// </summary>
        private float m_lastTimeCalcTimeAgo;

        private GroupChannelContentUI m_groupChannelContentUI = null;

        [SerializeField]
        private ScBtnEffect m_sendBtnEffect;
        [SerializeField]
        private ScBtnEffect m_emojiBtnEffect;

        /// <summary>
        /// The single row currently expanded. HandleMessageItemExpand collapses the previous one
        /// when another row expands, and AddViewHeight re-shows its nudge dropdown after the layout
        /// changes.
        /// </summary>
        private ChatMessageUI _nowExpandChatMessageUI = null;

		/// <summary>
		/// Set in Start. DisplayChallengeFTUE and HasChatUIStarted check it.
		/// </summary>
		private bool m_started;

		private GameObject m_thisGameObject;

        /// <summary>
        /// Lowered only while SetInitStatusOfAllowChallengeToggle sets the toggle from the profile,
        /// so that no first-time challenge dialog appears for that change.
        /// </summary>
        private bool m_needToShowFTUEChallengePopup = true;

        private List<GameEventTypes.ChatMessage> m_queueMsg = new List<GameEventTypes.ChatMessage>();

        /// <summary>
        /// Resolves the child objects by path and sets up the row pool under Messages/Root. It
        /// wires the buttons and subscribes to the game events that last for the object's life. The
        /// scroll rect, message containers and pool are inherited fields, so they have to be filled
        /// before any handler runs.
        /// </summary>
        private void Awake()
        {

            m_inputField = GameObjectUtils.GetChildComponentByPath<InputField>(gameObject, "Bottom/InputField");

            m_scrollRect = GameObjectUtils.GetChildComponentByPath<ScrollRect>(gameObject, "MessageMask");
            m_messages = GameObjectUtils.FindChildByPath(gameObject, "Messages");
            m_messagesRoot = GameObjectUtils.FindChildByPath(gameObject, "Messages/Root");
            m_inactivedMessagesRoot = GameObjectUtils.FindChildByPath(gameObject, "Messages/InactivedRoot");
            m_messagesViewSizeHelper = m_messages.GetComponent<MessagesViewSizeHelper>();
            m_chatMsgGameObjPool = new ChatMessageGameObjPool(m_messagesRoot, "ChatMessage.prefab", 1);


            UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "ButtonSend")).onClick = OnSendClicked;
            UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "ButtonSticker")).onClick = OnStickerClicked;
            UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "ButtonEmoji")).onClick = OnEmojiBoxClicked;

            UIEventListener.Get(_micOnButton).onClick = OnMicOnClicked;

            // The mic starts in the not-recording state. OnMicStatusChange and the mic handlers
            // swap the two buttons later.
            _micOffButton.SetActive(false);

            m_eventListener = new GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.MessagingSys_OnSendClicked, HandleSendClicked);
            m_eventListener.ListenForEvent(EGameEvents.Chat_MessageExpanded, HandleMessageExpanded);
            m_eventListener.ListenForEvent(EGameEvents.Chat_OnReplyClicked, HandleReplyClicked);
            m_eventListener.ListenForEvent(EGameEvents.Chat_OnReportClicked, HandleReportClicked);
            m_eventListener.ListenForEvent(EGameEvents.Chat_OnMuteClicked, HandleMuteClicked);
            m_eventListener.ListenForEvent(EGameEvents.Chat_OnEmojiClicked, HandleEmojiClicked);
            m_eventListener.ListenForEvent(EGameEvents.ChatChannel_TabClicked, HandleChannelTabClicked);
            m_eventListener.ListenForEvent(EGameEvents.ChatChannel_PlayerListItemValueChanged, HandlePlayerListItemValueChanged);
            m_eventListener.ListenForEvent(EGameEvents.ChatChannel_CreateGroupClicked, HandleGroupChannelCreateGroupClicked);
            m_eventListener.ListenForEvent(EGameEvents.ChatChannel_ConfirmInviteClicked, HandleGroupChannelConfirmInviteClicked);
            m_eventListener.ListenForEvent(EGameEvents.ChatChannel_ConfirmKickOutClicked, HandleGroupChannelConfirmKickOutClicked);
            m_eventListener.ListenForEvent(EGameEvents.ChatChannel_EditClicked, HandleGroupChannelEditClicked);
            m_eventListener.ListenForEvent(EGameEvents.ChatChannel_LeaveClicked, HandleGroupChannelLeaveClicked);
            m_eventListener.ListenForEvent(EGameEvents.ChatChannel_DeleteClicked, HandleGroupChannelDeleteClicked);
            m_eventListener.ListenForEvent(EGameEvents.ChatChannel_BackClicked, HandleGroupChannelBackClicked);
            m_eventListener.ListenForEvent(EGameEvents.ChatChannel_InviteClicked, HandleGroupChannelInviteClicked);
            m_eventListener.ListenForEvent(EGameEvents.ChatChannel_NewChannelJoined, HandleNewChannelJoined);
            m_eventListener.ListenForEvent(EGameEvents.ChatChannel_MemberJoined, HandleGroupChannelMemberJoined);
            m_eventListener.ListenForEvent(EGameEvents.ChatChannel_MemberLeft, HandleGroupChannelMemberLeft);
            m_eventListener.ListenForEvent(EGameEvents.ChatChannel_ChannelNameChanged, HandleChannelNameChanged);
            m_eventListener.ListenForEvent(EGameEvents.ChatChannel_KickedOutUsersChanged, HandleKickedOutUsersChanged);
            m_eventListener.ListenForEvent(EGameEvents.ChatChannel_ChannelDeleted, HandleChannelDeleted);
			m_eventListener.ListenForEvent(EGameEvents.Chat_HasStarted, HasChatUIStarted);
            m_eventListener.ListenForEvent(EGameEvents.Chat_MessageItemExpand,HandleMessageItemExpand);
            m_eventListener.ListenForEvent(EGameEvents.ChatChannel_CopyURL, OnCopyUrl);
            m_eventListener.ListenForEvent(EGameEvents.Challenge_QuickFriendsMatch, OnChallengeQuickFriendsMatch);
            m_eventListener.ListenForEvent(EGameEvents.Challenge_QuickFriendsMatchFull, OnChallengeQuickFriendsMatchFull);
            m_eventListener.ListenForEvent(EGameEvents.Chat_SetMessage, OnSetMessage);
            m_eventListener.ListenForEvent(EGameEvents.MainGame_MicRecordStatusChanged, OnMicStatusChange);
            m_eventListener.ListenForEvent(EGameEvents.Chat_ProfileImageLongPressed, OnProfileImageLongPressed);
            m_eventListener.ListenForEvent(EGameEvents.Network_SocialLinkSuccess, OnLoginFacebookSuccess);

            m_eventListener.ListenForEvent(EGameEvents.ChatChannel_ShowMessageGo, OnShowMessageGo);
            m_chatUIList.Clear();
            // The group channel panel is created once and reused. SetupMaskAnchor shows or hides
            // it for each channel type.
            m_groupChannelContentUI = CreateGroupChannelContentUI();
			m_thisGameObject = gameObject;
        }

        private void Start()
        {
			m_started = true;
            // Start sets m_started before this call, because DisplayChallengeFTUE returns early
            // until Start has run.
            DisplayChallengeFTUE();
        }

        /// <summary>
        /// Rebuilds the tabs every time the window is shown. m_curChannelId is reset to empty
        /// first, so ChangeChannel cannot skip the public channel as "already shown" and its
        /// messages are always reloaded. The emoji list and the challenge toggle are set up even
        /// when Sendbird is not connected; only the channel load and the enter-chat event depend on
        /// the connection.
        /// </summary>
        private void OnEnable()
        {
            if(isTryingToEnable)
            {
                return;
            }

            isTryingToEnable = true;
            // These two subscriptions exist only while the window is enabled. Received messages
            // and row deletions are therefore not applied to a hidden window.
            m_eventListener.ListenForEvent(EGameEvents.Chat_ReceviedDisplayMessage, HandleMsgReceived);
            m_eventListener.ListenForEvent(EGameEvents.Chat_DeleteChatMessageUI, HandleDeleteChatMessageUI);
            ClearChannelTabs();
            CreateChannelTabs();
            m_curChannelId = string.Empty;
            if (SendbirdChat.IsConnected)
            {
                HandleChannelTabClicked(SendbirdChat.GetPublicChannel().Url);
                ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Chat_PlayerRequestEnterChat);
            }

            m_emojiList.CreateEmoji();

            SetInitStatusOfAllowChallengeToggle();
            isTryingToEnable = false;
        }

	    private void OnDisable()
	    {
            if (m_eventListener != null)
            {
                m_eventListener.StopListeningForEvent(EGameEvents.Chat_DeleteChatMessageUI);
                m_eventListener.StopListeningForEvent(EGameEvents.Chat_ReceviedDisplayMessage);
            }
        }
        
        /// <summary>
        /// Passes false, so rows refresh their time-ago text at most once a minute. AddMessage
        /// forces a refresh when it runs.
        /// </summary>
        private void Update()
        {
            UpdateTimeAgo(false);
        }

        private void OnDestroy()
        {
            if (m_eventListener != null)
            {
                m_eventListener.Destroy();
                m_eventListener = null;
            }
        }

        /// <summary>
        /// Returns every row to the pool before the base class clears its own state. It also drops
        /// the expanded-row reference, which would otherwise point at a recycled object.
        /// </summary>
        protected override void ClearMessages()
        {
            _nowExpandChatMessageUI = null;

            for (int i = 0; i < m_chatUIList.Count; i++)
            {
                m_chatMsgGameObjPool.Recovery(m_chatUIList[i].gameObject);
            }

            m_chatUIList.Clear();

            base.ClearMessages();
        }

        /// <summary>
        /// Places a row at m_nextMessageY and moves that cursor down by the row height plus 10
        /// units of spacing. The content grows by the same amount. For example, a row 80 high at y
        /// = -200 leaves the next row at y = -290, and the view grows by 90. The background size is
        /// computed before GetHeight is read, because the height depends on it.
        /// </summary>
        private void AddChatMessageUI(ChatMessageUI chatMessageUI)
        {
            if (chatMessageUI != null && m_messagesRoot != null)
            {
                chatMessageUI.CalcAndSetBackgroundSize();

                // Position update
                Vector2 pos = Vector2.zero;
                pos = chatMessageUI.gameObject.GetComponent<RectTransform>().anchoredPosition;
                pos.y = m_nextMessageY;
                chatMessageUI.gameObject.GetComponent<RectTransform>().anchoredPosition = pos;
                m_chatUIList.Add(chatMessageUI);

                float chatItemHeight = 0;
                float height = 0;
                height = chatMessageUI.GetHeight();
                chatItemHeight += height;
                chatItemHeight += 10;

                m_nextMessageY -= chatItemHeight;

                AddViewHeight(chatItemHeight);
            }
        }

        /// <summary>
        /// Adds a tickable row for a user on the create, edit or invite screens, using the same
        /// pool as chat messages. userId has to be a decimal 64-bit integer, or Int64.Parse throws
        /// when the user is subscribed for online status.
        /// </summary>
        private void AddPlayerListItem(string userId, string displayName, bool isTicked = false)
        {

            GameObject gameObject = m_chatMsgGameObjPool.GetObject();

            if (gameObject == null)
            {
                RiDebug.LogError("Create chat message game object from pool failed!");
                return;
            }

            if (gameObject != null)
            {
                ChatMessageUI chatMessageUI = gameObject.GetComponent<ChatMessageUI>();
                if (chatMessageUI != null)
                {
                    chatMessageUI.SetupUI(ChatMessageUI.MessageType.PlayerListItem, new ChatMessageUI.PlayerListItemData() { userId = userId, displayName = displayName }, isTicked);
                    AddChatMessageUI(chatMessageUI);
                }

                Services.Get<OnlineStatusChecker>().SubscribeToUser(System.Int64.Parse(userId));
            }
        }

        /// <summary>
        /// Shows one chat message as a row. The time-ago texts are refreshed first. A message whose
        /// id is already shown is dropped. Rich-format messages and messages that are only a
        /// bracketed challenge id produce no row; a challenge id is forwarded as a group-match
        /// notification instead. The row is then taken from the pool, sized, set up and appended.
        /// </summary>
        protected override void AddMessage(GameEventTypes.ChatMessage data)
        {

            UpdateTimeAgo(true);
            if (m_messagesRoot != null)
            {
                for (int i = 0; i < m_chatUIList.Count; i++)
                {
                    if (m_chatUIList[i].srcMessageData != null)
                    {
                        if (m_chatUIList[i].srcMessageData.id == data.messegeID)
                        {
                            return;
                        }
                    }
                }

                string nickname = data.playerName;
                string msg = data.message;

                
                if (ChatManager.IsRichMsgFormat(msg))
                {
                    msg = string.Empty;
                }

                // For example, a message "[42]" yields 42. The event is sent and no row is made.
                // "[abc]" yields 0 and goes on to be shown.
                long challengeIdFromMessage = GetGroupMatchChallengeID(data.message);
                if (challengeIdFromMessage != 0)
                {
                    Services.Get<EventManager>().SendEvent(EGameEvents.Chat_ForceNotifyGroupMatchMessageReceived, challengeIdFromMessage);
                    msg = string.Empty;
                    return;
                }

                if (msg == string.Empty)
                {
                    return;
                }

               
                GameObject gameObject = m_chatMsgGameObjPool.GetObject();
                if (gameObject == null)
                {
                    RiDebug.LogError("Create chat message game object from pool failed!");
                    return;
                }

                // CorrectSize runs on the recycled object before SetupUI fills it.
                ChatMessageSizeHelper messageSizeHelper = gameObject.GetComponent<ChatMessageSizeHelper>();

                if (null != messageSizeHelper)
                {
                    messageSizeHelper.CorrectSize();
                }

                ChatMessageUI chatMessageUI = gameObject.GetComponent<ChatMessageUI>();
                if (data.challengeId != 0)
                {
                    chatMessageUI.SetChallengeID(data.challengeId);
                }
                
                if (gameObject != null && chatMessageUI != null)
                {
                    chatMessageUI.SetupUI(ChatMessageUI.MessageType.Message, new ChatMessageUI.MessageData() { userId = data.userId, id = data.messegeID, channel = data.channelName, title = nickname, msg = msg, time = data.createdTime }, false);
                    AddChatMessageUI(chatMessageUI);
                    bool onlined = Services.Get<OnlineStatusChecker>().SubscribeToUser(data.userId);
                }
            }
            
        }



        /// <summary>
        /// Clicks are ignored while the send or emoji button effect is still playing. The send
        /// itself runs in the callback registered before the effect starts. The text sent is
        /// m_chatMessage, the rendered preview built by HandleMessageChange, so its emoji tags are
        /// already converted. The message goes out through the MessagingSys_OnSendClicked event,
        /// which this class handles in HandleSendClicked.
        /// </summary>
        private void OnSendClicked()
        {
            if (!m_sendBtnEffect.m_IsShowing && !m_emojiBtnEffect.m_IsShowing)
            {
                ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_CLICK);
                m_sendBtnEffect.RegisterCb(() =>
                {
                    if (m_chatMessage.text == string.Empty)
                    {
                        return;
                    }
                    Services.Get<AnalyticsManager>().OnChatSend();
                    Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.MessagingSys_OnSendClicked, m_chatMessage.text);
                    m_inputField.text = string.Empty;

                    m_emojiBox.Hide(SendbirdChat.GetCurChannel().IsGroupChannel());
                    m_stickerBox.Hide();
                });
                m_sendBtnEffect.ShowEffect();
            }
        }

        private void OnStickerClicked()
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_CLICK);
        }

        private EventResult OnSetMessage(object data)
        {
            string msg = (string)data;
            m_chatInput.text = msg;
            return null;
        }

        /// <summary>
        /// The payload has to be a bool. The mic-on button shows when not recording and the mic-off
        /// button shows while recording.
        /// </summary>
        private EventResult OnMicStatusChange(object data)
        {
            bool isRecording = (bool)data;
            _micOnButton.SetActive(!isRecording);
            _micOffButton.SetActive(isRecording);
            return null;
        }

        private EventResult OnProfileImageLongPressed(object data)
        {
            long userId = (long)data;
            if (userId != Services.Get<PlayerManager>().GetLocalPlayerUserID())
            {
                string name = Services.Get<PlayerManager>().GetUserName(userId);
                if (!string.IsNullOrEmpty(name))
                {
                    HandleReplyClicked(name);
                }
            }
            return null;
        }

        private void OnMicOnClicked()
        {
            _micOnButton.SetActive(false);
            _micOffButton.SetActive(true);
            Services.Get<EventManager>().SendEvent(EGameEvents.Send_PlayerStartSpeaking);
        }

        private void OnMicOnReleased()
        {
            _micOnButton.SetActive(true);
            _micOffButton.SetActive(false);
            Services.Get<EventManager>().SendEvent(EGameEvents.Send_PlayerStopSpeaking);
        }

        private void OnMicOnPressed()
        {
            _micOnButton.SetActive(false);
            _micOffButton.SetActive(true);
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_OnMicPressed);
        }

        /// <summary>
        /// Toggles the emoji box after the button effect has played, under the same effect lock as
        /// OnSendClicked. A visible sticker box is hidden before the emoji box opens, so at most
        /// one of them is open.
        /// </summary>
        private void OnEmojiBoxClicked()
        {
            if (!m_emojiBtnEffect.m_IsShowing && !m_sendBtnEffect.m_IsShowing)
            {
                ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_CLICK);
                m_emojiBtnEffect.RegisterCb(() =>
                {
                    if (m_emojiBox.IsShow)
                    {
                        m_emojiBox.Hide(SendbirdChat.GetCurChannel().IsGroupChannel());
                    }
                    else
                    {
                        if (m_stickerBox.IsShow)
                        {
                            m_stickerBox.Hide();
                        }
                        m_emojiBox.Show(SendbirdChat.GetCurChannel().IsGroupChannel());
                    }
                });
                m_emojiBtnEffect.ShowEffect();
            }



        }

        // Close button clicked
        public void OnCloseClick()
        {
            ManagerComponent<PopupManager>.Instance.CloseWindow(this.gameObject);
        }

        /// <summary>
        /// Sets the toggle from the profile's AreChallengesEnabled. The FTUE flag is lowered around
        /// the isOn assignment, so that an OnAllowChallengeToggle run caused by that assignment
        /// shows no first-time dialog. Nothing happens if there is no local player yet.
        /// </summary>
        private void SetInitStatusOfAllowChallengeToggle()
        {
			LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer(false);
			if (localPlayer != null)
			{
				bool allowChallenge = localPlayer.GetProfile().data.AreChallengesEnabled;
                m_needToShowFTUEChallengePopup = false; 
				m_allowChallengeToggleRoot.isOn = allowChallenge;
				EnableAllowChallengeToggle(allowChallenge);
                m_needToShowFTUEChallengePopup = true;
			}
        }

        /// <summary>
        /// Moves the knob to x = 0 when enabled or x = -130 when disabled, keeping y and z. It sets
        /// the tint and label to match and then shows or hides the challenge UI on the local
        /// player's own rows.
        /// </summary>
        private void EnableAllowChallengeToggle(bool p_enable)
        {
            if (p_enable)
            {
                m_allowChallengeTabImage.color = Color.white;
                m_allowChallengeTab.localPosition = new Vector3(0, m_allowChallengeTab.transform.localPosition.y, m_allowChallengeTab.transform.localPosition.z);
                m_allowChallengeToggleText.text = LocalizationManager.Localize(198);
            }
            else
            {
                m_allowChallengeTabImage.color = Color.gray;
                m_allowChallengeTab.localPosition = new Vector3(-130, m_allowChallengeTab.transform.localPosition.y, m_allowChallengeTab.transform.localPosition.z);
                m_allowChallengeToggleText.text = LocalizationManager.Localize(199);
            }

            //hide self challenge button
            UpdateSelfChallengeUI(p_enable);
        }

        /// <summary>
        /// Only rows whose userID equals the local player's id are changed.
        /// </summary>
        private void UpdateSelfChallengeUI(bool show)
        {
            for (int i = 0; i < m_chatUIList.Count; i++)
            {
                if (m_chatUIList[i].userID == Services.Get<PlayerManager>().GetLocalPlayer(false).UserId)
                {
                    m_chatUIList[i].SetChallengeUI(show);
                }
            }
        }

        /// <summary>
        /// Sends the new setting to ChallengeManager and updates the visuals. The first time each
        /// state is chosen, it shows an explanation dialog. The seen flag is stored before the
        /// dialog opens, so the dialog appears only once per state.
        /// </summary>
        public void OnAllowChallengeToggle(Toggle p_toggle)
        {
            Services.Get<ChallengeManager>().AllowToBeChallenged(p_toggle.isOn);
			LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer(false);

			if (p_toggle.isOn)
			{
				EnableAllowChallengeToggle(true);

				if (!localPlayer.GetProfile().data.client__seenChallengesActiveMsg && m_needToShowFTUEChallengePopup)
				{
					localPlayer.SetSeenChallengesActiveMsg();

                    ManagerComponent<PopupManager>.Instance.LoadDialogBox(delegate (DialogueBoxUI p_popup) 
                     {
                         p_popup.SetTitle(LocalizationManager.Localize(104));
						 p_popup.SetBodyText(LocalizationManager.Localize(105));
						 p_popup.SetBtnText(LocalizationManager.Localize(16));
						 p_popup.transform.SetAsLastSibling();
                     }, true);

                   

				}
			}
			else
			{
				EnableAllowChallengeToggle(false);

				if (!localPlayer.GetProfile().data.client__seenChallengesInactiveMsg && m_needToShowFTUEChallengePopup)
				{
					localPlayer.SetSeenChallengesInactiveMsg();

                   
                    ManagerComponent<PopupManager>.Instance.LoadDialogBox(delegate (DialogueBoxUI p_popup) 
                     {
                         p_popup.SetTitle(LocalizationManager.Localize(106));
						 p_popup.SetBodyText(LocalizationManager.Localize(107));
						 p_popup.SetBtnText(LocalizationManager.Localize(16));
						 p_popup.transform.SetAsLastSibling();
                     }, true);
				}
			}
        }

        /// <summary>
        /// Ignored while a player list is shown. A message for the current channel is added, and
        /// the view follows it only if it was already scrolled to the bottom. A message for another
        /// channel is not shown, but a bracketed challenge id in it is still forwarded.
        /// </summary>
        private EventResult HandleMsgReceived(object eventData)
        {
            if (!m_showingPlayerList)
            {
                GameEventTypes.ChatMessage message = (GameEventTypes.ChatMessage)eventData;
                if (message.channelName.Equals(SendbirdChat.GetCurChannel().Url))
                {

                    AddMessage(message);
                    
                    if (IsScrollBarAtBottom())
                    {
                        ScrollToBottom();
                    }
                    else
                    {
                        // to make the chat lsit not scroll while the player(who is the receiver) doesn't want to be moved
                        RectTransform rt = m_messages.GetComponent<RectTransform>();
                        float posYBeforeAddMessage = rt.sizeDelta.y;
                        float posYDiff = rt.sizeDelta.y - posYBeforeAddMessage;
                        Vector2 pos2 = rt.anchoredPosition;
                        pos2.y -= posYDiff;
                        rt.anchoredPosition = pos2;
                    }
                    
                }
                else
                {
                    long challengeIdFromMessage = GetGroupMatchChallengeID(message.message);
                    if (challengeIdFromMessage != 0)
                    {
                        Services.Get<EventManager>().SendEvent(EGameEvents.Chat_ForceNotifyGroupMatchMessageReceived, challengeIdFromMessage);
                    }
                }

            }

            return null;
        }

        /// <summary>
        /// Builds the outgoing message with the local player's name, or "Guest_NoName" when the
        /// name is empty. Open channels go through the Chat_PlayerSent event under channel "Live".
        /// Group channels are sent straight to SendbirdChat with the current channel URL.
        /// </summary>
        private EventResult HandleSendClicked(object eventData)
        {
            string nicknameEvelope = Services.Get<PlayerManager>().GetLocalPlayer(false).Name;
            if (nicknameEvelope == null || nicknameEvelope == string.Empty)
            {
                nicknameEvelope = "Guest_NoName";
            }

            if (SendbirdChat.GetCurChannel().IsOpenChannel())
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.Chat_PlayerSent, new GameEventTypes.ChatMessage() { channelName = "Live", playerName = nicknameEvelope, message = (string)eventData, createdTime = Timer.EpocTime() });
            }
            else
            {
                SendbirdChat.SendGroupMessage(new GameEventTypes.ChatMessage() { channelName = SendbirdChat.GetCurChannel().Url, playerName = nicknameEvelope, message = (string)eventData, createdTime = Timer.EpocTime() });
            }

            return null;
        }

        /// <summary>
        /// Moves every row after the resized message by changedHeight, so the rows below it keep
        /// their spacing. The content height and the next-row cursor change by the same amount. For
        /// example, if the third row grows by 50, rows four onward move down 50 and the next new
        /// row lands 50 lower. Only growth triggers the check that keeps the message inside the
        /// mask.
        /// </summary>
        private EventResult HandleMessageExpanded(object eventData)
        {
            GameEventTypes.ChatMessageHeightChanged details = (GameEventTypes.ChatMessageHeightChanged)eventData;
            bool afterExpandedMessage = false;
            RectTransform rt;

            long idExpandedMessege = details.messageId;
            int count = m_chatUIList.Count;
            for (int i = 0; i < count; i++)
            {
                if (afterExpandedMessage)
                {
					rt = m_chatUIList[i].GetComponent<RectTransform>();
                    if (null != rt)
                    {
                        rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, rt.anchoredPosition.y - details.changedHeight);
                    }
                }

                if (!afterExpandedMessage && idExpandedMessege == m_chatUIList[i].GetMessageId())
                {
                    afterExpandedMessage = true;
                }
            }
            AddViewHeight(details.changedHeight);
            m_nextMessageY -= details.changedHeight;

            if (details.changedHeight > 0)
            {
                CheckAndAdjustMessageViewPosition(idExpandedMessege);
            }

            return null;
        }

        private EventResult HandleReplyClicked(object eventData)
        {
            string name = (string)eventData;
            name = string.Format("@{0}", name);

            string[] results = m_inputField.text.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < results.Length; i ++)
            {
                if (results[i] == name)
                {
                    return null;
                }
            }
            m_inputField.text = string.Format("{0} {1}", name, m_inputField.text);
            m_inputField.Select();
            return null;
        }

        /// <summary>
        /// Appends a space and the emoji name only if the result fits characterLimit. For example,
        /// text length 10 plus a 7-character name plus the space is 18, which is allowed when the
        /// limit is 20.
        /// </summary>
        private EventResult HandleEmojiClicked(object eventData)
        {

            string emojiName = (string)eventData;
            if (m_inputField.text.Length + emojiName.Length + 1 <= m_inputField.characterLimit)
            {
                m_inputField.text = string.Format("{0} {1}", m_inputField.text, emojiName);
            }
            return null;
        }

        /// <summary>
        /// The message is looked up in the "Live" channel only. If it is not found, messageUser
        /// stays null and is formatted into the dialog body as an empty value. The report itself
        /// runs from SendReportToServer when the right button is pressed.
        /// </summary>
        private EventResult HandleReportClicked(object eventData)
        {
            currentReportMessageID = (long)eventData;

            GameEventTypes.ChatMessage msg = Services.Get<ChatManager>().GetMessageById("Live", currentReportMessageID);

            string messageUser = null;
            if (msg != null)
            {
                messageUser = msg.playerName;
            }

            ManagerComponent<PopupManager>.Instance.LoadDialogTwoButtonBox(delegate (TwoBtnDialoguePopup p_popup) 
            {
                  p_popup.SetTitleText(LocalizationManager.Localize(145));
                  p_popup.SetBodyText(string.Format(LocalizationManager.Localize(146), messageUser));
                  p_popup.SetLeftBtnText(LocalizationManager.Localize(3));
                  p_popup.SetRightBtnText(LocalizationManager.Localize(145));
                  p_popup.SetRightBtnCb(SendReportToServer);
            }, false);

            return null;
        }

        /// <summary>
        /// Mutes or unmutes through ChatManager and then broadcasts the user id, so that rows can
        /// refresh their mute state.
        /// </summary>
        private EventResult HandleMuteClicked(object eventData)
        {
            GameEventTypes.MuteClickedData muteData = (GameEventTypes.MuteClickedData)eventData;
            if (muteData.mute)
            {
                Services.Get<ChatManager>().MuteUser(muteData.userId);
            }
            else
            {
                Services.Get<ChatManager>().UnmuteUser(muteData.userId);
            }

            Services.Get<EventManager>().SendEvent(EGameEvents.ChatChannel_MuteStateChanged, muteData.userId);
            return null;
        }

        /// <summary>
        /// Routes a tab click. The "new teams", "edit" and "invite" ids open the group panel in
        /// create, edit or invite mode. The "test1", "test2" and "test3" ids write or read metadata
        /// on the current channel. Any other id is treated as a real channel. Storing the pseudo-id
        /// in m_curChannelId means a later return to the real channel differs from the stored id,
        /// so ChangeChannel reloads its messages.
        /// </summary>
        private EventResult HandleChannelTabClicked(object eventData)
        {
            // The current channel can be null before the first selection, so the group flag falls
            // back to false.
            m_emojiBox.Hide((SendbirdChat.GetCurChannel() != null) ? SendbirdChat.GetCurChannel().IsGroupChannel() : false);
            m_stickerBox.Hide();

            string channelId = (string)eventData;
            m_showingPlayerList = false;
            if (channelId.ToLower().Equals(CHANNEL_NEW_GROUP))
            {
                // Clicking the "+" tab while it is already open does not clear the ticked
                // selection.
                if (!m_curChannelId.Equals(channelId))
                {
                    m_curChannelId = channelId;
                    m_channelTabsRootUI.PressTab(channelId);
                    SendbirdChat.SetCurChannel(channelId);
                    m_groupChannelContentUI.Setup(GroupChannelContentUI.Type.Create);
                    SetupMaskAnchor(false);
                    ShowPlayerList();
                }
            }
            else if (channelId.ToLower().Equals(CHANNEL_EDIT))
            {
                m_curChannelId = channelId;
                m_groupChannelContentUI.Setup(GroupChannelContentUI.Type.Edit);
                SetupMaskAnchor(false);
                ShowMemberList();
            }
            else if (channelId.ToLower().Equals(CHANNEL_INVITE))
            {
                m_curChannelId = channelId;
                m_groupChannelContentUI.Setup(GroupChannelContentUI.Type.Invite);
                SetupMaskAnchor(false);
                ShowFriendListForInviteMode();
            }
            else if (channelId.ToLower().Equals("test1"))
            {
                SendbirdChat.UpdateMetaData(SendbirdChat.GetCurChannel().Url, new Dictionary<string, string>() { { "1", "this is 1" } }, null);
            }
            else if (channelId.ToLower().Equals("test2"))
            {
                SendbirdChat.UpdateMetaData(SendbirdChat.GetCurChannel().Url, new Dictionary<string, string>() { { "2", "this is 2" } }, null);
            }
            else if (channelId.ToLower().Equals("test3"))
            {
                SendbirdChat.FetchMetaData(SendbirdChat.GetCurChannel().Url, new List<string>() {"displayName"}, null);
            }
            else
            {
                SendbirdChat.SetCurChannel(channelId);
                m_channelTabsRootUI.PressTab(channelId);

                if (SendbirdChat.GetCurChannel() != null)
                {
                    if (SendbirdChat.GetCurChannel().IsOpenChannel())
                    {
                        SetupMaskAnchor(true);
                    }
                    else
                    {
                        m_groupChannelContentUI.Setup(GroupChannelContentUI.Type.Messages);
                        SetupMaskAnchor(false);
                    }
                }

                // ChangeChannel returns without work if this id is already shown, so repeated
                // clicks on the same tab do not rebuild the rows.
                ChangeChannel(channelId);
            }

            return null;
        }

        /// <summary>
        /// Keeps m_selectedUserIds in step with the ticks on the create screen and broadcasts the
        /// new count for the panel's counter.
        /// </summary>
        private EventResult HandlePlayerListItemValueChanged(object eventData)
        {
            GameEventTypes.PlayerListItemToggleValueChanged targetEventData = (GameEventTypes.PlayerListItemToggleValueChanged)eventData;
            if (targetEventData.ticked)
            {
                m_selectedUserIds.Add(targetEventData.userId);
            }
            else
            {
                m_selectedUserIds.Remove(targetEventData.userId);
            }
            Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.ChatChannel_NumFriendsTickedChanged, m_selectedUserIds.Count);
            return null;
        }

        /// <summary>
        /// A long payload starts a group with that one user. A null payload uses the ticked users.
        /// The local player is always added. An existing group with the same users is reused.
        /// Otherwise a channel is created, its ownerId metadata is set to the local player, and the
        /// tabs are rebuilt and switched to it only after the metadata call returns.
        /// </summary>
        private EventResult HandleGroupChannelCreateGroupClicked(object eventData)
        {
            List<string> userIds = null;

            if (eventData != null)
            {
                userIds = new List<string>();
                userIds.Add(((long)eventData).ToString());
            }
            else
            {
                userIds = new List<string>(m_selectedUserIds.ToArray());
            }

            userIds.Add(Services.Get<PlayerManager>().GetLocalPlayer(false).UserId.ToString());

            string channelId = Services.Get<ChatChannelManager>().FindGroupChannel(userIds);
            if (channelId.Equals(string.Empty))
            {
                SendbirdChat.CreateGroupChannel(userIds, delegate(SendBird.GroupChannel groupChannel)
                    {
                        SendbirdChat.UpdateMetaData(groupChannel.Url, new Dictionary<string, string>() { { "ownerId", Services.Get<PlayerManager>().GetLocalPlayer(false).UserId.ToString() } },
                            delegate (Dictionary<string, string> map) 
                            {
                                ClearChannelTabs();
                                CreateChannelTabs();
                                HandleChannelTabClicked(groupChannel.Url);
                            });
                    });
            }
            else
            {
                HandleChannelTabClicked(channelId);
            }

            return null;
        }

        private EventResult HandleGroupChannelConfirmInviteClicked(object eventData)
        {
            DoInviteMembers();
            return null;
        }

        private EventResult HandleGroupChannelConfirmKickOutClicked(object eventData)
        {
            DoKickOutMembers();
            return null;
        }

        /// <summary>
        /// Edit mode is opened only when the current channel is a group channel.
        /// </summary>
        private EventResult HandleGroupChannelEditClicked(object eventData)
        {
            SendBird.BaseChannel channel = SendbirdChat.GetCurChannel();
            if (channel != null && channel.IsGroupChannel())
            {
                HandleChannelTabClicked(CHANNEL_EDIT);
            }
            return null;
        }

        private EventResult HandleGroupChannelLeaveClicked(object eventData)
        {
            SendBird.BaseChannel channel = SendbirdChat.GetCurChannel();
            if (channel != null && channel.IsGroupChannel())
            {
                DoLeaveGroupChannel(channel.Url);
            }

            return null;
        }

        private EventResult HandleGroupChannelDeleteClicked(object eventData)
        {
            ManagerComponent<PopupManager>.Instance.LoadDialogTwoButtonBox(delegate (TwoBtnDialoguePopup p_popup) 
                {
                    p_popup.SetTitleText(LocalizationManager.Localize(147));
                    p_popup.SetBodyText(LocalizationManager.Localize(148));
                    p_popup.SetLeftBtnText(LocalizationManager.Localize(3));
                    p_popup.SetRightBtnText(LocalizationManager.Localize(1));
                    p_popup.SetRightBtnCb(DoDeleteGroupChannel);
                }, false);
 
            return null;
        }

        private EventResult HandleGroupChannelInviteClicked(object eventData)
        {
            HandleChannelTabClicked(CHANNEL_INVITE);
            return null;
        }

        /// <summary>
        /// Re-selects the current real channel, which leaves the edit or invite pseudo-tab and
        /// reloads the channel's messages.
        /// </summary>
        private EventResult HandleGroupChannelBackClicked(object eventData)
        {
            HandleChannelTabClicked(SendbirdChat.GetCurChannel().Url);
            return null;
        }

        /// <summary>
        /// Rebuilding the tabs loses the pressed state, so the previously shown id is saved first
        /// and pressed again afterwards.
        /// </summary>
        private EventResult HandleNewChannelJoined(object eventData)
        {
            GameEventTypes.GroupChannelMemberJoined data = (GameEventTypes.GroupChannelMemberJoined)eventData;

            string recordChatChannelId = m_curChannelId;
            ClearChannelTabs();
            CreateChannelTabs();
            m_channelTabsRootUI.PressTab(recordChatChannelId);
            
            return null;
        }

        /// <summary>
        /// If the join is in the shown channel, the group panel is set up again in messages mode so
        /// that the member display reflects the new member.
        /// </summary>
        private EventResult HandleGroupChannelMemberJoined(object eventData)
        {
            GameEventTypes.GroupChannelMemberJoined data = (GameEventTypes.GroupChannelMemberJoined)eventData;

            if (data.groupChannel.Url.Equals(SendbirdChat.GetCurChannel().Url))
            {
                m_groupChannelContentUI.Setup(GroupChannelContentUI.Type.Messages);
            }

            return null;
        }

        /// <summary>
        /// Once a group has one member or none left, the local player leaves it as well. After the
        /// leave completes, the tabs are rebuilt. If that channel was on screen, the view falls
        /// back to the public channel; otherwise the previous tab stays pressed.
        /// </summary>
        private EventResult HandleGroupChannelMemberLeft(object eventData)
        {
            GameEventTypes.GroupChannelMemberJoined data = (GameEventTypes.GroupChannelMemberJoined)eventData;

            if (data.groupChannel.MemberCount <= 1)
            {
                SendbirdChat.LeaveGroupChannel(data.groupChannel.Url, delegate() {

                    string recordChatChannelId = m_curChannelId;
                    ClearChannelTabs();
                    CreateChannelTabs();
                
                
                    if (recordChatChannelId.Equals(data.groupChannel.Url))
                    {
                        HandleChannelTabClicked(SendbirdChat.GetPublicChannel().Url);
                    }
                    else
                    {
                        m_channelTabsRootUI.PressTab(recordChatChannelId);
                    }
                
                });
            }

            return null;
        }

        /// <summary>
        /// Relabels a tab only when the cached channel has a non-empty display name.
        /// </summary>
        private EventResult HandleChannelNameChanged(object eventData)
        {
            string channelId = (string)eventData;

            SendbirdChat.CachedChannel cachedChannel = SendbirdChat.FindCachedChannel(channelId);
            if (cachedChannel != null)
            {
                string nickname = cachedChannel.GetDisplayName();
                if (string.IsNullOrEmpty(nickname))
                {
                    return null;
                }
                m_channelTabsRootUI.SetChannelDisplayName(channelId, nickname);
            }

            return null;
        }

        /// <summary>
        /// Refreshes the head icons only when the change concerns the channel currently shown.
        /// </summary>
        private EventResult HandleKickedOutUsersChanged(object eventData)
        {
            string channelId = (string)eventData;

            if (channelId.Equals(m_curChannelId))
            {
                SendbirdChat.CachedChannel cachedChannel = SendbirdChat.FindCachedChannel(channelId);
                if (cachedChannel != null)
                {
                    ShowMemberMiniList();
                }
            }

            return null;
        }

        private EventResult HandleChannelDeleted(object eventData)
        {
            string channelId = (string)eventData;

            m_channelTabsRootUI.RemoveChannel(channelId);


            return null;
        }

		/// <summary>
		/// Answers the Chat_HasStarted query with a result carrying true once Start has run, and
		/// with null before that.
		/// </summary>
		private EventResult HasChatUIStarted(object eventData)
		{
			if (m_started)
			{
				return new EventResult(true, m_started);
			}

			return null;
		}
        
        /// <summary>
        /// Builds the preview text from the input by turning every "[name]" into an inline quad
        /// tag. For example, "hi [wave]" becomes "hi &lt;quad name=wave /&gt;". Replace changes
        /// every occurrence of the same bracket pair, so each pass removes that pair and the search
        /// moves on. The loop stops when no "[" remains or no "]" follows it.
        /// </summary>
        public void HandleMessageChange()
        {
            string inputMessage = m_inputField.text;
            int emojiNameStartIndex = inputMessage.IndexOf("[");
            int emojiNameLastIndex = inputMessage.IndexOf("]", emojiNameStartIndex + 1);

            string emojiName = string.Empty;

            while (emojiNameStartIndex >= 0 && emojiNameLastIndex >= 0)
            {
                emojiName = inputMessage.Substring(emojiNameStartIndex + 1, emojiNameLastIndex - (emojiNameStartIndex + 1));
                string emojiSpecifier = "[" + emojiName + "]";
                string emojiImagePath = "<quad name=" + emojiName + " />";
                inputMessage = inputMessage.Replace(emojiSpecifier, emojiImagePath);

                emojiNameStartIndex = inputMessage.IndexOf("[");
                emojiNameLastIndex = inputMessage.IndexOf("]", emojiNameStartIndex + 1);
            }

            m_chatMessage.text = inputMessage;
        }

        public void OnEmojiChange()
        {
            ScrollToBottom();
        }


        /// <summary>
        /// Logs the message id stored by HandleReportClicked and shows the result dialog.
        /// </summary>
        void SendReportToServer()
        {
            RiDebug.Log("We need the API to report the messageID: " + currentReportMessageID);

            ManagerComponent<PopupManager>.Instance.LoadDialogBox(delegate(DialogueBoxUI p_popup)
            {
                p_popup.SetTitle(LocalizationManager.Localize(108));
			    p_popup.SetBodyText(LocalizationManager.Localize(109));
			    p_popup.SetBtnText(LocalizationManager.Localize(16));
            }, true);

        }

        /// <summary>
        /// Instantiates the group panel prefab from the ui_prefabs bundle under
        /// m_groupChannelContentRoot. Passing false keeps the prefab's local layout. Returns null
        /// when the root is not assigned.
        /// </summary>
        private GroupChannelContentUI CreateGroupChannelContentUI()
        {
            if (m_groupChannelContentRoot != null)
            {
				GameObject newGo = (GameObject)GameObject.Instantiate(Services.Get<ELNONEX.ResourceManager>().Load("Assets/Bundles/UIPrefabs/GroupChannelContentUI.prefab", "ui_prefabs"));
                if (newGo != null)
                {

                    newGo.transform.SetParent(m_groupChannelContentRoot.transform, false);

                    return newGo.GetComponent<GroupChannelContentUI>();
                }
            }

            return null;
        }

        /// <summary>
        /// A normalized position of (0, 0) is the bottom of a ScrollRect, where the newest message
        /// sits.
        /// </summary>
        protected override void ScrollToBottom()
        {
            m_scrollRect.normalizedPosition = new Vector2(0, 0);
        }

        private void ScrollToFirstDirectMessage(float ratio)
        {
            m_scrollRect.normalizedPosition = new Vector2(0, ratio);
        }

        /// <summary>
        /// Create the Sendbird channel tabs in the chat window
        /// </summary>
        private void CreateChannelTabs()
        {
            // The "Live" and "+" tabs always come first. Every other cached channel gets a label
            // of the form "TEAM 1", "TEAM 2" and so on, numbered in the dictionary's enumeration
            // order. The label is not stored with the channel, so a given channel's number can
            // change when the tabs are rebuilt.
            if (m_channelTabsRootUI != null)
            {
                ChatManager Manager = Services.Get<ChatManager>();
                m_channelTabsRootUI.AddChannel("Live", "Live");
                m_channelTabsRootUI.AddChannel(CHANNEL_NEW_GROUP, "<size=100>+</size>");
                int num = 0;
                string channelText = string.Empty;
                SendBird.BaseChannel channel = null;
                Dictionary<string, SendbirdChat.CachedChannel> cachedMembers = SendbirdChat.GetCachedChannels();
                foreach (KeyValuePair<string, SendbirdChat.CachedChannel> pair in cachedMembers)
                {
                    channel = pair.Value.channel;
                    if (channel.Url.Equals("Live"))
                    {
                        continue;
                    }
                    
                    num ++;
                    channelText = string.Format("{0} {1}", CHANNEL_NEW_GROUP_DEFAULT_NAME, num).ToUpper();
                    

                    m_channelTabsRootUI.AddChannel(channel.Url, channelText);
                }

            }
        }

        private void ClearChannelTabs()
        {
            if (m_channelTabsRootUI != null)
            {
                m_channelTabsRootUI.RemoveAll();
            }
        }

        private void QueueMessage(GameEventTypes.ChatMessage p_msg)
        {
            m_queueMsg.Add(p_msg);
        }
        /// <summary>
        /// Reloads the row list from ChatManager's stored messages for the channel. It first
        /// scrolls to the bottom and then, if there is an unread reply, moves to the oldest one.
        /// The order matters: the bottom is the default and the unread reply overrides it.
        /// </summary>
        private void ChangeChannel(string channelId)
        {
            if (m_curChannelId.Equals(channelId))
            {
                return;
            }
            m_curChannelId = channelId;
            ClearMessages();

            if (m_inputFieldGameObj != null)
            {
                m_inputFieldGameObj.SetActive(true);
            }

            ChatManager.Channel channelUI = Services.Get<ChatManager>().GetChannel(channelId);
            if (channelUI != null)
            {
                ShowMemberMiniList();

                int num = channelUI.GetNumMessages();
                int i = 0;

                GameEventTypes.ChatMessage message = null;

                for (i = 0; i < num; i++)
                {
                    message = channelUI.GetMessage(i);
                    AddMessage(message);
                }

                ScrollToBottom();
                ScrollToOldestUnreadMessage();
            }
            else
            {
                RiDebug.LogWarning("Chat channel not found! channelId=" + channelId);
            }
        }

        /// <summary>
        /// Switches the rows to the friend picker for a new group. The input is hidden and incoming
        /// chat is ignored while m_showingPlayerList is true. The rows are built straight away from
        /// the current friend list.
        /// </summary>
        private void ShowPlayerList()
        {
            m_selectedUserIds.Clear();
            m_showingPlayerList = true;
            if (m_inputFieldGameObj != null)
            {
                m_inputFieldGameObj.SetActive(false);
            }
            ClearMessages();

            OnFriendsUpdated(null);
        }

        /// <summary>
        /// Rebuilds the head icons of the current group channel, skipping kicked-out members, and
        /// updates the panel's member and ticked counts.
        /// </summary>
        private void ShowMemberMiniList()
        {
            List<SendBird.User> members = null;
            SendbirdChat.CachedChannel cachedChannel = SendbirdChat.GetCurCachedChannel();

            if (cachedChannel != null && cachedChannel.channel != null && cachedChannel.channel.IsGroupChannel())
            {
                m_groupChannelContentUI.ClearHeadIcons();
                members = ((SendBird.GroupChannel)cachedChannel.channel).Members;
                SendBird.User member = null;

                int count = 0;
                for (int i = 0; i < members.Count; i++)
                {
                    member = members[i];
                    if (cachedChannel.IsKickedOutUser(member.UserId))
                    {
                        continue;
                    }
                    count++;

                    m_groupChannelContentUI.AddHeadIcon(member.Nickname, System.Int64.Parse(member.UserId));
                }

                m_groupChannelContentUI.SetNumPlayers(count, GetNumTickedPlayers());
            }
        }

        /// <summary>
        /// Lists every member except the local player and the kicked-out users, all ticked.
        /// DoKickOutMembers later removes whoever has been unticked.
        /// </summary>
        private void ShowMemberList()
        {
            m_selectedUserIds.Clear();
            m_showingPlayerList = true;
            if (m_inputFieldGameObj != null)
            {
                m_inputFieldGameObj.SetActive(false);
            }
            ClearMessages();

            List<SendBird.User> members = null;
            SendbirdChat.CachedChannel cachedChannel = SendbirdChat.GetCurCachedChannel();

            if (cachedChannel != null && cachedChannel.channel != null && cachedChannel.channel.IsGroupChannel())
            {
                members = ((SendBird.GroupChannel)cachedChannel.channel).Members;
                SendBird.User member = null;

                int count = 0;
                for (int i = 0; i < members.Count; i++)
                {
                    member = members[i];

                    if (member.UserId.Equals(Services.Get<PlayerManager>().GetLocalPlayer(false).UserId.ToString()))
                    {
                        continue;
                    }
                    else if (cachedChannel.IsKickedOutUser(member.UserId))
                    {
                        continue;
                    }
                    count++;

                    AddPlayerListItem(member.UserId, member.Nickname, true);
                }
                m_groupChannelContentUI.SetNumPlayers(count, GetNumTickedPlayers());
            }
        }

        /// <summary>
        /// Like ShowPlayerList, but shows "Loading..." and the disabled create-button color before
        /// the friend rows are built.
        /// </summary>
        private void ShowFriendListForInviteMode()
        {
            m_selectedUserIds.Clear();
            m_showingPlayerList = true;
            if (m_inputFieldGameObj != null)
            {
                m_inputFieldGameObj.SetActive(false);
            }
            ClearMessages();

            m_groupChannelContentUI.ShowTextCenter(true, "Loading...");
            m_groupChannelContentUI.SetTextCreateGroupColor(false);

            OnFriendsUpdated(null);
        }

        /// <summary>
        /// Receive the event of Friends update your friends list
        /// </summary>
        /// <param name="evtData"></param>
        /// <returns></returns>
        private EventResult OnFriendsUpdated(object evtData)
        {
            // Works only while a player list is shown. Friends who are already members of the
            // current group channel are left out. Online and in-match friends are inserted at the
            // front, so the last of them in the source order ends up first. Everyone else is
            // appended. For example, the sequence online A, offline B, in-match C yields C, A, B.
            // When no friend is listed, the empty-state text is shown and the create button is
            // dimmed.
            if (m_showingPlayerList)
            {
                List<FriendListData> _friendList = Services.Get<FriendsService>().GetFriendsList();

                    
                if (_friendList != null)
                {                    
                    int memberCounter = 0;
                    List<SendBird.User> members = null;
                    SendBird.BaseChannel channel = SendbirdChat.GetCurChannel();

                    if (channel != null && channel.IsGroupChannel())
                    {
                        members = ((SendBird.GroupChannel)channel).Members;
                        memberCounter = members.Count;
                    }

                    int count = 0;
                    bool exist = false;
                    FriendListData friend = null;
                    string friendId = string.Empty;

                    OnlineStatusChecker.UserStatus userStatus;
                    List<FriendListData> filteredList = new List<FriendListData>();
                    for (int i = 0; i < _friendList.Count; i++)
                    {
                        friend = _friendList[i];
                        exist = false;
                        friendId = friend.user.userId + "";
                        if (memberCounter > 0)
                        {
                            for (int j = 0; j < memberCounter; j++)
                            {
                                if (friendId.Equals(members[j].UserId))
                                {
                                    exist = true;
                                    break;
                                }
                            }
                        }

                        if (exist)
                        {
                            continue;
                        }
                        count++;       

                        userStatus = Services.Get<OnlineStatusChecker>().GetUserStatus(friend.user.userId);
                        if (userStatus == OnlineStatusChecker.UserStatus.Online || userStatus == OnlineStatusChecker.UserStatus.InMatch)
                        {
                            filteredList.Insert(0, friend);
                        }
                        else
                        {
                            filteredList.Add(friend);
                        }

                    }

                    for (int i = 0; i < filteredList.Count; i++)
                    {
                        friend = filteredList[i];
                        AddPlayerListItem(friend.user.userId + "", friend.user.appDisplayName, false);
                    }


                    ScrollToTop();
                    m_groupChannelContentUI.ShowTextCenter((count <= 0), LocalizationManager.Localize(438));
                    m_groupChannelContentUI.SetTextCreateGroupColor((count > 0));
                    m_groupChannelContentUI.SetNumPlayers(count, GetNumTickedPlayers());

                }
                else
                {
                    RiDebug.LogWarning("FriendsService.FriendList==null");                  
                }
            }

            return null;
        }

        /// <summary>
        /// Copies the anchors, position and size of the public or group anchor object onto the
        /// mask. The view's minimum height is set to that anchor's height, and the group panel is
        /// shown only for group channels.
        /// </summary>
        private void SetupMaskAnchor(bool isPublicChannel)
        {
            if (isPublicChannel)
            {
                m_groupChannelContentUI.gameObject.SetActive(false);

                if (m_maskGameObj != null && m_publicChannelMaskAnchor != null)
                {
                    RectTransform maskRt = m_maskGameObj.GetComponent<RectTransform>();
                    RectTransform anchorRt = m_publicChannelMaskAnchor.GetComponent<RectTransform>();

                    maskRt.anchorMin = anchorRt.anchorMin;
                    maskRt.anchorMax = anchorRt.anchorMax;
                    maskRt.anchoredPosition = anchorRt.anchoredPosition;
                    maskRt.sizeDelta = anchorRt.sizeDelta;

                    m_messagesViewSizeHelper.minHeight = (int)anchorRt.rect.height;
                }

            }
            else
            {
                m_groupChannelContentUI.gameObject.SetActive(true);

                if (m_maskGameObj != null && m_groupChannelMaskAnchor != null)
                {
                    RectTransform maskRt = m_maskGameObj.GetComponent<RectTransform>();
                    RectTransform anchorRt = m_groupChannelMaskAnchor.GetComponent<RectTransform>();

                    maskRt.anchorMin = anchorRt.anchorMin;
                    maskRt.anchorMax = anchorRt.anchorMax;
                    maskRt.anchoredPosition = anchorRt.anchoredPosition;
                    maskRt.sizeDelta = anchorRt.sizeDelta;

                    m_messagesViewSizeHelper.minHeight = (int)anchorRt.rect.height;

                }
            }
        }

        /// <summary>
        /// Refreshes every row's time-ago text when forced, or when more than 60 seconds of real
        /// time have passed since the last refresh.
        /// </summary>
        private void UpdateTimeAgo(bool force)
        {
            if (force || Time.realtimeSinceStartup - m_lastTimeCalcTimeAgo > 60)
            {
                m_lastTimeCalcTimeAgo = Time.realtimeSinceStartup;
                for (int i = 0; i < m_chatUIList.Count; i++)
                {
                    m_chatUIList[i].UpdateTimeAgo();
                }
            }
        }

        /// <summary>
        /// Not available on the "+" tab. The channel prefix is stripped from the current id before
        /// copying; for example, an id of CHAT_CHANNEL_PREFIX followed by "abc" copies "abc". The
        /// id is assumed to start with that prefix.
        /// </summary>
        private EventResult OnCopyUrl(object eventData)
        {

            if (m_curChannelId == CHANNEL_NEW_GROUP)
            {
                return null;
            }
            LaunchUrl.CopyRoomUrlToClipboard(m_curChannelId.Substring(SendbirdChat.CHAT_CHANNEL_PREFIX.Length));

            return null;
        }

        /// <summary>
        /// Posts a local "created Match" line carrying the challenge id. It is added straight to
        /// the view through AddMessage, without the current-channel check of HandleMsgReceived.
        /// </summary>
        private EventResult OnChallengeQuickFriendsMatch(object eventData)
        {
            GameEventTypes.QuickFriendsMatchData qFData = eventData as GameEventTypes.QuickFriendsMatchData;

            if (qFData != null)
            {
                GameEventTypes.ChatMessage message = new GameEventTypes.ChatMessage();

                message.channelName = qFData.channlID;
                message.userId = qFData.creatorId;
                message.playerName = qFData.creatorName;
                message.message = string.Format("{0} has created {1} Match!", qFData.creatorName, qFData.teamsizeText);
                message.createdTime = Timer.EpocTime();
                message.challengeId = qFData.challengeID;
                message.messegeID = m_nextLocalMessageId--;


                AddMessage(message);
            }


            return null;
        }

        /// <summary>
        /// Clears the challenge id on every row. If the payload is a long, the invitation UI for
        /// that challenge is also hidden.
        /// </summary>
        private EventResult OnChallengeQuickFriendsMatchFull(object eventData)
        {
            for (int i = 0; i < m_chatUIList.Count; i++)
            {
                m_chatUIList[i].SetChallengeID(0);
            }

            if (eventData is long)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.Challenge_ShowInvitationUIWithData, new GameEventTypes.ChallengeSetupInvitationUI() { show = false, challengeId = (long)eventData });
            }
            
            return null;
        }

        /// <summary>
        /// The handler removes itself after one icon update, so each social-link success refreshes
        /// the rows once.
        /// </summary>
        private EventResult OnLoginFacebookSuccess(object eventData)
        {
            ServiceLocator<ELNONEX.SDK.FaceBookManager>.Instance.UpdateIconCallback += UpdateLocalPlayerRawImage;
            return null;
        }

        private void UpdateLocalPlayerRawImage()
        {
            for (int i = 0; i < m_chatUIList.Count; i++)
            {
                m_chatUIList[i].ShowProfileWhenFBLogin();
            }

            ServiceLocator<ELNONEX.SDK.FaceBookManager>.Instance.UpdateIconCallback -= UpdateLocalPlayerRawImage;
        }

        /// <summary>
        /// The FTUE appears only after Start, only when the profile has not marked it seen, and
        /// only while the window is active in the hierarchy.
        /// </summary>
        private void DisplayChallengeFTUE()
        {
            if (!m_started)
            {
                return;
            }

			LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer(false);

			if (localPlayer.GetProfile().data.client__seenFtueChallengeInfo)
			{
				return;
			}

			if (!gameObject.activeInHierarchy)
			{
				return;
			}

            m_challengeFTUE.SetActive(true);
        }

        public bool IsFtueShowing()
        {
            return  m_challengeFTUE.activeSelf;
        }

        public void EnableFtueEnable(bool p_enable)
        {
            KeepOnTop keeptop = m_challengeFTUE.GetComponent<KeepOnTop>();

            if ( null != keeptop )
            {
                keeptop.enabled = p_enable;
            }
        }

        /// <summary>
        /// Marks the FTUE as seen in the profile, so that DisplayChallengeFTUE skips it from then
        /// on.
        /// </summary>
        public void OnButtonCloseChallengeFTUEClicked()
        {
            m_challengeFTUE.SetActive(false);

            Services.Get<PlayerManager>().GetLocalPlayer(false).SetSeenFtueChallengeInfo();
        }

        #region ChannelState
        /// <summary>
        /// Invites the users of all ticked rows to the current channel and re-enters the channel
        /// when the call returns. Nothing is sent when no row is ticked.
        /// </summary>
        private void DoInviteMembers()
        {
            List<string> userIds = new List<string>();
            for (int i = 0; i < m_chatUIList.Count; i++)
            {
                if (m_chatUIList[i].IsTicked())
                {
                    userIds.Add(m_chatUIList[i].userID.ToString());
                }
            }

            if (userIds.Count > 0)
            {
                Services.Get<ChatChannelManager>().InviteMembers(SendbirdChat.GetCurChannel().Url, userIds, delegate()
                    {
                        HandleChannelTabClicked(SendbirdChat.GetCurChannel().Url);
                    });
            }
        }

        /// <summary>
        /// Kicks the users of all unticked rows. If every row is unticked, the whole group is
        /// deleted instead. For example, with 3 member rows of which 1 is unticked, only that
        /// member is kicked; with all 3 unticked, the group is deleted.
        /// </summary>
        private void DoKickOutMembers()
        {
            List<string> userIds = new List<string>();
            for (int i = 0; i < m_chatUIList.Count; i++)
            {
                if (!m_chatUIList[i].IsTicked())
                {
                    userIds.Add(m_chatUIList[i].userID.ToString());

                }
            }

            if (userIds.Count > 0)
            {
                if (userIds.Count == m_chatUIList.Count)
                {
                    DoDeleteGroupChannel();
                }
                else
                {
                    Services.Get<ChatChannelManager>().KickOutMembers(SendbirdChat.GetCurChannel().Url, userIds, delegate (Dictionary<string, string> map)
                    {
                        HandleGroupChannelBackClicked(null);
                    });
                }
            }
        }



        /// <summary>
        /// Kicks every member other than the local player and then leaves. The kick is given no
        /// callback, and the leave is started right after it.
        /// </summary>
        private void DoDeleteGroupChannel()
        {
            SendBird.BaseChannel channel = SendbirdChat.GetCurChannel();
            if (channel != null && channel.IsGroupChannel())
            {
                SendBird.GroupChannel groupChannel = (SendBird.GroupChannel)channel;

                List<string> userIds = new List<string>();
                for (int i = 0; i < groupChannel.Members.Count; i++)
                {
                    if (!groupChannel.Members[i].UserId.Equals(Services.Get<PlayerManager>().GetLocalPlayer(false).UserId.ToString()))
                    {
                        userIds.Add(groupChannel.Members[i].UserId);
                    }
                }
                Services.Get<ChatChannelManager>().KickOutMembers(groupChannel.Url, userIds, null);
                DoLeaveGroupChannel(groupChannel.Url);
            }
        }

        /// <summary>
        /// After the leave completes, the tabs are rebuilt and the view returns to the public
        /// channel.
        /// </summary>
        private void DoLeaveGroupChannel(string channelId)
        {
            SendbirdChat.CachedChannel cachedChannel = SendbirdChat.FindCachedChannel(channelId);
            if (cachedChannel != null && cachedChannel.channel != null && cachedChannel.channel.IsGroupChannel())
            {
                SendbirdChat.LeaveGroupChannel(cachedChannel.channel.Url, delegate()
                {
                    ClearChannelTabs();
                    CreateChannelTabs();
                    HandleChannelTabClicked(SendbirdChat.GetPublicChannel().Url);
                });
            }
        }

        private int GetNumTickedPlayers()
        {
            int num = 0;
            for (int i = 0; i < m_chatUIList.Count; i++)
            {
                if (m_chatUIList[i].IsTicked())
                {
                    num++;
                }
            }
            return num;
        }
        #endregion


        /// <summary>
        /// When the expanded row is the last child under the root, the view scrolls to the bottom
        /// so the expansion stays visible. Only one row stays expanded: a different previously
        /// expanded row is collapsed, and the new row becomes the tracked one.
        /// </summary>
        private EventResult HandleMessageItemExpand(object eventData)
        {
            ChatMessageUI chatMessageUI = (ChatMessageUI)eventData;
            Transform lastMessage = m_messagesRoot.transform.GetChild(m_messagesRoot.transform.childCount - 1);
           
            if (lastMessage != null && lastMessage.GetInstanceID() == chatMessageUI.transform.GetInstanceID())
            {
                ScrollToBottom();
            }

           
            if (_nowExpandChatMessageUI != null)
            {
               
                if (chatMessageUI.GetInstanceID() == _nowExpandChatMessageUI.GetInstanceID())
                {
                    return null;
                }
                else
                {
                    if (_nowExpandChatMessageUI.CheckExpanded())
                    {
                        _nowExpandChatMessageUI.Unexpand();
                    }
                }
            }

            _nowExpandChatMessageUI = chatMessageUI;
            return null;
        }

        /// <summary>
        /// Deletes only the first row whose message id matches.
        /// </summary>
        private EventResult HandleDeleteChatMessageUI(object eventData)
        {
            long targetId = (long)eventData;
            for (int i = 0; i < m_chatUIList.Count; i++)
            {
                if (m_chatUIList[i].srcMessageData != null)
                {
                    if (m_chatUIList[i].srcMessageData.id == targetId)
                    {
                        DeleteChatMessageUI(m_chatUIList[i]);
                        break;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Removes a row and closes the gap it leaves. Rows after it move up by its height, plus 10
        /// units of spacing when it was not the first row. Rows without message data are neither
        /// matched nor moved. For example, deleting a 60-high second row moves the later rows up by
        /// 70 and raises the next-row cursor by 70.
        /// </summary>
        private void DeleteChatMessageUI(ChatMessageUI chatMessageUI)
        {
             

            float deltaHeight = chatMessageUI.GetHeight(); 
            
            int startIndex = m_chatUIList.Count;
            for (int i = 0; i < m_chatUIList.Count; i++)
            {
                if (m_chatUIList[i].srcMessageData != null)
                {
                    if (i > startIndex)
                    {
                        Vector2 pos = m_chatUIList[i].gameObject.GetComponent<RectTransform>().anchoredPosition;
                        pos.y += deltaHeight;
                        m_chatUIList[i].gameObject.GetComponent<RectTransform>().anchoredPosition = pos;
                    }
                    else
                    {
                        if (m_chatUIList[i].srcMessageData.id == chatMessageUI.srcMessageData.id)
                        {
                            startIndex = i;
                            if (i > 0)
                            {
                                deltaHeight += 10;
                            }
                        }
                    }
                }
            }

            m_nextMessageY += deltaHeight;

            chatMessageUI.Reset();
            AddViewHeight(-deltaHeight);
            m_chatUIList.Remove(chatMessageUI);
            m_chatMsgGameObjPool.Recovery(chatMessageUI.gameObject);
        }

        /// <summary>
        /// Returns the number written inside a message that is wholly "[digits]", such as "[42]"
        /// giving 42. It returns 0 otherwise, including for "[]" and "[x1]", and callers treat 0 as
        /// no challenge id.
        /// </summary>
        private long GetGroupMatchChallengeID(string text)
        {

            if (text.IndexOf("[") == 0 && text.LastIndexOf("]") == text.Length - 1 && text.Length > 2)
            {
                string idStr = text.Substring(1, text.Length - 2);
                long id = 0;
                if (System.Int64.TryParse(idStr, out id))
                {
                    return id;
                }
               
            }

            return 0;
        }

        /// <summary>
        /// Starts from the full content height and subtracts each earlier row's height plus 10
        /// units. For example, with content 1000 high and earlier rows 90 and 140 high, the third
        /// row gives 750, and the content is placed at y = -750.
        /// </summary>
        private void ScrollToMessage(long messageId)
        {
            RectTransform rt = m_messages.GetComponent<RectTransform>();
            
            float posY = rt.rect.height;
            
            for (int i = 0; i < m_chatUIList.Count; i ++)
            {
                if (m_chatUIList[i].GetMessageId() == messageId)
                {
                    Vector2 pos = rt.anchoredPosition;
                    pos.y = -posY;
                    rt.anchoredPosition = pos;

                    break;
                }

                posY -= (m_chatUIList[i].GetComponent<RectTransform>().rect.height + 10);
            }
        }

        /// <summary>
        /// Finds the first stored message, in channel order, that ChatManager reports as an unread
        /// reply, and scrolls to it. An id of 0 means none was found, and the view is then left
        /// unchanged.
        /// </summary>
        private void ScrollToOldestUnreadMessage()
        {
            ChatManager.Channel channelUI = Services.Get<ChatManager>().GetChannel(m_curChannelId);
            if (channelUI != null)
            {
                GameEventTypes.ChatMessage message = null;
                ChatManager chat = Services.Get<ChatManager>();
                long oldestUnreadMessage = 0;
                for (int i = 0; i < channelUI.GetNumMessages(); i++)
                {
                    message = channelUI.GetMessage(i);
                    if (chat.IsReplyMessage(message.message) && !chat.HaveReadAlready(message.messegeID))
                    {
                        oldestUnreadMessage = message.messegeID;
                        break;
                    }
                }

                if (oldestUnreadMessage != 0)
                {
                    ScrollToMessage(oldestUnreadMessage);
                }
            }
        }

        private bool IsScrollBarAtBottom()
        {
            // Values at or below 0.01 count as the bottom, as do values above 1.
            return m_scrollbar.value <= 0.01f || m_scrollbar.value > 1.0f;
        }

        /// <summary>
        /// Measures from the top of the content. If the message's bottom edge lies below the mask's
        /// bottom edge, the content is moved so that the two edges line up. For example, with
        /// content 1000, mask 400, and a message at y 700 with height 150, the content is set to y
        /// = -550, and the mask then covers 450 to 850.
        /// </summary>
        private void CheckAndAdjustMessageViewPosition(long messageId)
        {
            for (int i = 0; i < m_chatUIList.Count; i++)
            {
                if (m_chatUIList[i].GetMessageId() == messageId)
                {
                    RectTransform msgRt = m_chatUIList[i].GetComponent<RectTransform>();
                    RectTransform thisRt = m_messages.GetComponent<RectTransform>();
                    if (msgRt != null)
                    {
                        float maskHeight = m_maskGameObj.GetComponent<RectTransform>().rect.height;
                        float heightOfAboveTheCurrentMask = System.Math.Abs(thisRt.rect.height) - System.Math.Abs(thisRt.anchoredPosition.y);
                        Rect rtMask = new Rect(0, heightOfAboveTheCurrentMask, 100, maskHeight);
                        Rect rtMsg = new Rect(0, System.Math.Abs(msgRt.anchoredPosition.y), 100, msgRt.rect.height);
                        if (rtMsg.yMax > rtMask.yMax)
                        {
                            Vector2 temp = thisRt.anchoredPosition;
                            temp.y = -(thisRt.rect.height - (rtMsg.yMax - maskHeight));
                            thisRt.anchoredPosition = temp;
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Grows or shrinks the content by diffH. While the view is above its minimum height, it is
        /// also shifted by -diffH so that the visible rows stay in place. An open nudge dropdown is
        /// redrawn because the rows under it may have moved.
        /// </summary>
        private void AddViewHeight(float diffH)
        {
            if (m_messagesViewSizeHelper != null)
            {
                m_messagesViewSizeHelper.AddContentHeight(diffH);
                if (!m_messagesViewSizeHelper.IsMinHeight())
                {
                    m_messagesViewSizeHelper.AddPosY(-diffH);
                }

                if (_nowExpandChatMessageUI != null)
                {
                    if (_nowExpandChatMessageUI.IsShowingNudgeDropdownList())
                    {
                        _nowExpandChatMessageUI.ShowNudgeDropDownList();
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides the message mask. Payloads that are not bool are ignored.
        /// </summary>
        private EventResult OnShowMessageGo(object eventData)
        {
            if(null != m_maskGameObj && eventData is bool)
            {
                m_maskGameObj.SetActive((bool)eventData);
            }

            return null;
        }
    } 
}
