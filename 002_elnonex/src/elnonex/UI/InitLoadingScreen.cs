/*
 * Drives the initial loading screen. Update cycles the dot text on a timer, while callers push the
 * total progress, status text and user id, each setter writing straight to its UI element.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
    public class InitLoadingScreen : MonoBehaviour
    {
        [SerializeField]
        private Text m_textStatus;
        [SerializeField]
        private Text m_textDot;
        [SerializeField]
        private Text m_textTotalProgress;
        [SerializeField]
        private Text m_userIdText;
        [SerializeField]
        private Image[] m_totalProgressImages;

        private const int TOTAL_COUNT = 30;
        private const float DOT_TIME = 0.25f;
        private const int DOT_COUNT = 5;
        private float m_curDotTime = 0;
        private string m_dot;

        private Color COLOR_WHITE = Color.white;
        private Color COLOR_CLEAR = Color.clear;

        void Start()
        {
            m_curDotTime = DOT_TIME;
        }

        void Update()
        {
            m_curDotTime -= Time.deltaTime;
            if (m_curDotTime <= 0)
            {
                // m_dot starts null, and appending to null yields ".". The text therefore runs
                // from one to five dots and wraps back to one, each step lasting 0.25 s.
                m_dot += ".";
                if (m_dot.Length > DOT_COUNT)
                {
                    m_dot = ".";
                }
                m_curDotTime = DOT_TIME;
            }

            m_textDot.text = m_dot;
        }

        public void UpdateTotalLoadingProgress(float progress)
        {
            // Progress is scaled to 30 steps and every image up to that index is lit. Example: 0.5
            // gives index 15, so images 0 to 15 turn white; even a progress of 0 lights image 0.
            int index = (int)(progress * TOTAL_COUNT);

            for (int i = 0; i < m_totalProgressImages.Length; ++i)
            {
                if (i <= index)
                {
                    m_totalProgressImages[i].color = COLOR_WHITE;
                }
                else
                {
                    m_totalProgressImages[i].color = COLOR_CLEAR;
                }
            }

            // UI 百分比
            m_textTotalProgress.text = progress.ToString("P2");
        }

        public void SetTextStatus(string text)
        {
            if (m_textStatus != null)
            {
                // Null becomes empty so that the text and the dot position still update.
                if (text == null)
                    text = string.Empty;

                m_textStatus.text = text;
                // The dot text is placed 5 units past the status text's preferred width, so the
                // dots trail the new wording.
                m_textDot.rectTransform.anchoredPosition = new Vector2(m_textStatus.rectTransform.anchoredPosition.x + 5 + m_textStatus.preferredWidth, m_textStatus.rectTransform.anchoredPosition.y);
            }
        }

        public void SetUserId(string userId)
        {
            if (m_userIdText != null)
            {
                m_userIdText.text = string.Format(" {0}: {1}", LocalizationManager.Localize(1286)/*ID*/, userId);
            }
        }
    }
}
