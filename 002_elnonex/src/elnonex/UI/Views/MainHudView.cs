/*
 * Drives the main HUD: top bar, profile, currencies, daily bonus, mini chat and a bottom button
 * row, all set from values other code computes. Preload must run first: it caches the
 * MainHudUIControl that AnimAmountStart forwards to, sends EventManager event 210, sizes the
 * bottom buttons from the canvas width and hides the view. UpdateMiniChatSize reads the friend
 * button's layout, so it depends on that sizing pass. Getters expose button positions, sizes and
 * pivot-to-centre offsets for placing elements over them, and tier banners load as named sprites
 * applied in callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.UI.Views
{
	public class MainHudView : MonoBehaviour, IView
	{
		public const string UI_PREFAB_PATH = "converted/MainHud.prefab";
		[SerializeField]
		Animator m_HUDAnimation;

		[Header("UpperBar")]
		[SerializeField]
		GameObject m_upperBarRoot;

		[Header("Top Left Nav")]
		[SerializeField]
		GameObject m_backButtonRoot;
		[SerializeField]
		GameObject m_navBackButton;
		[SerializeField]
		GameObject m_navBackButtonCenter;
		[SerializeField]
		GameObject m_settingButtonRoot;
		[SerializeField]
		Text m_titleText;
		[SerializeField]
		Image m_background;

		[Header("Daily Bonus")]
		[SerializeField]
		GameObject m_dailyBonusRoot;
		[SerializeField]
		Text m_DBTimeText;
		[SerializeField]
		Image m_DBFullImage;
		[SerializeField]
		GameObject m_BDBackground;

		[Header("Profile")]
		[SerializeField]
		GameObject m_profileRoot;
		[SerializeField]
		ProfileImageView m_profileImageView;
		[SerializeField]
		Image m_playerBannerImage;
		[SerializeField]
		Image m_playerBannerImage_TopHighlight;
		[SerializeField]
		Image m_playerBannerImage_BottomHighlight;
		[SerializeField]
		Text m_profileUserName;
		[SerializeField]
		Text m_profileLevel;
		[SerializeField]
		Slider m_profileSliderXpBar;
		[SerializeField]
		Image m_tierImage;
		[SerializeField]
		Text m_starNumberText;

		[Header("Currency")]
		[SerializeField]
		GameObject m_softCurrencyRoot;
		[SerializeField]
		GameObject m_hardCurrencyRoot;
		[SerializeField]
		GameObject m_partCurrencyRoot;
		[SerializeField]
		Text m_hardCurrencyText;
		[SerializeField]
		Text m_partCurrencyText;
		[SerializeField]
		Text m_softCurrencyText;
		[SerializeField]
		Transform m_hardCurrencyIcon;
		[SerializeField]
		Transform m_softCurrencyIcon;
		[SerializeField]
		Transform m_partCurrencyIcon;

		[Header("Chat")]
		[SerializeField]
		GameObject m_chatRoot;
		[SerializeField]
		RectTransform m_chatTrans;
		[SerializeField]
		MiniChatMessageView[] m_miniChatMessageViews;
		[SerializeField]
		GameObject m_globalImage;
		[SerializeField]
		GameObject m_systemImage;
		[SerializeField]
		Text m_miniChatText;

		[Header("BottomBar")]
		[SerializeField]
		GameObject m_bottomBarRoot;
		[SerializeField]
		RectTransform m_bottomButtons;

		[Header("Garage")]
		[SerializeField]
		RectTransform m_garageBtnTrans;
		[SerializeField]
		GameObject m_garageNotifIcon;
		 
		[Header("Achievements")]
		[SerializeField]
		GameObject m_achievementRoot;
		[SerializeField]
		RectTransform m_achievementBtnTrans;
		[SerializeField]
		GameObject m_achievementsNotifIcon;

		[Header("Training")]
		[SerializeField]
		RectTransform m_trainingBtnTrans;

		[Header("Shop")]
		[SerializeField]
		RectTransform m_shopBtnTrans;

		[Header("Friend")]
		[SerializeField]
		RectTransform m_friendButtonTrans;
		[SerializeField]
		GameObject m_friendNotification;

		/// <summary>
		/// Set in Preload; AnimAmountStart dereferences it, so calling that before Preload throws a
		/// NullReferenceException.
		/// </summary>
		MainHudUIControl 	m_uiControl;
		/// <summary>
		/// Only stored and returned through CareerCompleted; nothing in this class reads it.
		/// </summary>
		bool 				m_careerCompleted = false;

		public MiniChatMessageView[] MiniChatMessageViews
		{
			get { return m_miniChatMessageViews; }
		}

		public bool CareerCompleted
		{
			get { return m_careerCompleted; }
			set { m_careerCompleted = value; }
		}
		
		public void Preload(IViewDelegates.OnPreloaded callback = null)
		{
			m_uiControl = GetComponent<MainHudUIControl>();

			// Passes this view as the payload; the event goes out before the layout and hide steps
			// below.
			Services.Get<EventManager>().SendEvent(210, this, false);

			AdjustButtonsSize();

			TransitionOut(null);

			if (callback != null)
				callback ();
		}

		void AdjustButtonsSize()
		{ 
			// Width left for the four middle buttons after taking fixed spans of 335 and 935 from
			// the canvas width. Each button gets a quarter of it at a fixed height of 167. With a
			// 1920-wide canvas: 1920 - 1270 = 650, so each button is 162.5 wide.
			float totalWidth = MainUiManager.Instance.UiCanvas.sizeDelta.x - 335f - 935f;

			float midSectionWidth = totalWidth*0.25f;
            m_trainingBtnTrans.sizeDelta = new Vector2(midSectionWidth, 167f);
			m_garageBtnTrans.sizeDelta = new Vector2(midSectionWidth, 167f);
			m_achievementBtnTrans.sizeDelta = new Vector2(midSectionWidth, 167f);
			m_friendButtonTrans.sizeDelta = new Vector2(midSectionWidth, 167f);

			// Buttons are chained leftward from the training button, each one width left of the
			// previous. With training at x 0, garage lands at -162.5, achievements at -325 and
			// friend at -487.5. The order of these lines matters, because each one reads the
			// position the line above set.
			m_garageBtnTrans.anchoredPosition = new Vector2(m_trainingBtnTrans.anchoredPosition.x - m_trainingBtnTrans.sizeDelta.x, 0);
			m_achievementBtnTrans.anchoredPosition = new Vector2(m_garageBtnTrans.anchoredPosition.x - m_garageBtnTrans.sizeDelta.x, 0);
			m_friendButtonTrans.anchoredPosition = new Vector2(m_achievementBtnTrans.anchoredPosition.x - m_achievementBtnTrans.sizeDelta.x, 0);
			// The container spans from the friend button's left edge back to the origin, plus a 55
			// margin, at height 210: 487.5 + 162.5 + 55 = 705 in the example above.
			m_bottomButtons.sizeDelta = new Vector2(-m_friendButtonTrans.anchoredPosition.x + m_friendButtonTrans.sizeDelta.x + 55f, 210f);
		}

		public void UpdateMiniChatSize()
		{
			// Reads the friend button's anchored x and width, so it depends on AdjustButtonsSize
			// having run. In the 1920 example: 1920 - 487.5 - 162.5 = 1270.
			float miniChatWidth = MainUiManager.Instance.UiCanvas.sizeDelta.x + m_friendButtonTrans.anchoredPosition.x - m_friendButtonTrans.sizeDelta.x;

			// Below 600 the chat grows by 200 and moves 200 left to gain room. Otherwise only the
			// width changes and the anchored position stays as it was.
			if (miniChatWidth < 600)
			{
				miniChatWidth += 200.0f;
				m_chatTrans.anchoredPosition = new Vector2(-200.0f, 0);
			}
			m_chatTrans.sizeDelta = new Vector2(miniChatWidth, m_chatTrans.sizeDelta.y);
		}

		public void Close()
		{
			gameObject.SetActive(false);
		}

		public void Destroy()
		{	
			// Unity's Destroy takes effect at the end of the frame, so the 212 event below is sent
			// while the object still exists.
			Destroy(gameObject);
			Services.Get<EventManager>().SendEvent(212, null, false);
		}

		public void TransitionIn(IViewDelegates.TransitionDone callback = null)
		{
			MainUiManager.Instance.ShowUI(transform);

			// Only this entry transition plays the slide-in animation; TransitionBackIn just shows
			// the transform.
			m_HUDAnimation.Play("MainHudUI_SlideIn");
			
			if (callback != null)
				callback ();
		}
		
		public void TransitionOut(IViewDelegates.TransitionDone callback = null)
		{
			MainUiManager.Instance.HideUI(transform);
			
			if (callback != null)
				callback ();
		}
		
		public void TransitionBackIn(IViewDelegates.TransitionDone callback)
		{
			MainUiManager.Instance.ShowUI(transform);
			
			if (callback != null)
				callback ();
		}
		
		public void TransitionBackOut(IViewDelegates.TransitionDone callback)
		{
			MainUiManager.Instance.HideUI(transform);
			
			if (callback != null)
				callback ();
		}

		public void SetSettingButtonActive(bool active)
		{
			m_settingButtonRoot.SetActive(active);
		}

		public void SetTitle(string value)
		{
			m_titleText.text = value;
		}

		public void SetProfileImage(long userId)
		{
			Services.Get<ProfileImageService>().UpdateProfileImage(m_profileImageView, userId);
		}

		public void SetCurrencies(int hardCurrency, int partCurrency, int softCurrency)
		{
			SetHardCurrencyText(hardCurrency);
			SetPartCurrencyText(partCurrency);
			SetSoftCurrencyText(softCurrency);
		}
		
		public void SetHardCurrencyText(int amount)
		{
			// N0 formats with group separators and no decimals in the current culture, e.g.
			// 1234567 as 1,234,567 under en-US.
			m_hardCurrencyText.text = amount.ToString("N0");
		}
		
		public void SetPartCurrencyText(int amount)
		{
			m_partCurrencyText.text = amount.ToString("N0");
		}

		public void SetSoftCurrencyText(int amount)
		{
			m_softCurrencyText.text = amount.ToString("N0");
		}

		public void SetUserName(string name)
		{
			m_profileUserName.text = name;
		}
		
		public void SetLevel(int level)
		{
			// The localized prefix is joined directly to the number, with no space added between
			// them.
			m_profileLevel.text = string.Format("{0}{1}", LocalizationManager.Localize(1409), level.ToString());
		}

		public void SetXP(int current, int max)
		{
			// Float division keeps the fraction: 250 of 1000 gives 0.25, and Clamp01 caps 1200 of
			// 1000 at 1.
			m_profileSliderXpBar.value = Mathf.Clamp01((float)current/max);
		}

		public void SetDailyBonusIsClaiming()
		{
			m_DBTimeText.text = LocalizationManager.Localize(312);
		}

		public void SetDailyBonusIsReadyToClaim()
		{
			m_DBTimeText.text = LocalizationManager.Localize(166);
			m_DBFullImage.fillAmount = 1.0f;
		}

		public void SetDailyBonusTime(long secsPassed, long secsPerClaim)
		{
			// Fill is the elapsed fraction of the claim period, e.g. 1000 of 7200 seconds gives
			// about 0.14.
			m_DBFullImage.fillAmount = (float)secsPassed/secsPerClaim;

			long secs = secsPerClaim - secsPassed;
			long mins = 0;
			long hours = 0;

			// Remaining seconds split into hours, minutes and seconds: 6200 becomes 103 minutes 20
			// seconds, then 1 hour 43 minutes 20 seconds.
			if (secs >= 60)
			{
				mins = secs / 60;
				secs = secs % 60;
			}

			if (mins >= 60)
			{
				hours = mins / 60;
				mins = mins % 60;
			}
			// The localized text 165 is a format string that receives hours, minutes and seconds
			// as {0}, {1} and {2}.
			m_DBTimeText.text = string.Format(LocalizationManager.Localize(165), hours, mins, secs);
		}

		public void Show(bool show)
		{
			gameObject.SetActive(show);
		}

		public void ShowUserProfile(bool show)
		{
			m_profileRoot.SetActive(show);
		}

		public void ShowTopBarButtons(bool show)
		{
			ShowCurrencies(show);
			ShowSettingButton(show);
		}

		public void ShowCurrencies(bool show)
		{
			m_softCurrencyRoot.SetActive(show);
			m_hardCurrencyRoot.SetActive(show);
			m_partCurrencyRoot.SetActive(show);
		}

		public void ShowSettingButton(bool show)
		{
			m_settingButtonRoot.SetActive(show);
		}

		public void ShowAchievement(bool show)
		{
			m_achievementRoot.SetActive(show);
		}

		public void ShowDailyBonus(bool show)
		{
			m_dailyBonusRoot.SetActive(show);
		}

		public void ShowBack(bool show)
		{
			m_backButtonRoot.SetActive(show);
			m_navBackButton.SetActive(show);
			// The background is an Image toggled through enabled, so its GameObject stays active.
			m_background.enabled = show;
		}
		
		public void HideNav()
		{
			// Hides only the nav button and leaves the back root and background as ShowBack set
			// them.
			m_navBackButton.SetActive(false);
		}

		public void ShowTopBar(bool show)
		{
			m_upperBarRoot.SetActive(show);
		}

		public Vector3 GetCoinsPosition()
		{
			return m_softCurrencyText.transform.position;
		}

		public Vector3 GetBackButtonBackgroundPosition()
		{
			// The position comes from the centre object, while the size getter below reads the nav
			// button itself.
			return m_navBackButtonCenter.GetComponent<RectTransform>().position;
		}
		
		public Vector2 GetBackButtonBackgroundSizeDelta()
		{
			return m_navBackButton.GetComponent<RectTransform>().sizeDelta;
		}

		public void SetMiniChatButtonImage(bool isGlobal)
		{
			m_globalImage.SetActive(isGlobal);
			m_systemImage.SetActive(!isGlobal);
		}

		public void SetMiniChatText(string text)
		{
			m_miniChatText.text = text;
		}

		public void SetGarageNotifs(int count)
		{
			// The icon shows only for a positive count; the number itself is never displayed.
			if (count <= 0)
			{
				m_garageNotifIcon.SetActive(false);
			}
			else
			{
				m_garageNotifIcon.SetActive(true);
			}
		}

		public void ShowChat(bool show)
		{
			m_chatRoot.SetActive(show);
		}

		public void ShowBottomBar(bool show)
		{
			m_bottomBarRoot.SetActive(show);
		}

		public Vector3 GetGarageButtonBackgroundPosition()
		{
			return m_garageBtnTrans.position;
		}

		public Vector2 GetGarageButtonBackgroundSizeDelta()
		{
			return m_garageBtnTrans.sizeDelta;
		}

		/// <summary>
		/// Same pivot-to-centre offset as the other bias getters: pivot (1, 0.5) on a 162.5 by 167
		/// button gives (-81.25, 0). This one returns a Vector2; the achievement and training
		/// versions return a Vector3 with z 0.
		/// </summary>
		public Vector2 GetGarageButtonBckgroundBias()
		{
			Vector2 bias = m_garageBtnTrans.pivot;		
			Vector2 offset = new Vector3(0.5f - bias.x, 0.5f - bias.y);
			offset.x *= GetGarageButtonBackgroundSizeDelta().x;
			offset.y *= GetGarageButtonBackgroundSizeDelta().y;
			
			return offset;
		}

		public Vector3 GetShopButtonBackgroundPosition()
		{
			return m_shopBtnTrans.position;
		}
		
		public Vector2 GetShopButtonBackgroundSizeDelta()
		{
			return m_shopBtnTrans.sizeDelta;
		}
		
		public Vector2 GetShopButtonBckgroundBias()
		{
			Vector2 bias = m_shopBtnTrans.pivot;		
			Vector2 offset = new Vector3(0.5f - bias.x, 0.5f - bias.y);
			offset.x *= GetShopButtonBackgroundSizeDelta().x;
			offset.y *= GetShopButtonBackgroundSizeDelta().y;
			
			return offset;
		}

		public Vector3 GetAchievementButtonBackgroundPosition()
		{
			return m_achievementBtnTrans.position;
		}
		
		public Vector2 GetAchievementButtonBackgroundSizeDelta()
		{
			return m_achievementBtnTrans.sizeDelta;
		}
		
		public Vector3 GetAchievementButtonBckgroundBias()
		{
			Vector2 bias = m_achievementBtnTrans.pivot;		
			Vector2 offset = new Vector3(0.5f - bias.x, 0.5f - bias.y);
			offset.x *= GetAchievementButtonBackgroundSizeDelta().x;
			offset.y *= GetAchievementButtonBackgroundSizeDelta().y;
			
			return offset;
		}

        public Vector3 GetTrainingButtonBackgroundPosition()
        {
            return m_trainingBtnTrans.position;
        }

        public Vector2 GetTrainingButtonBackgroundSizeDelta()
        {
            return m_trainingBtnTrans.sizeDelta;
        }

        public Vector3 GetTrainingButtonBckgroundBias()
        {
            Vector2 bias = m_trainingBtnTrans.pivot;
            Vector2 offset = new Vector3(0.5f - bias.x, 0.5f - bias.y);
            offset.x *= GetTrainingButtonBackgroundSizeDelta().x;
            offset.y *= GetTrainingButtonBackgroundSizeDelta().y;

            return offset;
        }

		public void SetAchievementsNotifs(int count)
		{
			if (count <= 0)
			{
				m_achievementsNotifIcon.SetActive(false);
			}
			else
			{
				m_achievementsNotifIcon.SetActive(true);
			}
		}

		public Vector3 GetSoftCurrencyPosition()
		{
			return m_softCurrencyIcon.position;
		}

		public Vector3 GetHardCurrencyPosition()
		{
			return m_hardCurrencyIcon.position;
		}

		public Vector3 GetPartCurrencyPosition()
		{
			return m_partCurrencyIcon.position;
		}

		public void AnimAmountStart(object data)
		{
			// Relies on m_uiControl being cached by Preload.
			m_uiControl.AnimAmount (data);
		}

		public void SetFriendNotificationActive(bool active)
		{
			m_friendNotification.SetActive(active);
		}

		public void SetMiniChatEvent(object data)
		{
			// Needs an RIButtonAction on the chat root; otherwise GetComponent returns null and
			// this assignment throws.
			m_chatRoot.GetComponent<RIButtonAction>().EventData = data;
		}

		public void LoadTierImage(int tier)
		{
			if (m_tierImage != null)
			{
				// TournamentService fills the tier image. The banner is requested by name from
				// MainHudAtlas and applied in OnPlayerBannerLoaded.
				Services.Get<TournamentService> ().SetTierImg (tier, m_tierImage, 1f, false);
			}
			if (null != m_playerBannerImage) {
				// {0:00} pads the tier to two digits, so tier 3 requests UI_MainMenu_Banner_03.
				Services.Get<ResourceManager>().LoadSprite(
					string.Format("UI_MainMenu_Banner_{0:00}", tier), "MainHudAtlas", OnPlayerBannerLoaded, "ui_mainhud");
			}
		}

		public void LoadTierHighlightImage(int tier)
		{
			// Both highlight images must be assigned, or neither sprite is requested.
			if (null != m_playerBannerImage_TopHighlight && null != m_playerBannerImage_BottomHighlight) {
				Services.Get<ResourceManager>().LoadSprite(
					string.Format("UI_MainMenu_VFX_{0:00}_Top", tier), "MainHudAtlas", OnPlayerBannerTopLoaded, "ui_mainhud");

				Services.Get<ResourceManager>().LoadSprite(
					string.Format("UI_MainMenu_VFX_{0:00}_Bottom", tier), "MainHudAtlas", OnPlayerBannerBottomLoaded, "ui_mainhud");
			}
		}

		public void ShowTierHighlightImage(bool show)
		{
			if (null != m_playerBannerImage_TopHighlight && null != m_playerBannerImage_BottomHighlight) {
				m_playerBannerImage_TopHighlight.gameObject.SetActive(show);
				m_playerBannerImage_BottomHighlight.gameObject.SetActive(show);
			}
		}

		void OnPlayerBannerLoaded(Sprite sprite)
		{
			// Checked again here because the loader decides when this callback runs, not
			// LoadTierImage.
			if (null == m_playerBannerImage)
				return;

			m_playerBannerImage.sprite = sprite;
			// SetNativeSize resizes the Image to the sprite's own size, so a different tier's
			// banner can change the layout.
			m_playerBannerImage.SetNativeSize();
		}
		
		void OnPlayerBannerTopLoaded(Sprite sprite)
		{
			if (null == m_playerBannerImage_TopHighlight)
				return;
			
			m_playerBannerImage_TopHighlight.sprite = sprite;
			m_playerBannerImage_TopHighlight.SetNativeSize();
		}
		
		void OnPlayerBannerBottomLoaded(Sprite sprite)
		{
			if (null == m_playerBannerImage_BottomHighlight)
				return;
			
			m_playerBannerImage_BottomHighlight.sprite = sprite;
			m_playerBannerImage_BottomHighlight.SetNativeSize();
		}

		public void SetTierActive(bool active)
		{
			if (m_tierImage != null)
			{
				m_tierImage.gameObject.SetActive(active);
			}
		}

		public void SetStarNumber(int number)
		{
			if(m_starNumberText != null)
			{
				m_starNumberText.text = number.ToString();
			}
		}

		public void PlayShopVFX()
		{
			if (null != m_HUDAnimation)
			{
				// Fires the ShopVFX trigger on the HUD animator; with no animator assigned,
				// nothing happens.
				m_HUDAnimation.SetTrigger("ShopVFX");
			}
		}
	}
}
