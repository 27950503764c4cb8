/*
 * Fills a skill card detail panel from one car data record. It builds an inventory record for the
 * card's sku to set up the embedded card widget, then reads the skill type back from it. From that
 * type and the owned level it works out, through SkillCardService and ResourceManager, the title,
 * description, current and next-level bonus, upgrade button state, cost and currency icon, and use
 * button layout. SetCardInInfo does all of this in one pass and does nothing when no card widget
 * is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX;
using ELNONEX.Utils;

public class SkillCardDeatailInfo : MonoBehaviour {

    [SerializeField] Text m_title;
    [SerializeField] SkillCard m_CardInInfo;
    [SerializeField] Text m_cardTypeText;
    [SerializeField] Text m_cardInstruction;    //描述文本
    [SerializeField] Text m_skillType;          //标题显示
    [SerializeField] Text m_currentLevelValue;  //当前等级加成数值
    [SerializeField] Text m_addLevelValue;      //升到下一等级加成数值
    [SerializeField] Button m_upgradeButton;//升级按钮
    [SerializeField] GameObject m_useButton;    //使用按钮
    [SerializeField] Text m_upgradeCostText;
    [SerializeField] Image m_upgradeCostCurrency;
    [SerializeField] GameObject m_addValueEffectAndText;    //增加值和问号特效的根节点
    [SerializeField] RectTransform m_addValueBG;            //加成值的底框


    /// <summary>
    /// Data for the level above the current one, used for the upgrade cost; it is assigned only
    /// when the card is below max level.
    /// </summary>
    private SkillCardSingleData m_nextLevelDataInfo;

    /// <summary>
    /// isNeedUseButton chooses between a layout with both use and upgrade buttons and one with the
    /// upgrade button centered.
    /// </summary>
    public void SetCardInInfo(SingleCarDataRoot data, bool isNeedUseButton)
    {
        if (m_CardInInfo != null)
        {
            // The card widget takes an inventory record, so one is built with only the skill-card
            // type and this sku; the name and skill type used below are then read back from the
            // initialized widget.
            GameInventoryServices.InventoryDataRoot inventoryDataRoot = new GameInventoryServices.InventoryDataRoot();
            inventoryDataRoot.InventoryType = GameInventoryServices.InventoryTypeEnum.SKILL_CARD;
            inventoryDataRoot.Sku = data.sku;
            m_CardInInfo.Initial(inventoryDataRoot,false);

            m_cardTypeText.text = m_CardInInfo.SkillName.text;
            SkillCardService.SkillCardsType typeInfo = m_CardInInfo.SkillCardType;

            int localizationID = Services.Get<SkillCardService>().GetSkillTypeLocalizationID(typeInfo);
            // The level defaults to 1 when there is no owner data, and a stored level of 0 also
            // counts as 1, so every lookup below uses a level of at least 1.
            int carLevel = 1;
            if(data.owner_data != null)
            {
                // Only the first owner entry is read.
                carLevel = data.owner_data[0].data.level;
                if (carLevel == 0)
                    carLevel = 1;
            }
            // The title is text 220, the level, then the localized type name, joined by spaces;
            // level 3 gives "<text 220> 3 <type name>".
            m_title.text = LocalizationManager.Localize(220) + " " + carLevel.ToString() + " " + LocalizationManager.Localize(localizationID);
            m_cardInstruction.text = LocalizationManager.Localize(GetInstructionLocalisationID(typeInfo));
            m_skillType.text = LocalizationManager.Localize(localizationID);
            
            m_currentLevelValue.text = Services.Get<SkillCardService>().GetCardAddValue(typeInfo, carLevel).ToString();

            // At or above max level, the next-level bonus and the upgrade button are hidden; below
            // it, the next level's data is fetched for the cost display.
            if (Services.Get<SkillCardService>().GetCardMaxLevel(typeInfo) <= carLevel)  //满级时隐藏升级子项
            {
                m_addValueEffectAndText.SetActive(false);
                m_upgradeButton.gameObject.SetActive(false);
            }
            else
            {
                m_addValueEffectAndText.SetActive(true);
                m_upgradeButton.gameObject.SetActive(true);
                m_nextLevelDataInfo = Services.Get<SkillCardService>().GetSkillCardSingleLevelData(typeInfo,carLevel + 1);
            }

            // Respawn shows its next-level value with a minus sign and every other type with a
            // plus; a value of 5 gives "[-5]" or "[+5]".
            if (typeInfo == SkillCardService.SkillCardsType.Card_Respawn)       //处理灵活少用的状态特殊格式
            {
                m_addLevelValue.text = "[-" + Services.Get<SkillCardService>().GetCardAddValue(typeInfo, carLevel + 1) + "]";
            }
            else
            {
                m_addLevelValue.text = "[+" + Services.Get<SkillCardService>().GetCardAddValue(typeInfo, carLevel + 1) + "]";
            }

            if (m_addValueBG != null)       //底框根据加成值大小做调整
            {
                // The frame's width is set to the text's preferred width so it fits the bonus
                // text; its height is kept.
                m_addValueBG.sizeDelta = new Vector2(m_addLevelValue.preferredWidth, m_addValueBG.sizeDelta.y);
            }

            // Upgrade is enabled only when the owned amount reaches the count needed for the next
            // level; owning 4 when 5 are needed makes the button non-interactable and loads the
            // gray sprite.
            if (data.ownedAmount < Services.Get<SkillCardService>().GetCardMaxNumToNextLevel(typeInfo,carLevel) )      //无法升级状态
            {
                m_upgradeButton.interactable = false;
                Services.Get<ResourceManager>().LoadSprite("Upgrade_Btn_Upgrade_Gray", "CarUpgradeAtlas", m_upgradeButton.GetComponent<Image>(), "ui_carupgrade", false); 
            }
            else        //正常状态
            {
                m_upgradeButton.interactable = true;
                Services.Get<ResourceManager>().LoadSprite("Upgrade_Btn_Upgrade", "CarUpgradeAtlas", m_upgradeButton.GetComponent<Image>(), "ui_carupgrade", false);
            }

            // Cost is shown only when next-level data exists; the text's width is fitted to its
            // content, and the currency icon is chosen by cost type, with an unmatched type
            // leaving the icon as it was.
            if (m_upgradeCostText != null && m_nextLevelDataInfo != null)       //升级按钮相关
            {
                m_upgradeCostText.text = m_nextLevelDataInfo.upgrade_cost.ToString();
                RectTransform costtextRectTransform = m_upgradeCostText.GetComponent<RectTransform>();
                costtextRectTransform.sizeDelta = new Vector2(m_upgradeCostText.preferredWidth, costtextRectTransform.sizeDelta.y);

                if (m_nextLevelDataInfo.upgrade_cost_type == "hard_currency")
                {
                    Services.Get<ResourceManager>().LoadSprite("Currency_Gold", "CommonUINewAtlas", m_upgradeCostCurrency, "atlas_common", false);
                }
                else if (m_nextLevelDataInfo.upgrade_cost_type == "soft_currency")
                {
                    Services.Get<ResourceManager>().LoadSprite("Currnecy_Silvers", "CommonUINewAtlas", m_upgradeCostCurrency, "atlas_common", false);
                }
                else if (m_nextLevelDataInfo.upgrade_cost_type == "parts_currency")
                {
                    Services.Get<ResourceManager>().LoadSprite("Currency_Parts", "CommonUINewAtlas", m_upgradeCostCurrency, "atlas_common", false);
                }
            }

            //处理使用按钮
            Transform useButtonTransform = transform.Find("DetailPanel/BottomPanel/UseButton");
            // The use button is looked up by path under this object and replaces the serialized
            // reference; if the path is not found, both buttons keep their current state and
            // position.
            m_useButton = useButtonTransform != null ? useButtonTransform.gameObject : null;
            if (m_useButton != null)
            {
                if (isNeedUseButton)
                {
                    m_useButton.SetActive(true);
                    // With the use button shown, the upgrade button moves left to x -250; without
                    // it, the button is centered at x 0. Both cases use y -222.
                    m_upgradeButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(-250, -222);
                    
                }
                else
                {
                    m_useButton.SetActive(false);
                    m_upgradeButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -222);
                }
            }
            
        }

	}

    /// <summary>
    /// Maps each skill type to its description text ID; any type not listed returns 0.
    /// </summary>
    private int GetInstructionLocalisationID(SkillCardService.SkillCardsType type)         //获取卡牌信息本地化ID
    {
        switch (type)
        {
            case SkillCardService.SkillCardsType.Card_Turn_In:
                return 1441;
            case SkillCardService.SkillCardsType.Card_Side_Flip:
                return 1442;
            case SkillCardService.SkillCardsType.Card_Forward_Flip:
                return 1443;
            case SkillCardService.SkillCardsType.Card_Recover:
                return 1444;
            case SkillCardService.SkillCardsType.Card_Jump_Height:
                return 1445;
            case SkillCardService.SkillCardsType.Card_Do_Damage:
                return 1446;
            case SkillCardService.SkillCardsType.Card_Respawn:        //灵魂附体
                return 1447;
            case SkillCardService.SkillCardsType.Card_Air_Boost:
                return 1448;
            case SkillCardService.SkillCardsType.Card_Acceleration:
                return 1449;
            case SkillCardService.SkillCardsType.Card_Ground_Boost:
                return 1450;
            case SkillCardService.SkillCardsType.Card_Top_Speed:
                return 1451;
            default:
                return 0;
        }
    }
}
