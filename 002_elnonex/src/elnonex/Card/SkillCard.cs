/*
 * Presents a skill upgrade card. The constructor resolves the sku to its item data and skill type
 * once, and the name, icon, level and car type methods all read those stored values. Display text
 * comes from SkillCardService localization ids, and sprites are requested through ResourceManager
 * for the caller's callback.
 */
using System;
using UnityEngine;
using ELNONEX.Utils;
using TextColor = ELNONEX.RB.Consts.TextColor;

namespace ELNONEX.Card {
    public class SkillCard : ICard {
        private SkillCardService.SkillCardsType m_type;
        private SingleCarDataRoot m_data;

        public SkillCard(string sku) {
            m_data = Services.Get<SkillCardService>().SkillCardData.GetItemBySku(sku);
            // m_data is dereferenced here, so the sku must resolve to skill card data; CardFactory
            // only builds this card after CardUtility's skill check found such an item.
            m_type = Services.Get<SkillCardService>().GetSkillTypeLocal(m_data.data.upgrade_type);
        }

        public string GetCardName() {
            int key = Services.Get<SkillCardService>().GetSkillTypeLocalizationID(m_type);
            return LocalizationManager.Localize(key).ToUpper();
        }
        public Color GetOutlineColor() {
            return TextColor.SKILL_CARD_OUTLINE_COLOR;
        }
        public string GetTypeName() {
            return LocalizationManager.Localize(LocaliseId.SKILLCARD_UI_UPGRADECARD_1472);
        }
        public Color GetTypeColor() {
            return TextColor.SKILL_CARD_COLOR;
        }
        public void GetCardImage(ResourceManager.SpriteLoadedCallback callback) {
            // The skill type's enum name is the sprite name, so renaming an enum member changes
            // which icon loads.
            Services.Get<ResourceManager>().LoadSprite(m_type.ToString(), "SkillCardsIconAtlas", callback, "ui_skillcard");
        }
        public void GetCardRarityImage(ResourceManager.SpriteLoadedCallback callback) {
            Services.Get<ResourceManager>().LoadSprite(string.Format("UI_garage_Card_{0:D2}", 1), "CardsAtlas", callback, "ui_skillcard");
        }
        public void GetCardNameImage(ResourceManager.SpriteLoadedCallback callback) {
            Services.Get<ResourceManager>().LoadSprite("Upgrade_Bar_CarName", "CardsAtlas", callback, "ui_skillcard");
        }

        /// <summary>
        /// Returns 1 when any part of the owner chain is missing or empty, and also for levels
        /// below 1: level 0 reports 1, while level 3 reports 3.
        /// </summary>
        public int GetLevel() {
            if (m_data == null || m_data.owner_data == null || m_data.owner_data.Length == 0 || m_data.owner_data[0].data == null) {
                return 1;
            }
            if (m_data.owner_data[0].data.level < 1) {
                return 1;
            }
            return m_data.owner_data[0].data.level;
        }

        public string GetCarTypeName() {
            int key = Services.Get<SkillCardService>().GetCarTypeLocalizationID(Services.Get<SkillCardService>().GetCarTypeLocal(m_data.data.target_model));
            // An id of 0 falls back to the raw target_model string instead of a localized name.
            return key == 0 ? m_data.data.target_model : LocalizationManager.Localize(key);
        }
    }
}
