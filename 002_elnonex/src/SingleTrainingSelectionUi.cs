/*
 * Drives one practice-mode card on the training selection screen: it shows the medal progress, the
 * player's best record or remaining free-play entries, and the selected car, and it starts the
 * chosen practice mode. Callers pass in the bronze, silver and gold achievement data through the
 * setters and then call Setup to fill the card. Show and Close slide three panels in and out with
 * staggered iTween moves, and FadeInShow snaps them into place and fades their text and images in.
 * Button handlers wait for the optional button effect to finish, then enter the practice mode and
 * record this card's index. A repeating CoolDownTimer, started from UpdateRecord, refreshes the
 * free-play-with-AI entry countdown each second.
 */
using ELNONEX.HTTPRequests;
using ELNONEX.RB.Data;
using ELNONEX.Utils;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SingleTrainingSelectionUi : MonoBehaviour
{
	private const int PRACTICESTIMER = 10;

	[SerializeField]
	private int m_index;

	[SerializeField]
	private GameObject m_stadiumImgGo;

	[HeaderAttribute("MatchInfo")]
	[SerializeField]
	private GameObject m_matchInfoRootGo;

	[SerializeField]
	private Image m_matchInfoLine;

	[SerializeField]
	private TextMeshProUGUI m_matchInfoText;

	[SerializeField]
	private TextMeshProUGUI m_trainingNameText;

	[SerializeField]
	private TextMeshProUGUI m_recordText;

	[SerializeField]
	private Image m_prizeIcon;

	[HeaderAttribute("MatchInfo2")]
	[SerializeField]
	private GameObject m_matchRuleRootGo;

	[SerializeField]
	private Image m_MatchInfo2Line;

	[SerializeField]
	private TextMeshProUGUI m_matchInfo2Text;

	[SerializeField]
	private TextMeshProUGUI m_costTitelText;

	[SerializeField]
	private GameObject m_okBtn;

	[SerializeField]
	private Image m_entryCostBg;

	[SerializeField]
	private TextMeshProUGUI m_bestTimeText;

	[SerializeField]
	private GameObject m_entryCosts;

	[SerializeField]
	private TextMeshProUGUI m_entryFeeOnCoinInfoText;

	[SerializeField]
	private Button m_goBtn;

	[SerializeField]
	private GameObject m_GoldPrizes;

	[SerializeField]
	private GameObject m_SilverPrizes;

	[SerializeField]
	private GameObject m_BronzePrizes;

	[SerializeField]
	private GameObject m_GoldCompleted;

	[SerializeField]
	private GameObject m_SilverCompleted;

	[SerializeField]
	private GameObject m_BronzeCompleted;

	[SerializeField]
	private GameObject m_GoldRewrd;

	[SerializeField]
	private GameObject m_SilverRewrd;

	[SerializeField]
	private GameObject m_BronzeRewrd;

	[SerializeField]
	private ScBtnEffect m_btnEffect;

	[HeaderAttribute("StadiumImg")]
	[SerializeField]
	private Image m_stadiumImg;

	[SerializeField]
	private Image m_lockIcon;

	[SerializeField]
	private Image m_okBtnBg;

	[SerializeField]
	private GameObject m_okBtnText;

	[SerializeField]
	private GameObject m_okBtnlockIcon;

	[HeaderAttribute("Car Reminder")]
	[SerializeField]
	private TextMeshProUGUI _carDisplayNameText;

	[SerializeField]
	private TextMeshProUGUI _carSubNameText;

	[SerializeField]
	private Image _carImage;

	[HeaderAttribute("Training Mode")]
	[SerializeField]
	private ELNONEX.GameMode m_gameMode;

	/// <summary>
	/// True from Show until the rules panel's slide-in completes, and cleared again in OnDisable.
	/// </summary>
	private bool m_isShowing;

	/// <summary>
	/// An empty or null unlockedTime on any of these three means that medal is not yet earned; a
	/// null object hides that medal group in Setup.
	/// </summary>
	private AchievementListRequest.AchievementData goldAchievementData;

	private AchievementListRequest.AchievementData silverAchievementData;

	private AchievementListRequest.AchievementData bronzeAchievementData;

	/// <summary>
	/// Set through SetBlockEntering; only OnEnterBtnClick checks it, and the per-mode handlers
	/// below ignore it.
	/// </summary>
	private bool m_blockEnter;

	/// <summary>
	/// These six arrays are filled once, on the first OnEnable, and SetInformationAlpha fades every
	/// element in them, so children added to the prize groups afterwards are never faded.
	/// </summary>
	private Image[] m_goldImgs;

	private Image[] m_silverImgs;

	private Image[] m_bronzeImgs;

	private TextMeshProUGUI[] m_goldTexts;

	private TextMeshProUGUI[] m_silverTexts;

	private TextMeshProUGUI[] m_bronzeTexts;

	private GameObject m_loadingWindow;

	private NetworkReachability reachabilty;

	public void SetGoldAchievementData(AchievementListRequest.AchievementData data)
	{
		goldAchievementData = data;
	}

	public void SetSilverAchievementData(AchievementListRequest.AchievementData data)
	{
		silverAchievementData = data;
	}

	public void SetBronzeAchievementData(AchievementListRequest.AchievementData data)
	{
		bronzeAchievementData = data;
	}

	/// <summary>
	/// Lets callers skip interaction while the slide-in animation is still running.
	/// </summary>
	public bool m_IsShowing
	{
		get
		{
			return m_isShowing;
		}
	}

	/// <summary>
	/// The null checks make the child lookups run only on the first enable, so later enables reuse
	/// the cached arrays.
	/// </summary>
	private void OnEnable()
	{
		if (m_goldImgs == null)
		{
			m_goldImgs = m_GoldPrizes.GetComponentsInChildren<Image>();
		}
		if (m_silverImgs == null)
		{
			m_silverImgs = m_SilverPrizes.GetComponentsInChildren<Image>();
		}
		if (m_bronzeImgs == null)
		{
			m_bronzeImgs = m_BronzePrizes.GetComponentsInChildren<Image>();
		}
		if (m_goldTexts == null)
		{
			m_goldTexts = m_GoldPrizes.GetComponentsInChildren<TextMeshProUGUI>();
		}
		if (m_silverTexts == null)
		{
			m_silverTexts = m_SilverPrizes.GetComponentsInChildren<TextMeshProUGUI>();
		}
		if (m_bronzeTexts == null)
		{
			m_bronzeTexts = m_BronzePrizes.GetComponentsInChildren<TextMeshProUGUI>();
		}
	}

	/// <summary>
	/// Call after the three achievement setters, because it reads their data to pick which
	/// completed or reward marker each medal row shows.
	/// </summary>
	public void Setup()
	{
		if ((bool)m_prizeIcon)
		{
			m_prizeIcon.gameObject.SetActive(false);
		}
		// Medals are handled bronze, then silver, then gold, and each earned one overwrites the
		// prize icon sprite, so the icon ends up showing the highest earned medal; with only
		// bronze and silver earned it shows silver.
		if (bronzeAchievementData != null)
		{
			if (string.IsNullOrEmpty(bronzeAchievementData.unlockedTime))
			{
				m_BronzeCompleted.SetActive(false);
				m_BronzeRewrd.SetActive(true);
			}
			else
			{
				m_BronzeCompleted.SetActive(true);
				m_BronzeRewrd.SetActive(false);
				m_prizeIcon.gameObject.SetActive(true);
				m_prizeIcon.sprite = ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite("Medal_Bronze", "MatchSelectionAtlas");
			}
		}
		else
		{
			m_BronzePrizes.SetActive(false);
		}
		if (silverAchievementData != null)
		{
			if (string.IsNullOrEmpty(silverAchievementData.unlockedTime))
			{
				m_SilverCompleted.SetActive(false);
				m_SilverRewrd.SetActive(true);
			}
			else
			{
				m_SilverCompleted.SetActive(true);
				m_SilverRewrd.SetActive(false);
				m_prizeIcon.gameObject.SetActive(true);
				m_prizeIcon.sprite = ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite("Medal_Silver", "MatchSelectionAtlas");
			}
		}
		else
		{
			m_SilverPrizes.SetActive(false);
		}
		if (goldAchievementData != null)
		{
			if (string.IsNullOrEmpty(goldAchievementData.unlockedTime))
			{
				m_GoldCompleted.SetActive(false);
				m_GoldRewrd.SetActive(true);
			}
			else
			{
				m_GoldCompleted.SetActive(true);
				m_GoldRewrd.SetActive(false);
				m_prizeIcon.gameObject.SetActive(true);
				m_prizeIcon.sprite = ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite("Medal_Gold", "MatchSelectionAtlas");
			}
		}
		else
		{
			m_GoldPrizes.SetActive(false);
		}
		UpdateCarReminder();
		m_recordText.text = UpdateRecord();
		// Both lock icons are hidden unconditionally here; IsLocked is not consulted.
		m_lockIcon.gameObject.SetActive(value: false);
		m_okBtnlockIcon.SetActive(value: false);
	}

	/// <summary>
	/// Reads the currently selected car id and fills the name texts from the garage data and the
	/// image from CarResSettings, then lays out the two name labels.
	/// </summary>
	private void UpdateCarReminder()
	{
		int selectedCarId = ELNONEX.Utils.Services.Get<MainGameDataManager>().selectedCarData.SelectedCarId;
		SingleCarDataRoot carInfoById = ELNONEX.Utils.Services.Get<MainGameDataManager>().m_GarageData.GetCarInfoById(selectedCarId);
		// The name texts keep their previous values when the garage has no entry for the id.
		if (carInfoById != null)
		{
			if (null != _carDisplayNameText)
			{
				_carDisplayNameText.text = carInfoById.translated.display_name;
			}
			if (null != _carSubNameText)
			{
				_carSubNameText.text = carInfoById.translated.sub_name;
			}
		}
		CarResSettings.Setting setting = ELNONEX.Utils.Services.Get<CarResSettings>().GetSetting(selectedCarId);
		if (setting != null)
		{
			string car2Dimage = setting.car2Dimage;
			_carImage.sprite = ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite(car2Dimage, setting.car2DimagesAtlas);
			// The image is hidden when the sprite could not be loaded, so an empty frame is not
			// shown.
			_carImage.gameObject.SetActive(null != _carImage.sprite);
			// For any setting id other than 5, both labels are anchored top-right and
			// right-aligned, with the x offset taken from the setting and the sub name 40 units
			// below; id 5 instead anchors both to the bottom centre, the sub name at the bottom
			// and the display name 40 units above it.
			if (setting.id != 5)
			{
				RectTransform component = _carDisplayNameText.GetComponent<RectTransform>();
				component.anchorMin = new Vector2(1f, 1f);
				component.anchorMax = new Vector2(1f, 1f);
				component.pivot = new Vector2(1f, 1f);
				component.anchoredPosition = new Vector2(setting.carNamePosition, 0f);
				_carDisplayNameText.alignment = TextAlignmentOptions.Right;
				component = _carSubNameText.GetComponent<RectTransform>();
				component.anchorMin = new Vector2(1f, 1f);
				component.anchorMax = new Vector2(1f, 1f);
				component.pivot = new Vector2(1f, 1f);
				component.anchoredPosition = new Vector2(setting.carSubNamePosition, -40f);
				_carSubNameText.alignment = TextAlignmentOptions.Right;
			}
			else
			{
				RectTransform component2 = _carSubNameText.GetComponent<RectTransform>();
				component2.anchorMin = new Vector2(0.5f, 0f);
				component2.anchorMax = new Vector2(0.5f, 0f);
				component2.pivot = new Vector2(0.5f, 0f);
				component2.anchoredPosition = new Vector2(0f, 0f);
				_carSubNameText.alignment = TextAlignmentOptions.Center;
				component2 = _carDisplayNameText.GetComponent<RectTransform>();
				component2.anchorMin = new Vector2(0.5f, 0f);
				component2.anchorMax = new Vector2(0.5f, 0f);
				component2.pivot = new Vector2(0.5f, 0f);
				component2.anchoredPosition = new Vector2(0f, 40f);
				_carDisplayNameText.alignment = TextAlignmentOptions.Center;
			}
		}
	}

	/// <summary>
	/// Builds the record line for the current mode: an empty string until FTUE is finished,
	/// otherwise the stored best value, where -1 or less means no record yet and falls through to
	/// localized string 494.
	/// </summary>
	private string UpdateRecord()
	{
		LocalPlayerCtrl localPlayer = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(ignoreNullError: false);
		if (!localPlayer.GetProfile().data.IsFinishedFTUE())
		{
			return string.Empty;
		}
		int num = 0;
		switch (m_gameMode)
		{
		case ELNONEX.GameMode.Practice_HitBall:
			num = localPlayer.GetProfile().data.client__bestHitBallTime;
			if (num > -1)
			{
				// Hit-ball scores are out of 5; a best of 3 gives "BEST SCORE: 3-2".
				return string.Format("BEST SCORE: {0}-{1}", num, 5 - num);
			}
			break;
		case ELNONEX.GameMode.Practice_HitBallWithBoost:
			num = localPlayer.GetProfile().data.client__bestHitBallTimeWithBoost;
			if (num > -1)
			{
				return string.Format("BEST TIME: {0} Seconds", num, 5 - num);
			}
			break;
		case ELNONEX.GameMode.Practice_HitBallWithBrake:
			num = localPlayer.GetProfile().data.client__bestHitBallTimeWithBrake;
			if (num > -1)
			{
				return string.Format("BEST SCORE: {0}-{1}", num, 5 - num);
			}
			break;
		case ELNONEX.GameMode.Practice_HitBallWithJump:
			num = localPlayer.GetProfile().data.client__bestHitBallTimeWithJump;
			if (num > -1)
			{
				return string.Format("BEST TIME: {0} Seconds", num, 5 - num);
			}
			break;
		case ELNONEX.GameMode.Practice_Goalie:
			num = localPlayer.GetProfile().data.client__bestGoalieScore;
			if (num > -1)
			{
				// Goalie and shooting scores are out of 10; a best of 7 gives "BEST SCORE 7-3"
				// here and "BEST SCORE: 7-3" for shooting.
				return string.Format("BEST SCORE {0}-{1}", num, 10 - num);
			}
			break;
		case ELNONEX.GameMode.Practice_Shooting:
			num = localPlayer.GetProfile().data.client__bestShootingScore;
			if (num > -1)
			{
				return string.Format("BEST SCORE: {0}-{1}", num, 10 - num);
			}
			break;
		case ELNONEX.GameMode.Practice_FreePlayWithAI:
		{
			// Entries come back one day after NextPracticeTime; if that was 20 hours ago, the span
			// is 4 hours and the countdown reads 04:00:00.
			TimeSpan timeSpan = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(ignoreNullError: false).NextPracticeTime.AddDays(1.0) - DateTime.Now;
			// Any earlier repeating timer is cancelled first so that calling Setup again does not
			// stack several timers on this component.
			CancelInvoke("CoolDownTimer");
			// The per-second timer runs unless the entry count is exactly 10, so it also runs
			// while entries remain and can reset them once the cool-down expires.
			if (ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(ignoreNullError: false).TimesPracticed != 10)
			{
				InvokeRepeating("CoolDownTimer", 0f, 1f);
			}
			if (ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(ignoreNullError: false).TimesPracticed > 0)
			{
				return string.Format("Entries Left: {0}", ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(ignoreNullError: false).TimesPracticed);
			}
			// Hours, Minutes and Seconds drop whole days, so a span longer than a day would show
			// only the remainder.
			return string.Format("More Entries in:\n<color=red>{0:00}:{1:00}:{2:00}</color>", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
		}
		default:
			return ELNONEX.LocalizationManager.Localize(494);
		}
		return ELNONEX.LocalizationManager.Localize(494);
	}

	/// <summary>
	/// Maps the player's ftue_progress to a lock per mode: with a progress of 2, boost and brake
	/// are unlocked while jump (needs 3) and the remaining modes (need 4) stay locked.
	/// </summary>
	public bool IsLocked()
	{
		int ftue_progress = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(ignoreNullError: false).GetProfile().data.ftue_progress;
		switch (m_gameMode)
		{
		case ELNONEX.GameMode.Practice_HitBall:
			return false;
		case ELNONEX.GameMode.Practice_HitBallWithBoost:
			return ftue_progress < 1;
		case ELNONEX.GameMode.Practice_HitBallWithBrake:
			return ftue_progress < 2;
		case ELNONEX.GameMode.Practice_HitBallWithJump:
			return ftue_progress < 3;
		case ELNONEX.GameMode.FTUE:
		case ELNONEX.GameMode.Practice_FreePlay:
		case ELNONEX.GameMode.Practice_FreePlayWithAI:
		case ELNONEX.GameMode.Practice_Shooting:
		case ELNONEX.GameMode.Practice_Goalie:
			return ftue_progress < 4;
		// Unlisted modes are logged and treated as locked.
		default:
			RiDebug.LogError("Unknown game mode : " + m_gameMode);
			break;
		}
		return true;
	}

	/// <summary>
	/// Alpha is set to 1 at once, while the panels slide in with the stadium image first, match
	/// info 0.2 s later and rules 0.4 s later; the rules tween's completion clears m_isShowing.
	/// </summary>
	public void Show(float p_delay, bool p_immediate = false)
	{
		m_isShowing = true;
		MoveStadiumImgToLeft(p_delay, p_immediate);
		MoveMatchInfoToLeft(p_delay, p_immediate);
		MoveMatchRulesToLeft(p_delay, p_immediate);
		SetInformationAlpha(1f);
	}

	/// <summary>
	/// Runs the slide-in order in reverse: rules leave first, match info 0.2 s later and the
	/// stadium image 0.4 s later, at twice the slide-in speed.
	/// </summary>
	public void Close(float p_delay = 0f, bool p_immediate = false)
	{
		MoveStadiumImgToRight(p_delay, p_immediate);
		MoveMatchInfoToRight(p_delay, p_immediate);
		MoveMatchRulesToRight(p_delay, p_immediate);
	}

	private void OnDestroy()
	{
		CancelInvoke("CoolDownTimer");
	}

	/// <summary>
	/// Parks all three panels at x 8192 and zeroes the alpha so the next Show or FadeInShow starts
	/// from the hidden state.
	/// </summary>
	private void OnDisable()
	{
		m_isShowing = false;
		m_stadiumImgGo.transform.localPosition = new Vector3(8192f, m_stadiumImgGo.transform.localPosition.y, m_stadiumImgGo.transform.localPosition.z);
		m_matchInfoRootGo.transform.localPosition = new Vector3(8192f, m_matchInfoRootGo.transform.localPosition.y, m_matchInfoRootGo.transform.localPosition.z);
		m_matchRuleRootGo.transform.localPosition = new Vector3(8192f, m_matchRuleRootGo.transform.localPosition.y, m_matchRuleRootGo.transform.localPosition.z);
		SetInformationAlpha(0f);
	}

	private void MoveStadiumImgToLeft(float p_delay, bool p_immediate = false)
	{
		if (p_immediate)
		{
			m_stadiumImgGo.transform.localPosition = new Vector3(-620f, m_stadiumImgGo.transform.localPosition.y, m_stadiumImgGo.transform.localPosition.z);
			return;
		}
		// iTween reads these keys by name; speed fixes the pace instead of a duration, and islocal
		// makes the x a local position.
		Hashtable hashtable = new Hashtable();
		hashtable.Add("x", -620);
		hashtable.Add("speed", 12000f);
		hashtable.Add("delay", p_delay);
		hashtable.Add("easetype", iTween.EaseType.easeInOutExpo);
		hashtable.Add("islocal", true);
		iTween.MoveTo(m_stadiumImgGo, hashtable);
	}

	private void MoveStadiumImgToRight(float p_delay, bool p_immediate = false)
	{
		if (p_immediate)
		{
			m_stadiumImgGo.transform.localPosition = new Vector3(8192f, m_stadiumImgGo.transform.localPosition.y, m_stadiumImgGo.transform.localPosition.z);
			return;
		}
		Hashtable hashtable = new Hashtable();
		hashtable.Add("x", 8192f);
		hashtable.Add("speed", 24000f);
		hashtable.Add("delay", 0.4f + p_delay);
		hashtable.Add("easetype", iTween.EaseType.easeOutExpo);
		hashtable.Add("islocal", true);
		iTween.MoveTo(m_stadiumImgGo, hashtable);
	}

	private void MoveMatchInfoToLeft(float p_delay, bool p_immediate = false)
	{
		if (p_immediate)
		{
			m_matchInfoRootGo.transform.localPosition = new Vector3(-20f, m_matchInfoRootGo.transform.localPosition.y, m_matchInfoRootGo.transform.localPosition.z);
			return;
		}
		Hashtable hashtable = new Hashtable();
		hashtable.Add("x", -20);
		hashtable.Add("speed", 12000f);
		hashtable.Add("delay", 0.2f + p_delay);
		hashtable.Add("easetype", iTween.EaseType.easeInOutExpo);
		hashtable.Add("islocal", true);
		iTween.MoveTo(m_matchInfoRootGo, hashtable);
	}

	private void MoveMatchInfoToRight(float p_delay, bool p_immediate = false)
	{
		if (p_immediate)
		{
			m_matchInfoRootGo.transform.localPosition = new Vector3(8192f, m_matchInfoRootGo.transform.localPosition.y, m_matchInfoRootGo.transform.localPosition.z);
			return;
		}
		Hashtable hashtable = new Hashtable();
		hashtable.Add("x", 8192f);
		hashtable.Add("speed", 24000f);
		hashtable.Add("delay", 0.2f + p_delay);
		hashtable.Add("easetype", iTween.EaseType.easeOutExpo);
		hashtable.Add("islocal", true);
		iTween.MoveTo(m_matchInfoRootGo, hashtable);
	}

	/// <summary>
	/// Only the rules panel slide reports completion, so its callback marks the whole card as
	/// finished showing; the immediate path calls the same callback directly to keep both paths
	/// equivalent.
	/// </summary>
	private void MoveMatchRulesToLeft(float p_delay, bool p_immediate = false)
	{
		if (p_immediate)
		{
			m_matchRuleRootGo.transform.localPosition = new Vector3(530f, m_matchRuleRootGo.transform.localPosition.y, m_matchRuleRootGo.transform.localPosition.z);
			OnMoveStadiumImgComplete();
			return;
		}
		Hashtable hashtable = new Hashtable();
		hashtable.Add("x", 530);
		hashtable.Add("speed", 12000f);
		hashtable.Add("delay", 0.4f + p_delay);
		// iTween invokes the callback by method name on this GameObject, so renaming
		// OnMoveStadiumImgComplete silently breaks it.
		hashtable.Add("oncompletetarget", base.gameObject);
		hashtable.Add("oncomplete", "OnMoveStadiumImgComplete");
		hashtable.Add("easetype", iTween.EaseType.easeInOutExpo);
		hashtable.Add("islocal", true);
		iTween.MoveTo(m_matchRuleRootGo, hashtable);
	}

	private void MoveMatchRulesToRight(float p_delay, bool p_immediate = false)
	{
		if (p_immediate)
		{
			m_matchRuleRootGo.transform.localPosition = new Vector3(8192f, m_matchRuleRootGo.transform.localPosition.y, m_matchRuleRootGo.transform.localPosition.z);
			return;
		}
		Hashtable hashtable = new Hashtable();
		hashtable.Add("x", 8192f);
		hashtable.Add("speed", 24000f);
		hashtable.Add("delay", p_delay);
		hashtable.Add("easetype", iTween.EaseType.easeOutExpo);
		hashtable.Add("islocal", true);
		iTween.MoveTo(m_matchRuleRootGo, hashtable);
	}

	/// <summary>
	/// Reached from the rules slide-in; it runs the same completion step as the fade-in and then
	/// clears the showing flag.
	/// </summary>
	public void OnMoveStadiumImgComplete()
	{
		OnFadeInInformationComplete();
		m_isShowing = false;
	}

	/// <summary>
	/// Snaps the panels into place without sliding, then fades the information in; the immediate
	/// rules move also triggers the completion callback right away.
	/// </summary>
	public void FadeInShow()
	{
		MoveStadiumImgToLeft(0f, p_immediate: true);
		MoveMatchInfoToLeft(0f, p_immediate: true);
		MoveMatchRulesToLeft(0f, p_immediate: true);
		FadeInInformation();
	}

	public void FadeOutHide()
	{
		FadeOutInformation();
	}

	/// <summary>
	/// Starts from alpha 0 and tweens a value from 0 to 1 over 0.8 s; each step calls
	/// OnFadeInInformation by name, and the end calls OnFadeInInformationComplete.
	/// </summary>
	private void FadeInInformation()
	{
		SetInformationAlpha(0f);
		Hashtable hashtable = new Hashtable();
		hashtable.Add("from", 0f);
		hashtable.Add("to", 1f);
		hashtable.Add("time", 0.8f);
		hashtable.Add("onupdate", "OnFadeInInformation");
		hashtable.Add("onupdatetarget", base.gameObject);
		hashtable.Add("oncomplete", "OnFadeInInformationComplete");
		hashtable.Add("oncompletetarget", base.gameObject);
		iTween.ValueTo(base.gameObject, hashtable);
	}

	private void FadeOutInformation()
	{
		SetInformationAlpha(0f);
	}

	/// <summary>
	/// Public because iTween calls it by name for each tweened value.
	/// </summary>
	public void OnFadeInInformation(float p_val)
	{
		SetInformationAlpha(p_val);
	}

	public void OnFadeInInformationComplete()
	{
		ShowNotifyIcon();
	}

	/// <summary>
	/// Applies one alpha to every text, line and background of the card and to the cached prize
	/// children, keeping each element's own colour; the best-time text and the cached arrays are
	/// optional and skipped when missing.
	/// </summary>
	private void SetInformationAlpha(float p_alpha)
	{
		m_matchInfoText.color = new Color(m_matchInfoText.color.r, m_matchInfoText.color.g, m_matchInfoText.color.b, p_alpha);
		m_trainingNameText.color = new Color(m_trainingNameText.color.r, m_trainingNameText.color.g, m_trainingNameText.color.b, p_alpha);
		m_matchInfoLine.color = new Color(m_matchInfoLine.color.r, m_matchInfoLine.color.g, m_matchInfoLine.color.b, p_alpha);
		m_matchInfo2Text.color = new Color(m_matchInfo2Text.color.r, m_matchInfo2Text.color.g, m_matchInfo2Text.color.b, p_alpha);
		m_costTitelText.color = new Color(m_costTitelText.color.r, m_costTitelText.color.g, m_costTitelText.color.b, p_alpha);
		if (null != m_bestTimeText)
		{
			m_bestTimeText.color = new Color(m_bestTimeText.color.r, m_bestTimeText.color.g, m_bestTimeText.color.b, p_alpha);
		}
		m_recordText.color = new Color(m_recordText.color.r, m_recordText.color.g, m_recordText.color.b, p_alpha);
		m_MatchInfo2Line.color = new Color(m_MatchInfo2Line.color.r, m_MatchInfo2Line.color.g, m_MatchInfo2Line.color.b, p_alpha);
		m_entryFeeOnCoinInfoText.color = new Color(m_entryFeeOnCoinInfoText.color.r, m_entryFeeOnCoinInfoText.color.g, m_entryFeeOnCoinInfoText.color.b, p_alpha);
		m_entryCostBg.color = new Color(m_entryCostBg.color.r, m_entryCostBg.color.g, m_entryCostBg.color.b, p_alpha);
		m_okBtnBg.color = new Color(m_okBtnBg.color.r, m_okBtnBg.color.g, m_okBtnBg.color.b, p_alpha);
		if (m_goldImgs != null)
		{
			for (int i = 0; i < m_goldImgs.Length; i++)
			{
				m_goldImgs[i].color = new Color(m_goldImgs[i].color.r, m_goldImgs[i].color.g, m_goldImgs[i].color.b, p_alpha);
			}
		}
		if (m_silverImgs != null)
		{
			for (int j = 0; j < m_silverImgs.Length; j++)
			{
				m_silverImgs[j].color = new Color(m_silverImgs[j].color.r, m_silverImgs[j].color.g, m_silverImgs[j].color.b, p_alpha);
			}
		}
		if (m_bronzeImgs != null)
		{
			for (int k = 0; k < m_bronzeImgs.Length; k++)
			{
				m_bronzeImgs[k].color = new Color(m_bronzeImgs[k].color.r, m_bronzeImgs[k].color.g, m_bronzeImgs[k].color.b, p_alpha);
			}
		}
		if (m_goldTexts != null)
		{
			for (int l = 0; l < m_goldTexts.Length; l++)
			{
				m_goldTexts[l].color = new Color(m_goldTexts[l].color.r, m_goldTexts[l].color.g, m_goldTexts[l].color.b, p_alpha);
			}
		}
		if (m_silverTexts != null)
		{
			for (int m = 0; m < m_silverTexts.Length; m++)
			{
				m_silverTexts[m].color = new Color(m_silverTexts[m].color.r, m_silverTexts[m].color.g, m_silverTexts[m].color.b, p_alpha);
			}
		}
		if (m_bronzeTexts != null)
		{
			for (int n = 0; n < m_bronzeTexts.Length; n++)
			{
				m_bronzeTexts[n].color = new Color(m_bronzeTexts[n].color.r, m_bronzeTexts[n].color.g, m_bronzeTexts[n].color.b, p_alpha);
			}
		}
	}

	/// <summary>
	/// A blocked card only logs; without a button effect the entry runs at once; with one, the
	/// entry runs when the effect finishes, and clicks while it is still playing are ignored.
	/// </summary>
	public void OnEnterBtnClick()
	{
		if (m_blockEnter)
		{
			RiDebug.Log("Block entering");
		}
		else if (null == m_btnEffect)
		{
			ExecuteEnterBtnClick();
		}
		else if (!m_btnEffect.m_IsShowing)
		{
			m_btnEffect.RegisterCb(ExecuteEnterBtnClick);
			m_btnEffect.ShowEffect();
		}
	}

	/// <summary>
	/// When the device reports no connection, a localized dialog is raised instead of starting the
	/// match.
	/// </summary>
	private void ExecuteEnterBtnClick()
	{
		if (!CheckNetwork())
		{
			ManagerComponent<PopupManager>.Instance.LoadDialogBox(delegate (DialogueBoxUI p_popup)
			{
				p_popup.SetTitle(ELNONEX.LocalizationManager.Localize(11));
				p_popup.SetBodyText(ELNONEX.LocalizationManager.Localize(12));
				p_popup.SetBtnText(ELNONEX.LocalizationManager.Localize(13));
				p_popup.SetBtnCb(null);
				p_popup.transform.SetAsLastSibling();
			}, true);
		}
		else
		{
			StartMatch();
		}
	}

	/// <summary>
	/// Each per-mode handler requires m_btnEffect to be assigned and ignores clicks while the
	/// effect is playing; once the effect finishes it enters the mode and records this card's
	/// index.
	/// </summary>
	public void OnHitBall()
	{
		if (!m_btnEffect.m_IsShowing)
		{
			m_btnEffect.RegisterCb(delegate
			{
				FtueMatchTrainingController.EnterToPracticeMode(ELNONEX.GameMode.Practice_HitBall);
				ELNONEX.Utils.Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = m_index;
			});
			m_btnEffect.ShowEffect();
		}
	}

	public void OnHitBallWithBoost()
	{
		if (!m_btnEffect.m_IsShowing)
		{
			m_btnEffect.RegisterCb(delegate
			{
				FtueMatchTrainingController.EnterToPracticeMode(ELNONEX.GameMode.Practice_HitBallWithBoost);
				ELNONEX.Utils.Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = m_index;
			});
			m_btnEffect.ShowEffect();
		}
	}

	public void OnHitBallWithBrake()
	{
		if (!m_btnEffect.m_IsShowing)
		{
			m_btnEffect.RegisterCb(delegate
			{
				FtueMatchTrainingController.EnterToPracticeMode(ELNONEX.GameMode.Practice_HitBallWithBrake);
				ELNONEX.Utils.Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = m_index;
			});
			m_btnEffect.ShowEffect();
		}
	}

	public void OnHitBallWithJump()
	{
		if (!m_btnEffect.m_IsShowing)
		{
			m_btnEffect.RegisterCb(delegate
			{
				FtueMatchTrainingController.EnterToPracticeMode(ELNONEX.GameMode.Practice_HitBallWithJump);
				ELNONEX.Utils.Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = m_index;
			});
			m_btnEffect.ShowEffect();
		}
	}

	public void OnFreePlayWithAI()
	{
		if (!m_btnEffect.m_IsShowing)
		{
			m_btnEffect.RegisterCb(delegate
			{
				// The entry count is checked when the effect finishes rather than at the click, so
				// entries used up in between stop the mode from starting.
				if (ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(ignoreNullError: false).TimesPracticed > 0)
				{
					FtueMatchTrainingController.EnterToPracticeMode(ELNONEX.GameMode.Practice_FreePlayWithAI);
					ELNONEX.Utils.Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = m_index;
				}
			});
			m_btnEffect.ShowEffect();
		}
	}

	public void OnFreePlay()
	{
		if (!m_btnEffect.m_IsShowing)
		{
			m_btnEffect.RegisterCb(delegate
			{
				FtueMatchTrainingController.EnterToPracticeMode(ELNONEX.GameMode.Practice_FreePlay);
				ELNONEX.Utils.Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = m_index;
			});
			m_btnEffect.ShowEffect();
		}
	}

	public void OnShooting()
	{
		if (!m_btnEffect.m_IsShowing)
		{
			m_btnEffect.RegisterCb(delegate
			{
				FtueMatchTrainingController.EnterToPracticeMode(ELNONEX.GameMode.Practice_Shooting);
				ELNONEX.Utils.Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = m_index;
			});
			m_btnEffect.ShowEffect();
		}
	}

	public void OnGoalie()
	{
		if (!m_btnEffect.m_IsShowing)
		{
			m_btnEffect.RegisterCb(delegate
			{
				FtueMatchTrainingController.EnterToPracticeMode(ELNONEX.GameMode.Practice_Goalie);
				ELNONEX.Utils.Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = m_index;
			});
			m_btnEffect.ShowEffect();
		}
	}

	public void EnterMatchClickedImp()
	{
	}

	/// <summary>
	/// Only NotReachable counts as offline; carrier data and local network both pass, and the last
	/// reading is kept in reachabilty.
	/// </summary>
	private bool CheckNetwork()
	{
		bool result = false;
		reachabilty = Application.internetReachability;
		if (reachabilty == NetworkReachability.NotReachable)
		{
			result = false;
		}
		else
		{
			result = true;
		}
		return result;
	}

	private bool CheckEnoughCoin()
	{
		return true;
	}

	private bool CheckEnoughBill(int needBill)
	{
		return true;
	}

	private void StartMatch()
	{
		EnterMatchClickedImp();
	}

	private void ShowNotifyIcon()
	{
		CheckEnoughCoin();
	}

	/// <summary>
	/// Called every second by InvokeRepeating; it uses a 10-minute cool-down instead of a day when
	/// the game settings are in debug mode.
	/// </summary>
	private void CoolDownTimer()
	{
		TimeSpan timeSpan = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(ignoreNullError: false).NextPracticeTime.AddDays(1.0) - DateTime.Now;
		if (ELNONEX.ServIns.GameSettingsService.Data.IsDebugMode)
		{
			timeSpan = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(ignoreNullError: false).NextPracticeTime.AddMinutes(10.0) - DateTime.Now;
		}
		// Once the cool-down has elapsed, the practice count is reset, the entry count is shown
		// and the timer stops itself.
		if (timeSpan.TotalSeconds <= 0.0)
		{
			ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(ignoreNullError: false).ResetPracticesTimes();
			m_recordText.text = string.Format("Entries Left: {0}", ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(ignoreNullError: false).TimesPracticed);
			CancelInvoke("CoolDownTimer");
		}
		else if (ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(ignoreNullError: false).TimesPracticed <= 0)
		{
			m_recordText.text = string.Format("More Entries in:\n<color=red>{0:00}:{1:00}:{2:00}</color>", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
		}
	}

	public void SetBlockEntering(bool p_block)
	{
		m_blockEnter = p_block;
	}

	/// <summary>
	/// Free-play modes have no medals and always count as complete; other modes need all three
	/// achievement objects present and unlocked, so any missing data counts as incomplete.
	/// </summary>
	public bool IsAllAchievementsComplete()
	{
		if (m_gameMode == ELNONEX.GameMode.Practice_FreePlay || m_gameMode == ELNONEX.GameMode.Practice_FreePlayWithAI)
		{
			return true;
		}
		if (goldAchievementData != null && silverAchievementData != null && bronzeAchievementData != null && !string.IsNullOrEmpty(goldAchievementData.unlockedTime) && !string.IsNullOrEmpty(silverAchievementData.unlockedTime) && !string.IsNullOrEmpty(bronzeAchievementData.unlockedTime))
		{
			return true;
		}
		return false;
	}
}
