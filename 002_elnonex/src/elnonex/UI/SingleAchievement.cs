/*
 * Fills one achievement row from SingleAchievementElements. SetValues binds the achievement id to
 * the collect and display-check buttons, then writes the description, progress, reward, state,
 * badge and stars in that order. Each of the three known reward states shows one of the progress
 * bar, the collect button or the tick image, and the star step runs last so a fully starred
 * achievement shows its tick whatever the state. Getters expose the FtueMask position and the
 * collect button area's position and size, and the highlight methods play or clear an animation.
 */
using UnityEngine;

namespace ELNONEX.UI
{
	public class SingleAchievement
	{
		private SingleAchievementElements m_uiElements;
		private string m_achievementId = string.Empty;

		public SingleAchievement (SingleAchievementElements elements)
		{
			m_uiElements = elements;
		}

		public void DestoryElements ()
		{
			if (null != m_uiElements)
			{
				Object.Destroy (m_uiElements.gameObject);
			}
		}

		public void SetValues (string achievementId, string info, int progress, int progressMax, int rewardAmount, AchievementService.RewardType rewardType, AchievementService.RewardStates rewardState, string badgeName, bool displayBadge, bool showRankProgress, int stars)
		{
			if (null == m_uiElements)
			{
				RiDebug.LogError("Null Reference of ui elements");
				return;
			}

			// The id goes on both buttons so their click handlers identify which achievement was
			// pressed.
			RIButtonAction button = m_uiElements.CollectButton.GetComponent<RIButtonAction> ();
			if (null != button)
			{
				button.EventData = achievementId;
			}

			RIButtonAction checkBtn = m_uiElements.DisplayCheckBtn.GetComponent<RIButtonAction>();
			if ( checkBtn != null )
			{
				checkBtn.EventData = achievementId;
			}

			m_achievementId = achievementId;

			// Set Texts
			m_uiElements.InformationText.text = info;

			// Set Progress
			SetProgress(progress,progressMax,showRankProgress);

			// Collect Button
			SetReward(rewardAmount,rewardType);
			// Runs after SetProgress so its visibility choice is the final one for the progress
			// widgets.
			SetState(rewardState);
			SetBadge(badgeName);

			// Runs last because at the maximum star count it shows the tick even when SetState
			// just hid it for a Normal or Claimable row.
			ShowCompletedStars(stars);
		}

		public Vector3 GetFtueMaskPosition()
		{
			return m_uiElements.FtueMask.position;
		}

		public Vector2 GetFtueMaskSizeDelta()
		{
			// Row width minus 500 units with the height unchanged; e.g. a 900 by 120 row gives 400
			// by 120.
			return m_uiElements.GetComponent<RectTransform>().sizeDelta - new Vector2(500f, 0f);
		}

		public string GetAchievementId()
		{
			return m_achievementId;
		}

		public bool GetCollectButtonActive()
		{
			return m_uiElements.CollectButton.gameObject.activeSelf;
		}

		public void ShowCollectButton (bool value)
		{
			if (null != m_uiElements.CollectButton)
			{
				m_uiElements.CollectButton.gameObject.SetActive(value);
			}
		}

		public Vector3 GetCollectButtonPosition()
		{
			// Position and size come from the collect button's parent RectTransform, not from the
			// button itself.
			return m_uiElements.CollectButton.transform.parent.GetComponent<RectTransform>().position;
		}

		public Vector2 GetCollectButtonSizeDelta()
		{
			return m_uiElements.CollectButton.transform.parent.GetComponent<RectTransform>().sizeDelta;
		}

		public bool GetTcikImageActive()
		{
			return m_uiElements.TcikImage.gameObject.activeSelf;
		}

		public void ShowTcikImage (bool value)
		{
			if (null != m_uiElements.TcikImage)
			{
				m_uiElements.TcikImage.gameObject.SetActive(value);
			}
		}

		public void ShowProgress (bool value)
		{
			// Both widgets must be assigned; if either is missing, neither is toggled.
			if (null != m_uiElements.ProgressSlider && null != m_uiElements.ProgressObject)
			{
				m_uiElements.ProgressSlider.gameObject.SetActive(value);
				m_uiElements.ProgressObject.SetActive(value);
			}
		}

