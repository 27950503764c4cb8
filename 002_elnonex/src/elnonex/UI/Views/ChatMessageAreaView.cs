/*
 * Shows a scrolling list of chat bubbles. CreateBubbleMessage and CreateBubbleMessageSelf clone a
 * template, fill it in and queue it. Update then takes the queue, stacks each message below the
 * previous one, resizes the scroll content to fit and scrolls to the bottom. Layout heights are
 * read from the template by ClearMessages, which Reset also calls, so they stay zero until one of
 * those has run. Preload must run before any other call, because it supplies m_uiElements.
 */
namespace ELNONEX.UI.Views
{
	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections.Generic;
	using ELNONEX.Utils;

	public class ChatMessageAreaView : IView 
	{
		public const string UI_PREFAB_PATH 		= "converted/ChatMessageAreaUI.prefab";

		/// <summary>
		/// Space added below each message, used both when stacking messages and when summing the
		/// content height.
		/// </summary>
		public const float VERTICAL_GAP		= 10f;

		private ChatMessageAreaUIElements m_uiElements						= null;
		private Transform m_parent 											= null;

		/// <summary>
		/// Bubble height for a message whose text fits on one line, read from the template's Bubble
		/// child.
		/// </summary>
		private float m_defaultMessageUiHeight								= 0f;
		/// <summary>
		/// Preferred height of one line of template text; any text taller than this grows the
		/// bubble by the difference.
		/// </summary>
		private float m_oneLineTextHeight									= 0f;

		/// <summary>
		/// Y of the next message's top. It only decreases as messages are added, and is reset to 0
		/// when the messages are cleared.
		/// </summary>
		private float m_nextMessagePosY										= 0f;

		/// <summary>
		/// Messages already positioned; ClearMessages destroys them.
		/// </summary>
		private List<GameObject> m_chatMessages								= new List<GameObject>();
		/// <summary>
		/// Messages created but not yet positioned; Update drains this list.
		/// </summary>
		private List<GameObject> m_needProcessGameObjs						= new List<GameObject>();

		/// <summary>
		/// Only stores the parent; the UI is attached to it in InitView during Preload.
		/// </summary>
		public ChatMessageAreaView(Transform parent)
		{
			m_parent 														= parent;
		}

		/// <summary>
		/// Returns the clone, or null if the template is missing; the clone is positioned on the
		/// next Update, not here.
		/// </summary>
		public GameObject CreateBubbleMessage(long userId, string message, string title)
		{
			GameObject bubbleMessageGameObj 		= CreateBubbleMessageGameObj(m_uiElements.BubbleChatMessageTemplate, userId, message, title);

			return bubbleMessageGameObj;
		}

		public GameObject CreateBubbleMessageSelf(long userId, string message, string title)
		{
			GameObject bubbleMessageGameObj 		= CreateBubbleMessageGameObj(m_uiElements.BubbleChatMessageSelfTemplate, userId, message, title);
			
			return bubbleMessageGameObj;
		}

		private GameObject CreateBubbleMessageGameObj(GameObject templateGameObj, long userId, string message, string title)
		{
			if(templateGameObj != null)
			{
				GameObject bubbleMessageGameObj 		= GameObject.Instantiate(templateGameObj);
				if(bubbleMessageGameObj != null)
				{
						
					SetupMessageGameObj(bubbleMessageGameObj, userId, message, title);

					// Passing false keeps the clone's local layout values rather than its world
					// position when it moves under MessageRoot.
					bubbleMessageGameObj.transform.SetParent(m_uiElements.MessageRoot.transform, false);

					m_needProcessGameObjs.Add(bubbleMessageGameObj);
				}

				return bubbleMessageGameObj;
			}
			
			return null;
		}

		/// <summary>
		/// Only objects already in m_chatMessages are destroyed; clones still waiting in
		/// m_needProcessGameObjs survive and are laid out on the next Update.
		/// </summary>
		public void ClearMessages()
		{
			//Get default ui height from prefab.
			GetDefaultValues();
			
			for(int i=0; i<m_chatMessages.Count; ++i)
			{
				GameObject messageGameObj			= m_chatMessages[i];
				
				// Deactivating first hides the object at once, because Unity defers the actual
				// Destroy until the end of the frame.
				messageGameObj.SetActive(false);
				GameObject.Destroy(messageGameObj);

			}
			
			m_chatMessages.Clear();
			m_nextMessagePosY 										= 0f;
		}
		
