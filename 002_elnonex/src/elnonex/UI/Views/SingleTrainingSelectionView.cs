/*
 * Holds the state and widgets of one training-mode card. Callers store a game mode and gold,
 * silver and bronze achievement records on the card and read them back later. The other methods
 * toggle and fill the record text, medal icon, timed-practice labels, lock icons and tier prize
 * texts. The card exposes its background rectangle's position and size for layout done elsewhere.
 */
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI.Views
{
    public class SingleTrainingSelectionView : MonoBehaviour
    {
        /// <summary>
        /// This value is only stored and returned; nothing in this class acts on it.
        /// </summary>
        private GameMode m_gameMode;

        /// <summary>
        /// Like the game mode, these three records are only stored and returned; the card never
        /// reads them itself.
        /// </summary>
        private AchievementListRequest.AchievementData m_goldAchievementData;
        private AchievementListRequest.AchievementData m_silverAchievementData;
        private AchievementListRequest.AchievementData m_bronzeAchievementData;

        [SerializeField]
        private RectTransform m_backgroundImage;
        [Header("MatchInfo")]
        [SerializeField]
        private Text m_recordText;
        [SerializeField]
        private Image m_prizeIcon;
        [SerializeField]
        private Text m_timePracticeTitle;
        [SerializeField]
        private Text m_timePracticeCountTxt;
        [SerializeField]
        private Image m_practiceCountlockIcon;
        [SerializeField]
        private Text m_prizeTextGold;
        [SerializeField]
        private Text m_prizeTextSilver;
        [SerializeField]
        private Text m_prizeTextBronze;
        [Header("StadiumImg")]
        [SerializeField]
        private Image m_lockIcon;

        public void SetGameMode(GameMode mode)
        {
            m_gameMode = mode;
        }

        public GameMode GetGameMode()
        {
            return m_gameMode;
        }

        public void SetGoldAchievementData(AchievementListRequest.AchievementData data)
        {
            m_goldAchievementData = data;
        }
        public AchievementListRequest.AchievementData GetGoldAchievementData()
        {
            return m_goldAchievementData;
        }

        public void SetSilverAchievementData(AchievementListRequest.AchievementData data)
        {
            m_silverAchievementData = data;
        }
        public AchievementListRequest.AchievementData GetSilverAchievementData()
        {
            return m_silverAchievementData;
        }

        public void SetBronzeAchievementData(AchievementListRequest.AchievementData data)
        {
            m_bronzeAchievementData = data;
        }
        public AchievementListRequest.AchievementData GetBronzeAchievementData()
        {
            return m_bronzeAchievementData;
        }

        public void ShowPrizeIcon(bool show)
        {
            m_prizeIcon.gameObject.SetActive(show);
        }

        /// <summary>
        /// Title and count are toggled together, so one never shows without the other.
        /// </summary>
        public void ShowTimePractice(bool show)
        {
            m_timePracticeTitle.gameObject.SetActive(show);
            m_timePracticeCountTxt.gameObject.SetActive(show);
        }

        /// <summary>
        /// All three medal setters load into the same m_prizeIcon, so the last one called decides
        /// which medal shows.
        /// </summary>
        public void SetBronzeSprite()
        {
            Services.Get<ResourceManager>().LoadSprite("Medal_Bronze", "TrainingUiAtlas",
                m_prizeIcon, "ui_trainingui", false);
        }

        public void SetSilverSprite()
        {
            Services.Get<ResourceManager>().LoadSprite("Medal_Silver", "TrainingUiAtlas",
                m_prizeIcon, "ui_trainingui", false);
        }

        public void SetGoldSprite()
        {
            Services.Get<ResourceManager>().LoadSprite("Medal_Gold", "TrainingUiAtlas",
                m_prizeIcon, "ui_trainingui", false);
        }

        /// <summary>
        /// Each of the three tier text setters does nothing when its Text field is unassigned in
        /// the Inspector, so a card prefab may leave any of them out without an exception.
        /// </summary>
        public void SetBronezeText(string value)
        {
            if (null != m_prizeTextBronze)
            {
                m_prizeTextBronze.text = value;
            }
        }
        public void SetSilverText(string value)
        {
            if (null != m_prizeTextSilver)
            {
                m_prizeTextSilver.text = value;
            }
        }
        public void SetGoldText(string value)
        {
            if (null != m_prizeTextGold)
            {
                m_prizeTextGold.text = value;
            }
        }

        public void ShowRecordText(bool show)
        {
            m_recordText.gameObject.SetActive(show);
        }

        public void ShowLockIcon(bool show)
        {
            m_lockIcon.gameObject.SetActive(show);
        }

        public void ShowPracticeCountLock(bool show)
        {
            m_practiceCountlockIcon.gameObject.SetActive(show);
        }

        public void SetRecord(string text)
        {
            m_recordText.text = text;
        }

        public void SetTimePracticeTitle(string text)
        {
            m_timePracticeTitle.text = text;
        }

        public void SetTimePracticeCount(string text)
        {
            m_timePracticeCountTxt.text = text;
        }

        /// <summary>
        /// Returns the world-space position of the rectangle's pivot, not its anchored position.
        /// </summary>
        public Vector3 GetBackgroundImagePosition()
        {
            return m_backgroundImage.position;
        }

        /// <summary>
        /// sizeDelta is the size relative to the anchors, so it equals the drawn size only when the
        /// anchors meet at one point.
        /// </summary>
        public Vector2 GetBackgroundImageSizeDelta()
        {
            return m_backgroundImage.sizeDelta;
        }
    }
}
