/*
 * Drives the panel shown after a gacha pull, where the player can add the won car to the garage,
 * expand the garage to make room, or scrap the car for its selling price. A caller supplies the
 * pull through SetGatchaData and the GarageUi through SetGarageUIRef, and then SetGarageButton
 * picks which buttons are visible. Each button shows the loading window and sends a request. Claim
 * and discard results come back as game events through the shared listener, which subscribes just
 * before sending and unsubscribes in the handler, while the slot purchase reports back through
 * callbacks. A bought slot chains straight into AddCar, and the claim and a successful discard end
 * in ShowGarageUI.
 */
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GarageGetNewCar : MonoBehaviour
{
    /// <summary>
    /// Holds the claim and discard event subscriptions. It is created in Awake and released in
    /// Destroy.
    /// </summary>
    private GameEventListener eventListener = null;
    private GarageUi m_garageUiRef;
    private Button m_AddCar;
    private Button m_ExpandGarge;
    private Button m_ScrapCar;
    private TextMeshProUGUI m_titleText;
    private TextMeshProUGUI m_addDescText;
    private TextMeshProUGUI m_scrapCarDescText;
    private Image m_coinImage;
    private Image m_cashImage;
    private TextMeshProUGUI m_priceText;
    private TextMeshProUGUI m_scrapPriceText;
    /// <summary>
    /// The pulled gift whose id is sent by both claim and discard. ShowGarageUI sets it back to
    /// null once the pull has been handled.
    /// </summary>
    private ELNONEX.HTTPRequests.Gacha.GachaData m_gacha = null;
    private int m_currentTier = 1;
    private GachaInfoData m_gachaInfoData;
    /// <summary>
    /// Set by UpdateScrapPrice to the same selling price shown in m_scrapPriceText.
    /// </summary>
    private int m_scripPrice = 0;
    /// <summary>
    /// Currency sent with the slot purchase. It defaults to hard currency and is replaced by
    /// UpdateExpandPriceInfo to match the current slot cost.
    /// </summary>
    private string purchaseType = "hard_currency";
    GameObject OnImg;

    /// <summary>
    /// Releases the listener and nulls it, so later handlers skip their subscribe and unsubscribe
    /// calls.
    /// </summary>
    void Destroy()
    {
        if (null != eventListener)
        {
            this.eventListener.Destroy();
            this.eventListener = null;
        }
    }
    /// <summary>
    /// Finds the child widgets by their path names and connects the three buttons to their
    /// handlers.
    /// </summary>
    void Awake()
    {
        this.eventListener = new GameEventListener();
        this.m_AddCar = GameObjectUtils.FindChildByPath(this.gameObject, "AddCarToGarage").GetComponent<UnityEngine.UI.Button>();
        if (m_AddCar != null)
        {
            m_AddCar.onClick.AddListener(AddCar);
        }

        this.m_ExpandGarge = GameObjectUtils.FindChildByPath(this.gameObject, "ExpandGarage").GetComponent<UnityEngine.UI.Button>();
        if (m_ExpandGarge != null)
        {
            m_ExpandGarge.onClick.AddListener(ExpandGarage);
        }

        this.m_ScrapCar = GameObjectUtils.FindChildByPath(this.gameObject, "ScrapCar").GetComponent<UnityEngine.UI.Button>();
        if (m_ScrapCar != null)
        {
            m_ScrapCar.onClick.AddListener(ScrapCar);
        }

        m_coinImage = GameObjectUtils.FindChildByPath(this.gameObject, "ExpandCoinIcon").GetComponent<Image>();
        m_cashImage = GameObjectUtils.FindChildByPath(this.gameObject, "ExpandGashIcon").GetComponent<Image>();
        m_priceText = GameObjectUtils.FindChildByPath(this.gameObject, "ExpandPriceText").GetComponent<TextMeshProUGUI>();
        m_scrapPriceText = GameObjectUtils.FindChildByPath(this.gameObject, "ScrapCarPriceText").GetComponent<TextMeshProUGUI>();

        m_titleText = GameObjectUtils.FindChildByPath(this.gameObject, "TitleDescText").GetComponent<TextMeshProUGUI>();
        m_addDescText = GameObjectUtils.FindChildByPath(this.gameObject, "AddDescText").GetComponent<TextMeshProUGUI>();
        m_scrapCarDescText = GameObjectUtils.FindChildByPath(this.gameObject, "ScrapCarDescText").GetComponent<TextMeshProUGUI>();

        OnImg = GameObjectUtils.FindChild(this.gameObject, "OnImg");
    }

    
    /// <summary>
    /// Hides the price, description, scrap and expand elements and then claims the car at once,
    /// skipping the choice. ResetItemsActive turns the same set back on. The AddCar button is in
    /// neither list.
    /// </summary>
    public void DirectlyAddCar()
    {
        m_coinImage.gameObject.SetActive(false);
        m_cashImage.gameObject.SetActive(false);
        m_priceText.gameObject.SetActive(false);
        m_scrapPriceText.gameObject.SetActive(false);

        m_titleText.gameObject.SetActive(false);
        m_addDescText.gameObject.SetActive(false);
        m_scrapCarDescText.gameObject.SetActive(false);
        OnImg.SetActive(false);
        m_ScrapCar.gameObject.SetActive(false);
        m_ExpandGarge.gameObject.SetActive(false);

        if(m_garageUiRef != null)
        {
            m_garageUiRef.UpdateAddSlotPriceInfo();
        }

        AddCar();
    }

    public void ResetItemsActive()
    {
        m_coinImage.gameObject.SetActive(true);
        m_cashImage.gameObject.SetActive(true);
        m_priceText.gameObject.SetActive(true);
        m_scrapPriceText.gameObject.SetActive(true);

        m_titleText.gameObject.SetActive(true);
        m_addDescText.gameObject.SetActive(true);
        m_scrapCarDescText.gameObject.SetActive(true);
        OnImg.SetActive(true);
        m_ScrapCar.gameObject.SetActive(true);
        m_ExpandGarge.gameObject.SetActive(true);
    }

    public void SetGarageUIRef(GarageUi p_garageUi)
    {
        m_garageUiRef = p_garageUi;
    }

    /// <summary>
    /// Must be called before AddCar, ScrapCar or SetGarageButton, because they read m_gacha.gift.
    /// </summary>
    public void SetGatchaData(ELNONEX.HTTPRequests.Gacha.GachaData gacha, int tier, GachaInfoData gachaInfoData)
    {
        m_gacha = gacha;
        m_currentTier = tier;
        m_gachaInfoData = gachaInfoData;
    }

    /// <summary>
    /// When true, the garage is full: the add button is hidden and expand is offered instead. If
    /// the GarageUi has no slot cost data, the expand button and its label are hidden, because no
    /// price can be shown. Both branches then refresh the slot price and the scrap price.
    /// </summary>
    public void SetGarageButton(bool needExpanded)
    {
        // m_ScrapCar is not part of this check.
        if (null == m_titleText || null == m_addDescText || null == m_AddCar || null == m_ExpandGarge || null == m_scrapCarDescText)
        {
            RiDebug.LogError("Null UI Reference");
            return;
        }

        if (needExpanded == true)
        {
            m_AddCar.gameObject.SetActive(false);
            m_ExpandGarge.gameObject.SetActive(true);
            m_ScrapCar.gameObject.SetActive(true);
            m_scrapCarDescText.gameObject.SetActive(true);
            m_addDescText.gameObject.SetActive(true);

            m_titleText.text = "NOT ENOUGH GARAGE SPACE !";
            m_addDescText.text = "EXPAND GARAGE";

            if(m_garageUiRef != null)
            {
                if(m_garageUiRef.m_TempSlotCostData != null)
                {
                    // May also hide the expand button if the cost uses an unrecognised currency.
                    UpdateExpandPriceInfo(m_garageUiRef.m_TempSlotCostData);
                }
                else
                {
                    m_ExpandGarge.gameObject.SetActive(false);
                    m_addDescText.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            m_AddCar.gameObject.SetActive(true);
            m_ExpandGarge.gameObject.SetActive(false);
            m_ScrapCar.gameObject.SetActive(true);
            m_scrapCarDescText.gameObject.SetActive(true);

            m_titleText.text = "WHAT SHALL WE DO WITH THIS CAR ?";
            m_addDescText.text = "ADD TO GARAGE";
        }

        if(m_garageUiRef != null)
        {
            m_garageUiRef.UpdateAddSlotPriceInfo();
        }
        UpdateScrapPrice();
    }


    public void SetScrapCarButtonInvisible()
    {
        if (null != m_ScrapCar && null != m_scrapCarDescText)
        {
            m_ScrapCar.gameObject.SetActive(false);
            m_scrapCarDescText.gameObject.SetActive(false);
        }
    }

    void AddCar()
    {
        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0.0f, 0.5f, 1.0f);
        MainUiManager.Instance.ShowLoadingWindow(true);
        if (eventListener != null)
        {
            // Subscribes before sending, so the handler is in place when the claim result event is
            // raised.
            eventListener.ListenForEvent((int)EGameEvents.GetGiftClaim, OnClaimedGift);
        }

        ELNONEX.HTTPRequests.ClaimGift.Send(m_gacha.gift.id);
    }

    void ExpandGarage()
    {
        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_ACTIVATE_CAR, false, false, 0.0f, 0.5f, 1.0f);
        MainUiManager.Instance.ShowLoadingWindow(true);
        // Uses whichever currency the last UpdateExpandPriceInfo set. The result arrives through
        // the two callbacks, not through the event listener.
        ELNONEX.HTTPRequests.PurchaseCarSlots.Send(purchaseType, OnPurchasedSlot, OnFailedToGetSlot);
    }

    void ScrapCar()
    {
        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_COINS, false, false, 0.0f, 0.5f, 1.0f);
        MainUiManager.Instance.ShowLoadingWindow(true);
        if (eventListener != null)
        {
            eventListener.ListenForEvent((int)EGameEvents.GetDiscardClaim, OnGotDiscardGift);
        }
        ELNONEX.HTTPRequests.DiscardGift.Send(m_gacha.gift.id);
    }

    /// <summary>
    /// Expects a bool result. Only true returns to the garage and centres the view on the selected
    /// car. Any other result just hides the loading window and leaves this panel open.
    /// </summary>
    EventResult OnGotDiscardGift(object evtResult)
    {
        MainUiManager.Instance.ShowLoadingWindow(false);
        if (eventListener != null)
        {
            eventListener.StopListeningForEvent((int)EGameEvents.GetDiscardClaim);
        }
        if( (evtResult is bool) && ((bool)evtResult) )
        {
            ShowGarageUI();

            if( m_garageUiRef )
            {
                m_garageUiRef.AutoMoveToCar( ELNONEX.Utils.Services.Get<MainGameDataManager>().selectedCarData.SelectedCarId, false );
            }
        }
        return null;
    }

    /// <summary>
    /// Unsubscribes first, so each claim is handled once. After that, ShowGarageUI runs whatever
    /// the result was.
    /// </summary>
    EventResult OnClaimedGift(object evtResult)
    {
        MainUiManager.Instance.ShowLoadingWindow(false);
        if (eventListener != null)
        {
            eventListener.StopListeningForEvent((int)EGameEvents.GetGiftClaim);
        }

        MainGameDataManager dataManager = ELNONEX.Utils.Services.Get<MainGameDataManager>();
        // A selected car id of 0 is treated as no car selected. In that case the first change of
        // kind inventory_own gives the sku, and the car_id of that sku becomes the selected car.
        if(evtResult != null && dataManager.selectedCarData.SelectedCarId == 0)
        {
            var giftData = (ELNONEX.HTTPRequests.ClaimGift.GiftData)evtResult;
            if(giftData != null)
            {
                for(int i = 0; i < giftData.changes.Length; ++i)
                {
                    if(giftData.changes[i].kind == "inventory_own")
                    {
                        dataManager.selectedCarData.SelectedCarId = dataManager.m_GarageData.GetItemBySku(giftData.changes[i].target).data.car_id;
                        break;
                    }
                }
            }
        }

        // During the training tutorial, the tutorial progress goes up by one step locally and the
        // update is also sent with UpdateFtueProgress.
        if(FtueMatchTrainingController.ShouldStart() == true)
        {
            LocalPlayerCtrl player = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer();
            if(player != null && player.GetProfile() != null)
            {
                player.GetProfile().data.IncrementFtueProgress();
            }
            UpdateFtueProgress.Send();
        }

        ShowGarageUI();

        return null;
    }

    /// <summary>
    /// Deducts the cost locally in the currency the response names. For example, cost 50 in
    /// hard_currency calls AddBill(-50), and soft_currency calls AddCoin instead. It then adds one
    /// garage slot, rebuilds the cars page and slot price, and claims the car into the new slot
    /// through AddCar.
    /// </summary>
    private void OnPurchasedSlot(ELNONEX.HTTPRequests.PurchaseCarSlotData data)
    {
        MainUiManager.Instance.ShowLoadingWindow(false);

        var localPlayerActor = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer();
        if (data != null)
        {
            if ("hard_currency" == data.currency)
            {
                localPlayerActor.AddBill( -data.cost, "purchase");
            }
            else if ("soft_currency" == data.currency)
            {
                localPlayerActor.AddCoin( -data.cost, "purchase", string.Empty,true );
            }
            else
            {
                RiDebug.LogError(string.Format("Unknown currency: {0}", data.currency));
            }
        }

        // The earlier AddBill or AddCoin calls are made without this null check.
        if (null != localPlayerActor)
            localPlayerActor.GetProfile().data.garage_slots++;

        m_garageUiRef.m_SideBar.SetupCarsPage();
        m_garageUiRef.UpdateAddSlotPriceInfo();

        AddCar();
    }

    /// <summary>
    /// Only hides the loading window. The panel stays as it was, so the player can try again or
    /// pick another option.
    /// </summary>
    private void OnFailedToGetSlot()
    {
        MainUiManager.Instance.ShowLoadingWindow(false);
    }

    /// <summary>
    /// Logs and returns if no GarageUi is set, leaving m_gacha untouched. Otherwise it clears the
    /// pull and switches to the garage main UI. During the tutorial it disables the event system
    /// and loads the mask popup, which points to the play tab.
    /// </summary>
    private void ShowGarageUI()
    {
        if (m_garageUiRef == null)
        {
            RiDebug.LogError("Null Garage UI Reference");
            return;
        }
        m_gacha = null;

        m_garageUiRef.SetCurrentCarActive(true);
        m_garageUiRef.ShowGarageMainUI();

        if(FtueMatchTrainingController.ShouldStart() == true)
        {
            MainUiManager.Instance.InActiveEventSystem();
            PopupManager.LoadPopupComplete<FtueMaskController> p_completeCB;

            p_completeCB = delegate (FtueMaskController p_popup)
            {
                p_popup.ShowIndicatePlayTabButton();
                p_popup.transform.SetAsLastSibling(); // This should be last
            };
            ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow(
            "Assets/Bundles/UIPrefabs/Popup/FtueMask.prefab",
                    p_completeCB,
                    false,
                    "ui_prefabs",
                    IsShowSpinner:true,
                    showWindowNow:true,
                    IsFullScreenWindow:false);
        }
    }

    /// <summary>
    /// A null cost is ignored. Otherwise the price text, the coin or cash icon and purchaseType are
    /// set together, so the next ExpandGarage pays in the currency that is shown. An unknown
    /// currency hides the expand button and leaves purchaseType unchanged.
    /// </summary>
    public void UpdateExpandPriceInfo(GarageSlotCost tempSlotCostData)
    {
        if (tempSlotCostData == null)
        {
            return;
        }

        m_priceText.text = tempSlotCostData.price.ToString();
        if (tempSlotCostData.currency == "hard_currency")
        {
            m_coinImage.gameObject.SetActive(false);
            m_cashImage.gameObject.SetActive(true);
            purchaseType = "hard_currency";
        }
        else if (tempSlotCostData.currency == "soft_currency")
        {
            m_coinImage.gameObject.SetActive(true);
            m_cashImage.gameObject.SetActive(false);
            purchaseType = "soft_currency";
        }
        else
        {
            m_ExpandGarge.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Treats the target sku of the first gift change as the car and shows its selling price. If
    /// any step of the lookup is null, the previous text stays.
    /// </summary>
    private void UpdateScrapPrice()
    {
        if (m_gacha != null && m_gacha.gift != null && m_gacha.gift.changes[0] != null && null != m_scrapPriceText)
        {
            var carSkuData = ELNONEX.Utils.Services.Get<MainGameDataManager>().m_GarageData.GetItemBySku(m_gacha.gift.changes[0].target);
            if(carSkuData != null)
            {
                m_scrapPriceText.text = carSkuData.data.selling_price.ToString();
                m_scripPrice = carSkuData.data.selling_price;
            }
        }
    }



}
