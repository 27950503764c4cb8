/*
 * Drives one mini chat row. SetValues writes the name and text, keeps the message and user ids,
 * moves the message's left edge past the name, then sets the row height to the taller text clamped
 * between MinHeight and MaxHeight. The constructor calls Clear, which blanks both texts and the
 * message id but leaves the user id.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
    public class MiniChatMessage
    {
        private long m_messageId;
        private long m_userId;
        private MiniChatMessageElements m_uiElements;

        public MiniChatMessage(MiniChatMessageElements elements)
        {
            m_uiElements = elements;
            Clear();
        }

        public void SetValues(string name, string text, long messageId, long userId)
        {
            // If either text is missing, nothing changes, ids included.
            if (m_uiElements.NameText != null && m_uiElements.MessageText != null)
            {
                m_uiElements.NameText.text = name;
                m_uiElements.MessageText.text = text;
                m_messageId = messageId;
                m_userId = userId;
                //Set padding to accommodate for the width of the name
                RectTransform rect = m_uiElements.MessageText.GetComponent<RectTransform>();
                // E.g. LeftTextPadding 10 and a name 80 wide put the message's left edge at 90;
                // the name's width is read after its new text is set.
                rect.offsetMin = new Vector2(m_uiElements.LeftTextPadding + m_uiElements.NameText.preferredWidth, rect.offsetMin.y);
                //Update height
                UpdateHeight();
                // Runs after UpdateHeight: a preferred height of 120 with limits 40 and 100 ends
                // at 100, and 20 ends at 40.
                AdjustHeight();
            }
        }

        public void Clear()
        {
            if (m_uiElements != null)
            {
                m_uiElements.NameText.text = string.Empty;
                m_uiElements.MessageText.text = string.Empty;
                m_messageId = 0;
            }
        }

        public string GetName()
        {
            return m_uiElements.NameText.text;
        }

        public string GetText()
        {
            return m_uiElements.MessageText.text;
        }

        /// <summary>
        /// Row height after the last SetValues, as set by AdjustHeight.
        /// </summary>
        public float GetHeight()
        {
            return m_uiElements.gameObject.GetComponent<RectTransform>().sizeDelta.y;
        }

        public long GetMessageId()
        {
            return m_messageId;
        }

        public long GetUserId()
        {
            return m_userId;
        }

        private void UpdateHeight()
        {
            RectTransform rect = m_uiElements.gameObject.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, Mathf.Max(m_uiElements.NameText.preferredHeight, m_uiElements.MessageText.preferredHeight));
        }

        private void AdjustHeight()
        {
            RectTransform rect = m_uiElements.gameObject.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, Mathf.Max(m_uiElements.MinHeight, Mathf.Min(rect.sizeDelta.y, m_uiElements.MaxHeight)));
        }
    }
}
