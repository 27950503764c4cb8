using TMPro;
using UnityEngine;

namespace ELNONEX
{
    /// <summary>
    /// The big number of the last ten seconds of a match (MainGameTimeFinalCountDownUI prefab).
    /// </summary>
    public class MainGameTimeFinalCountDownUI : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI m_countText;

        public void SetupContents(int remainTime)
        {
            SetupContents(remainTime.ToString());
        }

        public void SetupContents(string text)
        {
            if (m_countText != null)
            {
                m_countText.text = text;
            }
        }

        /// <summary>
        /// Clears the shown number before the next one is set.
        /// </summary>
        public void ResetElems()
        {
            SetupContents(string.Empty);
        }
    }
}
