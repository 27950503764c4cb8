/*
 * Fills two kinds of card views from a card SKU. BaseCardTask lays out a static card: its images,
 * its name, and an image scale chosen by content type. CardAnimationTask drives a reward-reveal
 * animation for one chest gift item. Both build an ICard through CardFactory and pass the view's
 * setters to the card as image callbacks. CardAnimationTask does all its setup in the constructor,
 * starts the animation that matches the content type, and then handles counting-progress events
 * that move the shown amount from the pre-reward total up to the final total.
 */
using UnityEngine;
using ELNONEX.Card;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;


/// <summary>
/// All of the work happens in the constructor, and the object keeps no state afterwards.
/// </summary>
public class BaseCardTask
{
    /// <summary>
    /// Scale factors applied to the view's RectTransform size: cosmetic items fill almost the whole
    /// card, while currency and skill art is shrunk.
    /// </summary>
    const float FULL_IMAGE_SIZE = 0.955f;
    const float SKILL_IMAGE_SIZE = 0.7f;

    public BaseCardTask(BaseCardView view, string sku)
    {
        ICard card = CardFactory.CreateCard(sku);
        // An unknown SKU leaves the view untouched, including its image size and name text.
        if ( card == null ) return;
        card.GetCardRarityImage(view.SetRarityImage);
        card.GetCardImage(view.SetCardImage);
        card.GetCardNameImage(view.SetCardNameImage);

        // Example: a 200x300 view gets a 140x210 image for currencies and skills, and a 191x286.5
        // image for cosmetics.
        Vector2 viewSzie = view.GetComponent<RectTransform>().sizeDelta;
        // Currency cards are only resized here; neither branch below matches them, so no name text
        // is set for them.
        if (CardUtility.GetCardContentType(sku) == CardContentType.HardCurrency ||
            CardUtility.GetCardContentType(sku) == CardContentType.SoftCurrency ||
            CardUtility.GetCardContentType(sku) == CardContentType.PartCurrency)
        {
            view.SetCardImageSize(viewSzie * SKILL_IMAGE_SIZE);
        }

        if (CardUtility.GetCardContentType(sku) == CardContentType.Skill)
        {
            view.SetCardImageSize(viewSzie * SKILL_IMAGE_SIZE);
            // The cast relies on CardFactory returning a SkillCard for every SKU classified as
            // Skill. Skill cards show the car type name instead of the card name.
            ELNONEX.Card.SkillCard skillCard = (ELNONEX.Card.SkillCard)card;
            view.SetCardNameText(skillCard.GetCarTypeName());
        }
        else if (CardUtility.GetCardContentType(sku) == CardContentType.Skin ||
                 CardUtility.GetCardContentType(sku) == CardContentType.Topper ||
                 CardUtility.GetCardContentType(sku) == CardContentType.Trail ||
                 CardUtility.GetCardContentType(sku) == CardContentType.Wheel)
        {
            view.SetCardImageSize(viewSzie * FULL_IMAGE_SIZE);
            view.SetCardNameText(card.GetCardName());
        }
    }
}

/// <summary>
/// Owns one reward-reveal view for a chest gift item. itemData.data holds the amount just awarded
/// and itemData.result the total after the award; both are numeric strings read with int.Parse, so
/// non-numeric text throws.
/// </summary>
public class CardAnimationTask
{
    private CardAnimationView m_view;
    private ELNONEX.Chest.ClaimChestGift.ChestGiftItemData m_itemData;
    private ICard m_card;
    private GameEventListener m_eventListener;

    /// <summary>
    /// The listener is registered before the view is filled so that counting updates raised by the
    /// animation are received. Play runs last so the animation starts on a fully populated view.
    /// </summary>
    public CardAnimationTask(CardAnimationView view, ELNONEX.Chest.ClaimChestGift.ChestGiftItemData itemData, int cardQuantityAmount)
    {
        m_eventListener = new GameEventListener();
        m_eventListener.ListenForEvent(EGameEvents.UI_Skill_CountingAnimationUpdate, OnCountingAnimationUpdate);

        m_view = view;
        m_itemData = itemData;
        m_card = CardFactory.CreateCard(itemData.target);

        m_view.SetCardQuantityAmountText(cardQuantityAmount.ToString());

        UpdateItemName();
        UpdateItemType();
        UpdateCardIcon();
        UpdateRewardData();

        Play();
    }

    /// <summary>
    /// Both references are cleared, so a second call does nothing.
    /// </summary>
    public void Destroy()
    {
        if ( m_eventListener != null )
        {
            m_eventListener.Destroy();
            m_eventListener = null;
        }
        if ( null != m_view )
        {
            GameObject.Destroy(m_view.gameObject);
            m_view = null;
        }
    }

