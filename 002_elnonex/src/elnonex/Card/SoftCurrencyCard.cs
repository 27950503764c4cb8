/*
 * Describes the soft currency (coin) card for display, with a localized uppercase name, the shared
 * currency colors and type text, and a coin sprite from the shopping atlas passed to the callback.
 */
using System;
using UnityEngine;
using ELNONEX.Utils;
using TextColor = ELNONEX.RB.Consts.TextColor;

namespace ELNONEX.Card {
    public class SoftCurrencyCard : ICard {
        public string GetCardName() {
            return LocalizationManager.Localize(LocaliseId.COIN_332).ToUpper();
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
            Services.Get<ResourceManager>().LoadSprite("CZ_Currency_Coins_03", "ShoppingUIAtlas", callback, "ui_shopping");
        }
        public void GetCardRarityImage(ResourceManager.SpriteLoadedCallback callback) {
            Services.Get<ResourceManager>().LoadSprite(string.Format("UI_garage_Card_{0:D2}", 1), "CardsAtlas", callback, "ui_skillcard");
        }
        /// <summary>
        /// Empty, so no name image is loaded and the callback is not called.
        /// </summary>
        public void GetCardNameImage(ResourceManager.SpriteLoadedCallback callback) {
        }
    }
}
