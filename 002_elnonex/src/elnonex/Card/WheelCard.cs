/*
 * Presents a wheel item as a card. Two lookups by the same sku feed it: the wheel item data gives
 * the image name and atlas, and the garage record gives the display name and tier. Text and
 * colours are returned directly, and sprites are delivered later through the callback.
 */
using UnityEngine;
using ELNONEX.Utils;

namespace ELNONEX.Card
{
	public class WheelCard : ICard
	{
		RB.Data.WheelItemData m_data;
		SingleCarDataRoot m_singleCarDataRoot;

		public WheelCard(string sku)
		{
			m_data = Services.Get<RB.Data.CarResSettings>().GetWheelItemData(sku);
			m_singleCarDataRoot = Services.Get<GarageService>().GetWheelInfoBySku(sku);
		}

		public string GetCardName()
		{
			return m_singleCarDataRoot.translated.display_name.ToUpper();
		}

		public Color GetOutlineColor()
		{
			return RB.Consts.TextColor.SKIN_OUTLINE_COLOR;
		}

		public string GetTypeName()
		{
			// The type label is the localized wheels string, and the name comes from the garage
			// record.
			return LocalizationManager.Localize((int)STR.WHEELS);
		}

		public Color GetTypeColor()
		{
			return RB.Consts.TextColor.SKIN_COLOR;
		}

		public void GetCardImage(ResourceManager.SpriteLoadedCallback callback)
		{
			Services.Get<ResourceManager>().LoadSprite(m_data.imageName, m_data.imageAtlas, callback, "ui_wheel");
		}

		public void GetCardRarityImage(ResourceManager.SpriteLoadedCallback callback)
		{
			Services.Get<ResourceManager>().LoadSprite(string.Format("UI_garage_Card_{0:D2}", m_singleCarDataRoot.data.tier + 1), "CardsAtlas", callback, "ui_skillcard");
		}

		public void GetCardNameImage(ResourceManager.SpriteLoadedCallback callback)
		{
			// Tier 3 formats as UI_garage_cardName_04, in the same CardsAtlas as the rarity frame.
			Services.Get<ResourceManager>().LoadSprite(string.Format("UI_garage_cardName_{0:D2}", m_singleCarDataRoot.data.tier + 1), "CardsAtlas", callback, "ui_skillcard");
		}
	}
}
