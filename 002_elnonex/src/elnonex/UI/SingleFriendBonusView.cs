/*
 * Fills one friend's row in a friend-bonus list from a profile record. SetValues asks the invite
 * reward service for the friend's current reward ID, the level being tracked and the nearby reward
 * levels, then shows either a claim button or a level progress bar. The user ID and the reward ID
 * written into the claim button's event data are what callers read back from the row.
 */
using static ELNONEX.HTTPRequests.GetProfile;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
    public class SingleFriendBonusView : MonoBehaviour
    {
        [SerializeField]
        private ProfileImageView m_profileImageView;

        [SerializeField]
        private Text m_textPlayerName;

        [SerializeField]
        private Text m_textRewardAmount;

        [SerializeField]
        private GameObject m_goProgress;

        [SerializeField]
        private Text m_textProcess;

        [SerializeField]
        private Slider m_sliderProgress;

        [SerializeField]
        private GameObject m_goClaimButton;

        [SerializeField]
        private RIButtonAction m_claimButton;

        private long m_userID;

        /// <summary>
        /// Reward ID from the service, or -1 when nothing is claimable. A value of -1 keeps the
        /// claim button hidden but is still written into the button's event data.
        /// </summary>
        private int m_rewardID;

        public void Destory()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Unity's Destroy takes effect only after the current frame, so when every gift is already
        /// claimed, the steps below still run on this object.
        /// </summary>
        public void SetValues(ProfileDataRoot data)
        {
            if(ELNONEX.Utils.Services.Get<InviteRewardService>().IsClaimAllGift(data.userId, data.data.level))
            {
                // no reward, destory
                Destory();
            }

            // set user id
            m_userID = data.userId;

            // set rewardID
            m_rewardID = ELNONEX.Utils.Services.Get<InviteRewardService>().GetNowProcessRewardID(data.userId);

            // get now level
            int playerNowLevel = data.data.level;

            // get the level show now level data
            int nowLevel = ELNONEX.Utils.Services.Get<InviteRewardService>().GetNowProcessLevel(data.userId);
            // A result of -1 means no level is being tracked, so the friend's real level is used
            // to look up the reward levels.
            if (nowLevel == -1)
                nowLevel = data.data.level;
            XpLevelRewardData[] daRewardLevel = ELNONEX.Utils.Services.Get<InviteRewardService>().GetNearReferrerRewardLevel(nowLevel);

            // set next reward ball level
            int showBallLevel = 0;

            // set next reward level ball show amount
            int showBallAmount = 0;
            // When entry 0 is null, the ball level and amount stay 0, so the level test below
            // always passes and only the reward ID decides whether the claim button shows.
            if (daRewardLevel[0] != null)
            {
                showBallLevel = daRewardLevel[0].level;
                showBallAmount = daRewardLevel[0].referrer_bills;
            }

            // can get reward
            if (playerNowLevel >= showBallLevel && m_rewardID != -1)
            {
                ShowClaimButton(true);
                ShowProgress(false);
            }
            // progress
            else
            {
                ShowClaimButton(false);
                ShowProgress(true);

                // set value
                if (daRewardLevel[1] != null)
                {
                    // Level 3 against a level of 5 sets the slider to 0.6. The float casts keep
                    // integer division from producing 0.
                    SetProgressValue((float)playerNowLevel / (float)daRewardLevel[1].level);
                    SetProgressText(playerNowLevel, daRewardLevel[1].level);
                }
            }

            SetPlayerIcon(data.userId);

            SetPlayerName(data.appDisplayName);

            // Entry 0's amount is shown while a reward is claimable or when there is no entry 1;
            // otherwise entry 1's referrer_bills is shown.
            SetRewardAmount((m_rewardID != -1 || daRewardLevel[1] == null) ? showBallAmount : daRewardLevel[1].referrer_bills);

            SetClaimButtonValue(m_rewardID);
        }

        public long GetUserID()
        {
            return m_userID;
        }

        public void SetPlayerIcon(long userID)
        {
            ELNONEX.Utils.Services.Get<ProfileImageService>().UpdateProfileImage(m_profileImageView, userID);
        }

        public void SetPlayerName(string name)
        {
            m_textPlayerName.text = name;
        }

        public void SetRewardAmount(int amount)
        {
            m_textRewardAmount.text = amount.ToString();
        }

        public void ShowProgress(bool show)
        {
            m_goProgress.SetActive(show);
        }

        public void SetProgressText(float current, float total)
        {
            m_textProcess.text = string.Format(LocalizationManager.Localize("View.FriendBonusPop.LvText"), current, total);
        }

        public void SetProgressValue(float value)
        {
            m_sliderProgress.value = value;
        }

        public void ShowClaimButton(bool show)
        {
            m_goClaimButton.SetActive(show);
        }

        public void SetClaimButtonValue(int rewardId)
        {
            m_claimButton.EventData = rewardId;
        }
    }
}
