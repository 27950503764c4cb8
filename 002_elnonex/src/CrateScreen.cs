/*
 * Drives one crate (gacha) shop panel for the tier in m_tier. Awake requests that tier's gacha
 * info, and the reply fills m_data, which the price, progress and purchase handlers read
 * afterwards. Progress toward a free crate is kept in the local player's profile as one counter
 * per tier. UpdateProgress shows that counter and chooses between the buy and free buttons, and
 * OnGotGatcha advances or resets it after each crate. Paid, free and tutorial purchases each
 * register a GACHA_COMPLETE listener on the shared eventListener before sending the request, so
 * every result arrives through OnGotGatcha.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ELNONEX;
using ELNONEX.Utils;
using ELNONEX.HTTPRequests;
using ELNONEX.Event;
using TMPro;

public class CrateScreen : MonoBehaviour
{
    #region Variable
    /// <summary>
    /// Tier of this panel. The values 1, 2 and 3 select the matching profile progress counter, and
    /// any other value leaves progress at 0. It is also sent with the info request and the paid and
    /// free purchase requests.
    /// </summary>
    [SerializeField]
    private int m_tier = 0;

    [SerializeField]
    private int m_leftStar = 0;

    [SerializeField]
    private int m_rightStar = 0;

    [SerializeField]
    private Button m_buttonInfo;

    [SerializeField]
    private Button m_buyCrateBtn;

    [SerializeField]
    private Button m_freeCrateBtn;

    [SerializeField]
    private int m_level = 0;

    [SerializeField]
    private TextMeshProUGUI m_priceText = null;

    [SerializeField]
    private Image m_billIcon = null;

    [SerializeField]
    private Image m_coinIcon = null;

    [SerializeField]
    private GameObject m_loadingScreen = null;

    [SerializeField]
    private GarageUi m_garageUi = null;

    [SerializeField]
    private TextMeshProUGUI m_progressText = null;

    [SerializeField]
    private Scrollbar m_scrollBar;

    /// <summary>
    /// Shared by the tutorial listener and the GACHA_COMPLETE listener. Each purchase path creates
    /// it if it is missing, and Destroy tears it down.
    /// </summary>
    private GameEventListener eventListener = null;
    /// <summary>
    /// Set once the tutorial purchase request is sent, so OnGotGatcha reports tutorial analytics
    /// instead of a tier purchase.
    /// </summary>
    private bool isFTUEBuy = false;

    /// <summary>
    /// Stays null until the info reply arrives. UpdatePrice and UpdateProgress do nothing before
    /// then.
    /// </summary>
    private GachaInfoData m_data;

    #endregion

    #region Unity Function
    private void Awake()
    {
        // The loading cover stays up until OnGetGachaInfoComplete hides it, whether or not the
        // reply carried data.
        m_loadingScreen.SetActive(true);

        m_buttonInfo.onClick.AddListener(OnButtonInfoClicked);
        if (null != m_buyCrateBtn)
            m_buyCrateBtn.onClick.AddListener(OnBuyCrateBtnClick);
        else
            RiDebug.LogError("m_buyCrateBtn is not assigned");

        if (null != m_freeCrateBtn)
            m_freeCrateBtn.onClick.AddListener(OnFreePurchaseBtnClick);
        else
            RiDebug.LogError("m_freeCrateBtn is not assigned");

        GetGachaInfo.Send(m_tier, OnGetGachaInfoComplete);
        // Only tier 1 listens for the tutorial purchase event, and only while the local profile
        // has not finished the tutorial.
        if (m_tier == 1 && !Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.IsFinishedFTUE())
        {
            eventListener = new GameEventListener();
            eventListener.ListenForEvent(EGameEvents.FTUE_BUY_GACHA, OnFTUEBuyCrate);
        }
    }

    /// <summary>
    /// Removes the tutorial purchase listener; OnDestroy calls it.
    /// </summary>
    private void Destroy()
    {
        if(eventListener != null)
        {
            eventListener.Destroy();
            eventListener = null;
        }
    }

    private void OnDestroy()
    {
        Destroy();
    }
    #endregion

    #region GachaInfo
    private void OnGetGachaInfoComplete(GachaInfoData data)
    {
        // A null reply keeps the previous m_data and skips the refresh and the event, but the
        // loading screen is still hidden below.
        if(null != data)
        {
            m_data = data;
            UpdatePrice();
            UpdateProgress();

            // Sent after both refreshes, so listeners see the new price and progress.
            Services.Get<EventManager>().SendEvent((int)EGameEvents.EVENT_CRATE_INFO_UPDATED);
        }

        if(null != m_loadingScreen)
            m_loadingScreen.SetActive(false);
    }


    private void UpdatePrice()
    {
        // The currency icons are toggled only for the two known currency strings. Any other value
        // leaves both icons as they were.
        if (null != m_data && null != m_billIcon && null != m_coinIcon)
        {
            m_priceText.text = m_data.price.ToString();

            if ("hard_currency" == m_data.currency)
            {
                m_billIcon.gameObject.SetActive(true);
                m_coinIcon.gameObject.SetActive(false);
            }
            else if ("soft_currency" == m_data.currency)
            {
                m_billIcon.gameObject.SetActive(false);
                m_coinIcon.gameObject.SetActive(true);
            }
        }
    }

    public void UpdateProgress()
    {
        // Returns early until every widget and m_data are present, so calling this before the info
        // reply changes nothing.
        if (null == m_progressText || null == m_buyCrateBtn || null == m_freeCrateBtn || null == m_scrollBar || null == m_data)
            return;

        GetProfile.ProfileDataRoot pProfileData = Services.Get<PlayerManager>().GetLocalPlayer().GetProfile();
        int progress = 0;
        switch (m_tier)
        {
            case 1:
                progress = pProfileData.data.gacha_1_progress;
                // A counter above max_progress is wrapped in the profile, e.g. 12 with
                // max_progress 10 becomes 2.
                if(pProfileData.data.gacha_1_progress > m_data.max_progress)
                {
                    pProfileData.data.gacha_1_progress = pProfileData.data.gacha_1_progress % m_data.max_progress;
                }
                break;
            case 2:
                progress = pProfileData.data.gacha_2_progress;
                if (pProfileData.data.gacha_2_progress > m_data.max_progress)
                {
                    pProfileData.data.gacha_2_progress = pProfileData.data.gacha_2_progress % m_data.max_progress;
                }
                break;
            case 3:
                progress = pProfileData.data.gacha_3_progress;
                if (pProfileData.data.gacha_3_progress > m_data.max_progress)
                {
                    pProfileData.data.gacha_3_progress = pProfileData.data.gacha_3_progress % m_data.max_progress;
                }
                break;
            default:
                break;
        }

        // A counter equal to max_progress means a free crate is due. The free button replaces the
        // buy button until OnGotGatcha resets the counter.
        if (progress == m_data.max_progress)
        {
            progress = m_data.max_progress;
            m_buyCrateBtn.gameObject.SetActive(false);
            m_freeCrateBtn.gameObject.SetActive(true);
        }
        else
        {
            m_buyCrateBtn.gameObject.SetActive(true);
            m_freeCrateBtn.gameObject.SetActive(false);
        }
        m_progressText.text = string.Format("{0}/{1}", progress.ToString(), m_data.max_progress.ToString());
        // The bar fill is progress over max_progress, e.g. 4 of 10 gives size 0.4 and the text
        // "4/10". A zero max_progress shows an empty bar instead of dividing by zero.
        if(m_data.max_progress > 0)
            m_scrollBar.size = (float)progress / (float)m_data.max_progress;
        else
            m_scrollBar.size = 0;
    }
        #endregion

        #region UI Callback

    private void OnButtonInfoClicked()
    {
        // The popup is loaded from its prefab path, and the callback fills it with this tier and
        // the star values from the info reply.
        ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<GachaInfoScreen>("Assets/Bundles/UIPrefabs/Popup/GachaInfoScreen.prefab", (GachaInfoScreen p_popup) =>
        {
            p_popup.UpdateScreen(m_tier, m_data.stars);
        });

    }

    private EventResult OnFTUEBuyCrate(object data)
    {
        LocalPlayerCtrl player = Services.Get<PlayerManager>().GetLocalPlayer();
        GetProfile.ProfileDataRoot pProfileData = player.GetProfile();
        // Once the tutorial is finished, a true result from the not-enough-bills check stops the
        // purchase. During the tutorial that check is skipped.
        if (pProfileData.data.IsFinishedFTUE() && ManagerComponent<PopupManager>.Instance.ShowNotEnoughBillsDialogBox(m_data.price))
            return null;
        
        ManagerComponent<MainUiManager>.Instance.ShowLoadingWindow(true);

        if (null == eventListener)
            eventListener = new GameEventListener();
        // Registered before the request is sent, so the reply reaches OnGotGatcha.
        eventListener.ListenForEvent(EGameEvents.GACHA_COMPLETE, OnGotGatcha, 0);
        // The tutorial crate is requested with the tier string "0" rather than m_tier.
        Gacha.Send(0.ToString());
        isFTUEBuy = true;
        return null;
    }

    private void OnBuyCrateBtnClick()
    {
        // A true result from the not-enough-bills check ends the click with nothing charged.
        if (ManagerComponent<PopupManager>.Instance.ShowNotEnoughBillsDialogBox(m_data.price))
            return;

        // Closes the news-center request view if it is open, before the purchase goes ahead.
        if (ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.m_NewsCenterController.m_NewsCenterUI.m_RequestUI.IsVisible())
            ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.m_NewsCenterController.m_NewsCenterUI.m_RequestUI.OnDismissClicked();

        // The price is deducted locally before the request is sent: bills for hard currency, coins
        // for soft currency. Any other currency string deducts nothing.
        if (m_data.currency == "hard_currency")
        {
            Services.Get<PlayerManager>().GetLocalPlayer().AddBill(-m_data.price, "gacha", "0");
        }
        else if(m_data.currency == "soft_currency")
        {
            Services.Get<PlayerManager>().GetLocalPlayer().AddCoin(-m_data.price, "gacha", "0");
        }

        ManagerComponent<MainUiManager>.Instance.ShowLoadingWindow(true);

        if (null == eventListener)
            eventListener = new GameEventListener();
        // Registered before Gacha.Send so the completion event reaches OnGotGatcha, which removes
        // the listener again.
        eventListener.ListenForEvent(EGameEvents.GACHA_COMPLETE, OnGotGatcha, 0);
        Gacha.Send(m_tier.ToString());
    }

    private void OnFreePurchaseBtnClick()
    {
        // Sends the same request as a paid purchase but with no balance check or deduction.
        // UpdateProgress shows this button only when the counter equals max_progress.
        ManagerComponent<MainUiManager>.Instance.ShowLoadingWindow(true);

        if (null == eventListener)
            eventListener = new GameEventListener();
        eventListener.ListenForEvent(EGameEvents.GACHA_COMPLETE, OnGotGatcha, 0);
        Gacha.Send(m_tier.ToString());
    }

    private void ShowWarnNoEmptySlotUi()
    {
        // Looks up the cost of the slot after the ones owned, e.g. 5 owned slots reads key 6. A
        // missing table or key only logs an error, and no popup appears.
        Dictionary<int, GarageSlotCost> tempData = m_garageUi.m_SideBar.GetGarageSlotCostData();
        int nextSlotIdx = Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.garage_slots + 1;
        if (null != tempData)
        {
            GarageSlotCost tempNextSlotCostData = null;
            if (tempData.ContainsKey(nextSlotIdx))
            {
                tempNextSlotCostData = tempData[nextSlotIdx];
                ManagerComponent<PopupManager>.Instance.LoadNoEmptyGarageSlotWarnUi((p_popup) =>
                {
                    p_popup.SetTitleText("No Empty Slot");
                    p_popup.SetBodyText("You can sell cars or expand slot");
                    p_popup.SetLeftBtnText("Sell cars");
                    p_popup.SetRightBtnText("Expand");
                    // The left button opens the garage car page so cars can be sold. The right
                    // button buys the next slot, and the popup shows the currency and price read
                    // above.
                    p_popup.SetLeftBtnCb(OpenGarageLeftSideBar);
                    p_popup.SetRightBtnCb(ExpandGarageSlot);
                    p_popup.SetCurrencyAndPrice(tempNextSlotCostData.currency, tempNextSlotCostData.price);
                });
            }
            else
            {
                RiDebug.LogError("Unable to find slot cost data of index : " + nextSlotIdx);
            }
        }
        else
        {
            RiDebug.LogError("Unable to find garage slot cost data");
        }
    }

    private void ExpandGarageSlot()
    {
        Dictionary<int, GarageSlotCost> tempData = m_garageUi.m_SideBar.GetGarageSlotCostData();
        LocalPlayerCtrl pLocalPlayer = Services.Get<PlayerManager>().GetLocalPlayer();

        if (null != pLocalPlayer)
        {
            int nextSlotIdx = pLocalPlayer.GetProfile().data.garage_slots + 1;
            // Affordability is checked against hard currency, while the request carries the slot's
            // own currency from the cost table.
            if (ManagerComponent<PopupManager>.Instance.NeedToShowNotEnoughCurrencyDialog(tempData[nextSlotIdx].price, "hard_currency"))
            {
                return;
            }

            // Status true is raised before the request. OnPurchaseCarFailed raises false, and
            // OnPurchaseCarSlotComplete raises the success event with the reply.
            Services.Get<EventManager>().SendEvent((int)EGameEvents.GARAGE_PURCHASE_CAR_SLOT_STATUS, true);
            PurchaseCarSlots.Send((tempData[nextSlotIdx].currency), OnPurchaseCarSlotComplete, OnPurchaseCarFailed);
        }
        else
        {
            RiDebug.LogError("Unable to find player data");
        }

    }

    private void OnPurchaseCarFailed()
    {
        Services.Get<EventManager>().SendEvent((int)EGameEvents.GARAGE_PURCHASE_CAR_SLOT_STATUS, false);
    }

    private void OnPurchaseCarSlotComplete(PurchaseCarSlotData p_data)
    {
        Services.Get<EventManager>().SendEvent((int)EGameEvents.GARAGE_PURCHASE_CAR_SLOT_SUCCESS, p_data);
    }

    private void OpenGarageLeftSideBar()
    {
        // The car page is forced open 0.4 s after the right side bar is told to close, not at
        // once.
        m_garageUi.CloseRightSideBar();
        Services.Get<TimerManager>().Schedule(0.4f, (p_timer) =>
        {
            m_garageUi.m_SideBar.ForceCarPageOpen();
        } );
    }

    #endregion

    #region Gatcha
    private EventResult OnGotGatcha(object evtData)
    {
        Gacha.GachaData data = (Gacha.GachaData)evtData;

        // The loading window is hidden first, so it clears even when the event carries no data.
        ManagerComponent<MainUiManager>.Instance.ShowLoadingWindow(false);
        if(data == null)
        {
            return null;
        }

        UpdatePrice();

        GetProfile.ProfileDataRoot profile = Services.Get<PlayerManager>().GetLocalPlayer().GetProfile();

        int progress = 0;
        bool isFree = false;
        // For this tier's counter, a count below max_progress is increased, and a count at or
        // above it marks this crate as free and resets to 0. With max_progress 10, a crate at 9
        // makes 10, which UpdateProgress then shows as a free crate; the next crate, at 10, is
        // free and resets the counter to 0.
        switch (m_tier)
        {
            case 1:
                progress = profile.data.gacha_1_progress;
                if (profile.data.gacha_1_progress < m_data.max_progress)
                {
                    ++profile.data.gacha_1_progress;
                }
                else
                {
                    isFree = true;
                    profile.data.gacha_1_progress = 0;
                } 

                break;
            case 2:
                progress = profile.data.gacha_2_progress;
                if (profile.data.gacha_2_progress < m_data.max_progress)
                {
                    ++profile.data.gacha_2_progress;
                }
                else
                {
                    isFree = true;
                    profile.data.gacha_2_progress = 0;
                }
                break;
            case 3:
                progress = profile.data.gacha_3_progress;
                if (profile.data.gacha_3_progress < m_data.max_progress)
                {
                    ++profile.data.gacha_3_progress;
                }
                else
                {
                    isFree = true;
                    profile.data.gacha_3_progress = 0;
                }
                break;
            default:
                break;
        }

        if (isFree) // Free purchase
        {
            Services.Get<AnalyticsManager>().OnGachaFree(m_tier, data.gift.id);
        }
        else
        {
            // Only the gift's first change is examined. "inventory_own" means a car, whose id is
            // looked up by sku; carId stays 0 for any other kind or an unknown sku.
            bool isCar = data.gift.changes[0].kind == "inventory_own";
            int carId = 0;
            if (isCar)
            {
                SingleCarDataRoot dataRoot = Services.Get<MainGameDataManager>().m_GarageData.GetItemBySku(data.gift.changes[0].target);
                if (dataRoot != null && dataRoot.data != null)
                    carId = dataRoot.data.car_id;
            }

            if (isFTUEBuy)
                Services.Get<AnalyticsManager>().OnFtueGacha(carId);
            else
                Services.Get<AnalyticsManager>().OnGachaPurchase(m_tier, data.gift.id, carId);
        }

        // Re-reads the updated counter so the bar and the buy/free buttons reflect this crate.
        UpdateProgress();

        // The reply is tagged with this tier before the garage UI shows the result screen.
        data.tier = m_tier;
        m_garageUi.ShowGachaScreen(data, m_tier, m_data);
        // Removing the listener here means each registration delivers one result; every purchase
        // path registers it again.
        eventListener.StopListeningForEvent(EGameEvents.GACHA_COMPLETE);

        return null;
    }

    private void UpdateCurrencyAfterGacha(bool p_isFree)
    {
        // Free crates cost nothing, so only paid crates deduct the price, using the same currency
        // split as UpdatePrice.
        if (p_isFree)
            return;

        if (null != m_data)
        {
            if ("hard_currency" == m_data.currency)
            {
                Services.Get<PlayerManager>().GetLocalPlayer().AddBill(-m_data.price, "purchase", "0");
            }
            else if ("soft_currency" == m_data.currency)
            {
                Services.Get<PlayerManager>().GetLocalPlayer().AddCoin(-m_data.price, "purchase", "0");
            }
        }
        else
        {
            RiDebug.LogError("No gacha data to update the currency");
        }
    }

    private void UpdateCurrencyOfGachaReward(string p_currency, int p_amount)
    {
        // Adds a positive reward amount to bills or coins. Unknown currency strings change
        // nothing.
        if ("hard_currency" == p_currency)
        {
            Services.Get<PlayerManager>().GetLocalPlayer().AddBill(p_amount, "purchase", "0");
        }
        else if ("soft_currency" == p_currency)
        {
            Services.Get<PlayerManager>().GetLocalPlayer().AddCoin(p_amount, "purchase", "0");
        }
    }
    #endregion
}
