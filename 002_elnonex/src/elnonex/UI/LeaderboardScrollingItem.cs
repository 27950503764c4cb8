/*
 * Fills and positions one scrolling leaderboard entry. The name label gets a rank prefix, the
 * profile image comes from the profile image service by user id, and the label's preferred width
 * is exposed for layout.
 */
using UnityEngine;
using ELNONEX.Utils;

namespace ELNONEX.UI
{
    public class LeaderboardScrollingItem
    {
        private LeaderboardPlayerRankUIElements m_elements;

        public LeaderboardScrollingItem(LeaderboardPlayerRankUIElements elements)
        {
            m_elements = elements;
        }

        public void SetPlayerInfo(LeaderboardSingleRankerData data)
        {
            // Ranks are 0-based: rank 0 shows " 01 - ", rank 11 shows " 12 - ", and a negative
            // rank shows " N/A  ".
            string rankString = data.rank < 0 ? " N/A  " : " " + string.Format("{0:00}", data.rank + 1) + " - ";
            m_elements.Name.text = rankString + data.name;
            Services.Get<ProfileImageService>().UpdateProfileImage(new ProfileImageView(m_elements.ProfileImage), data.userid);
        }

        public void ResetPosition(float xPoint)
        {
            // y stays at 5; anchoredPosition is written last, so it decides the final position
            // relative to the anchors.
            var vector = new Vector2(xPoint, 5f);
            m_elements.RootTransform.localPosition = vector;
            m_elements.RootTransform.anchoredPosition = vector;
        }

        public float GetNameLength()
        {
            return m_elements.Name.preferredWidth;
        }
    }
}
