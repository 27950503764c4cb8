using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.Pool;

namespace ELNONEX.UI
{
    /// <summary>
    /// Base for chat views; holds scroll state, the message pool and the layout cursor that
    /// subclasses advance.
    /// </summary>
    public class ChatBaseUI : MonoBehaviourUi
    {
        /// <summary>
        /// Vertical gap between stacked messages, in layout units.
        /// </summary>
        protected const float ELEM_VER_GAP = 10f;

        protected ScrollRect m_scrollRect;         // Chat messge scrollview Component
        protected GameObject m_messages = null;        // messages 
        protected GameObject m_messagesRoot = null;            // Will be used for setting vertical layout
        protected GameObject m_inactivedMessagesRoot = null;

        protected MessagesViewSizeHelper m_messagesViewSizeHelper = null;

        protected float m_nextMessageY = 0;
        protected int m_curMessageIndex = 0;
        // Children pool
        protected ChatMessageGameObjPool m_chatMsgGameObjPool;

        protected bool m_firstMessage = true;

        // Scroll the list to bottom , called when added a message
        protected virtual void ScrollToBottom()
        {
            if (null != m_messages)
            {
                RectTransform elemRT = m_messages.GetComponent<RectTransform>();
                if (null != elemRT)
                {
                    // Sets y to minus the content height, which puts the content at its bottom
                    // edge under this anchoring.
                    elemRT.anchoredPosition = new Vector2(elemRT.anchoredPosition.x, -elemRT.sizeDelta.y);
                }
            }
        }

        protected virtual void ScrollToTop()
        {
            if (m_scrollRect != null)
            {
                // (0, 1) in normalized scroll space is the top-left.
                m_scrollRect.normalizedPosition = new Vector2(0, 1);
            }
        }

        // Called when a new message added , It will calculate the total height of new message
        protected virtual void AddMessage(GameEventTypes.ChatMessage data)
        {

        }

        // Called when reset the messages , when change to other chatting rooom
        protected virtual void ClearMessages()
        {
            // Resets the layout cursor so the next room's messages start from the top.
            m_nextMessageY = 0;
            // Set to -1 so an index incremented before use starts at 0.
            m_curMessageIndex = -1;

            m_firstMessage = true;

            if (m_messagesViewSizeHelper != null)
            {
                m_messagesViewSizeHelper.Reset();
            }
        }
    }   // ChatUI class
}   // RI namesoace
