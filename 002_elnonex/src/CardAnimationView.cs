/*
 * Drives a reward card popup: callers fill in the title, the card and rarity artwork, and the
 * currency or skill details through the setters, then start one of three Animator trigger pairs.
 * One trigger in each pair places the card and the other picks which info block appears.
 * ResetAnimation clears those triggers before a new reward is shown. An animation event later
 * starts a 0-to-1 iTween whose per-frame values are forwarded through EventManager, and OnDestroy
 * stops that tween along with the object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using ELNONEX.UI;

public class CardAnimationView : MonoBehaviour
{
    [SerializeField]
    private Animator m_animator;

    [SerializeField]
    private GameObject m_closeButton;

    [Header("Title")]
    [SerializeField]
    private RiText m_itemNameText;
    [SerializeField]
    private Outline m_itemNameOutline;

    [SerializeField]
    private RiText m_itemTypeText;

    [Header("Card")]
    [SerializeField]
    private MeshRenderer m_rarityRenderer;
    [SerializeField]
    private MeshRenderer m_cardRenderer;

    [Header("Currency")]
    [SerializeField]
    private RiText m_currencyAwardAmountText;
    [SerializeField]
    private RiText m_currencyTitleText;
    [SerializeField]
    private Image m_currencyIcon;
    [SerializeField]
    private RiText m_currencyCurrentAmountText;

    [Header("Skill")]
    [SerializeField]
    private RiText m_skillAwardAmountText;
    [SerializeField]
    private RiText m_skillTypeText;
    [SerializeField]
    private RiText m_skillLevelText;

    [SerializeField]
    private Slider m_skillSlider;
    [SerializeField]
    private Image m_skillSliderBackgroundImage;
    [SerializeField]
    private Image m_skillSliderFillImage;

    [SerializeField]
    private RiText m_skillCurrentAmountText;

    [SerializeField]
    private GameObject m_blueArrowObj;
    [SerializeField]
    private GameObject m_greenArrowObj;
    [SerializeField]
    private GameObject m_upgradAvailableObj;

    [Header("Quantily")]
    [SerializeField]
    private RiText m_cardQuantityAmountText;

    [Header("Counting Animation")]
    [SerializeField]
    private float m_countingAnimationDuration = 1.0f;

    /// <summary>
    /// Stops any tween still running on this object, so OnTweenValueUpdate is no longer sent to it
    /// after destruction.
    /// </summary>
    void OnDestroy()
    {
        iTween.Stop(this.gameObject);
    }

    /// <summary>
    /// Triggers stay set until a transition consumes them, so any left over from an earlier play
    /// are cleared first; otherwise a stale card or info transition could follow straight after
    /// Reset.
    /// </summary>
    public void ResetAnimation()
    {
        m_animator.ResetTrigger("MiddleCard");
        m_animator.ResetTrigger("LeftCard");
        m_animator.ResetTrigger("OnlyTitle");
        m_animator.ResetTrigger("TitleAndSkillInfo");
        m_animator.ResetTrigger("TitleAndCurrencyInfo");

        m_animator.SetTrigger("Reset");
    }

    /// <summary>
    /// Each Play method sets two triggers, one for where the card sits and one for which info block
    /// shows; skins centre the card and show only the title, while skills and currency move it
    /// left.
    /// </summary>
    public void PlaySkinAnimation()
    {
        m_animator.SetTrigger("MiddleCard");
        m_animator.SetTrigger("OnlyTitle");
    }

    public void PlaySkillAnimation()
    {
        m_animator.SetTrigger("LeftCard");
        m_animator.SetTrigger("TitleAndSkillInfo");
    }

    public void PlayCurrencyAnimation()
    {
        m_animator.SetTrigger("LeftCard");
        m_animator.SetTrigger("TitleAndCurrencyInfo");
    }

    public void SetCloseButtonCallback(UIEventListener.VoidDelegate callback)
    {
        UIEventListener.Get(m_closeButton).onClick = callback;
    }

    /// <summary>
    /// The title setters do nothing when their field is unassigned; the currency, skill and
    /// quantity setters below have no such check.
    /// </summary>
    public void SetItemNameText(string text)
    {
        if (null != m_itemNameText)
        {
            m_itemNameText.text = text;
        }
    }

    public void SetItemNameOutlineColor(Color color)
    {
        if (null != m_itemNameOutline)
        {
            m_itemNameOutline.effectColor = color;
        }
    }

    public void SetItemTypeText(string text)
    {
        if (null != m_itemTypeText)
        {
            m_itemTypeText.text = text;
        }
    }
    public void SetItemTypeColor(Color color)
    {
        if (null != m_itemTypeText)
        {
            m_itemTypeText.color = color;
        }
    }

    public void SetRarityTexture(Sprite sprite)
    { 
        SetSpriteToRenderer(m_rarityRenderer, sprite, 1.0f);
    }

    public void SetCardTexture(Sprite sprite)
    {
        SetSpriteToRenderer(m_cardRenderer, sprite, 0.75f);
    }

    /// <summary>
    /// Maps the sprite's sub-rectangle onto the material as a UV offset and scale, then fits the
    /// quad to the 656:1000 card frame. Example: a 256x512 rect at (0,0) in a 1024x1024 texture
    /// gives offset (0,0) and scale (0.25,0.5).
    /// </summary>
    private void SetSpriteToRenderer(MeshRenderer renderer, Sprite sprite, float ratioSize)
    {
        Material mat = renderer.material;
        int width = sprite.texture.width;
        int height = sprite.texture.height;

        mat.mainTexture = sprite.texture;
        mat.mainTextureOffset = new Vector2(sprite.rect.x / width, sprite.rect.y / height);
        mat.mainTextureScale = new Vector2(sprite.rect.width / width, sprite.rect.height / height);

        // Adjust the size of card to make it inside while it over ratio in 656 : 1000.
        float ratio = sprite.rect.width / sprite.rect.height;
        Vector3 scale = Vector3.one;
        // Target aspect is 656:1000 = 0.65625. A sprite with width/height 1.0 gets y scale 0.65625
        // with x at 1; a 0.5 sprite gets x scale 0.762 with y at 1.
        if (ratio > 0.65625f)
        {
            scale.y = 0.65625f / ratio;
        }
        else
        {
            scale.x = ratio / 0.65625f;
        }
        // ratioSize scales the whole fitted quad, z included: the card uses 0.75 and the rarity
        // frame 1.0, so a square card sprite ends at (0.75, 0.492, 0.75).
        renderer.transform.localScale = scale * ratioSize;
    }

    public void SetCurrencyAwardAmountText(string text)
    {
        m_currencyAwardAmountText.text = text;
    }

    public void SetCurrencyTitleText(string text)
    {
        m_currencyTitleText.text = text;
    }

    /// <summary>
    /// SetNativeSize resizes the icon to the new sprite's pixel size, so icons of different sizes
    /// are not stretched into one box.
    /// </summary>
    public void SetCurrencyIcon(Sprite sprite)
    {
        m_currencyIcon.sprite = sprite;
        m_currencyIcon.SetNativeSize();
    }

    public void SetCurrencyCurrentAmountText(string text)
    {
        m_currencyCurrentAmountText.text = text;
    }

    public void SetSkillAwardAmountText(string text)
    {
        m_skillAwardAmountText.text = text;
    }

    public void SetSkillTypeText(string text)
    {
        m_skillTypeText.text = text;
    }

    public void SetSkillLevelText(string text)
    {
        m_skillLevelText.text = text;
    }

    public void SetSkillSlider(float value)
    {
        m_skillSlider.value = value;
    }

    /// <summary>
    /// Returns the name of the sprite now shown, letting a caller compare it with the sprite it
    /// wants before swapping.
    /// </summary>
    public string GetSkillSliderBackgroundImageName()
    {
        return m_skillSliderBackgroundImage.sprite.name;
    }

    public void SetSkillSliderBackgroundImage(Sprite sprite)
    {
        m_skillSliderBackgroundImage.sprite = sprite;
    }

    public string GetSkillSliderFillImageName()
    {
        return m_skillSliderFillImage.sprite.name;
    }

    public void SetSkillSliderFillImage(Sprite sprite)
    {
        m_skillSliderFillImage.sprite = sprite;
    }

    public void SetSkillCurrentAmountText(string text)
    {
        m_skillCurrentAmountText.text = text;
    }

    /// <summary>
    /// Exactly one arrow is visible: blue when no upgrade is available, and green plus the upgrade
    /// marker when one is.
    /// </summary>
    public void SetUpgradeAvailableObjActive(bool active)
    {
        m_blueArrowObj.SetActive(!active);
        m_greenArrowObj.SetActive(active);
        m_upgradAvailableObj.SetActive(active);
    }

    public void SetCardQuantityAmountText(string text)
    {
        m_cardQuantityAmountText.text = text;
    }

    /// <summary>
    /// Public entry for an animation event; tweens a value from 0 to 1 over
    /// m_countingAnimationDuration seconds, and iTween calls OnTweenValueUpdate by method name each
    /// frame.
    /// </summary>
    public void AnimationEvent_PlayCountingAnimation()
    {
        var iTweenHashTable = new Hashtable();
        iTweenHashTable.Add("from", 0);
        iTweenHashTable.Add("to", 1);
        iTweenHashTable.Add("duration", m_countingAnimationDuration);
        iTweenHashTable.Add("onupdate", "OnTweenValueUpdate");

        iTween.ValueTo(this.gameObject, iTweenHashTable);
    }

    /// <summary>
    /// Sends each progress value, from 0 to 1, as event 322 through the EventManager service so
    /// other code can follow the tween; the method is reached only by name from iTween.
    /// </summary>
    void OnTweenValueUpdate(float value)
    {
        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(322, value, false);
    }

}
