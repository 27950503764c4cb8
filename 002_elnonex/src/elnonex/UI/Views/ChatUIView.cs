/*
 * Runs a chat panel whose tab bar offers a public and a system channel, drawing each message as a
 * pooled object stacked downward inside a scroll view. The constructor only stores the parent.
 * Preload attaches the UI, registers the long-lived event handlers and marks the view started, and
 * CreateMessagePool must create the pool before Show, which retries every 0.1 s until the pool
 * reports ready. A tab click clears the list and replays the channel's stored messages through
 * AddMessage, which filters and formats each one and hands it to AddChatMessageUI for layout.
 * Adding, deleting and resizing messages all adjust two shared values by the same height-plus-gap
 * amounts: m_nextMessageY and the size helper's content height.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;
using ELNONEX.Challenge;
using Ri.Social;
using TMPro;

namespace ELNONEX.UI.Views
{
	/// <summary>
	/// Implements IView so a view manager can drive it through Preload, the transitions and
	/// Destroy; most of the behaviour runs from event callbacks registered in InitEvent and Show
	/// rather than from direct calls.
	/// </summary>
	public class ChatUIView : IView
	{
		/// <summary>
		/// Prefab path that Preload passes to MainUiManager.GetUi to obtain the UI elements.
		/// </summary>
		public const string UI_PREFAB_PATH = "ChatUI.prefab";

		private ChatUIElements _uiElements;
		private Transform _uiParent;

		/// <summary>
		/// Message objects currently displayed, in top-to-bottom order, because AddChatMessageUI
		/// appends each one at m_nextMessageY. Every entry comes from the pool and is handed back
		/// through Recovery when it is cleared or deleted.
		/// </summary>
		private List<ChatMessageUI> m_chatUIList = new List<ChatMessageUI>();
		private List<string> m_selectedUserIds = new List<string>();

		ELNONEX.Event.GameEventListener m_eventListener;

		/// <summary>
		/// Empty means no channel is shown. Show resets it to empty so that ChangeChannel's
		/// same-channel check does not ignore the first tab press after the panel is reopened.
		/// </summary>
		private string m_curChannelId = string.Empty;
		private ELNONEX.Pool.ChatMessageGameObjPool m_chatMsgGameObjPool;
		private bool m_firstMessage = true;
		/// <summary>
		/// Id stored by HandleReportClicked and read later by SendReportToServer when the confirm
		/// button is pressed.
		/// </summary>
		private long currentReportMessageID;
		/// <summary>
		/// Ids for locally built messages, assigned by post-decrement: the first is -1, the next
		/// -2, and so on. This keeps each one distinct, so AddMessage's duplicate-id check does not
		/// drop them.
		/// </summary>
		private long m_nextLocalMessageId = -1;
		/// <summary>
		/// When true, HandleMsgReceived ignores incoming messages; here it is only ever set to
		/// false.
		/// </summary>
		private bool m_showingPlayerList = false;
		/// <summary>
		/// Time in realtimeSinceStartup seconds of the last time-ago refresh, used by UpdateTimeAgo
		/// to throttle unforced refreshes to one per minute.
		/// </summary>
		private float m_lastTimeCalcTimeAgo = 0.0f;

		/// <summary>
		/// Local Y at which the next message is placed. It starts at 0 and drops by height plus
		/// ELEM_VER_GAP for each message: heights 50 and 80 give positions 0 and -60, and the next
		/// slot is -150.
		/// </summary>
		private float m_nextMessageY = 0;
		private int m_curMessageIndex = -1;
		private const float ELEM_VER_GAP = 10f;
		private const string CHANNEL_NEW_GROUP = "new teams";
		public const string CHANNEL_NEW_GROUP_DEFAULT_NAME = "team";
		private const string CHANNEL_EDIT = "edit";
		private const string CHANNEL_INVITE = "invite";

		/// <summary>
		/// The single message currently expanded. HandleMessageItemExpand collapses the previous
		/// one when another expands. ClearMessages drops the reference because its object returns
		/// to the pool.
		/// </summary>
		private ChatMessageUI _nowExpandChatMessageUI = null;

		/// <summary>
		/// Cleared while SetInitStatusOfAllowChallengeToggle syncs the toggle, so that any
		/// OnAllowChallengeToggle run during that sync skips the one-time popups.
		/// </summary>
		private bool m_needToShowFTUEChallengePopup = true;

		private UnityEngine.GameObject m_thisGameObject;

		/// <summary>
		/// Only the parent is stored; _uiElements stays null until Preload, so Preload must run
		/// before any member that touches the UI.
		/// </summary>
		public ChatUIView(Transform parent)
		{
			_uiParent = parent;
		}

		public string GetCurrentChnnelId() 
		{
			return m_curChannelId;
		}

		/// <summary>
		/// InitView must come first because InitEvent already uses _uiElements. InitStart runs last
		/// so HasChatUIStarted answers only once the handlers exist. The callback runs
		/// synchronously.
		/// </summary>
		public void Preload(IViewDelegates.OnPreloaded callback = null)
		{
			InitView(MainUiManager.Instance.GetUi<ChatUIElements>(UI_PREFAB_PATH));
			InitEvent();
			InitStart();
			if (callback != null)
			{
				callback();
			}
		}
		public void Close() { }
		/// <summary>
		/// Destroying the listener drops every registered callback, then the pool and the UI object
		/// are released.
		/// </summary>
		public void Destroy()
		{
			if (m_eventListener != null)
			{
				m_eventListener.Destroy();
				m_eventListener = null;
			}
			if (m_chatMsgGameObjPool != null)
			{
				m_chatMsgGameObjPool.Destroy();
			}
			if (null != _uiElements)
			{
				UnityEngine.Object.Destroy(_uiElements.gameObject);
				_uiElements = null;
			}
		}

		/// <summary>
		/// Show may defer itself until the pool is ready, yet the callback is invoked right away,
		/// so a caller can be told the transition is done before the channel tabs exist.
		/// </summary>
		public void TransitionIn(IViewDelegates.TransitionDone callback)
		{
			MainUiManager.Instance.ShowUI(_uiElements.transform);
			Show();
			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// Hide removes only the display-time handlers that Show adds; the ones registered in
		/// InitEvent stay active while hidden.
		/// </summary>
		public void TransitionOut(IViewDelegates.TransitionDone callback)
		{
			MainUiManager.Instance.HideUI(_uiElements.transform);
			Hide();
			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// Back transitions change nothing and just complete.
		/// </summary>
		public void TransitionBackIn(IViewDelegates.TransitionDone callback)
		{
			if (callback != null)
			{
				callback();
			}
		}

		public void TransitionBackOut(IViewDelegates.TransitionDone callback)
		{
			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// With worldPositionStays false, the prefab keeps its local layout relative to the new
		/// parent.
		/// </summary>
		void InitView(ChatUIElements uiElements)
		{
			_uiElements = uiElements;
			_uiElements.transform.SetParent(_uiParent, false);
		}

		/// <summary>
		/// Calling this again does nothing once a pool exists. The pool is sized from the public
		/// channel's message count at call time, or 0 if that channel is missing, and it is given
		/// cb and userData. It must run before Show, which reads the pool.
		/// </summary>
		public void CreateMessagePool(Action<object> cb, object userData)
		{
			if (m_chatMsgGameObjPool != null)
				return;
			
			var channel = ELNONEX.Utils.Services.Get<ChatManager>().GetChannel("Live_Public");
			int maxMessageCount = (channel == null) ? 0 : channel.GetNumMessages();
			m_chatMsgGameObjPool = new ELNONEX.Pool.ChatMessageGameObjPool(_uiElements.m_messagesRoot, "ChatMessage.prefab", cb, userData, maxMessageCount);
		}

		public bool IsPoolReady()
		{
			return m_chatMsgGameObjPool != null && m_chatMsgGameObjPool.isPoolReady();
		}

		/// <summary>
		/// These handlers live for the whole life of the view. The mic-off button starts hidden so
		/// only mic-on is offered.
		/// </summary>
		private void InitEvent()
		{
			_uiElements._micOffButton.SetActive(false);
			m_eventListener = new ELNONEX.Event.GameEventListener();
			m_eventListener.ListenForEvent(EGameEvents.MessagingSys_OnSendClicked,new ELNONEX.Event.EventListener.EventCallback(HandleSendClicked));
			m_eventListener.ListenForEvent(EGameEvents.Chat_MessageExpanded,new ELNONEX.Event.EventListener.EventCallback(HandleMessageExpanded));
			m_eventListener.ListenForEvent(EGameEvents.Chat_OnReplyClicked,new ELNONEX.Event.EventListener.EventCallback(HandleReplyClicked));
			m_eventListener.ListenForEvent(EGameEvents.Chat_OnReportClicked, new ELNONEX.Event.EventListener.EventCallback(HandleReportClicked));
			m_eventListener.ListenForEvent(EGameEvents.Chat_OnMuteClicked, new ELNONEX.Event.EventListener.EventCallback(HandleMuteClicked));
			m_eventListener.ListenForEvent(EGameEvents.Chat_OnEmojiClicked, new ELNONEX.Event.EventListener.EventCallback(HandleEmojiClicked));
			m_eventListener.ListenForEvent(EGameEvents.ChatChannel_TabClicked, new ELNONEX.Event.EventListener.EventCallback(HandleChannelTabClicked));
			m_eventListener.ListenForEvent(EGameEvents.ChatChannel_NewChannelJoined, new ELNONEX.Event.EventListener.EventCallback(HandleNewChannelJoined));
			m_eventListener.ListenForEvent(EGameEvents.Chat_HasStarted, new ELNONEX.Event.EventListener.EventCallback(HasChatUIStarted));
			m_eventListener.ListenForEvent(EGameEvents.Chat_MessageItemExpand, new ELNONEX.Event.EventListener.EventCallback(HandleMessageItemExpand));
			m_eventListener.ListenForEvent(EGameEvents.ChatChannel_CopyURL, new ELNONEX.Event.EventListener.EventCallback(OnCopyUrl));
			m_eventListener.ListenForEvent(EGameEvents.Challenge_QuickFriendsMatch, new ELNONEX.Event.EventListener.EventCallback(OnChallengeQuickFriendsMatch));
			m_eventListener.ListenForEvent(EGameEvents.Challenge_QuickFriendsMatchFull, new ELNONEX.Event.EventListener.EventCallback(OnChallengeQuickFriendsMatchFull));
			m_eventListener.ListenForEvent(EGameEvents.Chat_SetMessage, new ELNONEX.Event.EventListener.EventCallback(OnSetMessage));

			m_eventListener.ListenForEvent(EGameEvents.MainGame_MicRecordStatusChanged, new ELNONEX.Event.EventListener.EventCallback(OnMicStatusChange));
			m_eventListener.ListenForEvent(EGameEvents.Network_SocialLinkSuccess, new  ELNONEX.Event.EventListener.EventCallback(OnLoginFacebookSuccess));
			m_eventListener.ListenForEvent(EGameEvents.FB_Update_Profile_Image, new  ELNONEX.Event.EventListener.EventCallback(OnUpdateFacebookProfile));
			m_eventListener.ListenForEvent(EGameEvents.Chat_OnViewProfileClicked, new  ELNONEX.Event.EventListener.EventCallback(OnViewProfilePressed));

			m_eventListener.ListenForEvent(EGameEvents.UI_Chat_InputValueChanged, new ELNONEX.Event.EventListener.EventCallback(HandleMessageChange));
			m_eventListener.ListenForEvent(EGameEvents.UI_Chat_ButtonSendClicked, new ELNONEX.Event.EventListener.EventCallback(OnSendClicked));
			m_eventListener.ListenForEvent(EGameEvents.UI_Chat_ButtonEmojiClicked, new ELNONEX.Event.EventListener.EventCallback(OnEmojiBoxClicked));

			m_eventListener.ListenForEvent(EGameEvents.UI_Chat_ButtonMicOnClicked, new ELNONEX.Event.EventListener.EventCallback(OnMicOnClicked));
			m_eventListener.ListenForEvent(EGameEvents.UI_Chat_ButtonMicOffClicked, new ELNONEX.Event.EventListener.EventCallback(OnMicOffClicked));


			m_eventListener.ListenForEvent(EGameEvents.UI_Chat_ToggleChallenge, new ELNONEX.Event.EventListener.EventCallback(OnAllowChallengeToggle));

			m_eventListener.ListenForEvent(EGameEvents.Speech_Authorized, new ELNONEX.Event.EventListener.EventCallback(OnSpeechAuthorized));
			m_chatUIList.Clear();
		}

		/// <summary>
		/// Set by InitStart at the end of Preload and reported by HasChatUIStarted.
		/// </summary>
		bool m_started = false;
		private void InitStart()
		{
			m_started = true;
		}

		public UnityEngine.GameObject GetPageObj()
		{
			return _uiElements.gameObject;
		}

		/// <summary>
		/// Static, so it is shared by every instance. While Show's body runs, any other Show call
		/// returns at once, including one triggered synchronously by the event Show sends.
		/// </summary>
		private static bool isTryingToEnable = false;
		public void Show()
		{
			if (isTryingToEnable)
			{
				return;
			}

			// While the pool is still loading, Show reschedules itself 0.1 s later and returns; it
			// keeps retrying until the pool reports ready.
			if(!m_chatMsgGameObjPool.isPoolReady())
			{
				ELNONEX.Utils.Services.Get<ELNONEX.TimerManager>().Schedule(0.1f, 
					delegate {
						Show();
					}, 
					null, 
					false);
				return;
			}
			isTryingToEnable = true;		
			// Each display-time handler is added only if it is not already registered, so repeated
			// Show calls never add it twice; Hide stops them again.
			if(!m_eventListener.isListeningForEvent(930))
			{
				m_eventListener.ListenForEvent(EGameEvents.Chat_ReceviedDisplayMessage, new ELNONEX.Event.EventListener.EventCallback(HandleMsgReceived), 99);
			}
			if(!m_eventListener.isListeningForEvent(914))
			{
				m_eventListener.ListenForEvent(EGameEvents.Chat_DeleteChatMessageUI, new ELNONEX.Event.EventListener.EventCallback(HandleDeleteChatMessageUI), 0);
			}

			if (!m_eventListener.isListeningForEvent(923))
			{
				m_eventListener.ListenForEvent(EGameEvents.Chat_OnEmojiClicked, new ELNONEX.Event.EventListener.EventCallback(HandleEmojiClicked));
			}

			if (!m_eventListener.isListeningForEvent(1028))
			{
				m_eventListener.ListenForEvent(EGameEvents.Friend_InviteDeclined, new ELNONEX.Event.EventListener.EventCallback(OnInviteDeclined));
			}

			// Tabs are rebuilt from scratch on every Show.
			ClearChannelTabs();
			CreateChannelTabs();

			m_curChannelId = string.Empty;

			// The event is sent only while the chat service reports Connected.
			if(ELNONEX.Utils.Services.Get<Ri.Social.IChatService>().getState() == ChatServiceState.Connected)
			{
				ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(922, null);
			}

			_uiElements.m_emojiList.CreateEmoji();
			SetInitStatusOfAllowChallengeToggle();


			isTryingToEnable = false;			
		}

		/// <summary>
		/// A listener that was never created is skipped.
		/// </summary>
		public void Hide()
		{
			if (m_eventListener != null)
			{
				m_eventListener.StopListeningForEvent(930);
				m_eventListener.StopListeningForEvent(914);
				m_eventListener.StopListeningForEvent(931);
				m_eventListener.StopListeningForEvent(923);
				m_eventListener.StopListeningForEvent(1028);
			}
		}

		/// <summary>
		/// Example: with the last refresh at 100 s, a call at 150 s does nothing unless forced,
		/// while a call at 161 s refreshes every shown message and records 161.
		/// </summary>
		private void UpdateTimeAgo(bool force)
		{
			if (force || ((UnityEngine.Time.realtimeSinceStartup - m_lastTimeCalcTimeAgo) > 60))
			{
				m_lastTimeCalcTimeAgo = UnityEngine.Time.realtimeSinceStartup;
				for (int i = 0; i < m_chatUIList.Count; ++i)
				{
					m_chatUIList[i].UpdateTimeAgo();
				}
			}
		}

		/// <summary>
		/// Changes the content height by diffH, which is negative when shrinking. Unless the helper
		/// is at its minimum height, it also moves the view by -diffH. Afterwards it reopens the
		/// expanded message's nudge list if that list was showing.
		/// </summary>
		private void AddViewHeight(float diffH) 
		{
			if (_uiElements.m_messagesViewSizeHelper != null)
			{
				_uiElements.m_messagesViewSizeHelper.AddContentHeight(diffH);
				if (!_uiElements.m_messagesViewSizeHelper.IsMinHeight())
				{
					_uiElements.m_messagesViewSizeHelper.AddPosY(-diffH);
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
		/// Distances are taken downward from the content top; only the Y values of the two rects
		/// matter. Example: content 1000, mask 400, anchored Y -700, message at Y -900 with height
		/// 80. The window ends at 1000-700+400 = 700, but the message ends at 980, so the anchored
		/// Y becomes -(1000-(980-400)) = -420, which lines the message's lower edge up with the
		/// window's.
		/// </summary>
		private void CheckAndAdjustMessageViewPosition(long messageId)
		{
			for (int i = 0; i < m_chatUIList.Count; ++i)
			{
				if (m_chatUIList[i].GetMessageId() == messageId)
				{
					var chatUIRectTrans = m_chatUIList[i].GetComponent<RectTransform>();
					var messageViewRectTrans = _uiElements.m_messages.GetComponent<RectTransform>();

					if (chatUIRectTrans != null)
					{
						float scrollViewHeight = _uiElements.m_maskGameObj.GetComponent<RectTransform>().rect.height;
						float messageViewBottom = Math.Abs(messageViewRectTrans.rect.height) - Math.Abs(messageViewRectTrans.anchoredPosition.y);

						Rect topPanelRect = new Rect(0, messageViewBottom, 100, scrollViewHeight);
						Rect bottomPanelRect = new Rect(0, Math.Abs(chatUIRectTrans.anchoredPosition.y), 100, chatUIRectTrans.rect.height);

						if (bottomPanelRect.yMax > topPanelRect.yMax)
						{
							Vector2 newAnchoredPosition = messageViewRectTrans.anchoredPosition;
							newAnchoredPosition.y = -(messageViewRectTrans.rect.height - (bottomPanelRect.yMax - scrollViewHeight));
							messageViewRectTrans.anchoredPosition = newAnchoredPosition;
						}
					}

					break;
				}
			}
		}

		/// <summary>
		/// This only logs the stored id and shows an acknowledgement popup.
		/// </summary>
		private void SendReportToServer()
		{
			RiDebug.Log("We need the API to report the messageID: " + currentReportMessageID);
			PopupManager.Instance.LoadDialoguePopup(delegate(DialoguePopup p_popup) {
				p_popup.transform.SetAsLastSibling();
				p_popup.SetTitleText(LocalizationManager.Localize(108));
				p_popup.SetBodyText(LocalizationManager.Localize(109));
			});
		}

		/// <summary>
		/// The bottom bar is shown for every channel except the system channel, which hides it. For
		/// the two known channels, the scroll mask copies the layout of that channel's placeholder
		/// anchor, and the minimum content height becomes the anchor height truncated to an int. A
		/// missing mask or anchor returns early and skips the scroll.
		/// </summary>
		private void SetupMaskAnchor(string channelName)
		{
			_uiElements.m_bottomGameObj.SetActive(true);
			if(channelName.Equals("Live_Public"))
			{
				if (_uiElements.m_maskGameObj == null || _uiElements.m_publicChannelMaskAnchor == null)
				{
					return;
				}
				var scrollMaskRecrtTrans = _uiElements.m_maskGameObj.GetComponent<RectTransform>();
				var publicAnchor = _uiElements.m_publicChannelMaskAnchor.GetComponent<RectTransform>();
				scrollMaskRecrtTrans.anchorMin = publicAnchor.anchorMin;
				scrollMaskRecrtTrans.anchorMax = publicAnchor.anchorMax;
				scrollMaskRecrtTrans.anchoredPosition = publicAnchor.anchoredPosition;
				scrollMaskRecrtTrans.sizeDelta = publicAnchor.sizeDelta;
				_uiElements.m_messagesViewSizeHelper.minHeight = (int)publicAnchor.rect.height;
			}
			else if(channelName.Equals("Live_Sys"))
			{
				_uiElements.m_bottomGameObj.SetActive(false);
				if (_uiElements.m_maskGameObj == null || _uiElements.m_systemChannelMaskAnchor == null)
				{
					return;
				}
				var scrollMaskRecrtTrans = _uiElements.m_maskGameObj.GetComponent<RectTransform>();
				var systemAnchor = _uiElements.m_systemChannelMaskAnchor.GetComponent<RectTransform>();
				scrollMaskRecrtTrans.anchorMin = systemAnchor.anchorMin;
				scrollMaskRecrtTrans.anchorMax = systemAnchor.anchorMax;
				scrollMaskRecrtTrans.anchoredPosition = systemAnchor.anchoredPosition;
				scrollMaskRecrtTrans.sizeDelta = systemAnchor.sizeDelta;
				_uiElements.m_messagesViewSizeHelper.minHeight = (int)systemAnchor.rect.height;
			}
			ScrollToBottom();
		}

		private void ClearChannelTabs()
		{
			if(_uiElements.m_channelTabsRootUI != null)
			{
				_uiElements.m_channelTabsRootUI.RemoveAll();
			}
		}

		private void CreateChannelTabs()
		{
			
			if(_uiElements.m_channelTabsRootUI != null)
			{
				var cm = ELNONEX.Utils.Services.Get<ChatManager>();
				_uiElements.m_channelTabsRootUI.AddChannel("Live_Public", LocalizationManager.Localize(247));
				_uiElements.m_channelTabsRootUI.AddChannel("Live_Sys", LocalizationManager.Localize(711));
			}
		}

		/// <summary>
		/// Example: "[12345]" gives 12345, while "[]", "[abc]" and "x[1]" all give 0. Because 0
		/// means "not a challenge", a text of "[0]" is also treated as not a challenge.
		/// </summary>
		private long GetGroupMatchChallengeID(string text)
		{
			if (text.IndexOf("[") == 0
				&& text.LastIndexOf("]") == text.Length - 1
				&& text.Length > 2)
			{
				string strChallengeID = text.Substring(1, text.Length - 2);
				long challengeID = 0;
				if (long.TryParse(strChallengeID, out challengeID))
				{
					return challengeID;
				}
			}
			return 0;
		}

		/// <summary>
		/// In a ScrollRect, normalized (0,0) is the bottom of the content.
		/// </summary>
		private void ScrollToBottom()
		{
			_uiElements.m_scrollRect.normalizedPosition = new Vector2(0, 0);
		}
		
		/// <summary>
		/// Finds the first stored message in channel order that is a reply and has not been read,
		/// then scrolls to it. An id of 0 doubles as "none found", so if nothing qualifies the view
		/// stays where it was.
		/// </summary>
		private void ScrollToOldestUnreadMessage()
		{
			ChatManager.Channel channel = ELNONEX.Utils.Services.Get<ChatManager>().GetChannel(m_curChannelId);
			if (channel != null)
			{
				GameEventTypes.ChatMessage chatMessage = null;
				var cm = ELNONEX.Utils.Services.Get<ChatManager>();
				long msgID = 0;
				for (int i = 0; i < channel.GetNumMessages(); ++i)
				{
					chatMessage = channel.GetMessage(i);
					if(cm.IsReplyMessage(chatMessage.message) && !cm.HaveReadAlready(chatMessage.messegeID))
					{
						msgID = chatMessage.messegeID;
						break;
					}
				}
				
				if(msgID != 0)
				{
					ScrollToMessage(msgID);
				}
			}
		}

		/// <summary>
		/// Starts from the full content height and subtracts height plus gap for each message above
		/// the target. Example: content 1000 with messages of 100 and 200 above the target gives
		/// 1000-110-210 = 680, so the anchored Y becomes -680. If the id is not displayed, nothing
		/// moves.
		/// </summary>
		private void ScrollToMessage(long messageId)
		{
			var messageViewRectTrans = _uiElements.m_messages.GetComponent<RectTransform>();
			float messageViewBottom = messageViewRectTrans.rect.height;
			for (int i = 0; i < m_chatUIList.Count; ++i)
			{
				if (m_chatUIList[i].GetMessageId() == messageId)
				{
					Vector2 newAnchoredPosition = messageViewRectTrans.anchoredPosition;
					newAnchoredPosition.y = -messageViewBottom;
					messageViewRectTrans.anchoredPosition = newAnchoredPosition;
					break;
				}
				messageViewBottom -= m_chatUIList[i].GetComponent<RectTransform>().rect.height + ELEM_VER_GAP;
			}

			

		}

		/// <summary>
		/// The expanded reference is dropped first because its object is about to be recycled. Then
		/// every object goes back to the pool and the layout counters and size helper return to
		/// their empty state.
		/// </summary>
		private void ClearMessages()
		{
			_nowExpandChatMessageUI = null;
			for(int i=0; i<m_chatUIList.Count; ++i)
			{
				m_chatMsgGameObjPool.Recovery(m_chatUIList[i].gameObject);
			}
			
			m_chatUIList.Clear();
			m_nextMessageY = 0;
			m_curMessageIndex = -1;
			m_firstMessage = true;

			if (_uiElements.m_messagesViewSizeHelper != null)
			{
				_uiElements.m_messagesViewSizeHelper.Reset();
			}
		}
		
		/// <summary>
		/// The background is sized first so that GetHeight reflects the content. Example: with
		/// m_nextMessageY at -150 and a height of 40, the message sits at -150, the next slot moves
		/// to -200 and the view grows by 50. A null message or a missing root places and records
		/// nothing.
		/// </summary>
		private void AddChatMessageUI(ChatMessageUI chatMessageUI)
		{
		   if (chatMessageUI != null 
			    && _uiElements.m_messagesRoot != null)
			{
				chatMessageUI.CalcAndSetBackgroundSize();
				Vector2 anchoredPosition = Vector2.zero;
				anchoredPosition = chatMessageUI.gameObject.GetComponent<RectTransform>().anchoredPosition;
				anchoredPosition.y = m_nextMessageY;
				chatMessageUI.gameObject.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
				
				m_chatUIList.Add(chatMessageUI);

				float diffH = 0;
				float height = 0;
				height = chatMessageUI.GetHeight();
				diffH += height;
				diffH += ELEM_VER_GAP;
				m_nextMessageY -= diffH;
				AddViewHeight(diffH);
			}
		}

		/// <summary>
		/// Time-ago labels of the messages already shown are refreshed before the new one is
		/// handled.
		/// </summary>
		private void AddMessage(GameEventTypes.ChatMessage data)
		{
			UpdateTimeAgo(true);
			if(_uiElements.m_messagesRoot == null)
				return;

			// A message whose id is already displayed is ignored. In the system channel, a
			// same-user entry is overwritten in place through ResetMessage, which does not lay the
			// list out again. Entries without source data are skipped.
			for(int i=0; i<m_chatUIList.Count; ++i)
			{
				if(m_chatUIList[i].srcMessageData != null)
				{
					if(m_chatUIList[i].srcMessageData.id == data.messegeID)
					{
						return;
					} 					
					//keep only the lastest message of user.id in channel.sys
					else if(data.channelId == "Live_Sys"
						    && m_chatUIList[i].srcMessageData.channel == data.channelId
						    && data.userId == m_chatUIList[i].srcMessageData.userId)
					{
						ChatMessageUI existingChatUI = m_chatUIList[i];
						var msgData = new ChatMessageUI.MessageData();
						msgData.userId = data.userId;
						msgData.id = data.messegeID;
						msgData.channel = data.channelId;
						msgData.msg = data.message;
						msgData.time = data.createdTime;
						existingChatUI.ResetMessage(msgData);
						return;
					} 
				}
			}

			// This is kept separate from data.userId because match results clear it; the profile
			// lookup further down still uses data.userId.
			long postedUserID = data.userId;
			string title = string.Empty;
			string message = data.message;

			//message handling
			RichMsg richMessage = null;
			// Match results get a title and no sender, and share-room messages pass the checks
			// below. Any other rich type is emptied here and so dropped later.
			bool isRichMsg = ChatManager.IsRichMsgFormat(message);
			if (isRichMsg)
			{
				richMessage = ChatManager.ReadRichMsg(message);
				switch (richMessage.type)
				{
				case RichMsgType.MatchResult:
					postedUserID = 0;
					title = LocalizationManager.Localize(263);//matching result
					message = ChatManager.MakeMatchResultMessage((RichMsgMatchResultAnnouncement)richMessage);
					break;
				case RichMsgType.ShareRoom:
					{
						if(ELNONEX.Utils.Services.Get<ChatManager>().IsMutedUser(postedUserID))//去除muteUser
						{
							return;
						}
					
						//share room超過10分钟消息不再顯示
						long shareroomID = ELNONEX.Utils.Services.Get<ChatManager>().GetShareRoomMessageId(postedUserID);
						if (shareroomID != data.messegeID) 
						{
							return;
						}

						// The difference is divided by 1000 before it becomes seconds. For
						// example, 600000 gives 600 s, so Minutes is 10 and the message is
						// dropped, while 599000 gives 599 s and it is shown. The Days and Hours
						// checks catch gaps of an hour or more, where Minutes alone would wrap.
						TimeSpan ts = TimeSpan.FromSeconds((ELNONEX.Utils.Services.Get<ELNONEX.Networking.Realtime.RTAService>().GetServerEpocTime() - data.createdTime) / 1000);
						if (ts.Days > 0 || ts.Hours > 0 || ts.Minutes >= 10) 
						{
							return;
						}

						var msg = (RichMsgShareRoom)richMessage;
						message = LocalizationManager.LocalizeFormat(785, msg.matchKey);
					}
					break;
				default:
					message = string.Empty;
					break;
				}
			}

			// The raw text, not the formatted one, is checked. A group-match message is never
			// displayed; its id is announced through the event instead.
			long groupMatchID = GetGroupMatchChallengeID(data.message);
			if (groupMatchID != 0)
			{
				ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(941, groupMatchID);
				message = string.Empty;
				return;
			}
			// Covers plain empty text as well as rich types emptied above.
			if (message == string.Empty)
				return;

			//create the message ui object
			UnityEngine.GameObject rawImgGameObj;

			// A failed pool fetch is logged and the message is skipped.
			rawImgGameObj = m_chatMsgGameObjPool.GetObject();
			if (rawImgGameObj == null)
			{
				RiDebug.LogError("Create chat message game object from pool failed!");
				return;
			}

			//create message ui
			ChatMessageSizeHelper messageSizeHelper = rawImgGameObj.GetComponent<ChatMessageSizeHelper>();
			if (null != messageSizeHelper)
			{
				messageSizeHelper.CorrectSize();
			}

			ChatMessageUI chatUIView = rawImgGameObj.GetComponent<ChatMessageUI>();
			// Share-room data and a nonzero challenge id are attached before SetupUI.
			if (richMessage != null)
			{
				if (richMessage.type == RichMsgType.ShareRoom)
				{
					chatUIView.SetCustomData((RichMsgShareRoom)richMessage);
				}
			}

			if(data.challengeId != 0)
			{
				chatUIView.SetChallengeID(data.challengeId);
			}

			if (rawImgGameObj != null
				&& chatUIView != null)
			{
				// The last argument tells the message whether the system channel is the one on
				// display.
				chatUIView.SetupUI(ChatMessageUI.MessageType.Message, 
					new ChatMessageUI.MessageData 
					{
					userId = postedUserID,
						id = data.messegeID,
						channel = data.channelId,
						title = title,
						msg = message,
						time = data.createdTime
				}, false, isRichMsg, m_curChannelId.Equals("Live_Sys"));

				// Messages without a title, which is every type except match results, receive the
				// sender's display name whenever the profile request answers, which can be after
				// layout.
				if (title == string.Empty)
				{
					ELNONEX.Utils.Services.Get<PlayerManager>().GetProfile(
						 data.userId,
						 delegate (ELNONEX.HTTPRequests.GetProfile.ProfileDataRoot profile)
						 {
							 chatUIView.SetTitle(profile.appDisplayName, m_curChannelId.Equals("Live_Sys"));
						 }
						);
				}

				if (isRichMsg && richMessage != null)
				{
					chatUIView.SetRichMsgType(richMessage.type);
				}
				// Layout happens here. Afterwards the sender is subscribed to online-status
				// updates.
				AddChatMessageUI(chatUIView);

				bool success = ELNONEX.Utils.Services.Get<ELNONEX.Service.OnlineStatusChecker>().SubscribeToUser(data.userId, false);
			}
		}

		/// <summary>
		/// Picking the channel already shown does nothing. Otherwise the list is cleared and each
		/// stored message is replayed in order, with a profile request for each sender first. The
		/// view scrolls to the bottom and then to the oldest unread reply, which takes precedence.
		/// For an unknown channel, a warning is logged, the list stays empty and the id is still
		/// recorded.
		/// </summary>
		private void ChangeChannel(string channelId)
		{
			if(m_curChannelId.Equals(channelId))
				return;	

			m_curChannelId = channelId;
			ClearMessages();

			ChatManager.Channel channel = ELNONEX.Utils.Services.Get<ChatManager>().GetChannel(channelId);
			if(channel != null)
			{
				int count = channel.GetNumMessages();

				long postedUserId = 0;

				var playerManager = ELNONEX.Utils.Services.Get<PlayerManager>();
				GameEventTypes.ChatMessage chatMessage = null;
				for (int i = 0; i < count; ++i)
				{
					chatMessage = channel.GetMessage(i);
					postedUserId = chatMessage.userId;
					playerManager.GetOrUpdateProfile(postedUserId);
					AddMessage(chatMessage);
				}

				ScrollToBottom();
				ScrollToOldestUnreadMessage();
			}
			else
			{
				RiDebug.LogWarning("Chat channel not found! channelId="+channelId);
			}
		}

		/// <summary>
		/// Each message refreshes its own profile image.
		/// </summary>
		private void UpdateLocalPlayerRawImage()
		{
			for (int i = 0; i < m_chatUIList.Count; ++i)
			{
				m_chatUIList[i].ShowProfileWhenFBLogin();
			}
		}

		/// <summary>
		/// Scrollbar values at or below 0.01, and any value above 1, count as being at the bottom.
		/// </summary>
		private bool IsScrollBarAtBottom()
		{
			return ((_uiElements.m_scrollbar.value <= 0.01f) || (_uiElements.m_scrollbar.value > 1.0f));
		}

		/// <summary>
		/// chatIndex starts at Count so that nothing moves until the target is found. Example with
		/// gap 10: items 50, 60 and 70 high sit at 0, -60 and -130. Deleting the middle one adds
		/// the gap to give 70, moves the third to -60 and raises m_nextMessageY from -210 to -140.
		/// Deleting the first adds no gap. The target must have source data.
		/// </summary>
		private void DeleteChatMessageUI(ChatMessageUI chatMessageUI)
		{
			float height = chatMessageUI.GetHeight();
			int chatIndex = m_chatUIList.Count;
			for(int i=0; i<m_chatUIList.Count; ++i)
			{
				if(m_chatUIList[i].srcMessageData != null)
				{
					if (i > chatIndex)
					{
						Vector2 anchoredPosition = m_chatUIList[i].gameObject.GetComponent<RectTransform>().anchoredPosition;
						anchoredPosition.y += height;
						m_chatUIList[i].gameObject.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
					}
					else if (m_chatUIList[i].srcMessageData.id == chatMessageUI.srcMessageData.id)
					{
						chatIndex = i;
						if (i > 0)
						{
							height += ELEM_VER_GAP;
						}
					}
				}
			}
			m_nextMessageY += height;
			chatMessageUI.Reset();
			AddViewHeight(-height);
			m_chatUIList.Remove(chatMessageUI);
			m_chatMsgGameObjPool.Recovery(chatMessageUI.gameObject);
		}

		/// <summary>
		/// With no local player, nothing changes. Otherwise the toggle mirrors the profile's
		/// challenge flag while popups are suppressed.
		/// </summary>
		private void SetInitStatusOfAllowChallengeToggle()
		{
			var localPlayer = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer(false);
			if (localPlayer != null)
			{
				bool isChallengeEnabled = localPlayer.GetProfile().data.AreChallengesEnabled;
				m_needToShowFTUEChallengePopup = false;
				_uiElements.m_allowChallengeToggleRoot.isOn = isChallengeEnabled;
				EnableAllowChallengeToggle(isChallengeEnabled);
				m_needToShowFTUEChallengePopup = true;
			}
		}

		/// <summary>
		/// Swaps the on and off images, sets the label text and shows or hides challenge controls
		/// on the local player's own messages.
		/// </summary>
		private void EnableAllowChallengeToggle(bool p_enable)
		{
			if (null != _uiElements.m_allowChallengeTabImageOn)
			{
				_uiElements.m_allowChallengeTabImageOn.gameObject.SetActive(p_enable);
			}
			if (null != _uiElements.m_allowChallengeTabImageOff)
			{
				_uiElements.m_allowChallengeTabImageOff.gameObject.SetActive(!p_enable);
			}

			int textId = p_enable ? 198 : 199;
			_uiElements.m_allowChallengeToggleText.text = LocalizationManager.Localize(textId);
			UpdateSelfChallengeUI(p_enable);
		}

		/// <summary>
		/// Only messages whose userID equals the local player's id are updated.
		/// </summary>
		private void UpdateSelfChallengeUI(bool show)
		{
			for (int i = 0; i < m_chatUIList.Count; ++i)
			{
				if (m_chatUIList[i].userID == ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer(false).UserId)
				{
					m_chatUIList[i].SetChallengeUI(show);
				}
			}
		}

		//
		// EVENTS
		//

		private ELNONEX.Event.EventResult HandleMsgReceived(object eventData)
		{		
			// A message for the shown channel is appended, and the view follows to the bottom only
			// if the scrollbar was already there. A message for another channel is not displayed,
			// but its group-match id is still announced.
			if(!m_showingPlayerList)
			{
				var chatMessage = (GameEventTypes.ChatMessage)eventData;
				if(chatMessage.channelId.Equals(m_curChannelId)) {
					AddMessage(chatMessage);
					if(IsScrollBarAtBottom())
					{
						ScrollToBottom();
					}
					else
					{
						RectTransform rectTransform = _uiElements.m_messages.GetComponent<RectTransform>();
						float valueY = rectTransform.sizeDelta.y;
						float resetY = rectTransform.sizeDelta.y - valueY;
						var pos = rectTransform.anchoredPosition;
						pos.y -= resetY;
						rectTransform.anchoredPosition = pos;
					}
				}
				else
				{
					long groupMatchID = GetGroupMatchChallengeID(chatMessage.message);
					if (groupMatchID != 0)
					{
						ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(941, groupMatchID);
					}
				}
			}
			return null;
		}

		private ELNONEX.Event.EventResult HandleDeleteChatMessageUI(object eventData)
		{
			// The payload is a message id; only the first matching entry is deleted.
			var messageId = (long)eventData;
			for (int i = 0; i < m_chatUIList.Count; ++i)
			{
				if (m_chatUIList[i].srcMessageData != null
					&& m_chatUIList[i].srcMessageData.id == messageId)
				{
					DeleteChatMessageUI(m_chatUIList[i]);
					break;
				}
			}
			return null;
		}

		private ELNONEX.Event.EventResult HandleSendClicked(object eventData)
		{
			string userName = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer(false).Name;
			if(userName == null || userName == string.Empty)
			{
				userName = "Guest_NoName";
			}
			// The text always goes to the public channel, whatever tab is showing.
			ELNONEX.Utils.Services.Get<Ri.Social.IChatService>().SendMessage("Live_Public", (string)eventData, null);
			return null;
		}

		private ELNONEX.Event.EventResult HandleMessageExpanded(object eventData)
		{
			// Every message after the changed one moves by changedHeight, so a negative change
			// moves them up. The view and the next slot change by the same amount. Example: with a
			// change of 30 and m_nextMessageY at -200, later items drop 30 and the slot becomes
			// -230. Only growth triggers the visibility check.
			GameEventTypes.ChatMessageHeightChanged messageHeight = (GameEventTypes.ChatMessageHeightChanged)eventData;

			bool found = false;
			RectTransform itemRectTransform;
			long messageId = messageHeight.messageId;
			int length = m_chatUIList.Count;
			for (int i = 0; i < length; ++i)
			{
				if (found)
				{
					itemRectTransform = m_chatUIList[i].GetComponent<RectTransform>();
					if (null != itemRectTransform)
					{
						itemRectTransform.anchoredPosition = new Vector2(itemRectTransform.anchoredPosition.x, itemRectTransform.anchoredPosition.y - messageHeight.changedHeight);
					}
				}
				if (!found && messageId == m_chatUIList[i].GetMessageId())
				{
					found = true;
				}
			}

			AddViewHeight(messageHeight.changedHeight);
			m_nextMessageY -= messageHeight.changedHeight;

			if (messageHeight.changedHeight > 0)
			{
				CheckAndAdjustMessageViewPosition(messageId);
			}

			return null;
		}

		private ELNONEX.Event.EventResult HandleReplyClicked(object eventData)
		{
			string user = (string)eventData;
			user = string.Format("@{0}",user);

			string[] currentWords = _uiElements.m_inputField.text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

			for (int i = 0; i < currentWords.Length;++i)
			{
				if (currentWords[i] == user)
				{
					return null;
				}
			}

			_uiElements.m_inputField.text = string.Format("{0} {1}",user, _uiElements.m_inputField.text);
			_uiElements.m_inputField.Select();
			return null;
		}

		/// <summary>
		/// The message is looked up in the public channel only. The popup waits for the profile
		/// request; with no profile the name is null, which string.Format prints as empty.
		/// Confirming calls SendReportToServer with the stored id.
		/// </summary>
		private ELNONEX.Event.EventResult HandleReportClicked(object eventData)
		{
			currentReportMessageID = (long)eventData;
			var msgData = ELNONEX.Utils.Services.Get<ChatManager>().GetMessageById("Live_Public", currentReportMessageID);
			string messageUser = null;
			ELNONEX.Utils.Services.Get<PlayerManager>().GetProfile(msgData.userId, delegate(ELNONEX.HTTPRequests.GetProfile.ProfileDataRoot profile)
			{
				if (profile != null)
				{
					messageUser = profile.appDisplayName;
				}
				PopupManager.Instance.LoadDialoguePopup(delegate(DialoguePopup p_popup) {
					p_popup.transform.SetAsLastSibling();
					p_popup.SetTitleText(LocalizationManager.Localize(145));
					p_popup.SetBodyText(string.Format(LocalizationManager.Localize(146), messageUser));
					p_popup.SetButtonCount(2);
					p_popup.SetRightButtonText(LocalizationManager.Localize(145));
					p_popup.SetRightButtonCallback(SendReportToServer);
				});
			});
			return null;
		}

		/// <summary>
		/// Mutes or unmutes the user, then broadcasts that user's id.
		/// </summary>
		private ELNONEX.Event.EventResult HandleMuteClicked(object eventData)
		{
			var muteClickedData = (GameEventTypes.MuteClickedData)eventData;
			if(muteClickedData.mute)
			{
				ELNONEX.Utils.Services.Get<ChatManager>().MuteUser(muteClickedData.userId);
			}
			else
			{
				ELNONEX.Utils.Services.Get<ChatManager>().UnmuteUser(muteClickedData.userId);
			}
			ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(928, muteClickedData.userId);
			return null;
		}

		/// <summary>
		/// The extra 1 counts the separating space. Example: with a limit of 100, text of 95 and a
		/// 4-character code, 100 is not over the limit, so the code is appended.
		/// </summary>
		private ELNONEX.Event.EventResult HandleEmojiClicked(object eventData)
		{
			string emojiCode = (string)eventData;
			if(_uiElements.m_inputField.text.Length + emojiCode.Length + 1 <= _uiElements.m_inputField.characterLimit)
			{
				_uiElements.m_inputField.text = string.Format("{0} {1}",_uiElements.m_inputField.text,emojiCode);
			}
			return null;
		}
		
		/// <summary>
		/// ChangeChannel rebuilds the list synchronously, while the mask setup and its scroll to
		/// the bottom run 0.05 s later.
		/// </summary>
		private ELNONEX.Event.EventResult HandleChannelTabClicked(object eventData)
		{
			_uiElements.m_emojiBox.Hide(false);
			_uiElements.m_stickerBox.Hide();
			string channelId = (string)eventData;
			m_showingPlayerList = false;
			ELNONEX.Utils.Services.Get<TimerManager>().Schedule(0.05f, OnDelaySetupMaskAnchor, channelId);
			ChangeChannel(channelId);
			return null;
		}

		/// <summary>
		/// The timer's Data carries the channel id given to Schedule.
		/// </summary>
		private void OnDelaySetupMaskAnchor(ELNONEX.Timer timer)
		{
			SetupMaskAnchor((string)timer.Data);
		}

		/// <summary>
		/// Joins of other channels are ignored. For the two known ones, tabs are rebuilt and the
		/// tab that was current is pressed again.
		/// </summary>
		private ELNONEX.Event.EventResult HandleNewChannelJoined(object eventData)
		{
			var channel = (Ri.Social.ChatChannel)eventData;
			string channelId = channel.GetId();
			if(channelId != "Live_Public" && channelId != "Live_Sys")
				return null;
			string currentChannelId = m_curChannelId;
			ClearChannelTabs();
			CreateChannelTabs();
			_uiElements.m_channelTabsRootUI.PressTab(currentChannelId);

			return null;
		}
		
		private ELNONEX.Event.EventResult HasChatUIStarted(object eventData)
		{
			// Answers the query only once Preload has run InitStart; before that it returns null.
			if(m_started)
			{
				return new ELNONEX.Event.EventResult(true, true);
			}
			else
			{
				return null;
			}
		}

		private ELNONEX.Event.EventResult HandleMessageItemExpand(object eventData)
		{
			ChatMessageUI chatMessageUI = (ChatMessageUI)eventData;
			// The last-child test uses sibling order under the root, not the list order. Expanding
			// the same message again does nothing; expanding another collapses the previous one,
			// so at most one stays expanded.
			var lastItemTransform = _uiElements.m_messagesRoot.transform.GetChild(_uiElements.m_messagesRoot.transform.childCount - 1);

			if ((null != lastItemTransform)
				&& (lastItemTransform.GetInstanceID() == chatMessageUI.transform.GetInstanceID()))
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

		private ELNONEX.Event.EventResult OnCopyUrl(object eventData)
		{
			if(m_curChannelId == CHANNEL_NEW_GROUP)
			{
				return null;
			} 
			return null;
		}

		private ELNONEX.Event.EventResult OnChallengeQuickFriendsMatch(object eventData)
		{
			// The local announcement gets a fresh negative id and the current server time. It then
			// goes through AddMessage's usual filtering and formatting.
			var data = eventData as GameEventTypes.QuickFriendsMatchData;
			if (data != null)
			{
				GameEventTypes.ChatMessage chatMessage = new GameEventTypes.ChatMessage();
				chatMessage.channelId = data.channlID;
				chatMessage.userId = data.creatorId;
				chatMessage.message = string.Format("{0} has created {1} Match!", data.creatorName, data.teamsizeText);
				chatMessage.createdTime = ELNONEX.Utils.Services.Get<ELNONEX.Networking.Realtime.RTAService>().GetServerEpocTime();
				chatMessage.challengeId = data.challengeID;
				chatMessage.messegeID = m_nextLocalMessageId--;
				AddMessage(chatMessage);
			}

			return null;
		}

		private ELNONEX.Event.EventResult OnChallengeQuickFriendsMatchFull(object eventData)
		{
			// Every shown message loses its challenge id. A long payload also sends an event that
			// hides the invitation UI for that challenge.
			for (int i = 0; i < m_chatUIList.Count; i++)
			{
				m_chatUIList[i].SetChallengeID(0);
			}

			if (eventData is long)
			{
				ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(1039, new GameEventTypes.ChallengeSetupInvitationUI{ show = false, challengeId = (long)eventData } );
			}

			return null;
		}

		private ELNONEX.Event.EventResult OnSetMessage(object data)
		{
			var message = (string)data;
			_uiElements.m_chatInput.text = message;
			return null;
		}

		private ELNONEX.Event.EventResult OnMicStatusChange(object data)
		{
			// Exactly one of the two mic buttons is shown, reflecting the recording state.
			bool isRecording = (bool)data;
			_uiElements._micOnButton.SetActive(!isRecording);
			_uiElements._micOffButton.SetActive(isRecording);
			return null;
		}

		private ELNONEX.Event.EventResult OnLoginFacebookSuccess(object eventData)
		{
			return null;
		}
		private ELNONEX.Event.EventResult OnShowMessageGo(object eventData)
		{
			// A non-bool payload, or a missing mask, changes nothing.
			if (null != _uiElements.m_maskGameObj && eventData is bool)
			{
				bool show = (bool)eventData;
				if (show)
				{
					MainUiManager.Instance.ShowUI(_uiElements.m_maskGameObj.transform);
				}
				else
				{
					MainUiManager.Instance.HideUI(_uiElements.m_maskGameObj.transform);
				}
			}
			return null;
		}

		private ELNONEX.Event.EventResult OnUpdateFacebookProfile(object eventData)
		{
			UpdateLocalPlayerRawImage();
			return null;
		}

		private ELNONEX.Event.EventResult OnViewProfilePressed(object evtData)
		{
			if(evtData is long)
			{
				// Each press adds a profile listener. OnGotOthersProfile removes it and sends the
				// matching false for the true sent here.
				long targetPlayerUserID = (long)evtData;
				ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(563, true);
				m_eventListener.ListenForEvent(EGameEvents.Network_GotOthersProfile, new ELNONEX.Event.EventListener.EventCallback(OnGotOthersProfile));
				ELNONEX.Utils.Services.Get<PlayerManager>().GetOrUpdateProfile(targetPlayerUserID);
			}
			return null;
		}

		private ELNONEX.Event.EventResult OnGotOthersProfile(object evtData)
		{
			// Stops listening right away, so only the first reply after a press opens a popup, and
			// only when a profile is present.
			m_eventListener.StopListeningForEvent(729);
			ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(563, false);
			
			ELNONEX.HTTPRequests.GetProfile.ProfileDataRoot profile = (ELNONEX.HTTPRequests.GetProfile.ProfileDataRoot)evtData;

			if(profile != null)
			{
				PopupManager.Instance.ShowPlayerProfile(profile, null);
			}
			return null;
		}

		private ELNONEX.Event.EventResult OnProfileImageLongPressed(object data)
		{
			// Long presses on the local player's own image are ignored. For anyone else, the
			// display name is inserted as a mention through HandleReplyClicked.
			long userId = (long)data;
			if (userId != ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayerUserID())
			{
				ELNONEX.Utils.Services.Get<PlayerManager>().GetProfile(userId, delegate(ELNONEX.HTTPRequests.GetProfile.ProfileDataRoot profile) {
					if(!string.IsNullOrEmpty(profile.appDisplayName))
					{
						HandleReplyClicked(profile.appDisplayName);
					}
				});
			}
			return null;
		}

		private ELNONEX.Event.EventResult OnInviteDeclined(object eventData)
		{
			// Re-enables the friend-request button on every message from the user who declined.
			var playerInfo = (GameEventTypes.FriendInviteData)eventData;
			for (int i = 0; i < m_chatUIList.Count; i++)
			{
				if (m_chatUIList[i].userID == playerInfo.userId)
				{
					m_chatUIList[i].SetFriendRquestBtnInteractable(true);
				}
			}
			return null;
		}


		/// <summary>
		/// Turns each bracketed token into a quad tag for the preview. Example: "hi [smile]!"
		/// becomes "hi &lt;quad name=smile /&gt;!". Replace converts every copy of the same token
		/// at once. A "[" with no later "]" stops the loop and stays as typed.
		/// </summary>
		private ELNONEX.Event.EventResult HandleMessageChange(object data)
		{
			string inputString = _uiElements.m_inputField.text;
			int contentLinkStart = inputString.IndexOf("[");
			int contentLinkEnd = contentLinkStart >= 0 ? inputString.IndexOf("]", contentLinkStart) : -1;

			string content = string.Empty;

			while (contentLinkStart >= 0 && contentLinkEnd >= 0)
			{
				content = inputString.Substring(contentLinkStart + 1, contentLinkEnd - (contentLinkStart + 1));
				string source = "[" + content + "]";
				string target = "<quad name=" + content + " />";
				inputString = inputString.Replace(source, target);
				contentLinkStart = inputString.IndexOf("[");
				contentLinkEnd = contentLinkStart >= 0 ? inputString.IndexOf("]", contentLinkStart) : -1;
			}
			_uiElements.m_chatMessage.text = inputString;
			return null;
		}
		
		private ELNONEX.Event.EventResult OnSendClicked(object data)
		{
			// Presses are ignored while either button effect is playing. The send happens in the
			// callback registered on the effect, using the converted preview text; empty text
			// sends nothing.
			if(_uiElements.m_sendBtnEffect.m_IsShowing || _uiElements.m_emojiBtnEffect.m_IsShowing)
				return null;

			_uiElements.m_sendBtnEffect.RegisterCb(()=>
			{
				//empty message, do nothing
				if(_uiElements.m_chatMessage.text == string.Empty)
					return;
				ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>().SendChatMessage(true);
				ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(909, _uiElements.m_chatMessage.text);
				_uiElements.m_inputField.text = string.Empty;
				_uiElements.m_emojiBox.Hide(false);
				_uiElements.m_stickerBox.Hide();
			}
			);
			_uiElements.m_sendBtnEffect.ShowEffect();
			
			return null;
		}

		private ELNONEX.Event.EventResult OnEmojiBoxClicked(object data)
		{
			// Presses are ignored while either effect plays. Opening the emoji box closes the
			// sticker box first, and pressing again closes the emoji box.
			if(_uiElements.m_emojiBtnEffect.m_IsShowing || _uiElements.m_sendBtnEffect.m_IsShowing)
				return null;

			_uiElements.m_emojiBtnEffect.RegisterCb(()=>
			{
				if(_uiElements.m_emojiBox.IsShow)
				{
					_uiElements.m_emojiBox.Hide(false);
				}
				else
				{
					if(_uiElements.m_stickerBox.IsShow)
						_uiElements.m_stickerBox.Hide();
					_uiElements.m_emojiBox.Show(false);
				}
				
			}
			);
			_uiElements.m_emojiBtnEffect.ShowEffect();	
			return null;
		}

		private ELNONEX.Event.EventResult OnSpeechAuthorized(object data)
		{
			// A successful authorization sends the same event that OnMicOnClicked sends when
			// access is already granted.
			bool success = (bool)data;
			if(success)
				ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(533);
			return null;
		}

		private ELNONEX.Event.EventResult OnMicOnClicked(object data)
		{
			// Without the audio permission, the button flip and the speech access request wait for
			// the permission callback. With it, the buttons flip at once and the event is sent
			// only if speech access is already authorized.
			if(!AndroidPermissionManager.Instance.IsPermitted(AndroidPermissionManager.RECORD_AUDIO))
			{
				AndroidPermissionManager.Instance.RequestSpeechToTextPremission(()=>{
					 _uiElements._micOnButton.SetActive(false);
					_uiElements._micOffButton.SetActive(true);
					
					KKSpeech.SpeechRecognizer.RequestAccess();
				});
			}
			else
			{
				_uiElements._micOnButton.SetActive(false);
				_uiElements._micOffButton.SetActive(true);

				KKSpeech.AuthorizationStatus status = KKSpeech.SpeechRecognizer.GetAuthorizationStatus();
				if(status != KKSpeech.AuthorizationStatus.Authorized)
				{
					KKSpeech.SpeechRecognizer.RequestAccess();
				}
				else
				{
					ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(533);
				}
			}
			return null;
		}

		private ELNONEX.Event.EventResult OnMicOffClicked(object data)
		{
			// Restores the mic-on button and sends the stop event.
			_uiElements._micOnButton.SetActive(true);
			_uiElements._micOffButton.SetActive(false);
			ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(535);
			return null;
		}

		private ELNONEX.Event.EventResult OnAllowChallengeToggle(object eventData)
		{
			// The choice is passed to the challenge manager and reflected in the UI. The first
			// time each direction is chosen, a popup appears unless suppressed, and the seen flag
			// is set before it loads.
			bool isChallengeEnabled = (bool)eventData;
			ELNONEX.Utils.Services.Get<ELNONEX.Challenge.ChallengeManager>().AllowToBeChallenged(isChallengeEnabled);
			var localPlayer = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer(false);

			EnableAllowChallengeToggle(isChallengeEnabled);

			if (isChallengeEnabled)
			{
				if(!localPlayer.GetProfile().data.client__seenChallengesActiveMsg)
				{
					if (m_needToShowFTUEChallengePopup)
					{
						localPlayer.SetSeenChallengesActiveMsg();
		                PopupManager.Instance.LoadDialoguePopup(delegate(DialoguePopup p_popup) {
							p_popup.transform.SetAsLastSibling();
							p_popup.SetTitleText(LocalizationManager.Localize(104));
							p_popup.SetBodyText(LocalizationManager.Localize(105));
				        });
					}
				}
			}
			else if(!localPlayer.GetProfile().data.client__seenChallengesInactiveMsg)
			{
				if (m_needToShowFTUEChallengePopup)
				{
					localPlayer.SetSeenChallengesInactiveMsg();
		            PopupManager.Instance.LoadDialoguePopup(delegate(DialoguePopup p_popup) {
						p_popup.transform.SetAsLastSibling();
						p_popup.SetTitleText(LocalizationManager.Localize(106)); 
						p_popup.SetBodyText(LocalizationManager.Localize(107));
						
		            });
				}
			}

			return null;
		}
	}
}
