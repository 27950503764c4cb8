/*
 * Presents a boost trail as a card. The constructor fetches the boost effect data and the garage
 * record for one sku. The icon comes from the boost data, while the name and tier come from the
 * garage record, and sprites arrive through the caller's callback.
 */
using UnityEngine;
using ELNONEX.Utils;

namespace ELNONEX.Card
{
	public class TrailCard : ICard
	{
		BoostEffectData m_data;
		SingleCarDataRoot m_singleCarDataRoot;

		public TrailCard(string sku)
		{
			m_data = Services.Get<BoostTrailService>().GetBoostTrailBySku(sku);
			m_singleCarDataRoot = Services.Get<GarageService>().GetTrailInfoBySku(sku);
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
			// The type label is the localized boost string, and the colours match the other skin
			// cards.
			return LocalizationManager.Localize((int)STR.BOOST);
		}

		public Color GetTypeColor()
		{
			return RB.Consts.TextColor.SKIN_COLOR;
		}

		public void GetCardImage(ResourceManager.SpriteLoadedCallback callback)
		{
			// The sprite name comes from the boost data, but the atlas is fixed, unlike toppers
			// and wheels, whose atlas is part of their item data.
			Services.Get<ResourceManager>().LoadSprite(m_data.icon_key, "GarageTrailIconAtlas", callback, "atlas_garage_trail_icon");
		}

		public void GetCardRarityImage(ResourceManager.SpriteLoadedCallback callback)
		{
			// Tier 1 becomes UI_garage_Card_02, because tier plus one is formatted as two digits.
			Services.Get<ResourceManager>().LoadSprite(string.Format("UI_garage_Card_{0:D2}", m_singleCarDataRoot.data.tier + 1), "CardsAtlas", callback, "ui_skillcard");
		}

		public void GetCardNameImage(ResourceManager.SpriteLoadedCallback callback)
		{
			Services.Get<ResourceManager>().LoadSprite(string.Format("UI_garage_cardName_{0:D2}", m_singleCarDataRoot.data.tier + 1), "CardsAtlas", callback, "ui_skillcard");
		}
	}
}
