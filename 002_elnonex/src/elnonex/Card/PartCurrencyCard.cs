/*
 * Describes the part currency card with the same currency colors, type text and tier-01 frame as
 * the other currency cards, but its own localized name and parts icon from the common atlas.
 */
using System;
using UnityEngine;
using ELNONEX.Utils;
using TextColor = ELNONEX.RB.Consts.TextColor;

namespace ELNONEX.Card {
    public class PartCurrencyCard : ICard {
        public string GetCardName() {
            return LocalizationManager.Localize(LocaliseId.HUD_1111).ToUpper();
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
            Services.Get<ResourceManager>().LoadSprite("Currency_Parts", "CommonUINewAtlas", callback, "atlas_common");
        }
        public void GetCardRarityImage(ResourceManager.SpriteLoadedCallback callback) {
            Services.Get<ResourceManager>().LoadSprite(string.Format("UI_garage_Card_{0:D2}", 1), "CardsAtlas", callback, "ui_skillcard");
        }
        /// <summary>
        /// Has no body, so the callback given here is never called and the card shows no name
        /// image.
        /// </summary>
        public void GetCardNameImage(ResourceManager.SpriteLoadedCallback callback) {
        }
    }
}
