/*
 * Drives one selectable card in the garage item list, for a boost trail, wheel, topper or goal
 * explosion. A SetData_ method fills the card from one item type's data: it stores that data and
 * the sku, shows the lock mask when the item isn't owned, sets a display name with its first
 * letter capitalized, and loads the icon sprite. Wheels and toppers also get a tier-coloured card
 * background. The matching OnClick_ handler is wired to a Toggle and reads m_sku or m_itemId, so a
 * SetData_ call must come first. When the toggle turns on, the handler plays a click sound and
 * sends a selection event; on any change it mirrors the look-at marker and clears the item's
 * unread notification.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX;
using ELNONEX.UI;
using ELNONEX.Utils;

public class GarageLeftSideItem : MonoBehaviour {
	private const string IconPattern = "BoostTrail/icon/{0}";
	
	[SerializeField]
	private Text m_nameText;

	[SerializeField]
	private Image m_nameImageBg;

	[SerializeField]
	private Image m_iconImage;

	/// <summary>
	/// Covers the card when the item is not owned; every SetData_ method sets it to the inverse of
	/// its owned flag.
	/// </summary>
	[SerializeField]
	private GameObject m_lockMask;

	[SerializeField]
	private Image m_ItemBg;

	/// <summary>
	/// Selection marker that OnClick_ handlers switch on and off together with their toggle.
	/// </summary>
	[SerializeField]
	private GameObject m_lookAtImage;

	[SerializeField]
	private GameObject m_activeBg;

	/// <summary>
	/// Unread badge, hidden by RemoveNotification when the card is clicked.
	/// </summary>
	[SerializeField]
	private Image m_notificationImage;

	private BoostEffectData m_trailData;
	/// <summary>
	/// Set only by SetData_Trail, from the trail's boost_item_id; it is the payload OnClick_Trail
	/// sends.
	/// </summary>
	private int m_itemId;
	private ELNONEX.RB.Data.WheelItemData m_wheelData;
	private ELNONEX.RB.Data.TopperItemData m_topperData;
	private ELNONEX.RB.Data.StadiumGoalCelebrateData m_explosionData;
	/// <summary>
	/// Key shared by every item type: the trail id or the item's sku, used for selection events and
	/// the unread list.
	/// </summary>
	private string m_sku;

	public BoostEffectData TrailData { get { return m_trailData; } }
	public ELNONEX.RB.Data.WheelItemData WheelData { get { return m_wheelData; } }
	public ELNONEX.RB.Data.TopperItemData TopperData { get { return m_topperData; } }
	public ELNONEX.RB.Data.StadiumGoalCelebrateData ExplosionData { get { return m_explosionData; } }
	public string Sku { get { return m_sku; } }

	public void SetData_Trail( BoostEffectData data, string atlasName, bool owned )
	{
		m_trailData = data;
		
		// Trails have no translated name lookup, so the raw id is shown after capitalizing its
		// first letter.
		m_nameText.text = data.id;
		m_nameText.text = GarageService.UppercaseFirst(m_nameText.text);
		m_sku = data.id;

		m_lockMask.SetActive(!owned);
		Services.Get<ResourceManager>().LoadSprite( data.icon_key, atlasName, m_iconImage, "atlas_garage_trail_icon" );

		m_itemId = data.boost_item_id;
	}

	public void SetData_Wheel(ELNONEX.RB.Data.WheelItemData data, string atlasName, bool owned)
	{
		m_wheelData = data;

		m_sku = data.sku;
		m_lockMask.SetActive(!owned);

		// A matching info record supplies both the translated name and the tier used for the card
		// background; with none, the raw sku is shown and the background is left as it is.
		var SingleCarDataRoot = Services.Get<GarageService>().GetWheelInfoBySku(data.sku);
		if(SingleCarDataRoot != null)
		{
			m_nameText.text = Services.Get<GarageService>().GetWheelInfoBySku(data.sku).translated.display_name;
			SetItemSlotBG(SingleCarDataRoot.data.tier);
		}
		else
		{
			m_nameText.text = data.sku;
		}

		m_nameText.text = GarageService.UppercaseFirst(m_nameText.text);
		Services.Get<ResourceManager>().LoadSprite(data.imageName, data.imageAtlas, m_iconImage, "ui_wheel");
	}

	public void SetData_Topper(ELNONEX.RB.Data.TopperItemData data, string atlasName, bool owned)
	{
		m_topperData = data;

		m_sku = data.sku;
		m_lockMask.SetActive(!owned);

		var SingleCarDataRoot = Services.Get<GarageService>().GetTopperInfoBySku(data.sku);
		if(SingleCarDataRoot != null)
		{
			m_nameText.text = Services.Get<GarageService>().GetTopperInfoBySku(data.sku).translated.display_name;
			SetItemSlotBG(SingleCarDataRoot.data.tier);
		}
		else
		{
			m_nameText.text = data.sku;
		}

		m_nameText.text = GarageService.UppercaseFirst(m_nameText.text);
		Services.Get<ResourceManager>().LoadSprite(data.imageName, data.imageAtlas, m_iconImage, "ui_topper");
	}

	/// <summary>
	/// Unlike wheels and toppers, explosions get a translated name but no tier background.
	/// </summary>
	public void SetData_Explosion(ELNONEX.RB.Data.StadiumGoalCelebrateData data, string atlasName, bool owned)
	{
		m_explosionData = data;

		m_sku = data.sku;
		m_lockMask.SetActive(!owned);

		var SingleCarDataRoot = Services.Get<GarageService>().GetExplosionInfoBySku(data.sku);
		if(SingleCarDataRoot != null)
		{
			m_nameText.text = Services.Get<GarageService>().GetExplosionInfoBySku(data.sku).translated.display_name;
		}
		else
		{
			m_nameText.text = data.sku;
		}
		
		m_nameText.text = GarageService.UppercaseFirst(m_nameText.text);
		Services.Get<ResourceManager>().LoadSprite(data.imageName, data.imageAtlas, m_iconImage, "atlas");
	}

	public void OnClick_Trail(Toggle p_toggle)
	{
		// Without a toggle or name text the click is ignored entirely, including the marker and
		// notification updates.
		if (null != p_toggle && null != m_nameText)
		{
			if (p_toggle.isOn == true)
			{
				SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);

				// Trails are identified by their numeric item id, while the other item types send
				// their sku string.
				Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Somewhere_TrailEffectSelected, m_itemId);
			}
			else
			{
			}

			m_lookAtImage.SetActive(p_toggle.isOn);

			// Runs whether the toggle turned on or off, so any interaction marks the item as read.
			RemoveNotification();
		}
	}

	public void OnClick_Wheel(Toggle p_toggle)
	{
		if (null != p_toggle && null != m_nameText)
		{
			if (p_toggle.isOn == true)
			{
				SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);

				Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Somewhere_WheelEffectSelected, m_sku);
			}
			else
			{
			}

			m_lookAtImage.SetActive(p_toggle.isOn);

			RemoveNotification();
		}
	}

	public void OnClick_Topper(Toggle p_toggle)
	{
		if (null != p_toggle && null != m_nameText)
		{
			if (p_toggle.isOn == true)
			{
				SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);

				Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Somewhere_TopperEffectSelected, m_sku);
			}
			else
			{
			}

			m_lookAtImage.SetActive(p_toggle.isOn);

			RemoveNotification();
		}
	}

	public void OnClick_Explosion(Toggle p_toggle)
	{
		if (null != p_toggle && null != m_nameText)
		{
			if (p_toggle.isOn == true)
			{
				SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);

				Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Somewhere_ExplosionEffectSelected, m_sku);
			}
			else
			{
			}

			m_lookAtImage.SetActive(p_toggle.isOn);

			RemoveNotification();
		}
	}

	private void RemoveNotification()
	{
		// Removes the sku from the saved unread-items data as well as hiding the badge, so the
		// notification does not come back the next time the card is filled.
		LocalSavedGarageData.UnreadedItemsData.RemoveData(m_sku);
		SetNotification(false);
	}

	/// <summary>
	/// Swaps both the name strip and the card body to the sprite pair for the tier's colour; an
	/// unassigned m_ItemBg skips the whole update, including the name strip.
	/// </summary>
	private void SetItemSlotBG(int tier)
	{
		if(null == m_ItemBg)
		{
			return;
		}

		GarageService.CarSlotLevel level = GetItemSlotLevel(tier);
		string namebgfilename = "UI_garage_cardName_01";
		string itembgfilename = "UI_garage_Card_01";

		switch(level)
		{
		case GarageService.CarSlotLevel.Green :
			namebgfilename = "UI_garage_cardName_02";
			itembgfilename = "UI_garage_Card_02";
			break;
		case GarageService.CarSlotLevel.Blue :
			namebgfilename = "UI_garage_cardName_03";
			itembgfilename = "UI_garage_Card_03";
			break;
		
		case GarageService.CarSlotLevel.Purple :
			namebgfilename = "UI_garage_cardName_04";
			itembgfilename = "UI_garage_Card_04";
			break;
		
		case GarageService.CarSlotLevel.Gold :
			namebgfilename = "UI_garage_cardName_05";
			itembgfilename = "UI_garage_Card_05";
			break;

		case GarageService.CarSlotLevel.Platinum :
			namebgfilename = "UI_garage_cardName_06";
			itembgfilename = "UI_garage_Card_06";
			break;
		}

		Services.Get<ResourceManager>().LoadSprite(namebgfilename, "CardsAtlas", m_nameImageBg, "ui_skillcard", false);
		Services.Get<ResourceManager>().LoadSprite(itembgfilename, "CardsAtlas", m_ItemBg, "ui_skillcard", false);
	}

	/// <summary>
	/// Tier 1 maps to Green, so its card uses the "_02" sprites. Tiers 4 and 5 both map to Gold,
	/// and any tier outside 1–6 also falls back to Green.
	/// </summary>
	private GarageService.CarSlotLevel GetItemSlotLevel(int tier)
	{
		switch( tier )
		{
		case 1 : return GarageService.CarSlotLevel.Green;
		case 2 : return GarageService.CarSlotLevel.Blue;
		case 3 : return GarageService.CarSlotLevel.Purple;
		case 4 : return GarageService.CarSlotLevel.Gold;
		case 5 : return GarageService.CarSlotLevel.Gold;
		case 6 : return GarageService.CarSlotLevel.Platinum;
		}

		return GarageService.CarSlotLevel.Green;
	}

	public void SetActiveBgActive(bool active)
	{
		this.m_activeBg.SetActive(active);
	}

	/// <summary>
	/// The grey tint multiplies each colour channel of the icon by 0.5, dimming it; white restores
	/// the sprite's own colours.
	/// </summary>
	public void SetMask(bool show)
	{
		if (show)
		{
			m_iconImage.color = new Color(0.5f, 0.5f, 0.5f);
		}
		else
		{
			m_iconImage.color = Color.white;
		}
	}

	public void SetNotification(bool active)
	{
		m_notificationImage.gameObject.SetActive(active);
	}

	/// <summary>
	/// A topper variant with no name: it hides the name text and its background and skips the info
	/// lookup and the tier background.
	/// </summary>
	public void SetDefaultData_Topper( ELNONEX.RB.Data.TopperItemData data, string atlasName, bool owned )
	{
		m_topperData = data;
		
		m_sku = data.sku;
		m_lockMask.SetActive(!owned);

		m_nameText.gameObject.SetActive( false );
		m_nameImageBg.gameObject.SetActive( false );
		Services.Get<ResourceManager>().LoadSprite( data.imageName, data.imageAtlas, m_iconImage, "ui_topper" );
	}
}
