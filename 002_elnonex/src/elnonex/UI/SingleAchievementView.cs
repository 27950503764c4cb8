/*
 * Passes each call of an achievement row on to a SingleAchievement built over the row's serialized
 * elements. That object is made on first use, so no call order is needed: SetValues and the
 * getters may come in any order, and each goes through the same instance.
 */
using UnityEngine;

namespace ELNONEX.UI
{
    /// <summary>
    /// One achievement row of the achievements screen: a component on the row prefab that shows
    /// the row through SingleAchievement over the row's SingleAchievementElements.
    /// </summary>
    public class SingleAchievementView : MonoBehaviour
    {
        [SerializeField]
        private SingleAchievementElements m_elements;

        private SingleAchievement m_achievement;

        /// <summary>
        /// Made on first access and reused after that, so each public method below works on one
        /// shared instance; m_elements must be set in the Inspector before the first call.
        /// </summary>
        private SingleAchievement Achievement
        {
            get
            {
                if (m_achievement == null)
                {
                    m_achievement = new SingleAchievement(m_elements);
                }
                return m_achievement;
            }
        }

        /// <summary>
        /// All eleven values go through unchanged and in the same order; this method does no
        /// checking or converting.
        /// </summary>
        public void SetValues(string achievementId, string info, int progress, int progressMax, int rewardAmount, AchievementService.RewardType rewardType, AchievementService.RewardStates rewardState, string badgeName, bool displayBadge, bool showRankProgress, int stars)
        {
            Achievement.SetValues(achievementId, info, progress, progressMax, rewardAmount, rewardType, rewardState, badgeName, displayBadge, showRankProgress, stars);
        }

        public string GetAchievementId()
        {
            return Achievement.GetAchievementId();
        }

        public bool GetCollectButtonActive()
        {
            return Achievement.GetCollectButtonActive();
        }

        public Vector3 GetCollectButtonPosition()
        {
            return Achievement.GetCollectButtonPosition();
        }

        public Vector2 GetCollectButtonSizeDelta()
        {
            return Achievement.GetCollectButtonSizeDelta();
        }

        public void ShowCollectButton(bool value)
        {
            Achievement.ShowCollectButton(value);
        }

        public bool GetTcikImageActive()
        {
            return Achievement.GetTcikImageActive();
        }

        public Vector3 GetFtueMaskPosition()
        {
            return Achievement.GetFtueMaskPosition();
        }

        public Vector2 GetFtueMaskSizeDelta()
        {
            return Achievement.GetFtueMaskSizeDelta();
        }

        public void PlayHightlight()
        {
            Achievement.PlayHightlight();
        }
    }
}