    void UpdateItemName()
    {
        m_view.SetItemNameText(m_card.GetCardName());
        m_view.SetItemNameOutlineColor(m_card.GetOutlineColor());
    }

    void UpdateItemType()
    {
        m_view.SetItemTypeText(m_card.GetTypeName());
        m_view.SetItemTypeColor(m_card.GetTypeColor());
    }

    void UpdateCardIcon()
    {
        m_card.GetCardRarityImage(m_view.SetRarityTexture);
        m_card.GetCardImage(m_view.SetCardTexture);
    }

    /// <summary>
    /// Only currency and skill items have reward data; any other item keeps the view's defaults.
    /// </summary>
    void UpdateRewardData()
    {
        if (CardUtility.GetCardContentType(m_itemData.target) == CardContentType.SoftCurrency ||
            CardUtility.GetCardContentType(m_itemData.target) == CardContentType.PartCurrency ||
            CardUtility.GetCardContentType(m_itemData.target) == CardContentType.HardCurrency)
        {
            UpdateCurrencyRewardData();
        }
        else if (CardUtility.GetCardContentType(m_itemData.target) == CardContentType.Skill)
        {
            UpdateSkillRewardData();
        }
    }

    /// <summary>
    /// The title string id depends on the currency kind. Soft and hard currency also load their
    /// icon from the common atlas, while part currency keeps the view's existing icon. The
    /// current-amount text starts at the pre-award total: result "1500" and data "200" show 1,300
    /// (N0 adds group separators for the current culture), and the counting animation raises it
    /// later.
    /// </summary>
    void UpdateCurrencyRewardData()
    {
        int titleStringId = 0;
        if (CardUtility.GetCardContentType(m_itemData.target) == CardContentType.SoftCurrency)
        {
            titleStringId = 1474;
            ELNONEX.Utils.Services.Get<ResourceManager>().LoadSprite("Currnecy_Silvers", "CommonUINewAtlas", m_view.SetCurrencyIcon, "atlas_common");
        }
        else if (CardUtility.GetCardContentType(m_itemData.target) == CardContentType.HardCurrency)
        {
            titleStringId = 1475;
            ELNONEX.Utils.Services.Get<ResourceManager>().LoadSprite("Currency_Gold", "CommonUINewAtlas", m_view.SetCurrencyIcon, "atlas_common");
        }
        else if(CardUtility.GetCardContentType(m_itemData.target) == CardContentType.PartCurrency)
        {
            titleStringId = 1476;            
        }        
        m_view.SetCurrencyTitleText(LocalizationManager.Localize(titleStringId));

        m_view.SetCurrencyAwardAmountText(string.Format("+{0}", m_itemData.data));
        m_view.SetCurrencyCurrentAmountText((int.Parse(m_itemData.result) - int.Parse(m_itemData.data)).ToString("N0"));
    }

    /// <summary>
    /// Shows progress toward the next level as the count held before this award against the count
    /// needed for level+1. Example: data "5", result "12" and a threshold of 10 give a start of 7,
    /// a slider at 0.7, text "7/10", and a hidden upgrade marker. If the start already meets the
    /// threshold, the bars switch to the green sprites at once.
    /// </summary>
    void UpdateSkillRewardData()
    {
        ELNONEX.Card.SkillCard skillCard = (ELNONEX.Card.SkillCard)m_card;

        SingleCarDataRoot cardData = Services.Get<SkillCardService>().SkillCardData.GetItemBySku(m_itemData.target);
        SkillCardService.SkillCardsType cardType = Services.Get<SkillCardService>().GetSkillTypeLocal(cardData.data.upgrade_type);

        m_view.SetSkillAwardAmountText(string.Format("+{0}", m_itemData.data));
        m_view.SetSkillLevelText(string.Format("{0} {1}", LocalizationManager.Localize(220), skillCard.GetLevel()));

        int startAmount = int.Parse(m_itemData.result) - int.Parse(m_itemData.data);
        int maxAmount = Services.Get<SkillCardService>().GetCardMaxNumToNextLevel(cardType, (skillCard.GetLevel() + 1));

        if (startAmount >= maxAmount)
        {
            ELNONEX.Utils.Services.Get<ResourceManager>().LoadSprite("Upgrade_Level_BarGreen_BG", "CardsAtlas", m_view.SetSkillSliderBackgroundImage, "ui_skillcard");
            ELNONEX.Utils.Services.Get<ResourceManager>().LoadSprite("Upgrade_Level_BarGreen", "CardsAtlas", m_view.SetSkillSliderFillImage, "ui_skillcard");
        }
        m_view.SetSkillSlider((float)startAmount / maxAmount);
        m_view.SetSkillCurrentAmountText(string.Format("{0}/{1}", startAmount, maxAmount));
        m_view.SetUpgradeAvailableObjActive(startAmount >= maxAmount);

        int stringId = Services.Get<SkillCardService>().GetCarTypeLocalizationID(cardData.data.GetCarModelType());
        m_view.SetSkillTypeText(LocalizationManager.Localize(stringId));
    }

