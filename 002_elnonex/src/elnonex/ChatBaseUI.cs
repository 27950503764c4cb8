/*
 * Base component for chat views. It holds the scroll view, message containers, pool and layout
 * cursor that subclasses use when placing messages. AddMessage does nothing here, so subclasses
 * supply it, while ClearMessages resets the cursor, the index and the first-message flag, and also
 * resets the size helper when one is set.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.Pool;

namespace ELNONEX
{
	public class ChatBaseUI : MonoBehaviour
	{
		protected const float ELEM_VER_GAP = 10f;

		protected UnityEngine.UI.ScrollRect m_scrollRect;
		protected GameObject m_messages;
		protected GameObject m_messagesRoot;
		protected GameObject m_inactivedMessagesRoot;
		protected MessagesViewSizeHelper m_messagesViewSizeHelper;

		protected float m_nextMessageY;
		protected int m_curMessageIndex;

		protected ChatMessageGameObjPool m_chatMsgGameObjPool;
		protected bool m_firstMessage = true;

		protected virtual void ScrollToBottom()
		{
			// Does nothing until the content object and its RectTransform exist.
			if (null != m_messages)
			{
				RectTransform rectTransform = m_messages.GetComponent<RectTransform>();
				if (null != rectTransform)
				{
					// The y offset is set to the content height, moving the content up. For example, a height of
					// 800 gives y = 800.
					rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, rectTransform.sizeDelta.y);
				}
			}
		}

		protected virtual void ScrollToTop()
		{
			if (m_scrollRect != null)
			{
				// In a Unity ScrollRect, a normalized position of (0, 1) is the top-left, so the
				// view shows the first messages.
				m_scrollRect.normalizedPosition = new Vector2(0, 1);
			}
		}

		protected virtual void AddMessage(GameEventTypes.ChatMessage data) 
		{
		}

		protected virtual void ClearMessages()
		{
			m_nextMessageY = 0;
			m_curMessageIndex = -1;
			m_firstMessage = true;

			if (m_messagesViewSizeHelper != null)
			{
				m_messagesViewSizeHelper.Reset();
			}
		}
	}
}
