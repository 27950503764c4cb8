/*
 * Lays out one chat line as a name followed by its message, and remembers the message and user
 * ids. SetValues writes both texts and ids, moves the message's left edge past the name, then
 * resizes the line height within the configured bounds. Clear empties the texts and zeroes the ids
 * without resizing.
 */
using UnityEngine;

namespace ELNONEX.UI.Views
{
    public class MiniChatMessageView : MonoBehaviour
    {
        /* private property
        ------------------------------------------------------------------------------*/
        // Serialize Field
        [SerializeField]
        private float m_minHeight;
        [SerializeField]
        private float m_maxHeight;
        /// <summary>
        /// Gap between the end of the name text and the start of the message.
        /// </summary>
        [SerializeField]
        private float m_leftTextPadding;

        [SerializeField]
        private InlieText m_nameText;
        [SerializeField]
        private InlieText m_messageText;

        // variable
        private long m_messageId;
        private long m_userId;

        /* public function
        ------------------------------------------------------------------------------*/
        public void Clear()
        {
            m_nameText.text = string.Empty;
            m_messageText.text = string.Empty;

            m_userId = 0;
            m_messageId = 0;
        }

        public void SetValues(string name, string text, long messageId, long userId)
        {
            m_nameText.text = name;
            m_messageText.text = text;

            m_messageId = messageId;
            m_userId = userId;

            // Runs before UpdateHeight, so the height is measured after the message rect has been
            // moved past the name.
            UpdateMessageText();
            UpdateHeight();
        }

        public string GetName()
        {
            return m_nameText.text;
        }

        public string GetText()
        {
            return m_messageText.text;
        }

        public float GetHeight()
        {
            // Reads the height last written by UpdateHeight, or the prefab's own height if
            // SetValues has not run yet.
            return this.gameObject.GetComponent<RectTransform>().sizeDelta.y;
        }

        public long GetMessageId()
        {
            return m_messageId;
        }

        public long GetUserId()
        {
            return m_userId;
        }

        /* private function
        ------------------------------------------------------------------------------*/
        private void UpdateMessageText()
        {
            var textRectTransform = m_messageText.GetComponent<RectTransform>();
            // Only the left offset moves, and the bottom offset is kept. With padding 8 and a name
            // 52 wide, the message's left edge sits 60 units in.
            textRectTransform.offsetMin = new Vector2(m_leftTextPadding + m_nameText.preferredWidth, textRectTransform.offsetMin.y);
        }

        private void UpdateHeight()
        {
            var rectTransform = this.gameObject.GetComponent<RectTransform>();

            var targetSize = new Vector2(rectTransform.sizeDelta.x, Mathf.Max(m_nameText.preferredHeight, m_messageText.preferredHeight));
            // The height is clamped into the configured range: with bounds 30 and 90, a preferred
            // height of 120 gives 90 and one of 20 gives 30.
            targetSize.y = Mathf.Max(m_minHeight, Mathf.Min(targetSize.y, m_maxHeight));

            rectTransform.sizeDelta = targetSize;
        }
	}
}