    /// <summary>
    /// Anything that is not a currency or skill, including an unrecognised content type, plays the
    /// skin animation.
    /// </summary>
    void Play()
    {
        if (CardUtility.GetCardContentType(m_itemData.target) == CardContentType.SoftCurrency ||
            CardUtility.GetCardContentType(m_itemData.target) == CardContentType.PartCurrency ||
            CardUtility.GetCardContentType(m_itemData.target) == CardContentType.HardCurrency)
        {
            m_view.PlayCurrencyAnimation();
        }
        else if (CardUtility.GetCardContentType(m_itemData.target) == CardContentType.Skill)
        {
            m_view.PlaySkillAnimation();
        }
        else
        {
            m_view.PlaySkinAnimation();
        }
    }

    /// <summary>
    /// Receives animation progress as a float from 0 to 1 and redraws the counter. The listener is
    /// destroyed only when a value of exactly 1.0 arrives.
    /// </summary>
    EventResult OnCountingAnimationUpdate(object eventData)
    {
        float percent = (float)eventData;

        if (CardUtility.GetCardContentType(m_itemData.target) == CardContentType.SoftCurrency ||
            CardUtility.GetCardContentType(m_itemData.target) == CardContentType.PartCurrency ||
            CardUtility.GetCardContentType(m_itemData.target) == CardContentType.HardCurrency)
        {
            AnimationEvent_PlayCurrencyCountingAnimation(percent);
        }
        else if (CardUtility.GetCardContentType(m_itemData.target) == CardContentType.Skill)
        {
            AnimationEvent_PlaySkillCountingAnimation(percent);
        }

        if (percent == 1.0f)
        {
            m_eventListener.Destroy();
        }
        return null;
    }

    /// <summary>
    /// Interpolates from result minus data up to result. Example: data 200, result 1500 and value
    /// 0.5 give 1400, and the float is truncated to int for display.
    /// </summary>
    private void AnimationEvent_PlayCurrencyCountingAnimation(float value)
    {
        int startAmount = int.Parse(m_itemData.data);
        int endAmount = int.Parse(m_itemData.result);

        float amount = Mathf.Lerp(endAmount - startAmount, endAmount, value);
        m_view.SetCurrencyCurrentAmountText(((int)amount).ToString("N0"));
    }

    /// <summary>
    /// Uses the same interpolation as the currency counter, but draws it against the next-level
    /// threshold so the slider and the "x/max" text climb with the count. With data 5, result 12
    /// and a threshold of 10, the bar reaches full partway through and the upgrade marker turns on.
    /// </summary>
    private void AnimationEvent_PlaySkillCountingAnimation(float value)
    {
        int startAmount = int.Parse(m_itemData.data);
        int endAmount = int.Parse(m_itemData.result);

        float amount = Mathf.Lerp(endAmount - startAmount, endAmount, value);

        ELNONEX.Card.SkillCard skillCard = (ELNONEX.Card.SkillCard)m_card;

        SingleCarDataRoot cardData = Services.Get<SkillCardService>().SkillCardData.GetItemBySku(m_itemData.target);
        SkillCardService.SkillCardsType cardType = Services.Get<SkillCardService>().GetSkillTypeLocal(cardData.data.upgrade_type);
        int maxAmount = Services.Get<SkillCardService>().GetCardMaxNumToNextLevel(cardType, (skillCard.GetLevel() + 1));

        // The sprite-name checks keep the green sprites from being reloaded on every progress
        // update once the threshold is passed.
        if (amount >= maxAmount)
        {
            if (m_view.GetSkillSliderBackgroundImageName() != "Upgrade_Level_BarGreen_BG")
            {
                ELNONEX.Utils.Services.Get<ResourceManager>().LoadSprite("Upgrade_Level_BarGreen_BG", "CardsAtlas", m_view.SetSkillSliderBackgroundImage, "ui_skillcard");
            }
            if (m_view.GetSkillSliderFillImageName() != "Upgrade_Level_BarGreen")
            {
                ELNONEX.Utils.Services.Get<ResourceManager>().LoadSprite("Upgrade_Level_BarGreen", "CardsAtlas", m_view.SetSkillSliderFillImage, "ui_skillcard");
            }
        }
        m_view.SetSkillSlider(amount / maxAmount);
        m_view.SetSkillCurrentAmountText(string.Format("{0}/{1}", (int)amount, maxAmount));
        m_view.SetUpgradeAvailableObjActive(amount >= maxAmount);
    }
}
