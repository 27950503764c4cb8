/*
 * Shows queued rewards one at a time in a popup, with a separate panel for each reward type.
 * Callers add items with SetReward and SetGiftId, then call ShowNextReward. That takes the head of
 * the queue, fills the matching panel and plays its animator while m_isPlayAnim blocks further
 * steps. Animation events clear that lock and re-enable the OK button. Each
 * UI_LevelUpReward_OnNextStep event pushes a currency-updated event for the reward just shown,
 * then shows the next item. Once the queue is empty, it either claims the gift and waits for the
 * web reply or goes straight to EndRewardUI, which unsubscribes and runs the close callback.
 */
using UnityEngine;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Utils;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using static GameInventoryServices;
using ELNONEX.HTTPRequests;

public class RewardUI : MonoBehaviour , IPopupClosed
{
    private const string CURRENCT_ANIMATION_NAME = "ReceieveRewardUI_Currency";
    private const string SKILL_ANIMATION_NAME = "ReceieveRewardUI_Skill";
    private const string SKIN_ANIMATION_NAME = "ReceieveRewardUI_Skin";

    [SerializeField]
    GameObject m_okButton;

    [Header("Reward_Currency")]
    [SerializeField]
    GameObject m_reward_Currency_Root;
    [SerializeField]
    Image m_reward_GotchaImage;
    [SerializeField]
    SkillCard m_reward_Currency_Card;
    [SerializeField]
    Animator m_reward_Currency_Animator;
    [SerializeField]
    Text m_reward_Currency_CurrencyTypeText;
    [SerializeField]
    Text m_reward_Currency_RewardNameText;
    
    [SerializeField]
    Text m_reward_Currency_StateText;
    [SerializeField]
    Image m_reward_Currency_StateIcon;




    [SerializeField]
    Text m_reward_Currency_AmountText;

    [Header("Reward_Skill")]
    [SerializeField]
    GameObject m_reward_Skill_Root;
    [SerializeField]
    SkillCard m_reward_Skill_Card;
    [SerializeField]
    Animator m_reward_Skill_Animator;
    [SerializeField]
    Text m_reward_Skill_SkillNameText;
    [SerializeField]
    Slider m_reward_Skill_SkillProgress;
    [SerializeField]
    Text m_reward_Skill_CanUpgradeText;

    [Header("Reward_Skin")]
    [SerializeField]
    GameObject m_reward_Skin_Root;
    [SerializeField]
    SkillCard m_reward_Skin_Card;
    [SerializeField]
    Animator m_reward_Skin_Animator;
    [SerializeField]
    Text m_reward_Skin_SkinNameText;



    GameEventListener m_eventListener;
    System.Action m_closeCallBack;
    /// <summary>
    /// Used as a FIFO queue: SetReward appends, and ShowNextReward reads index 0 and removes it
    /// once the panel is set up.
    /// </summary>
    List<InventoryDataRoot> m_inventories = new List<InventoryDataRoot>();
    /// <summary>
    /// The reward on screen, which OnButtonOkClick and StartCurrencyAniamtion read; it stays null
    /// until ShowNextReward has run at least once.
    /// </summary>
    InventoryDataRoot m_currentInventory;
    /// <summary>
    /// Set while a reward animation runs; ShowNextReward and OnButtonOkClick return early while it
    /// is true.
    /// </summary>
    bool m_isPlayAnim = false;
    /// <summary>
    /// Zero means no gift to claim; any other value makes the last OnNextStep send ClaimGift before
    /// closing.
    /// </summary>
    int m_giftId = 0;