		public void SetProgress (int progress, int progressMax, bool showRankProgress)
		{
			// Rank 達成タイプ時は、1/1 表示から変更
			if (showRankProgress)
			{
				// Rank-type achievements always show a single step: progress 3 becomes 1/1 with a
				// full bar, and progress 0 shows 0/1 with an empty bar.
				progressMax = 1;
				progress = Mathf.Min(progress, progressMax);
			}

			if (null != m_uiElements.ProgessText)
			{
				m_uiElements.ProgessText.text = string.Format ("{0}/{1}", progress.ToString ("N0"), progressMax.ToString ("N0"));
			}
			float progressRate = 0.0f;
			// A zero or negative max leaves the bar empty instead of dividing by zero; e.g. 3 of
			// 12 gives 0.25.
			if (progressMax > 0)
			{
				progressRate = (float)progress / progressMax;
			}
			SetProgressBarSize(progressRate);
		}

		public void SetReward (int rewardAmount, AchievementService.RewardType rewardType)
		{
			if (null == m_uiElements.RewardIconImage || null == m_uiElements.RewardAmountText)
			{
				return;
			}

			// The amount text is always updated; a reward type other than Coin, Gold or Gacha
			// keeps the previous icon.
			m_uiElements.RewardAmountText.text = rewardAmount.ToString ("N0");
			switch (rewardType)
			{
			case AchievementService.RewardType.Coin:
				ELNONEX.Utils.Services.Get<ResourceManager>().LoadSprite("ranked_coin", "AchievementsUIAtlas", m_uiElements.RewardIconImage, "ui_achievementsui", false);
				break;
			case AchievementService.RewardType.Gold:
				ELNONEX.Utils.Services.Get<ResourceManager>().LoadSprite("Currency_Gold", "CommonUINewAtlas", m_uiElements.RewardIconImage, "atlas_common", false);
				break;
			case AchievementService.RewardType.Gacha:
				ELNONEX.Utils.Services.Get<ResourceManager>().LoadSprite("Icon_SilverCrate", "ShoppingUIAtlas", m_uiElements.RewardIconImage, "ui_shopping", false);
				break;
			}
		}

		public void SetState (AchievementService.RewardStates rewardState)
		{
			switch (rewardState)
			{
			case AchievementService.RewardStates.Normal:
				ShowProgress(true);
				ShowCollectButton(false);
				ShowTcikImage(false);
				break;
				
			case AchievementService.RewardStates.Claimable:
				ShowProgress(false);
				ShowCollectButton(true);
				ShowTcikImage(false);
				break;
				
			case AchievementService.RewardStates.Claimed:
				ShowProgress(false);
				ShowCollectButton(false);
				ShowTcikImage(true);
				break;
			}
		}

		public void SetProgressBarSize (float value)
		{
			if (null != m_uiElements.ProgressSlider)
			{
				m_uiElements.ProgressSlider.value = value;
			}
		}

		public void SetBadge(string badgeName)
		{
			// A null or empty badge name leaves the current badge sprite unchanged.
			if (null != m_uiElements && null != m_uiElements.BadgeImage && !string.IsNullOrEmpty(badgeName))
			{
				ELNONEX.Utils.Services.Get<ResourceManager>().LoadSprite(badgeName,"AchievementsUIAtlas",m_uiElements.BadgeImage,"ui_achievementsui",false);
			}
		}

		public void SetDisplayCheckBoxActive ( bool active )
		{
		}

		public void SetDisplayCheck ( bool display)
		{
		}
		
		public void PlayHightlight()
		{
			m_uiElements.highlight.Play("Highlight");
		}
		
		public void ResetHighlight()
		{
			// Sets the highlight mask to fully transparent white.
			m_uiElements.hightlightMask.color = new Color(1f, 1f, 1f, 0);
		}

		public void ShowCompletedStars(int stars)
		{
			// Star counts from 0 up to the number of star images are accepted; anything outside
			// that range returns with no change.
			if(stars < 0 || stars > m_uiElements.StarOnImages.Length)
				return;
			// Only the first `stars` images are switched on; e.g. 2 stars lights indices 0 and 1,
			// and the rest are left as they are.
			for (int i = 0; i < stars; ++i)
			{
				SetStarImage(i, true);
			}

			if (stars == AchievementService.MAX_STARS_NUMBER)
				ShowTcikImage(true);
		}

		private void SetStarImage(int index, bool isOn)
		{
			if(index < 0 || index >= m_uiElements.StarOnImages.Length)
				return;

			if (isOn)
				ELNONEX.Utils.Services.Get<ResourceManager>().LoadSprite("ranked_Star_On", "AchievementsUIAtlas", m_uiElements.StarOnImages[index], "ui_achievementsui", false);
			else
				ELNONEX.Utils.Services.Get<ResourceManager>().LoadSprite("ranked_Star_Off", "AchievementsUIAtlas", m_uiElements.StarOnImages[index], "ui_achievementsui", false);
		}
	}
}
