/*
 * Classifies a sku into a card content type by running each check in a fixed order and returning
 * the first that matches. The three currency types are exact string comparisons. The others ask a
 * service whether it holds data for the sku: skill card data, boost trails, toppers, wheels, then
 * garage cars. Because order decides, a sku known to more than one service gets the earliest type;
 * a sku that is both a trail and a skin counts as Trail.
 */
using UnityEngine;
using ELNONEX.Utils;
using ELNONEX.RB.Data;
using static ELNONEX.RB.Consts;

namespace ELNONEX.Card {
    public static class CardUtility {
        public static CardContentType GetCardContentType(string sku) {
            if (IsSoftCurrency(sku)) {
                return CardContentType.SoftCurrency;
            } else if (IsPartCurrency(sku)) {
                return CardContentType.PartCurrency;
            } else if (IsHardCurrency(sku)) {
                return CardContentType.HardCurrency;
            } else if (IsSkillCard(sku)) {
                return CardContentType.Skill;
            } else if (IsTrailCard(sku)) {
                return CardContentType.Trail;
            } else if (IsTopperCard(sku)) {
                return CardContentType.Topper;
            } else if (IsWheelCard(sku)) {
                return CardContentType.Wheel;
            } else if (IsSkinCard(sku)) {
                return CardContentType.Skin;
            }
            // Returned when nothing matches; CardFactory turns this into a null card.
            return CardContentType.None;
        }

        private static bool IsSoftCurrency(string sku) {
            return sku == "soft_currency";
        }

        private static bool IsPartCurrency(string sku) {
            return sku == "part_currency";
        }

        private static bool IsHardCurrency(string sku) {
            return sku == "hard_currency";
        }

        /// <summary>
        /// This check and the ones below count any non-null lookup result as a match.
        /// </summary>
        private static bool IsSkillCard(string sku) {
            return null != Services.Get<SkillCardService>().SkillCardData.GetItemBySku(sku);
        }

        private static bool IsWheelCard(string sku) {
            return null != Services.Get<CarResSettings>().GetWheelItemData(sku);
        }

        private static bool IsTrailCard(string sku) {
            return null != Services.Get<BoostTrailService>().GetBoostTrailBySku(sku);
        }

        private static bool IsTopperCard(string sku) {
            return null != Services.Get<CarResSettings>().GetTopperItemData(sku);
        }

        private static bool IsSkinCard(string sku) {
            return null != Services.Get<GarageService>().GetCarInfoBySku(sku);
        }
    }
}