    /// <summary>
    /// Counter range for the currency panel, filled by SetCurrencyAmountText and read later by
    /// StartCurrencyAniamtion.
    /// </summary>
    int m_currencyStartNumer;
    int m_currencyEndNumber;
    void Awake()
    {
        // Of these events, only OnOpenEnd (mapped to OnTransInEnd) and OnNextStep do any work; the
        // other three handlers just return null.
        m_eventListener = new GameEventListener();
        m_eventListener.ListenForEvent(EGameEvents.UI_LevelUpReward_OnOpenEnd, OnTransInEnd);
        m_eventListener.ListenForEvent(EGameEvents.UI_LevelUpReward_OnCloseEnd, OnTransOutEnd);
        m_eventListener.ListenForEvent(EGameEvents.UI_LevelUpReward_OnTransInEnd, OnTransBackInEnd);
        m_eventListener.ListenForEvent(EGameEvents.UI_LevelUpReward_OnTransOutEnd, OnTransBackOutEnd);
        m_eventListener.ListenForEvent(EGameEvents.UI_LevelUpReward_OnNextStep, OnNextStep);
    }

    EventResult OnNextStep(object eventData)
    {

        m_okButton.SetActive(false);
        // This runs before the queue advances, so the balance event is sent for the reward that
        // was just shown, not the next one.
        OnButtonOkClick();
        if (m_inventories.Count > 0)
        {
            ShowNextReward();
        }
        else
        {
            if (m_giftId != 0)
            {
                // The listener is added only when a claim is sent; OnClaimGift removes it again
                // before doing anything else.
                m_eventListener.ListenForEvent(EGameEvents.WEB_REQUEST_COMPLETE_CLAIM_GIFT, OnClaimGift);
                ClaimGift.Send(m_giftId);
            }
            else
            {
                EndRewardUI();
            }
           
        }

        return null;
    }

    private void OnButtonOkClick()
    {
        if (m_isPlayAnim)
        {
            return;
        }
        // Pushes the player's current balance for the shown currency so that other views update
        // it; an unknown currency type sends nothing.
        if (m_currentInventory.InventoryType == InventoryTypeEnum.CURRENCY)
        {
            switch (m_currentInventory.CurrencyData.CurrencyType)
            {
                case "soft_currency":
                    Services.Get<EventManager>().SendEvent(EGameEvents.SoftCurrencyUpdated, Services.Get<PlayerManager>().GetLocalPlayer().Coin);
                    break;
                case "parts_currency":
                    Services.Get<EventManager>().SendEvent(EGameEvents.PartsCurrencyUpdated, Services.Get<PlayerManager>().GetLocalPlayer().Part);
                    break;
                case "hard_currency":
                    Services.Get<EventManager>().SendEvent(EGameEvents.HardCurrencyUpdated, Services.Get<PlayerManager>().GetLocalPlayer().Gold);
                    break;
            }
        }
    }

    private void EndRewardUI()
    {
        // The claim-gift listener is not removed here because OnClaimGift has already removed it,
        // or it was never added.
        m_eventListener.StopListeningForEvent(EGameEvents.UI_LevelUpReward_OnOpenEnd);
        m_eventListener.StopListeningForEvent(EGameEvents.UI_LevelUpReward_OnCloseEnd);
        m_eventListener.StopListeningForEvent(EGameEvents.UI_LevelUpReward_OnTransInEnd);
        m_eventListener.StopListeningForEvent(EGameEvents.UI_LevelUpReward_OnTransOutEnd);
        m_eventListener.StopListeningForEvent(EGameEvents.UI_LevelUpReward_OnNextStep);
        if (m_closeCallBack != null)
        {
            m_closeCallBack();
        }
    }

    EventResult OnClaimGift(object eventData)
    {
        // Unsubscribes first so that a repeat completion event cannot run the close path twice.
        m_eventListener.StopListeningForEvent(EGameEvents.WEB_REQUEST_COMPLETE_CLAIM_GIFT);
        Services.Get<EventManager>().SendEvent(EGameEvents.bvr_android_receive_gift);
        OnButtonOkClick();
        // Cleared so that a later OnNextStep cannot send the claim again.
        m_giftId = 0;
        EndRewardUI();
        return null;
    }

    EventResult OnTransBackOutEnd(object eventData)
    {
        return null;
    }

