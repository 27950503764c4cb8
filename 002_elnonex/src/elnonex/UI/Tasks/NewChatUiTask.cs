/*
 * Wraps a chat panel that is loaded asynchronously from the "ui_prefabs" bundle and connects it to
 * game events. The constructor starts the load. Its callback stores the view, reparents it,
 * preloads it and only then creates the event listener, so Show, Destroy and the forwarding
 * members rely on the load having finished. Show(true) plays the view's transition in and
 * subscribes the chat handlers. Show(false) plays the transition out and unsubscribes all but the
 * mic-status and message-received handlers, which stay until Destroy. Pause and Resume map to
 * these. The handlers route incoming messages, typing, emoji, microphone, profile and mute events
 * to the view or to services.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Ri.Social;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.StateManagement;
using ELNONEX.UI.Views;
using ELNONEX.Utils;

namespace ELNONEX.UI.Tasks {
    public class NewChatUiTask {
        public const string CHATUI_PREFAB_PATH = "ChatUI.prefab";

        /// <summary>
        /// Null until the bundle load callback assigns it.
        /// </summary>
        private NewChatUiView _uiNewChatUiView = null;
        /// <summary>
        /// Created in the load callback after the view is set up, so a non-null listener implies a
        /// loaded view.
        /// </summary>
        private EventListener m_eventListener;

		public NewChatUiTask (Transform chatUiParent) {
            Services.Get<ResourceManager>().LoadUIFromBundle<NewChatUiView>(
				CHATUI_PREFAB_PATH,
				MainUiManager.Instance.UiCanvas,
				null,
				(result) => {
                    _uiNewChatUiView = result;
                    _uiNewChatUiView.SetParent(chatUiParent);
					_uiNewChatUiView.Preload(null);
					// Created last, so Destroy's null check on the listener also tells it the view
					// was prepared.
					m_eventListener = new EventListener();
                },
				"ui_prefabs"
            );
        }

        public void Pause() {
            this.Show(false);
        }

        public void Resume() {
            this.Show(true);
        }

        public void Show(bool show) {
            if (show) {
                ShowChatUi();
            } else {
                HideChatUi();
            }
        }
        
        /// <summary>
        /// Removes the chat handlers, then the two that HideChatEvent leaves in place. It also
        /// removes the profile-reply handler that OnViewProfilePressed may have left pending.
        /// Finally it destroys the view if it was loaded.
        /// </summary>
        public void Destroy() {
            if (null != m_eventListener) {
                HideChatEvent();
                m_eventListener.StopListeningForEvent(EGameEvents.ON_MICRO_STATUS_CHANGE);
                m_eventListener.StopListeningForEvent(EGameEvents.ON_MESSAGE_RECEIVED);
                m_eventListener.StopListeningForEvent(EGameEvents.NET_GetOthersProfile);
            }
            if (null != _uiNewChatUiView) {
                _uiNewChatUiView.Destroy();
            }
        }

        /// <summary>
        /// This and the members below forward straight to the view, so they need the load callback
        /// to have run first.
        /// </summary>
        public void SetChannel(string channelId)
        {
            _uiNewChatUiView.SetChannel(channelId);
        }

        public void CreateMessagePool(System.Action<object, string> cb = null, object userData = null, string channelId = null)
        {
            _uiNewChatUiView.CreateMessagePool(cb, userData, channelId);
        }

        public bool IsPoolReady
        {
            get { return _uiNewChatUiView.IsPoolReady();}
        }

        public bool IsShow
        {
            get { return _uiNewChatUiView.IsShow; }
        }

        public string CurrentChnnelId
        {
            get { return _uiNewChatUiView.CurrentChnnelId; }
        }

        public GameObject CurrentGameObject
        {
            get
            {
                return _uiNewChatUiView.gameObject;
            }
        }

        public Vector3 GetMessageRootPos()
        {
            return _uiNewChatUiView.GetMessageRootPos();
        }

        #region private methods

        void ShowChatUi() {
            _uiNewChatUiView.TransitionIn(null);
            ShowChatEvent();
        }

        void HideChatUi() {
            _uiNewChatUiView.TransitionOut(null);
            HideChatEvent();
        }

        /// <summary>
        /// Each subscription is guarded by isListeningForEvent, so repeated Show(true) or Resume
        /// calls never register a handler twice. The message-received handler is registered with 99
        /// where the others use 0.
        /// </summary>
        private void ShowChatEvent()
        {
            if (!m_eventListener.isListeningForEvent(EGameEvents.ON_SET_CHAT_MESSAGE))
                m_eventListener.ListenForEvent(EGameEvents.ON_SET_CHAT_MESSAGE, OnSetMessage, 0);
            if (!m_eventListener.isListeningForEvent(EGameEvents.ON_MESSAGE_CHANGE))
                m_eventListener.ListenForEvent(EGameEvents.ON_MESSAGE_CHANGE, HandleMessageChange, 0);
            if (!m_eventListener.isListeningForEvent(EGameEvents.ON_EMOJI_BUTTON_CLICKED))
                m_eventListener.ListenForEvent(EGameEvents.ON_EMOJI_BUTTON_CLICKED, HandleEmojiClicked, 0);
            if (!m_eventListener.isListeningForEvent(EGameEvents.ON_SEND_BUTTON_CLICKED))
                m_eventListener.ListenForEvent(EGameEvents.ON_SEND_BUTTON_CLICKED, OnSendClicked, 0);
            if (!m_eventListener.isListeningForEvent(EGameEvents.ON_EMOJI_BOX_CLICKED))
                m_eventListener.ListenForEvent(EGameEvents.ON_EMOJI_BOX_CLICKED, OnEmojiBoxClicked, 0);
            if (!m_eventListener.isListeningForEvent(EGameEvents.ON_MICRO_ON_CLICKED))
                m_eventListener.ListenForEvent(EGameEvents.ON_MICRO_ON_CLICKED, OnMicOnClicked, 0);
            if (!m_eventListener.isListeningForEvent(EGameEvents.ON_MICRO_OFF_CLICKED))
                m_eventListener.ListenForEvent(EGameEvents.ON_MICRO_OFF_CLICKED, OnMicOffClicked, 0);
            if (!m_eventListener.isListeningForEvent(EGameEvents.ON_MICRO_STATUS_CHANGE))
                m_eventListener.ListenForEvent(EGameEvents.ON_MICRO_STATUS_CHANGE, OnMicStatusChange, 0);
            if (!m_eventListener.isListeningForEvent(EGameEvents.ON_MESSAGE_RECEIVED))
                m_eventListener.ListenForEvent(EGameEvents.ON_MESSAGE_RECEIVED, HandleMsgReceived, 99);
            if (!m_eventListener.isListeningForEvent(EGameEvents.ON_CHAT_HEAD_CLICKED))
                m_eventListener.ListenForEvent(EGameEvents.ON_CHAT_HEAD_CLICKED, OnViewProfilePressed, 0);
            if (!m_eventListener.isListeningForEvent(EGameEvents.ON_MUTE_CLICKED))
                m_eventListener.ListenForEvent(EGameEvents.ON_MUTE_CLICKED, HandleMuteClicked, 0);
        }

        /// <summary>
        /// ON_MICRO_STATUS_CHANGE and ON_MESSAGE_RECEIVED are not removed here. Mic state and
        /// incoming messages therefore keep reaching the hidden view until Destroy.
        /// </summary>
        private void HideChatEvent()
        {
            m_eventListener.StopListeningForEvent(EGameEvents.ON_SET_CHAT_MESSAGE);
            m_eventListener.StopListeningForEvent(EGameEvents.ON_MESSAGE_CHANGE);
            m_eventListener.StopListeningForEvent(EGameEvents.ON_EMOJI_BUTTON_CLICKED);
            m_eventListener.StopListeningForEvent(EGameEvents.ON_SEND_BUTTON_CLICKED);
            m_eventListener.StopListeningForEvent(EGameEvents.ON_EMOJI_BOX_CLICKED);
            m_eventListener.StopListeningForEvent(EGameEvents.ON_MICRO_ON_CLICKED);
            m_eventListener.StopListeningForEvent(EGameEvents.ON_MICRO_OFF_CLICKED);
            m_eventListener.StopListeningForEvent(EGameEvents.ON_CHAT_HEAD_CLICKED);
            m_eventListener.StopListeningForEvent(EGameEvents.ON_MUTE_CLICKED);
        }

        /// <summary>
        /// A rich-format message from another user raises ON_RECEIVED_SOLO_MSG whenever the current
        /// channel is not "Live_Match", even if the message is dropped afterwards. The message is
        /// added only when its channel equals the current one and its format suits the channel:
        /// "Live_Public" rejects rich messages and "Live_Match" accepts only rich ones. For
        /// example, a plain message arriving while on "Live_Match" returns before being added.
        /// </summary>
        private EventResult HandleMsgReceived(object eventData)
        {
            GameEventTypes.ChatMessage msg = (GameEventTypes.ChatMessage)eventData;

            bool isRichMsg = ChatManager.IsRichMsgFormat(msg.message);
            if (isRichMsg && _uiNewChatUiView.CurrentChnnelId != "Live_Match" && msg.userId != Services.Get<PlayerManager>().GetLocalPlayerUserID())
            {
                ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.ON_RECEIVED_SOLO_MSG, null, false);
            }
            if (_uiNewChatUiView.CurrentChnnelId == "Live_Public" && isRichMsg)
                return null;
            if (_uiNewChatUiView.CurrentChnnelId == "Live_Match" && !isRichMsg)
                return null;

            if (!msg.channelId.Equals(_uiNewChatUiView.CurrentChnnelId))
                return null;

            // The list position is saved before adding. If the user had scrolled up, it is
            // restored so the new entry does not shift what they are reading. If the scroll bar is
            // at the bottom, the list scrolls down to show the new message.
            RectTransform messageList = _uiNewChatUiView.m_messages.GetComponent<RectTransform>();
            Vector2 lastPos = messageList.anchoredPosition;
            _uiNewChatUiView.AddMessage(msg);
            if (_uiNewChatUiView.IsScrollBarAtBottom())
            {
                _uiNewChatUiView.ScrollToBottom();
            }
            else
            {
                messageList.anchoredPosition = lastPos;
            }
            
            return null;
        }

        private EventResult HandleEmojiClicked(object eventData)
        {
            _uiNewChatUiView.HandleEmojiClicked(eventData);
            return null;
        }

        private EventResult OnSetMessage(object data)
        {
            _uiNewChatUiView.OnSetMessage(data);
            return null;
        }

        private EventResult HandleMessageChange(object data) {
            _uiNewChatUiView.HandleMessageChange(data);
            return null;
        }

        private EventResult OnEmojiBoxClicked(object data)
        {
            _uiNewChatUiView.OnEmojiBoxClicked();
            return null;
        }

        /// <summary>
        /// Empty text does nothing. Otherwise the send is reported through CountlyService and the
        /// text of m_chatMessage goes to the current channel through IChatService. Then
        /// m_inputField is cleared, and the emoji box is toggled closed if it is open.
        /// </summary>
        private EventResult OnSendClicked(object data){
            if (_uiNewChatUiView.m_chatMessage.text == string.Empty)
            {
                return null;
            }
            Services.Get<ELNONEX.Service.CountlyService>().SendChatMessage(true);
            var nickname = Services.Get<PlayerManager>().GetLocalPlayer().Name;
            if (string.IsNullOrEmpty(nickname))
                nickname = "Guest_NoName";
            Services.Get<IChatService>().SendMessage(_uiNewChatUiView.CurrentChnnelId, _uiNewChatUiView.m_chatMessage.text);

            _uiNewChatUiView.m_inputField.text = string.Empty;
            if (_uiNewChatUiView.m_emojiBox.IsShow)
                _uiNewChatUiView.OnEmojiBoxClicked();
            return null;
        }

#region Micro
        /// <summary>
        /// Without the Android RECORD_AUDIO permission, it requests it and returns at once, and
        /// OnMicOn runs later from the request callback. With the permission, OnMicOn runs
        /// directly.
        /// </summary>
        private EventResult OnMicOnClicked(object data)
        {

            if (!AndroidPermissionManager.Instance.IsPermitted("android.permission.RECORD_AUDIO"))
            {
                AndroidPermissionManager.Instance.RequestSpeechToTextPremission(() =>
                {
                    OnMicOn();    
                });

                return null;
            }

            OnMicOn();
            return null;
        }

        /// <summary>
        /// Swaps the buttons back to mic-on and raises ON_MICRO_ERROR_CLICKED.
        /// </summary>
        private EventResult OnMicOffClicked(object data)
        {
            _uiNewChatUiView.ButtonActionMicOn.gameObject.SetActive(true);
            _uiNewChatUiView.ButtonActionMicOff.gameObject.SetActive(false);
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.ON_MICRO_ERROR_CLICKED, null, false);
            return null;
        }

        /// <summary>
        /// The buttons switch to the mic-off state before authorization is checked.
        /// ON_MICRO_CLICKED is raised only when speech recognition is already authorized; otherwise
        /// this call only requests access.
        /// </summary>
        private void OnMicOn()
        {
            _uiNewChatUiView.ButtonActionMicOn.gameObject.SetActive(false);
            _uiNewChatUiView.ButtonActionMicOff.gameObject.SetActive(true);
            var status = KKSpeech.SpeechRecognizer.GetAuthorizationStatus();
            Debug.LogError(status);
            if (status != KKSpeech.AuthorizationStatus.Authorized)
            {
                
                KKSpeech.SpeechRecognizer.RequestAccess();
            }
            else
            {
                ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.ON_MICRO_CLICKED, null, false);
            }
        }

        /// <summary>
        /// The event data must be a boxed bool: true shows the mic-off button and false shows the
        /// mic-on button.
        /// </summary>
        private EventResult OnMicStatusChange(object data)
        {
            bool micOn = (bool)data;
            _uiNewChatUiView.ButtonActionMicOn.gameObject.SetActive(!micOn);
            _uiNewChatUiView.ButtonActionMicOff.gameObject.SetActive(micOn);
            return null;
        }
#endregion
        /// <summary>
        /// Only a boxed Int64 user id is accepted; any other data is ignored. It shows the loading
        /// indicator and subscribes OnGotOthersProfile before asking PlayerManager for the profile,
        /// so the handler is in place when the request starts.
        /// </summary>
        private EventResult OnViewProfilePressed(object evtData)
        {
            if (!(evtData is Int64))
                return null;
            long userId = (Int64)evtData;
            Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UI_DisplayLoading, true, false);
            this.m_eventListener.ListenForEvent(EGameEvents.NET_GetOthersProfile, this.OnGotOthersProfile, 0);
            Services.Get<PlayerManager>().GetOrUpdateProfile(userId);
            return null;
        }

        /// <summary>
        /// Unsubscribes itself first, so it handles one reply per request. It hides the loading
        /// indicator whatever the result and opens the profile popup only for non-null data.
        /// </summary>
        private EventResult OnGotOthersProfile(object evtData)
        {
            this.m_eventListener.StopListeningForEvent(EGameEvents.NET_GetOthersProfile);
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UI_DisplayLoading, false, false);
            GetProfile.ProfileDataRoot profileData = (GetProfile.ProfileDataRoot)evtData;
            if (profileData != null)
            {
                PopupManager.Instance.ShowPlayerProfile(profileData);
            }

            return null;
        }

        /// <summary>
        /// Mutes or unmutes the user through ChatManager according to data.mute. It then raises
        /// ON_REFRESH_MESSAGE_MUTE_BUTTON with that user id in both cases.
        /// </summary>
        private static EventResult HandleMuteClicked(object eventData)
        {
            var data = (GameEventTypes.MuteClickedData)eventData;
            if (data.mute)
            {
                Utils.Services.Get<ChatManager>().MuteUser(data.userId);
            }
            else
            {
                Utils.Services.Get<ChatManager>().UnmuteUser(data.userId);
            }
            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.ON_REFRESH_MESSAGE_MUTE_BUTTON, data.userId);
            return null;
        } 

        #endregion
    }
}
