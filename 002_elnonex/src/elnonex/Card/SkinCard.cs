/*
 * Presents a car skin card using the garage car data for the sku and the car's resource settings,
 * both looked up once in the constructor. The name is the car's translated display name in
 * uppercase, and the image comes from the settings' 2D image and atlas. Both the rarity frame and
 * the name bar sprites are chosen by the car's tier.
 */
using System;
using UnityEngine;
using ELNONEX.Service;
using ELNONEX.Utils;
using TextColor = ELNONEX.RB.Consts.TextColor;
using ELNONEX.RB.Data;

namespace ELNONEX.Card {
    public class SkinCard : ICard {
        private string m_sku;
        private SingleCarDataRoot m_data;
        private CarResSettings.Setting m_setting;

        public SkinCard(string sku) {
            m_sku = sku;
            m_data = Services.Get<GarageService>().GetCarInfoBySku(m_sku);
            // Needs m_data to be non-null, which CardUtility's skin check established for skus
            // routed here by CardFactory.
            m_setting = Services.Get<CarResSettings>().GetSetting(m_data.data.car_id);
        }

        public string GetCardName() {
            return m_data.translated.display_name.ToUpper();
        }
        public Color GetOutlineColor() {
            return TextColor.SKIN_OUTLINE_COLOR;
        }
        public string GetTypeName() {
            return LocalizationManager.Localize(LocaliseId.CARD_UI_NOTLIMITED_1471);
        }
        public Color GetTypeColor() {
            return TextColor.SKIN_COLOR;
        }
        public void GetCardImage(ResourceManager.SpriteLoadedCallback callback) {
            Services.Get<ResourceManager>().LoadSprite(m_setting.car2Dimage, m_setting.car2DimagesAtlas, callback, "atlas");
        }
        public void GetCardRarityImage(ResourceManager.SpriteLoadedCallback callback) {
            // The sprite number is tier + 1, padded to two digits: tier 0 loads
            // "UI_garage_Card_01" and tier 2 loads "UI_garage_Card_03".
            Services.Get<ResourceManager>().LoadSprite(string.Format("UI_garage_Card_{0:D2}", m_data.data.tier+1), "CardsAtlas", callback, "ui_skillcard");
        }
        public void GetCardNameImage(ResourceManager.SpriteLoadedCallback callback) {
            Services.Get<ResourceManager>().LoadSprite(string.Format("UI_garage_cardName_{0:D2}", m_data.data.tier+1), "CardsAtlas", callback, "ui_skillcard");
        }
    }
}