    EventResult OnTransBackInEnd(object eventData)
    {
        return null;
    }

    EventResult OnTransOutEnd(object eventData)
    {
        return null;
    }

    /// <summary>
    /// Raised when the open animation ends; it lifts the lock so the OK button can advance the
    /// queue.
    /// </summary>
    EventResult OnTransInEnd(object eventData)
    {
        m_okButton.SetActive(true);
        m_isPlayAnim = false;
        return null;
    }


    void StartDisplayCurrencyReward()
    {
        CloseAllRewardRoot();
        m_reward_Currency_Root.SetActive(true);
        m_reward_Currency_Card.gameObject.SetActive(true);
        m_reward_GotchaImage.gameObject.SetActive(false);
        // The card is shown again here because StartDisplayGotchaReward hides it on the same
        // shared panel.
        m_reward_Currency_Card.Initial(m_currentInventory,false);
        // Must run before the animator starts, because StartCurrencyAniamtion reads the start and
        // end numbers this call sets.
        SetCurrencyAmountText();
        SetCuuencyTypeText();
        SetCurrencyStateIcon();
        m_reward_Currency_Animator.Play(CURRENCT_ANIMATION_NAME,0,0);
        
    }

    void SetCuuencyTypeText()
    {
        string _typeString = string.Empty;
        switch (m_currentInventory.CurrencyData.CurrencyType)
        {
            case "hard_currency":
                _typeString = LocalizationManager.Localize(LOCALIZE.GOLD);
                break;
            case "parts_currency":
                _typeString = LocalizationManager.Localize(LOCALIZE.PARTS);
                break;
            case "soft_currency":
                _typeString = LocalizationManager.Localize(LOCALIZE.SILVER);
                break;
        }
        m_reward_Currency_CurrencyTypeText.text = _typeString;
        m_reward_Currency_StateText.text = _typeString;
        m_reward_Currency_RewardNameText.text = _typeString;
        m_reward_Currency_StateText.text = _typeString;
    }



    void SetCurrencyStateIcon()
    {
        switch (m_currentInventory.CurrencyData.CurrencyType)
        {
            case "soft_currency":
                Services.Get<ResourceManager>().LoadSprite("Currnecy_Silvers", "CommonUINewAtlas", m_reward_Currency_StateIcon, "atlas_common");
                break;
            case "parts_currency":
                Services.Get<ResourceManager>().LoadSprite("Currency_Parts", "CommonUINewAtlas", m_reward_Currency_StateIcon, "atlas_common");
                break;
            case "hard_currency":
                Services.Get<ResourceManager>().LoadSprite("Currency_Gold", "CommonUINewAtlas", m_reward_Currency_StateIcon, "atlas_common");
                break;
        }
    }
    /// <summary>
    /// Treats the player's current balance as already including the reward. For example, with Gold
    /// at 500 and a reward Amount of 100, the start is 400 and the end is 500, and the text shows
    /// 400 until the counter animation runs.
    /// </summary>
    void SetCurrencyAmountText()
    {
        switch(m_currentInventory.CurrencyData.CurrencyType)
        {
            case "hard_currency":
                m_currencyStartNumer = Services.Get<PlayerManager>().GetLocalPlayer().Gold - m_currentInventory.CurrencyData.Amount;
                m_currencyEndNumber = Services.Get<PlayerManager>().GetLocalPlayer().Gold;
                break;
            case "parts_currency":
                m_currencyStartNumer = Services.Get<PlayerManager>().GetLocalPlayer().Part - m_currentInventory.CurrencyData.Amount;
                m_currencyEndNumber = Services.Get<PlayerManager>().GetLocalPlayer().Part;
                break;
            case "soft_currency":
                m_currencyStartNumer = Services.Get<PlayerManager>().GetLocalPlayer().Coin - m_currentInventory.CurrencyData.Amount;
                m_currencyEndNumber = Services.Get<PlayerManager>().GetLocalPlayer().Coin;
                break;
        }
        m_reward_Currency_AmountText.text = m_currencyStartNumer.ToString();
    }