		/// <summary>
		/// Grows the text and Bubble rects by how far the text exceeds one line, places the message
		/// at m_nextMessagePosY, then moves that position down for the next message.
		/// </summary>
		private void AddMessageGameObj(GameObject messageGameObj)
		{
			if(messageGameObj != null)
			{
				float deltaHeight							= 0;
				
				InlieText textElement						= messageGameObj.GetChildComponentByPath<InlieText>("ImageBubble/Text");
				if(textElement != null)
				{
					// E.g. a one-line height of 30 and a preferred height of 90 give an extra 60;
					// with a default bubble of 100, the Bubble becomes 160.
					deltaHeight									= Mathf.Max(textElement.preferredHeight - m_oneLineTextHeight, 0f);
					
					Vector2 textRectTrSizeDelta					= messageGameObj.GetChildComponentByPath<RectTransform>("ImageBubble/Text").sizeDelta;
					textRectTrSizeDelta.y						= m_oneLineTextHeight + deltaHeight;
					messageGameObj.GetChildComponentByPath<RectTransform>("ImageBubble/Text").sizeDelta	= textRectTrSizeDelta;
				}
				
				Vector2 messagePosition						= messageGameObj.GetComponent<RectTransform>().anchoredPosition;
				messagePosition.y							= m_nextMessagePosY;
				messageGameObj.GetComponent<RectTransform>().anchoredPosition						= messagePosition;
				
				m_chatMessages.Add(messageGameObj);
				
				Vector2 bubbleRectTrSizeDelta				= messageGameObj.GetChildComponentByPath<RectTransform>("Bubble").sizeDelta;
				bubbleRectTrSizeDelta.y						= m_defaultMessageUiHeight + deltaHeight;
				messageGameObj.GetChildComponentByPath<RectTransform>("Bubble").sizeDelta				= bubbleRectTrSizeDelta;

				messageGameObj.SetActive(true);
				// Continuing that example, the next message's top moves down by 100 + 60 + 10 =
				// 170.
				m_nextMessagePosY       					+= -(m_defaultMessageUiHeight + deltaHeight + VERTICAL_GAP);
			}
		}

		public int GetNumMessageGameObjs()
		{
			return m_chatMessages.Count;
		}

		/// <summary>
		/// Returns null instead of throwing when the index is out of range.
		/// </summary>
		public GameObject GetMessageGameObj(int index)
		{
			if(index >= 0 && index < GetNumMessageGameObjs())
			{
				return m_chatMessages[index];
			}

			return null;
		}
		
		public void SetMessageRootHeight(float height)
		{
			Vector2 rootRectTrSizeDelta			= m_uiElements.MessageRoot.GetComponent<RectTransform>().sizeDelta;
			rootRectTrSizeDelta.y				= height;
			
			m_uiElements.MessageRoot.GetComponent<RectTransform>().sizeDelta		= rootRectTrSizeDelta;
		}
		
		public void SetVerticalNormalizedPosition(float verticalPosition)
		{
			m_uiElements.Scroll.verticalNormalizedPosition	= verticalPosition;
		}

		/// <summary>
		/// A vertical normalized position of 0 is the bottom of a ScrollRect.
		/// </summary>
		public void ScrollToBottom()
		{
			SetVerticalNormalizedPosition(0);
		}

		/// <summary>
		/// The clone stays inactive until the timer below has sized its bubble, and the text goes
		/// through ChatManager.TransferMessage before it is displayed.
		/// </summary>
		private void SetupMessageGameObj(GameObject messageGameObj, long userId, string message, string title)
		{
			if(messageGameObj != null)
			{
				messageGameObj.SetActive(false);
				
				InlieText textElement					= messageGameObj.GetChildComponentByPath<InlieText>("ImageBubble/Text");
				if(textElement != null)
				{
					textElement.text					= Services.Get<ChatManager>().TransferMessage(message);
				}
				
				ProfileImageElements profileElements	= messageGameObj.GetChildComponentByPath<ProfileImageElements>("Profile");
				if(profileElements != null)
				{
					Services.Get<ProfileImageService>().UpdateProfileImage(new ProfileImageView(profileElements), userId);
				}
				
				Text titleElement					= messageGameObj.GetChildComponentByPath<Text>("ImageBubble/TextTitle");
				if(titleElement != null)
				{
					titleElement.text				= title;
				}
				
				Image bubbleImageElement			= messageGameObj.GetChildComponentByPath<Image>("ImageBubble/ChatBoxBG");
				if(bubbleImageElement != null)
				{
					// The green bubble is used when the title equals the local player's name.
					string spriteName				= title.Equals(Services.Get<PlayerManager>().GetLocalPlayerName()) ? "chat_green" : "chat";
					Services.Get<ResourceManager>().LoadSprite(spriteName, "SocialUIAtlas", bubbleImageElement, "ui_social", false);
				}
				
				// Sizing waits 0.03 seconds, presumably so the text's preferred size reflects the
				// newly assigned string before it is measured.
				Services.Get<TimerManager>().Schedule(
					0.03f,	
					delegate(Timer timer)
					{
						RectTransform bubbleRectTr		= messageGameObj.GetChildComponentByPath<RectTransform>("ImageBubble/ChatBoxBG");
						if(null != bubbleRectTr)
						{
							if(null != textElement)
							{
								var textTransform = textElement.transform as RectTransform;
                                if (null != textTransform)
                                {
                                    var width = LayoutUtility.GetPreferredWidth(textTransform) + 30;
                                    var height = LayoutUtility.GetPreferredHeight(textTransform) + 30;
                                    // The bubble is the text's preferred size plus 30 in each
                                    // direction, with the width capped at 690.
                                    bubbleRectTr.sizeDelta = new Vector2(width >= 690 ? 690 : width, height);
                                    messageGameObj.SetActive(true);
								}
							}
						}
					}
				);
			}
		}

