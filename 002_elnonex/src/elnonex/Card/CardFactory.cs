/*
 * Builds the card object for a sku by asking CardUtility for its content type and constructing the
 * matching ICard. The three currency cards take no sku because their content is fixed. Skill,
 * trail, topper, wheel and skin cards receive the sku so they can look up their own data. A sku
 * that matches no type leaves the result null, so callers have to check it.
 */
using UnityEngine;
using ELNONEX.Utils;
using ELNONEX.RB.Data;
using static ELNONEX.RB.Consts;

namespace ELNONEX.Card {
    public class CardFactory {
        public static ICard CreateCard(string sku) {
            ICard card = null;

            CardContentType cType = CardUtility.GetCardContentType(sku);
            switch (cType) {
                case CardContentType.SoftCurrency: {
                    card = new SoftCurrencyCard();
                    break;
                }
                case CardContentType.PartCurrency: {
                    card = new PartCurrencyCard();
                    break;
                }
                case CardContentType.HardCurrency: {
                    card = new HardCurrencyCard();
                    break;
                }
                case CardContentType.Skill: {
                    card = new SkillCard(sku);
                    break;
                }
                case CardContentType.Trail: {
                    card = new TrailCard(sku);
                    break;
                }
                case CardContentType.Topper: {
                    card = new TopperCard(sku);
                    break;
                }
                case CardContentType.Wheel: {
                    card = new WheelCard(sku);
                    break;
                }
                case CardContentType.Skin: {
                    card = new SkinCard(sku);
                    break;
                }
                // CardContentType.None, and any value without a case, falls through here and
                // leaves card null.
                default: {
                    break;
                }
            }
            return card;
        }
    }
}
