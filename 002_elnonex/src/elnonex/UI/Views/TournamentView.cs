/*
 * Tournament screen view: callers set the player's tier image and name, profile, season text,
 * mission and end rewards, and a rank-up animation with a row of star "diamonds", and the view
 * only writes these to serialized UI components. Tier names come from localization keys offset by
 * the tier number, and tier sprites are applied by TournamentService. TransitionIn and
 * TransitionOut show or hide the view through MainUiManager and also enable or disable the rules
 * ScrollRect. The back transitions do neither of these scroll changes. For the rank-up effect,
 * SetDiamondStatus resets the diamond row first, and then PlayDiamondAnimation animates the newest
 * diamond.
 */
using ELNONEX.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI.Views
{
	public class TournamentView : MonoBehaviour, IView
	{
		/// <summary>
		/// Added to a positive tier to get its localization key, so tier 1 maps to key 918 and tier
		/// 3 to key 920.
		/// </summary>
		private int LOCALIZE_TIER_NAME_INIT_NUM = 917;
		public const string UI_PREFAB_PATH = "converted/TournamentUi.prefab";

		#region UI Components
		[Header("Tier")]
		[SerializeField]
		private Text m_tierDescTxt;

		[SerializeField]
		private RectTransform m_starTransform;

		[Header("RightPanel")]
		[SerializeField]
		private Text m_seasonNameText;

		[SerializeField]
		private Text m_durationText;

		[Header("Profile")]
		[SerializeField]
		private GameObject m_profileRoot;

		[SerializeField]
		private ProfileImageView m_profileImageView;

		[SerializeField]
		private Text m_profileUserName;

		[SerializeField]
		private Text m_profileLevel;

		[SerializeField]
		private Image m_tierImage;

		[SerializeField]
		private Text m_starNumberText;

		[Header("SEASONAL REWARDS")]
		[SerializeField]
		private GameObject m_missionRewardRoot;

		[SerializeField]
		private Text m_missionRewardDescTxt;

		[SerializeField]
		private Text m_missionRewardNumTxt;

		[SerializeField]
		private GameObject m_endRewardPartsRoot;

		[SerializeField]
		private Text m_endRewardPartsCountTxt;

		[Header("Other")]
		[SerializeField]
		private Text m_endRewardCarNameTxt;

		[SerializeField]
		private RectTransform m_scrollViewContent;

		[SerializeField]
		private ScrollRect m_rulesScroll;

		[Header("RankUpAnimation")]
		[SerializeField]
		private GameObject m_rankUpUIGamObject;

		[SerializeField]
		private Animator m_rankUpUIAnimator;

		[SerializeField]
		private GameObject[] m_diamondGameObject;

		[SerializeField]
		private GameObject[] m_diamondFillGameObject;

		[SerializeField]
		private Animator[] m_diamondAnimators;

		[SerializeField]
		private Image[] m_rankUpSpritesImage;

		[SerializeField]
		private Image m_oldTierImage;

		[SerializeField]
		private Image m_newTierImage;
		#endregion

		#region Interface IView
		/// <summary>
		/// Nothing to preload for this view; invokes the callback right away.
		/// </summary>
		/// <param name="callback">Callback invoked after preload is done🔚.</param>
		public void Preload(IViewDelegates.OnPreloaded callback = null)
		{
			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// Closes the view by deactivating its gameObject.
		/// </summary>
		public void Close()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Destroys all UI.
		/// </summary>
		public void Destroy()
		{
			Destroy(gameObject);
		}

		/// <summary>
		/// Shows the view and enables the rules scroll.
		/// </summary>
		/// <param name="callback">Callback invoked after transition is done🔚.</param>
		public void TransitionIn(IViewDelegates.TransitionDone callback = null)
		{
			MainUiManager.Instance.ShowUI(transform);
			// This toggles only the ScrollRect component, so the rules content stays rendered but
			// does not scroll while the view is out.
			SetScrollRectVisible(true);
			if (callback != null) callback();
		}

		/// <summary>
		/// Hides the view and disables the rules scroll.
		/// </summary>
		/// <param name="callback">Callback invoked after transition is done🔚.</param>
		public void TransitionOut(IViewDelegates.TransitionDone callback = null)
		{
			MainUiManager.Instance.HideUI(transform);
			SetScrollRectVisible(false);
			if (callback != null) callback();
		}

		/// <summary>
		/// Unlike TransitionIn, this leaves the rules scroll as it is, so it stays disabled if
		/// TransitionOut ran before.
		/// </summary>
		public void TransitionBackIn(IViewDelegates.TransitionDone callback)
		{
			MainUiManager.Instance.ShowUI(transform);
			if (callback != null) callback();
		}

		public void TransitionBackOut(IViewDelegates.TransitionDone callback)
		{
			MainUiManager.Instance.HideUI(transform);
			if (callback != null) callback();
		}

		#endregion

		public void SetPlayerTierImg(int tierNum)
		{
			// The main tier image is passed 0.6 where the old and new rank-up tier images below
			// pass 1.
			Services.Get<TournamentService>().SetTierImg(tierNum, m_tierImage, 0.6f, true);
		}

		public void SetPlayerOldTierImg(int tierNum)
		{
			Services.Get<TournamentService>().SetTierImg(tierNum, m_oldTierImage, 1f, true);
		}

		public void SetPlayerNewTierImg(int tierNum)
		{
			Services.Get<TournamentService>().SetTierImg(tierNum, m_newTierImage, 1f, true);
		}

		/// <summary>
		/// The label is resized to its preferred width, and the star is then placed at the label's
		/// anchoredPosition.x plus that width. For example, x = 20 with width 150 puts the star at
		/// x = 170.
		/// </summary>
		public void SetTierTxt(int tier)
		{
			m_tierDescTxt.text = GetTierTxt(tier);

			// 별표
			m_tierDescTxt.rectTransform.sizeDelta = new Vector2(m_tierDescTxt.preferredWidth, m_tierDescTxt.rectTransform.sizeDelta.y);
			m_starTransform.anchoredPosition = new Vector2(m_tierDescTxt.rectTransform.anchoredPosition.x + m_tierDescTxt.rectTransform.sizeDelta.x, m_starTransform.anchoredPosition.y);
		}

		/// <summary>
		/// Any tier of zero or below uses key 897; a positive tier uses tier + 917. The result is
		/// upper-cased in both cases.
		/// </summary>
		private string GetTierTxt(int tier)
		{
			// 언랭크 일 경우
			if (tier <= 0) return LocalizationManager.Localize(897).ToUpper();

			return LocalizationManager.Localize(tier + LOCALIZE_TIER_NAME_INIT_NUM).ToUpper();
		}

		public void SetMissionRewardRootVisible(bool visible)
		{
			m_missionRewardRoot.SetActive(visible);
		}

		public void SetMissionRewardDescTxt(int tierNum)
		{
			// Key 1108 is a format string, and the tier name from GetTierTxt fills its {0}.
			string descTxt = String.Format(LocalizationManager.Localize(1108), GetTierTxt(tierNum));
			m_missionRewardDescTxt.text = descTxt;
		}

		public void SetMissionRewardNumTxt(string text)
		{
			m_missionRewardNumTxt.text = text;
		}

		public void VisibleMissionRewardNumTxt(bool visible)
		{
			m_missionRewardNumTxt.gameObject.SetActive(visible);
		}

		public void SetEndRewardRootVisible(bool visible)
		{
			m_endRewardPartsRoot.SetActive(visible);
		}

		public void SetEndRewardPartsCountTxt(int partsCount)
		{
			// For example, 5 becomes "5x".
			m_endRewardPartsCountTxt.text = String.Format("{0}x", partsCount);
		}

		public void SetEndRewardCarNameTxt(string name)
		{
			m_endRewardCarNameTxt.text = name;
		}

		///RankUpAnimation
		public void SetRankUpUIActive(bool active)
		{
			m_rankUpUIGamObject.SetActive(active);
		}

		public void PlayRankUpUIAnimation(string animation)
		{
			m_rankUpUIAnimator.Play(animation);
		}

		public void SetRankUpAnimatorTriggerValue(bool onRankUp)
		{
			// Sets the Animator bool parameter "OnRankUp", so the animator's transitions decide
			// what happens next.
			m_rankUpUIAnimator.SetBool("OnRankUp", onRankUp);
		}

		/// <summary>
		/// First, starNum is clamped to maxStarNum, and only the first maxStarNum diamonds are
		/// shown. Next, fills 0 to starNum-2 are turned on, and fills from starNum-1 up to Length-2
		/// are turned off. Last, every animator is disabled with OnFill reset. For example, max 5,
		/// stars 3 and five fills gives fills 0 and 1 on, and 2 and 3 off. The fill at starNum-1 is
		/// the one PlayDiamondAnimation(starNum) animates. starNum-1 must not exceed the fill
		/// array's length.
		/// </summary>
		public void SetDiamondStatus(int maxStarNum, int starNum)
		{
			if (starNum > maxStarNum)
			{
				starNum = maxStarNum;
			}

			for (int i = 0; i < m_diamondGameObject.Length; i++)
			{
				m_diamondGameObject[i].SetActive((i < maxStarNum));
			}

			int i2 = 0;
			for (; i2 < starNum - 1; i2++)
			{
				m_diamondFillGameObject[i2].SetActive(true);
			}
			for (; i2 < m_diamondFillGameObject.Length - 1; i2++)
			{
				m_diamondFillGameObject[i2].SetActive(false);
			}
			for (int i3 = 0; i3 < m_diamondAnimators.Length; i3++)
			{
				m_diamondAnimators[i3].enabled = false;
				m_diamondAnimators[i3].SetBool("OnFill", false);
			}
		}

		public void PlayDiamondAnimation(int starNum)
		{
			// starNum is clamped to the fill array's length but indexes the animator array, so
			// starNum 3 enables and plays animator 2. A value below 1 plays nothing.
			if (starNum > m_diamondFillGameObject.Length)
			{
				starNum = m_diamondFillGameObject.Length;
			}
			if (starNum < 1)
			{
				return;
			}

			m_diamondAnimators[starNum - 1].enabled = true;
			m_diamondAnimators[starNum - 1].SetBool("OnFill", true);
			m_diamondAnimators[starNum - 1].Play("StreakRankDiamond_TransIn");
		}

		public void SetRankUpTierColor(Color tierColor)
		{
			// Every rank-up sprite gets the same tint.
			for (int i = 0; i < m_rankUpSpritesImage.Length; i++)
			{
				m_rankUpSpritesImage[i].color = tierColor;
			}
		}

		public void SetProfileImage(long userId)
		{
			Services.Get<ProfileImageService>().UpdateProfileImage(m_profileImageView, userId);
		}

		public void SetLevel(int level)
		{
			// The localized label and the level are joined with no separator in between.
			m_profileLevel.text = string.Format("{0}{1}", LocalizationManager.Localize(1409), level.ToString());
		}

		public void SetUserName(string name)
		{
			m_profileUserName.text = name;
		}

		public void SetStarNumber(int number)
		{
			// The star number text is optional, and a missing one is skipped.
			if (m_starNumberText != null)
			{
				m_starNumberText.text = number.ToString();
			}
		}

		public void SetSeasonName(string name)
		{
			m_seasonNameText.text = name;
		}

		public void SetSeasonDuration(string text)
		{
			m_durationText.text = text;
		}

		public void SetScrollRectVisible(bool visible)
		{
			m_rulesScroll.enabled = visible;
		}
	}
}
