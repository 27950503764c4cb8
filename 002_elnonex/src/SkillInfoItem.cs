/*
 * Fills one skill entry with three parts. The name comes from SkillCardService's localization ID
 * for the type, the description from this class's own ID table, and the icon from the skill card
 * atlas.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX;
using ELNONEX.Utils;

public class SkillInfoItem : MonoBehaviour {

	[SerializeField] Text m_skillNameText;
	[SerializeField] Image m_skillIconImage;
	[SerializeField] Text m_skillInfoText;


	public void Initial(SkillCardService.SkillCardsType skillType)
	{
        m_skillNameText.text = LocalizationManager.Localize(Services.Get<SkillCardService>().GetSkillTypeLocalizationID(skillType));
        m_skillInfoText.text = LocalizationManager.Localize(GetInstructionLocalisationID(skillType));
		// The sprite name is the enum value's name, so each SkillCardsType needs a sprite of that
		// exact name in the atlas.
		Services.Get<ResourceManager>().LoadSprite(skillType.ToString(), "SkillCardsIconAtlas",m_skillIconImage, "ui_skillcard", true);
	}

    /// <summary>
    /// This table is separate from the one in SkillCardDeatailInfo and gives a different ID for 8
    /// of the 11 listed types; unlisted types return 0.
    /// </summary>
    private int GetInstructionLocalisationID(SkillCardService.SkillCardsType type)         //获取卡牌信息本地化ID
    {
        switch (type)
        {
            case SkillCardService.SkillCardsType.Card_Turn_In:
                return 1441;
            case SkillCardService.SkillCardsType.Card_Side_Flip:
                return 1534;
            case SkillCardService.SkillCardsType.Card_Forward_Flip:
                return 1533;
            case SkillCardService.SkillCardsType.Card_Recover:
                return 1444;
            case SkillCardService.SkillCardsType.Card_Jump_Height:
                return 1445;
            case SkillCardService.SkillCardsType.Card_Do_Damage:
                return 1529;
            case SkillCardService.SkillCardsType.Card_Respawn:     
                return 1530;
            case SkillCardService.SkillCardsType.Card_Air_Boost:
                return 1531;
            case SkillCardService.SkillCardsType.Card_Acceleration:
                return 1528;
            case SkillCardService.SkillCardsType.Card_Ground_Boost:
                return 1532;
            case SkillCardService.SkillCardsType.Card_Top_Speed:
                return 1527;
            default:
                return 0;
        }
    }
	
}