    SingleCarDataRoot ConvertSkuToCarData(string sku)
    {
        GarageService _gargeService =  Services.Get<GarageService>();
        SingleCarDataRoot _data = _gargeService.GetCarInfoBySku(sku);

        if (_data == null)
        {
            // A missing sku is logged and returns null; StartDisplaySkinReward falls back to an
            // empty name.
            RiDebug.LogErrorFormat("can get the car data, sku name = {0}",sku);
            return null;
        }
        return _data;
    }

    void StartDisplaySkillReward()
    {
        CloseAllRewardRoot();
        m_reward_Skill_Root.SetActive(true);
        m_reward_Skill_Card.Initial(m_currentInventory,false);
        m_reward_Skill_Card.SetSkillCardWithoutLevel();
        m_reward_Skill_Animator.Play(SKILL_ANIMATION_NAME, 0, 0f);
        m_reward_Skill_SkillNameText.text = string.Empty;
        // Time.deltaTime is sampled once, here, and used as a fixed step length for the whole
        // fill.
        StartCoroutine(DisplaySkillProgress(0, 1, 1f, Time.deltaTime));
        m_reward_Skill_CanUpgradeText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Fills the slider in fixed steps. With totalTime 1 and deltaTime 0.02, _step is 50 and each
    /// step adds 0.02, so the bar goes from 0 to 1. A fractional _step such as 50.5 gives one extra
    /// step, which the Slider clamps at its maximum.
    /// </summary>
    IEnumerator DisplaySkillProgress(float start, float end, float totalTime, float deltaTime)
    {
        m_reward_Skill_SkillProgress.value = start;
        float _step = totalTime / deltaTime;
        float _each = (end - start) / _step;
        for (int i = 0; i < _step; i++)
        {
            m_reward_Skill_SkillProgress.value += _each;
            yield return new WaitForSeconds(deltaTime);
        }
    }

    void StartDisplaySkinReward()
    {
        CloseAllRewardRoot();
        m_reward_Skin_Root.SetActive(true);
        m_reward_Skin_Card.Initial(m_currentInventory, false);
        m_reward_Skin_Animator.Play(SKIN_ANIMATION_NAME, 0, 0f);
        SingleCarDataRoot _carData =  ConvertSkuToCarData(m_currentInventory.Sku);
        m_reward_Skin_SkinNameText.text = _carData != null ? _carData.translated.display_name : string.Empty;
    }

    /// <summary>
    /// Reuses the currency panel for a gacha reward: the card is hidden, the gotcha image is shown,
    /// and the amount is always "1". StartCurrencyAniamtion skips this type, so only the
    /// OnTransInEnd event re-enables the OK button.
    /// </summary>
    void StartDisplayGotchaReward()
    {
        CloseAllRewardRoot();
        m_reward_Currency_Root.SetActive(true);
        m_reward_Currency_Card.gameObject.SetActive(false);
        m_reward_GotchaImage.gameObject.SetActive(true);
        m_reward_Currency_CurrencyTypeText.text = LocalizationManager.Localize(LOCALIZE.GOTCHA_CURRENCY_TYPE);
        m_reward_Currency_StateText.text = LocalizationManager.Localize(LOCALIZE.GOTCHA_CURRENCY_TYPE);
        m_reward_Currency_RewardNameText.text = LocalizationManager.Localize(LOCALIZE.GOTCHA_CURRENCY_TYPE);
        m_reward_Currency_StateText.text = LocalizationManager.Localize(LOCALIZE.GOTCHA_CURRENCY_TYPE);
        m_reward_Currency_AmountText.text = "1";
        // The state icon borrows the sprite already set on the gotcha image, so no atlas load is
        // needed.
        m_reward_Currency_StateIcon.sprite = m_reward_GotchaImage.sprite;
        m_reward_Currency_Animator.Play(CURRENCT_ANIMATION_NAME, 0, 0);
    }

    /// <summary>
    /// Also hides the OK button, which stays off until an animation event or the end of the counter
    /// turns it back on.
    /// </summary>
    private void CloseAllRewardRoot()
    {
        m_okButton.SetActive(false);
        m_reward_Skin_Root.SetActive(false);
        m_reward_Currency_Root.SetActive(false);
        m_reward_Skill_Root.SetActive(false);
    }

    public void SetCloseCallBack(System.Action data)
    {
        m_closeCallBack = data;
    }

    /// <summary>
    /// Does nothing and reports false; StatusNotifMessage's version, by contrast, starts its
    /// fade-out and reports true.
    /// </summary>
    public bool OnPopupClosed()
    {
        return false;
    }

    public void SetReward(InventoryDataRoot inventoryData)
    {
        m_inventories.Add(inventoryData);
    }

    public void ShowNextReward()
    {
        // Returns early on an empty queue and while an animation holds the lock, without removing
        // anything.
        if (m_inventories.Count <= 0)
            return;

        if (m_isPlayAnim)
        {
            return;
        }
        m_isPlayAnim = true;
        m_currentInventory = m_inventories[0];
        switch (m_currentInventory.InventoryType)
        {

            case InventoryTypeEnum.CURRENCY:
                StartDisplayCurrencyReward();
                break;
            case InventoryTypeEnum.SKILL_CARD:
                StartDisplaySkillReward();
                break;
            case InventoryTypeEnum.SKIN:
                StartDisplaySkinReward();
                break;
            // These types have no panel: the current panel is left as it is, and the OK button and
            // lock are released at once.
            case InventoryTypeEnum.TOPPER:
            case InventoryTypeEnum.TRAIL:
            case InventoryTypeEnum.WHEEL:
                m_okButton.SetActive(true);
                m_isPlayAnim = false;
                break;
            case InventoryTypeEnum.GACHA:
                StartDisplayGotchaReward();
                break;
        }
       
        // The item leaves the queue whatever its type; a type with no case here shows nothing and
        // leaves m_isPlayAnim set.
        m_inventories.RemoveAt(0);
    }

  


    public void SetGiftId(int giftId)
    {
        m_giftId = giftId;

    }

    /// <summary>
    /// called by animation evenet
    /// </summary>
    public void StartCurrencyAniamtion(float time)
    {
        // Runs only for currency rewards; gacha plays the same animation but keeps its fixed "1".
        if (m_currentInventory.InventoryType == InventoryTypeEnum.CURRENCY)
        {
           
            // Half a frame's deltaTime is the step length. Each WaitForSeconds still lasts at
            // least one frame, so at a steady frame rate the count takes about twice `time`.
            StartCoroutine(ShowCurrencyAnimation(m_currencyStartNumer, m_currencyEndNumber, time, Time.deltaTime / 2f));
        }
    }

    /// <summary>
    /// Counts the text up from start to end. With start 400, end 500, totalTime 1 and deltaTime
    /// 0.01, _step is 100 and each step adds 1. The value is clamped at end for upward counts and
    /// floored for display. When the loop finishes, it re-enables the OK button and clears the
    /// lock.
    /// </summary>
    IEnumerator ShowCurrencyAnimation(float start, float end, float totalTime, float deltaTime)
    {
        m_reward_Currency_AmountText.text = ((int)start).ToString();
        float _step = totalTime / deltaTime;
        float _each = (end - start) / _step;
        for (float i = 0; i < _step; i++)
        {
            start += _each;
            if (start > end)
            {
                start = end;
            }
            m_reward_Currency_AmountText.text = Mathf.FloorToInt(start).ToString();
            yield return new WaitForSeconds(deltaTime);
        }
        m_okButton.gameObject.SetActive(true);
        m_isPlayAnim = false;
       
    }

}
