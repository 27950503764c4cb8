/*
 * Presents a topper item as a card. The constructor looks up two records for the same sku: the
 * topper item data supplies the card art, and the garage record supplies the display name and
 * tier. The getters return text and colours directly, and load sprites asynchronously through the
 * callback.
 */
using UnityEngine;
using ELNONEX.Utils;

namespace ELNONEX.Card
{
	public class TopperCard : ICard
	{
		RB.Data.TopperItemData m_data;
		SingleCarDataRoot m_singleCarDataRoot;

		public TopperCard(string sku)
		{
			m_data = Services.Get<RB.Data.CarResSettings>().GetTopperItemData(sku);
			m_singleCarDataRoot = Services.Get<GarageService>().GetTopperInfoBySku(sku);
		}

		public string GetCardName()
		{
			// The display name is upper-cased for the card title.
			return m_singleCarDataRoot.translated.display_name.ToUpper();
		}

		public Color GetOutlineColor()
		{
			return RB.Consts.TextColor.SKIN_OUTLINE_COLOR;
		}

		public string GetTypeName()
		{
			return LocalizationManager.Localize((int)STR.GARAGE_TOPPER);
		}

		public Color GetTypeColor()
		{
			return RB.Consts.TextColor.SKIN_COLOR;
		}

		public void GetCardImage(ResourceManager.SpriteLoadedCallback callback)
		{
			Services.Get<ResourceManager>().LoadSprite(m_data.imageName, m_data.imageAtlas, callback, "ui_topper");
		}

		public void GetCardRarityImage(ResourceManager.SpriteLoadedCallback callback)
		{
			// The rarity frame is picked by tier plus one, zero-padded to two digits. Tier 0 gives
			// UI_garage_Card_01 and tier 2 gives UI_garage_Card_03.
			Services.Get<ResourceManager>().LoadSprite(string.Format("UI_garage_Card_{0:D2}", m_singleCarDataRoot.data.tier + 1), "CardsAtlas", callback, "ui_skillcard");
		}

		public void GetCardNameImage(ResourceManager.SpriteLoadedCallback callback)
		{
			Services.Get<ResourceManager>().LoadSprite(string.Format("UI_garage_cardName_{0:D2}", m_singleCarDataRoot.data.tier + 1), "CardsAtlas", callback, "ui_skillcard");
		}
	}
}