		/// <summary>
		/// Leaves the previous values in place if the template or its children are missing.
		/// </summary>
		private void GetDefaultValues()
		{
			//user Default ui height
			if(m_uiElements.BubbleChatMessageTemplate != null)
			{
				GameObject bubbleGameObj = m_uiElements.BubbleChatMessageTemplate.FindChildByPath("Bubble");
				if(bubbleGameObj != null)
				{
					m_defaultMessageUiHeight			= bubbleGameObj.GetComponent<RectTransform>().sizeDelta.y;
				}
				
				InlieText textElement					= m_uiElements.BubbleChatMessageTemplate.GetChildComponentByPath<InlieText>("ImageBubble/Text");
				if(textElement != null)
				{
					m_oneLineTextHeight					= textElement.preferredHeight;
				}
			}
		}

		/// <summary>
		/// Nothing is laid out until this runs. Each queued message is positioned in order, the
		/// queue is emptied, the content height is recalculated and the view scrolls to the bottom.
		/// </summary>
		public void Update(float deltaTime)
		{
			if(m_needProcessGameObjs != null)
			{
				if(m_needProcessGameObjs.Count > 0)
				{
					for(int i=0; i<m_needProcessGameObjs.Count; ++i)
					{
						AddMessageGameObj(m_needProcessGameObjs[i]);
					}
					m_needProcessGameObjs.Clear();
					
					RefreshAreaSize();
					
					ScrollToBottom();
				}
			}
		}

		/// <summary>
		/// Sums the Bubble heights plus one gap per message, e.g. bubbles of 100 and 160 give 260 +
		/// 2 * 10 = 280.
		/// </summary>
		private void RefreshAreaSize()
		{
			float totalHeight										= 0f;
			for(int i=0; i<m_chatMessages.Count; ++i)
			{
				totalHeight											+= m_chatMessages[i].GetChildComponentByPath<RectTransform>("Bubble").sizeDelta.y;
			}
			
			totalHeight												+= m_chatMessages.Count * VERTICAL_GAP;
			
			SetMessageRootHeight(totalHeight);
		}

		/// <summary>
		/// ClearMessages also reloads the default heights from the template.
		/// </summary>
		public void Reset()
		{
			m_nextMessagePosY 										= 0f;
			ClearMessages();
		}

		public void ReSetParent(Transform parent)
		{
			m_parent 												= parent;
			m_uiElements.transform.SetParent(m_parent, false);
		}
		#region IVIew implementation

		public void Preload (IViewDelegates.OnPreloaded callback = null)
		{
			InitView(MainUiManager.Instance.GetUi<ChatMessageAreaUIElements>(UI_PREFAB_PATH));
			
			if(callback != null)
			{
				callback();
			}
		}

		
		/// <summary>
		/// Hides both templates so they are never shown as messages themselves; they are only
		/// cloned.
		/// </summary>
		private void InitView(ChatMessageAreaUIElements uiElements)
		{
			m_uiElements											= uiElements;
			m_uiElements.transform.SetParent(m_parent, false);
			
			if(m_uiElements.BubbleChatMessageTemplate != null)
			{
				m_uiElements.BubbleChatMessageTemplate.SetActive(false);
			}
			
			if(m_uiElements.BubbleChatMessageSelfTemplate != null)
			{
				m_uiElements.BubbleChatMessageSelfTemplate.SetActive(false);
			}
		}

		public void Close()
		{
			m_uiElements.gameObject.SetActive(false);
		}

		public void Destroy()
		{
			if(null != m_uiElements)
			{
				GameObject.Destroy(m_uiElements.gameObject);
			}
		}
		
		/// <summary>
		/// Enables scrolling while the area is shown; TransitionOut disables it again when hiding.
		/// </summary>
		public void TransitionIn(IViewDelegates.TransitionDone callback)
		{
			if(null == m_uiElements)
			{
				return;
			}
			
			m_uiElements.Scroll.enabled			= true;
			
			MainUiManager.Instance.ShowUI(m_uiElements.transform);
			
			if(callback != null)
			{
				callback();
			}
		}

		public void TransitionOut(IViewDelegates.TransitionDone callback)
		{
			if(null == m_uiElements)
			{
				return;
			}
			
			m_uiElements.Scroll.enabled			= false;
			
			MainUiManager.Instance.HideUI(m_uiElements.transform);
			
			if(callback != null)
			{
				callback();
			}
		}
		
		/// <summary>
		/// The back transitions change nothing and only invoke the callback.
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
		#endregion
	}
}
