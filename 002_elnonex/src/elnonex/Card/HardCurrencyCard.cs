/*
 * Describes the hard currency card for display: an uppercase localized name, the shared currency
 * colors and type text, and sprites requested through ResourceManager and delivered to the given
 * callback.
 */
using System;
using UnityEngine;
using ELNONEX.Utils;
using TextColor = ELNONEX.RB.Consts.TextColor;

namespace ELNONEX.Card {
    public class HardCurrencyCard : ICard {
        public string GetCardName() {
            return LocalizationManager.Localize(427).ToUpper();
        }
        public Color GetOutlineColor() {
            return TextColor.CURRENCY_OUTLINE_COLOR;
        }
        public string GetTypeName() {
            return LocalizationManager.Localize(LocaliseId.CARD_UI_NOTLIMITED_1470);
        }
        public Color GetTypeColor() {
            return TextColor.CURRENCY_COLOR;
        }
        public void GetCardImage(ResourceManager.SpriteLoadedCallback callback) {
            Services.Get<ResourceManager>().LoadSprite("CZ_Currency_Bills_03", "ShoppingUIAtlas", callback, "ui_shopping");
        }
        public void GetCardRarityImage(ResourceManager.SpriteLoadedCallback callback) {
            // D2 pads to two digits, so the rarity frame is always "UI_garage_Card_01".
            Services.Get<ResourceManager>().LoadSprite(string.Format("UI_garage_Card_{0:D2}", 1), "CardsAtlas", callback, "ui_skillcard");
        }
        /// <summary>
        /// Empty, so a callback passed here is never invoked.
        /// </summary>
        public void GetCardNameImage(ResourceManager.SpriteLoadedCallback callback) {
        }
    }
}
