/*
 * Renders one inventory item as a Unity UI card: a skill card, currency, skin, trail, wheel or
 * topper. Initial stores the item, sets which sub-panels are visible for its type, then fetches a
 * detail record (m_inventoryData) from SkillCardService or GarageService and loads backgrounds and
 * icons through ResourceManager. Skill cards also get a car model label, a skill name, a level and
 * a collection progress display. UpdateSkillCardUI repeats the skill-card steps and reads the
 * fields Initial set, so it must run after Initial. The other public members are setters and
 * toggles for frames, highlights, masks, animation and layout sizes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillCard : MonoBehaviour
{
	/// <summary>
	/// Asset path of the card template prefab; nothing inside this class reads it.
	/// </summary>
	public const string UI_PREFAB_PATH = "Assets/Bundles/UIPrefabs/converted/SkillCardTemplate.prefab";

	[SerializeField]
	private Transform m_cardPanelTransform;

	[SerializeField]
	private RIButtonAction m_cardClickedButtonAction;

	[SerializeField]
	private CardAnimationView m_cardAnimationView;

	[SerializeField]
	private Image m_cardIconImage;

	[SerializeField]
	private Image m_cardBGImage;

	[SerializeField]
	private Image m_cardNameBGImage;

	[SerializeField]
	private GameObject m_cardModelTypePanel;

	[SerializeField]
	private Text m_cardModelTypeText;

	[SerializeField]
	private Text m_skillNameText;

	[SerializeField]
	private Text m_cardLevelText;

	[SerializeField]
	private GameObject m_normalLevelUpIcon;

	[SerializeField]
	private Slider m_collectProgressSlider;

	[SerializeField]
	private Text m_collectProgressText;

	[SerializeField]
	private GameObject m_fullCollectProgress;

	[SerializeField]
	private GameObject m_MaxLevelCollectProgress;

	/// <summary>
	/// This frame and the next one are mutually exclusive tap frames switched by SetFrames;
	/// CloseAllFrames uses both without null checks, so both must be assigned.
	/// </summary>
	[SerializeField]
	private GameObject m_WhenTapFrame_Info_use;

	[SerializeField]
	private GameObject m_WhenTapFrame_Upgrade_Use;

	[SerializeField]
	private GameObject m_cardName;

	[SerializeField]
	private Text m_cardNameText;

	[SerializeField]
	private Text m_currencyNumberText;

	[SerializeField]
	private Animator m_animator;

	[SerializeField]
	private GameObject FullPanel;

	[SerializeField]
	private Image m_fullPanelIcon;

	[SerializeField]
	private Image m_cardBGImageAlpha;

	[SerializeField]
	private Image m_notificationImage;

	[SerializeField]
	private Image m_cardHighLight;

	[SerializeField]
	private Text m_calendarDayNumber;

	/// <summary>
	/// Item passed to Initial; UpdateSkillCardUI reads its InventoryType again later.
	/// </summary>
	private GameInventoryServices.InventoryDataRoot m_cardData;

	/// <summary>
	/// Detail record for the item, reset to null by Initial and filled only for skill card, skin,
	/// trail, wheel and topper items; it stays null for currency and multiple-item cards, where
	/// SetCardLevel and SetCardNumberProgress would fail on it.
	/// </summary>
	private SingleCarDataRoot m_inventoryData;

	/// <summary>
	/// Invoked by OnCardCheckedAnimFinish when assigned; a null value is skipped.
	/// </summary>
	public System.Action CardCheckedAnimFinishCb;

	/// <summary>
	/// Set only when a skill card is initialised, so a card reused for another type keeps its
	/// previous value; it chooses the skill icon, the button event data and the level thresholds in
	/// SetCardNumberProgress.
	/// </summary>
	private SkillCardService.SkillCardsType m_skillCardType = SkillCardService.SkillCardsType.NONE;

	public Transform CardPanelTransform
	{
		get
		{
			return m_cardPanelTransform;
		}
	}

	public Text SkillName
	{
		get
		{
			return m_skillNameText;
		}
	}

	public GameInventoryServices.InventoryDataRoot CardData
	{
		get
		{
			return m_cardData;
		}
	}

	public SingleCarDataRoot InventoryData
	{
		get
		{
			return m_inventoryData;
		}
	}

	public SkillCardService.SkillCardsType SkillCardType
	{
		get
		{
			return m_skillCardType;
		}
	}

	/// <summary>
	/// With multipleItem true, every text and progress element is hidden and only the tier-0
	/// background is loaded, with no per-item lookup. Otherwise visibility is set from the type
	/// first, then one branch fills the content. A type matching none of the branches keeps the
	/// previous icon and backgrounds.
	/// </summary>
	public void Initial(GameInventoryServices.InventoryDataRoot data, bool multipleItem = false)
	{
		m_cardData = data;
		// Cleared so a reused card holds no record from an earlier item; the currency branch
		// leaves it null.
		m_inventoryData = null;
		if (!multipleItem)
		{
			// The name panel appears for skins, trails, wheels and toppers; skill cards show
			// model, level and skill text instead, and currency shows an amount.
			SetCardNamePanelActive(m_cardData.InventoryType != GameInventoryServices.InventoryTypeEnum.SKILL_CARD && m_cardData.InventoryType != GameInventoryServices.InventoryTypeEnum.CURRENCY);
			SetCarModelPanelActive(m_cardData.InventoryType == GameInventoryServices.InventoryTypeEnum.SKILL_CARD);
			SetSliderActive(m_cardData.InventoryType == GameInventoryServices.InventoryTypeEnum.SKILL_CARD);
			SetCurrencyNumberActive(m_cardData.InventoryType == GameInventoryServices.InventoryTypeEnum.CURRENCY);
			SetCardLevelActive(m_cardData.InventoryType == GameInventoryServices.InventoryTypeEnum.SKILL_CARD);
			SetSkillNameActive(m_cardData.InventoryType == GameInventoryServices.InventoryTypeEnum.SKILL_CARD);
			if (m_cardData.InventoryType == GameInventoryServices.InventoryTypeEnum.SKILL_CARD)
			{
				// Looked up by sku; the lines after this use m_inventoryData.data without a null
				// check, so the sku must exist in the skill card data.
				m_inventoryData = ELNONEX.Utils.Services.Get<SkillCardService>().SkillCardData.GetItemBySku(m_cardData.Sku);
				SetSkillCardBG();
				int carTypeLocalizationID = ELNONEX.Utils.Services.Get<SkillCardService>().GetCarTypeLocalizationID(ELNONEX.Utils.Services.Get<SkillCardService>().GetCarTypeLocal(m_inventoryData.data.target_model));
				// A localization id of 0 is treated as having no translation, so the raw
				// target_model text is shown instead.
				SetCarModelType((carTypeLocalizationID == 0) ? m_inventoryData.data.target_model : ELNONEX.LocalizationManager.Localize(carTypeLocalizationID));
				m_skillCardType = ELNONEX.Utils.Services.Get<SkillCardService>().GetSkillTypeLocal(m_inventoryData.data.upgrade_type);
				// For an unrecognised upgrade_type (NONE) the skill name, icon and icon layout
				// keep their previous state, but level and progress are still set below.
				if (m_skillCardType != SkillCardService.SkillCardsType.NONE)
				{
					int skillTypeLocalizationID = ELNONEX.Utils.Services.Get<SkillCardService>().GetSkillTypeLocalizationID(m_skillCardType);
					SetSkillName((skillTypeLocalizationID == 0) ? m_inventoryData.data.upgrade_type : ELNONEX.LocalizationManager.Localize(skillTypeLocalizationID));
					SetSkillIcon(m_skillCardType);
					SetSkillCardWithLevel();
				}
				SetCardLevel();
				SetCardNumberProgress();
				// Whatever listens to the button receives the card's skill type as its event data.
				if (null != m_cardClickedButtonAction)
				{
					m_cardClickedButtonAction.EventData = m_skillCardType;
				}
			}
			else if (m_cardData.InventoryType == GameInventoryServices.InventoryTypeEnum.CURRENCY)
			{
				// Currency cards always get the tier-0 (None) background.
				SetCarSlotBG(0);
				SetCurrencyIcon(m_cardData.CurrencyData.CurrencyType);
				SetCurrencyNumber(m_cardData.CurrencyData.Amount);
			}
			else if (m_cardData.InventoryType == GameInventoryServices.InventoryTypeEnum.SKIN)
			{
				m_inventoryData = ELNONEX.Utils.Services.Get<GarageService>().GetCarInfoBySku(m_cardData.Sku);
				SetCarSlotBG(m_inventoryData.data.tier);
				SetSkinIcon(m_inventoryData.data.car_id);
				// Shown as display_name and sub_name joined by one space.
				SetCardName(string.Format("{0} {1}", m_inventoryData.translated.display_name, m_inventoryData.translated.sub_name));
			}
			else if (m_cardData.InventoryType == GameInventoryServices.InventoryTypeEnum.TRAIL)
			{
				m_inventoryData = ELNONEX.Utils.Services.Get<GarageService>().GetTrailInfoBySku(m_cardData.Sku);
				SetCarSlotBG(m_inventoryData.data.tier);
				// The trail's id and icon come from BoostTrailService, keyed by the garage
				// record's sku rather than m_cardData.Sku.
				BoostEffectData trailData = ELNONEX.Utils.Services.Get<BoostTrailService>().GetBoostTrailBySku(m_inventoryData.sku);
				string trailId = trailData.id;
				SetCardName(GarageService.UppercaseFirst(trailId));
				SetData_Trail(trailData);
			}
			else if (m_cardData.InventoryType == GameInventoryServices.InventoryTypeEnum.WHEEL)
			{
				m_inventoryData = ELNONEX.Utils.Services.Get<GarageService>().GetWheelInfoBySku(m_cardData.Sku);
				SetCarSlotBG(m_inventoryData.data.tier);
				ELNONEX.RB.Data.WheelItemData wheelData = ELNONEX.Utils.Services.Get<ELNONEX.RB.Data.CarResSettings>().GetWheelItemData(m_inventoryData.sku);
				// Falls back to the raw sku as the name when the garage lookup returns null.
				if (ELNONEX.Utils.Services.Get<GarageService>().GetWheelInfoBySku(m_inventoryData.sku) != null)
				{
					SetCardName(ELNONEX.Utils.Services.Get<GarageService>().GetWheelInfoBySku(m_inventoryData.sku).translated.display_name);
				}
				else
				{
					SetCardName(m_inventoryData.sku);
				}
				SetData_Wheel(wheelData);
			}
			else if (m_cardData.InventoryType == GameInventoryServices.InventoryTypeEnum.TOPPER)
			{
				m_inventoryData = ELNONEX.Utils.Services.Get<GarageService>().GetTopperInfoBySku(m_cardData.Sku);
				SetCarSlotBG(m_inventoryData.data.tier);
				ELNONEX.RB.Data.TopperItemData topperData = ELNONEX.Utils.Services.Get<ELNONEX.RB.Data.CarResSettings>().GetTopperItemData(m_inventoryData.sku);
				SingleCarDataRoot topperInfo = ELNONEX.Utils.Services.Get<GarageService>().GetTopperInfoBySku(m_inventoryData.sku);
				string topperName;
				if (topperInfo != null)
				{
					topperName = ELNONEX.Utils.Services.Get<GarageService>().GetTopperInfoBySku(topperData.sku).translated.display_name;
				}
				else
				{
					topperName = topperData.sku;
				}
				// The topper name, translated or the raw sku, gets its first letter uppercased via
				// UppercaseFirst.
				SetCardName(GarageService.UppercaseFirst(topperName));
				SetData_Topper(topperData);
			}
		}
		else
		{
			SetCardNamePanelActive(false);
			SetCarModelPanelActive(false);
			SetSliderActive(false);
			SetCurrencyNumberActive(false);
			SetCardLevelActive(false);
			SetSkillNameActive(false);
			SetCarSlotBG(0);
		}
		// Runs after both paths, so every card starts with its mask image hidden.
		ShowItemImageMask(false);
	}

	/// <summary>
	/// Repeats Initial's skill-card content steps on the stored m_inventoryData without a new sku
	/// lookup, so it shows whatever that record holds now. Unlike Initial, it hides the skill name
	/// once a recognised skill type is applied. It does nothing for other types.
	/// </summary>
	public void UpdateSkillCardUI()
	{
		if (m_cardData.InventoryType == GameInventoryServices.InventoryTypeEnum.SKILL_CARD)
		{
			SetSkillCardBG();
			int carTypeLocalizationID = ELNONEX.Utils.Services.Get<SkillCardService>().GetCarTypeLocalizationID(ELNONEX.Utils.Services.Get<SkillCardService>().GetCarTypeLocal(m_inventoryData.data.target_model));
			SetCarModelType((carTypeLocalizationID == 0) ? m_inventoryData.data.target_model : ELNONEX.LocalizationManager.Localize(carTypeLocalizationID));
			m_skillCardType = ELNONEX.Utils.Services.Get<SkillCardService>().GetSkillTypeLocal(m_inventoryData.data.upgrade_type);
			if (m_skillCardType != SkillCardService.SkillCardsType.NONE)
			{
				int skillTypeLocalizationID = ELNONEX.Utils.Services.Get<SkillCardService>().GetSkillTypeLocalizationID(m_skillCardType);
				SetSkillName((skillTypeLocalizationID == 0) ? m_inventoryData.data.upgrade_type : ELNONEX.LocalizationManager.Localize(skillTypeLocalizationID));
				SetSkillIcon(m_skillCardType);
				SetSkillCardWithLevel();
				SetSkillNameActive(false);
			}
			SetCardLevel();
			SetCardNumberProgress();
			if (null != m_cardClickedButtonAction)
			{
				m_cardClickedButtonAction.EventData = m_skillCardType;
			}
		}
	}

	private void SetCarModelType(string type)
	{
		if (m_cardModelTypeText != null)
		{
			m_cardModelTypeText.text = type;
		}
	}

	private void SetSkillName(string type)
	{
		if (m_skillNameText != null)
		{
			m_skillNameText.text = type;
		}
	}

	private void SetSkillIcon(SkillCardService.SkillCardsType type)
	{
		ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite(type.ToString(), "SkillCardsIconAtlas", m_cardIconImage, "ui_skillcard", true);
	}

	/// <summary>
	/// Displays localized string 220, a space, then the level from the first owner_data entry.
	/// Missing owner data and a stored level of 0 both show as 1; e.g. level 0 gives "&lt;string
	/// 220&gt; 1".
	/// </summary>
	public void SetCardLevel()
	{
		if (!(m_cardLevelText != null))
		{
			return;
		}
		int level = 1;
		if (m_inventoryData.owner_data != null)
		{
			level = m_inventoryData.owner_data[0].data.level;
			if (level == 0)
			{
				level = 1;
			}
		}
		m_cardLevelText.text = ELNONEX.LocalizationManager.Localize(220) + " " + level;
	}

	public void SetCardLevelActive(bool active)
	{
		if (m_cardLevelText != null)
		{
			m_cardLevelText.gameObject.SetActive(active);
		}
	}

	private void SetSkillNameActive(bool active)
	{
		if (m_skillNameText != null)
		{
			m_skillNameText.gameObject.SetActive(active);
		}
	}

	/// <summary>
	/// Writes "owned/needed" text, then picks one of three states. At or above the max level only
	/// the max-level marker shows. Below the threshold the level-up icon shows and the slider
	/// updates. Otherwise the full marker shows. E.g. level 2 (below max), 7 owned, 10 needed:
	/// "7/10", slider 0.7. With 12 owned: "12/10", full marker, slider untouched.
	/// </summary>
	public void SetCardNumberProgress()
	{
		int ownedAmount = m_inventoryData.ownedAmount;
		int level = 1;
		if (m_inventoryData.owner_data != null)
		{
			level = m_inventoryData.owner_data[0].data.level;
			if (level == 0)
			{
				level = 1;
			}
		}
		// Level 0 was already raised to 1 above, so the threshold lookup never receives level 0.
		int cardMaxNumToNextLevel = ELNONEX.Utils.Services.Get<SkillCardService>().GetCardMaxNumToNextLevel(m_skillCardType, level);
		m_collectProgressText.text = ownedAmount.ToString() + "/" + cardMaxNumToNextLevel;
		// The text above is set even in this branch; only the markers change at max level.
		if (level >= ELNONEX.Utils.Services.Get<SkillCardService>().GetCardMaxLevel(m_skillCardType))
		{
			SetMaxLevelProgreesActive(true);
			VisibleFullCollectProgress(false);
			VisibleNormalLevelUpIcon(false);
		}
		else if (ownedAmount < cardMaxNumToNextLevel)
		{
			SetMaxLevelProgreesActive(false);
			VisibleFullCollectProgress(false);
			VisibleNormalLevelUpIcon(true);
			SetCollectProgressSlider(ownedAmount, cardMaxNumToNextLevel);
		}
		else
		{
			SetMaxLevelProgreesActive(false);
			VisibleFullCollectProgress(true);
			VisibleNormalLevelUpIcon(false);
		}
	}

	public void SetMaxLevelProgreesActive(bool active)
	{
		if (null != m_MaxLevelCollectProgress)
		{
			m_MaxLevelCollectProgress.SetActive(active);
		}
	}

	/// <summary>
	/// Uses no null checks, unlike most setters here.
	/// </summary>
	public void CloseAllFrames()
	{
		m_WhenTapFrame_Info_use.SetActive(false);
		m_WhenTapFrame_Upgrade_Use.SetActive(false);
	}

	/// <summary>
	/// Leaves exactly one frame active: the upgrade frame when upgradable, otherwise the info
	/// frame.
	/// </summary>
	public void SetFrames(bool upgradable)
	{
		CloseAllFrames();
		if (upgradable)
		{
			m_WhenTapFrame_Upgrade_Use.SetActive(true);
		}
		else
		{
			m_WhenTapFrame_Info_use.SetActive(true);
		}
	}

	public void SetSliderActive(bool active)
	{
		if (m_collectProgressSlider != null)
		{
			m_collectProgressSlider.gameObject.SetActive(active);
		}
	}

	public void SetCarModelPanelActive(bool active)
	{
		if (m_cardModelTypePanel != null)
		{
			m_cardModelTypePanel.SetActive(active);
		}
	}

	public void SetCardNamePanelActive(bool active)
	{
		if (m_cardName != null)
		{
			m_cardName.SetActive(active);
		}
	}

	public void SetCardName(string name)
	{
		if (m_cardNameText != null)
		{
			m_cardNameText.text = name;
		}
	}

	public void SetCurrencyNumberActive(bool active)
	{
		if (m_currencyNumberText != null)
		{
			m_currencyNumberText.gameObject.SetActive(active);
		}
	}

	public void SetCurrencyNumber(int amount)
	{
		if (m_currencyNumberText != null)
		{
			m_currencyNumberText.text = amount.ToString();
		}
	}

	/// <summary>
	/// The three-argument Color constructor sets alpha to 1.
	/// </summary>
	public void SetCurrencyTextColor(float r, float g, float b)
	{
		if (m_currencyNumberText != null)
		{
			m_currencyNumberText.color = new Color(r, g, b);
		}
	}

	public void SetCurrencyTextColor(Color color)
	{
		if (m_currencyNumberText != null)
		{
			m_currencyNumberText.color = color;
		}
	}

	/// <summary>
	/// Maps a tier to one of six sprite pairs. The name background and the card background share a
	/// numeric suffix; e.g. tier 4 gives Gold, which loads the _05 sprites.
	/// </summary>
	private void SetCarSlotBG(int carTier)
	{
		switch (GetCarSlotLevel(carTier))
		{
		case GarageService.CarSlotLevel.None:
		{
			string cardNameSprite = "UI_garage_cardName_01";
			string cardSprite = "UI_garage_Card_01";
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite(cardNameSprite, "CardsAtlas", m_cardNameBGImage, "ui_skillcard", false);
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite(cardSprite, "CardsAtlas", m_cardBGImage, "ui_skillcard", false);
			break;
		}
		case GarageService.CarSlotLevel.Green:
		{
			string cardNameSprite = "UI_garage_cardName_02";
			string cardSprite = "UI_garage_Card_02";
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite(cardNameSprite, "CardsAtlas", m_cardNameBGImage, "ui_skillcard", false);
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite(cardSprite, "CardsAtlas", m_cardBGImage, "ui_skillcard", false);
			break;
		}
		case GarageService.CarSlotLevel.Blue:
		{
			string cardNameSprite = "UI_garage_cardName_03";
			string cardSprite = "UI_garage_Card_03";
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite(cardNameSprite, "CardsAtlas", m_cardNameBGImage, "ui_skillcard", false);
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite(cardSprite, "CardsAtlas", m_cardBGImage, "ui_skillcard", false);
			break;
		}
		case GarageService.CarSlotLevel.Purple:
		{
			string cardNameSprite = "UI_garage_cardName_04";
			string cardSprite = "UI_garage_Card_04";
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite(cardNameSprite, "CardsAtlas", m_cardNameBGImage, "ui_skillcard", false);
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite(cardSprite, "CardsAtlas", m_cardBGImage, "ui_skillcard", false);
			break;
		}
		case GarageService.CarSlotLevel.Gold:
		{
			string cardNameSprite = "UI_garage_cardName_05";
			string cardSprite = "UI_garage_Card_05";
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite(cardNameSprite, "CardsAtlas", m_cardNameBGImage, "ui_skillcard", false);
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite(cardSprite, "CardsAtlas", m_cardBGImage, "ui_skillcard", false);
			break;
		}
		case GarageService.CarSlotLevel.Platinum:
		{
			string cardNameSprite = "UI_garage_cardName_06";
			string cardSprite = "UI_garage_Card_06";
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite(cardNameSprite, "CardsAtlas", m_cardNameBGImage, "ui_skillcard", false);
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite(cardSprite, "CardsAtlas", m_cardBGImage, "ui_skillcard", false);
			break;
		}
		}
	}

	/// <summary>
	/// Shifts the icon up 16 units to make room for the level text, then resizes the icon to its
	/// sprite's native size.
	/// </summary>
	public void SetSkillCardWithLevel()
	{
		SetCardLevelActive(true);
		m_cardIconImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 16f);
		m_cardIconImage.SetNativeSize();
	}

	public void SetSkillCardWithoutLevel()
	{
		SetCardLevelActive(false);
		m_cardIconImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
		m_cardIconImage.SetNativeSize();
	}

	/// <summary>
	/// Every skill card gets this background, whatever its tier.
	/// </summary>
	public void SetSkillCardBG()
	{
		ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite("Upgrade_Frame_Card", "CardsAtlas", m_cardBGImage, "ui_skillcard", false);
	}

	/// <summary>
	/// Tiers 4 and 5 both map to Gold. Any value outside 1 to 6, including 0 and negatives, maps to
	/// None.
	/// </summary>
	private GarageService.CarSlotLevel GetCarSlotLevel(int carTier)
	{
		switch (carTier)
		{
		default:
			return GarageService.CarSlotLevel.None;
		case 1:
			return GarageService.CarSlotLevel.Green;
		case 2:
			return GarageService.CarSlotLevel.Blue;
		case 3:
			return GarageService.CarSlotLevel.Purple;
		case 4:
		case 5:
			return GarageService.CarSlotLevel.Gold;
		case 6:
			return GarageService.CarSlotLevel.Platinum;
		}
	}

	/// <summary>
	/// An unrecognised currency type loads no sprite, but the icon is still moved and resized, so
	/// the previous sprite stays visible at the new size.
	/// </summary>
	private void SetCurrencyIcon(string currencyType)
	{
		if (currencyType == "soft_currency")
		{
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite("Currnecy_Silvers", "CommonUINewAtlas", m_cardIconImage, "atlas_common", false);
		}
		else if (currencyType == "hard_currency")
		{
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite("Currency_Gold", "CommonUINewAtlas", m_cardIconImage, "atlas_common", false);
		}
		else if (currencyType == "parts_currency")
		{
			ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite("Currency_Parts", "CommonUINewAtlas", m_cardIconImage, "atlas_common", false);
		}
		m_cardIconImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 20f);
		m_cardIconImage.GetComponent<RectTransform>().sizeDelta = new Vector2(108f, 108f);
	}

	private void SetSkinIcon(int carId)
	{
		// The skin icon's sprite and atlas names come from the CarResSettings entry for the car
		// id.
		ELNONEX.RB.Data.CarResSettings.Setting setting = ELNONEX.Utils.Services.Get<ELNONEX.RB.Data.CarResSettings>().GetSetting(carId);
		ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite(setting.car2Dimage, setting.car2DimagesAtlas, m_cardIconImage, "atlas", false);
		m_cardIconImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
		m_cardIconImage.GetComponent<RectTransform>().sizeDelta = new Vector2(250f, 160f);
	}

	private void SetData_Trail(BoostEffectData data)
	{
		ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite(data.icon_key, "GarageTrailIconAtlas", m_cardIconImage, "atlas_garage_trail_icon", false);
		m_cardIconImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
		m_cardIconImage.GetComponent<RectTransform>().sizeDelta = new Vector2(250f, 160f);
	}

	private void SetData_Wheel(ELNONEX.RB.Data.WheelItemData data)
	{
		ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite(data.imageName, data.imageAtlas, m_cardIconImage, "ui_wheel", false);
		m_cardIconImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
		m_cardIconImage.GetComponent<RectTransform>().sizeDelta = new Vector2(178f, 195f);
	}

	private void SetData_Topper(ELNONEX.RB.Data.TopperItemData data)
	{
		ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite(data.imageName, data.imageAtlas, m_cardIconImage, "ui_topper", false);
		m_cardIconImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
		m_cardIconImage.GetComponent<RectTransform>().sizeDelta = new Vector2(250f, 160f);
	}

	/// <summary>
	/// Restarts the state on layer 0 from normalized time 0, even if it is already playing.
	/// </summary>
	public void PlayUIAnimation(string animState)
	{
		if (m_animator != null)
		{
			m_animator.Play(animState, 0, 0f);
		}
	}

	public Vector3 GetPosition()
	{
		return base.transform.position;
	}

	/// <summary>
	/// Root RectTransform size times 1.6 times the card panel's local scale; e.g. 200x300 at scale
	/// 1 gives 320x480.
	/// </summary>
	public Vector2 GetSizeDelta()
	{
		Vector2 sizeDelta = GetComponent<RectTransform>().sizeDelta;
		sizeDelta.x = sizeDelta.x * 1.6f * m_cardPanelTransform.localScale.x;
		sizeDelta.y = sizeDelta.y * 1.6f * m_cardPanelTransform.localScale.y;
		return sizeDelta;
	}

	/// <summary>
	/// Offset from the pivot to the rect's centre, scaled by GetSizeDelta; e.g. pivot (0,1) with
	/// size 320x480 gives (160,-240). The value passes through a Vector2, so the returned z is 0.
	/// </summary>
	public Vector3 GetBias()
	{
		Vector2 pivot = GetComponent<RectTransform>().pivot;
		Vector2 bias = new Vector3(0.5f - pivot.x, 0.5f - pivot.y);
		bias.x *= GetSizeDelta().x;
		bias.y *= GetSizeDelta().y;
		return bias;
	}

	public void ShowItemImageMask(bool show)
	{
		if (null != m_cardBGImageAlpha)
		{
			m_cardBGImageAlpha.gameObject.SetActive(show);
		}
	}

	/// <summary>
	/// Uses no null check, so m_notificationImage must be assigned.
	/// </summary>
	public void SetNotificationImage(bool active)
	{
		m_notificationImage.gameObject.SetActive(active);
	}

	public void ShowCardHighLight(bool show)
	{
		if (null != m_cardHighLight)
		{
			m_cardHighLight.gameObject.SetActive(show);
		}
	}

	/// <summary>
	/// Computed in float; e.g. 3 of 4 gives 0.75.
	/// </summary>
	public void SetCollectProgressSlider(int currentProgress, int maxNum)
	{
		m_collectProgressSlider.value = (float)currentProgress / (float)maxNum;
	}

	public void VisibleNormalLevelUpIcon(bool visible)
	{
		m_normalLevelUpIcon.SetActive(visible);
	}

	public void VisibleCollectProgressText(bool visible)
	{
		m_collectProgressText.gameObject.SetActive(visible);
	}

	public void VisibleFullCollectProgress(bool visible)
	{
		m_fullCollectProgress.SetActive(visible);
	}

	public void OnCardCheckedAnimFinish()
	{
		if (CardCheckedAnimFinishCb != null)
		{
			CardCheckedAnimFinishCb();
		}
	}

	public void ChangeCardIconColor(Color color)
	{
		if (m_cardIconImage != null)
		{
			m_cardIconImage.color = color;
		}
	}

	/// <summary>
	/// Toggles only the Image component, so the mask object stays active; ShowItemImageMask toggles
	/// the whole GameObject.
	/// </summary>
	public void EnableItemImageMaskColor(bool enable)
	{
		if (null != m_cardBGImageAlpha)
		{
			m_cardBGImageAlpha.enabled = enable;
		}
	}

	public void VisibleFullIcon(bool visible)
	{
		if (null != m_fullPanelIcon)
		{
			m_fullPanelIcon.gameObject.SetActive(visible);
		}
	}

	/// <summary>
	/// General form of the per-type icon setters; the default size of 250x160 matches the skin,
	/// trail and topper icons.
	/// </summary>
	public void SetCardIcon(string imageName, string imageAtlas, string bundleName, float sizeX = 250f, float sizeY = 160f)
	{
		ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite(imageName, imageAtlas, m_cardIconImage, bundleName, false);
		m_cardIconImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
		m_cardIconImage.GetComponent<RectTransform>().sizeDelta = new Vector2(sizeX, sizeY);
	}

	/// <summary>
	/// A num of 0 leaves the label in its current state rather than hiding it; other values are
	/// formatted into localized string 1521.
	/// </summary>
	public void SetCalendarDayNumber(int num)
	{
		if (m_calendarDayNumber != null && num != 0)
		{
			m_calendarDayNumber.gameObject.SetActive(true);
			m_calendarDayNumber.text = string.Format(ELNONEX.LocalizationManager.Localize(1521), num.ToString());
		}
	}

	/// <summary>
	/// Only applies the half-transparent colour; passing false does not restore full opacity.
	/// </summary>
	public void SetCalendarDayNumberAlpha(bool showMask)
	{
		if (showMask)
		{
			m_calendarDayNumber.color = new Color(1f, 1f, 1f, 0.5f);
		}
	}
}
