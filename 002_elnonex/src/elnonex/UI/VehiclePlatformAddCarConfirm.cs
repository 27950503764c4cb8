/*
 * Handles the screen shown after a gacha car is won. If the purchase was direct, or during the
 * first-time flow, or when a free garage slot exists, the car is added at once. Otherwise the
 * player chooses between adding the car, buying one more garage slot, or scrapping the car for
 * coins. Car and gift state is read from GarageService, the panel is driven through the platform
 * view, and lobby events lock input while requests are pending. SetItemSlotData should run before
 * DisplayNewCarUI and OnExpandGarage, because both read the slot cost and the currency it selects.
 * Destroy ends the event listening.
 */
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;

namespace ELNONEX.UI
{
	public class VehiclePlatformAddCarConfirm : IDestroyable
    {
        private ELNONEX.UI.Views.VehicleShowPlatformView m_platformView;
        private GameEventListener eventListener;
        /// <summary>
        /// Last scrap price worked out from the won car's tier; UpdateScrapPrice and ScrapCar both
        /// refresh it.
        /// </summary>
        private int m_scripPrice;
        /// <summary>
        /// Set when practice mode completes and cleared by the next ShowGarageUI, which then starts
        /// the garage rotation instead of activating the tour button.
        /// </summary>
        private bool m_isFtueCompleted;
        /// <summary>
        /// Price and currency of one extra garage slot. When it is null SetGarageButton hides the
        /// expand option, and OnExpandGarage reads its price.
        /// </summary>
        private GarageSlotCost m_slotCostData;
        /// <summary>
        /// Currency string chosen in UpdateExpandPriceInfo and passed to both the affordability
        /// check and the slot purchase; it stays unset for an unrecognised currency.
        /// </summary>
        private string m_purchaseType;

		public VehiclePlatformAddCarConfirm(ELNONEX.UI.Views.VehicleShowPlatformView view){
            m_platformView = view;
            eventListener = new GameEventListener();
            // Listening starts in the constructor, so a practice completion at any point while
            // this object exists is remembered for ShowGarageUI.
            eventListener.ListenForEvent(EGameEvents.LOBBY_PRACTICE_COMPLETE, OnPracticeModeComplete);
		}
		
		public void Destroy(){
            if (eventListener != null)
            {
                eventListener.Destroy();
            }
		}

        public void SetItemSlotData(GarageSlotCost slotCostData) 
        {
            m_slotCostData = slotCostData;
        }

        public void SetVisibleUI(bool visible) 
        { 
            m_platformView.VisibleConfirmUI(visible);
        }

        public void DisplayNewCarUI()
        {
            // A direct purchase skips the choice panel entirely; the flag is cleared here so the
            // next display goes through the normal branches.
            if (ELNONEX.Utils.Services.Get<GarageService>().IsDirectlyBuyCar == true)
            {
                ELNONEX.Utils.Services.Get<GarageService>().IsDirectlyBuyCar = false;
                ShowGarageUI();
            }
            else
            {
                // During the first-time flow, or while at least one free slot exists, the car is
                // added without asking; otherwise the full choice panel is shown.
                if (FtueStatus.ShouldStart() || ELNONEX.Utils.Services.Get<GarageService>().GetFreeSlotCount() > 0)
                {
                    m_platformView.VisibleConfirmUI(true);
                    DirectlyAddCar();
                }
                else
                {
                    m_platformView.VisibleConfirmUI(true);
                    ResetItemsActive();
                    // Passes whether the garage is full, which picks the expand-or-scrap layout
                    // over the add-or-scrap layout.
                    SetGarageButton(ELNONEX.Utils.Services.Get<GarageService>().GetFreeSlotCount() <= 0);
                }
            }
        }

        /// <summary>
        /// Hides every price, title and option element so only the car itself stays on screen, then
        /// adds it.
        /// </summary>
        private void DirectlyAddCar() 
        {
            m_platformView.VisibleCoinImg(false);
            m_platformView.VisibleCashImg(false);
            m_platformView.VisiblePriceTxt(false);
            m_platformView.VisibleScrapPriceTxt(false);
            m_platformView.VisibleTitleTxt(false);
            m_platformView.VisibleAddDescTxt(false);
            m_platformView.VisibleScrapCarDescTxt(false);
            m_platformView.VisibleOnImg(false);
            m_platformView.VisibleScrapCar(false);
            m_platformView.VisibleExpandGarage(false);
            AddCar();
        }

        /// <summary>
        /// Turns every choice element back on first, because SetGarageButton only switches some of
        /// them and would otherwise leave elements hidden by an earlier DirectlyAddCar.
        /// </summary>
        private void ResetItemsActive() 
        {
            m_platformView.VisibleCoinImg(true);
            m_platformView.VisibleCashImg(true);
            m_platformView.VisiblePriceTxt(true);
            m_platformView.VisibleScrapPriceTxt(true);
            m_platformView.VisibleTitleTxt(true);
            m_platformView.VisibleAddDescTxt(true);
            m_platformView.VisibleScrapCarDescTxt(true);
            m_platformView.VisibleOnImg(true);
            m_platformView.VisibleScrapCar(true);
            m_platformView.VisibleExpandGarage(true);
        }

        private void SetGarageButton(bool needExpanded)
        {
            // Full garage: adding is hidden and both title and description use localized string
            // 754. Expanding is offered only when slot cost data exists; without it the expand
            // option and its description are hidden again.
            if (needExpanded)
            {
                m_platformView.VisibleAddCar(false);
                m_platformView.VisibleExpandGarage(true);
                m_platformView.VisibleScrapCar(true);
                m_platformView.VisibleScrapCarDescTxt(true);
                m_platformView.VisibleAddDescTxt(true);
                m_platformView.SetTitleTxt(LocalizationManager.Localize(754));
                m_platformView.SetAddDescTxt(LocalizationManager.Localize(754));

                if (m_slotCostData != null)
                {
                    UpdateExpandPriceInfo(m_slotCostData);
                }
                else
                {
                    m_platformView.VisibleExpandGarage(false);
                    m_platformView.VisibleAddDescTxt(false);
                }
            }
            else
            {
                // A slot is free: add and scrap are offered, expand is hidden, and the labels are
                // fixed English text.
                m_platformView.VisibleAddCar(true);
                m_platformView.VisibleExpandGarage(false);
                m_platformView.VisibleScrapCar(true);
                m_platformView.VisibleScrapCarDescTxt(true);
                m_platformView.SetTitleTxt("WHAT SHALL WE DO WITH THIS CAR ?");
                m_platformView.SetAddDescTxt("ADD TO GARAGE");
            }
            // Scrapping is offered in both layouts, so its price is refreshed either way.
            UpdateScrapPrice();
        }

        /// <summary>
        /// Takes the target sku from the first change of the current gacha gift, looks up that car
        /// and shows the selling price for its tier, formatted with group separators (12500 shows
        /// as 12,500 in an English culture). If any lookup returns null, the price text is left as
        /// it was.
        /// </summary>
        private void UpdateScrapPrice()
        {
            ELNONEX.HTTPRequests.Gacha.GachaData tempData = ELNONEX.Utils.Services.Get<GarageService>().CurrentGachaData;
            if (tempData != null && tempData.gift != null && tempData.gift.changes[0] != null)
            {
                SingleCarDataRoot carRoot = ELNONEX.Utils.Services.Get<GarageService>().GetCarInfoBySku(tempData.gift.changes[0].target);
                if (carRoot != null)
                {
                    m_scripPrice = ELNONEX.Utils.Services.Get<GarageService>().GetCarSellingPrice(carRoot.data.tier);
                    m_platformView.SetScrapPriceTxt(m_scripPrice.ToString("N0"));
                }
            }
        }

        /// <summary>
        /// Shows the slot price and the matching currency icon, and records the currency for the
        /// purchase. An unrecognised currency hides the expand option, so no purchase can start
        /// with an unset type.
        /// </summary>
        private void UpdateExpandPriceInfo(GarageSlotCost tempSlotCostData)
        {
            if (tempSlotCostData == null)
                return;

            m_platformView.SetPriceTxt(tempSlotCostData.price.ToString("N0"));
            if (tempSlotCostData.currency == "hard_currency")
            {
                m_platformView.VisibleCoinImg(false);
                m_platformView.VisibleCashImg(true);
                m_purchaseType = "hard_currency";
            }
            else if (tempSlotCostData.currency == "soft_currency")
            {
                m_platformView.VisibleCoinImg(true);
                m_platformView.VisibleCashImg(false);
                m_purchaseType = "soft_currency";
            }
            else
            {
                m_platformView.VisibleExpandGarage(false);
            }
        }
        
        /**
         * Cliked Expand garage
         */
        public void OnExpandGarage()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_GARAGE_EXPAND, false, false, 0f, 0.5f, 1f);
            // Returns at once when the check reports that the not-enough-currency dialog is
            // needed; no purchase request is sent.
            if (PopupManager.Instance.NeedToShowNotEnoughCurrencyDialog(m_slotCostData.price, m_purchaseType))
            {
                return;
            }

            // Input stays locked while the purchase request runs; both the success and the failure
            // callback unlock it.
            Services.Get<EventManager>().SendEvent(EGameEvents.LOBBY_LOCKED_USER_INPUT, true);
            PurchaseCarSlots.Send(m_purchaseType, OnPurchasedSlot, OnFailedToGetSlot);
        }

        private void OnFailedToGetSlot()
        {
            // On failure the vehicle-shown event is still sent before input is unlocked; the car
            // is not added.
            Services.Get<EventManager>().SendEvent(EGameEvents.LOBBY_VEHILCE_SHOWN);
            Services.Get<EventManager>().SendEvent(EGameEvents.LOBBY_LOCKED_USER_INPUT, false);
        }

        private void OnPurchasedSlot(PurchaseCarSlotData data)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.LOBBY_LOCKED_USER_INPUT, false);
            LocalPlayerCtrl player = Services.Get<PlayerManager>().GetLocalPlayer(false);

            // The reply carries the charged cost and currency; the local gold or coin balance is
            // lowered by that cost, and any other currency is only logged.
            if (data != null)
            {
                if ("hard_currency" == data.currency)
                {
                    player.AddGold(-data.cost, "purchase", string.Empty, true);
                }
                else if ("soft_currency" == data.currency)
                {
                    player.AddCoin(-data.cost, "purchase", string.Empty, true);
                }
                else
                {
                    RiDebug.LogError(string.Format("Unknown currency: {0}", data.currency));
                }
            }
            // The local slot count rises even when no reply data came back, and the car is then
            // added into the new slot.
            if(player != null)
                player.GetProfile().data.garage_slots++;
            AddCar();
        }

        /// <summary>
        /// Plays the win sound and claims the gacha car. Reached from the direct-add path, after a
        /// slot purchase, or from outside.
        /// </summary>
        public void AddCar()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_GACHA_WIN_CAR, false, false, 0f, 0.5f, 1f);
            ProcessClaimedGift();
        }

        private void ProcessClaimedGift()
        {
            GarageService gs = Services.Get<GarageService>();
            // The claimed copy is taken to be the owned instance with the highest unit id; for
            // example, ids 3, 9 and 5 give 9. With no owner data the id stays 0.
            SingleCarDataRoot tempData = gs.GetCarInfoById(gs.GachaCarId);
            int claimedCarUnitID = 0;
            if (tempData.owner_data != null)
            {
                for (int i = 0; i < tempData.owner_data.Length; i++)
                {
                    if (tempData.owner_data[i].unitId > claimedCarUnitID)
                    {
                        claimedCarUnitID = tempData.owner_data[i].unitId;
                    }
                }
            }
           
            // In the first-time flow the new car is selected and the flow advances. Otherwise it
            // is selected only when the player has no selected car, shown by unit id 0.
            if(FtueStatus.ShouldStart() == true)
            { 
                Services.Get<MainGameDataManager>().SetSelectedCarUnitId(claimedCarUnitID);
                FtueStatus.IncrementProgress(true);
            }
            else if (Services.Get<PlayerManager>().GetLocalPlayer(false).GetSelectedCarUnitId() == 0)
            {
                Services.Get<MainGameDataManager>().SetSelectedCarUnitId(claimedCarUnitID);
            }

            MainGameDataManager.SelectedCarData scd = new MainGameDataManager.SelectedCarData();
            scd.SelectedCarUnitId = claimedCarUnitID;
            scd.SelectedCarId = gs.GachaCarId;

            // The platform preview and selection events run 0.1 seconds later through the timer,
            // with the car id, unit id and car data captured by the closure. ShowGarageUI below
            // therefore runs before them.
            Services.Get<TimerManager>().Schedule(0.1f, (timer) => 
            {
                Services.Get<GarageService>().CurrentPreviewCarId = gs.GachaCarId;
                Services.Get<GarageService>().CurrentPreviewCarUnitId = claimedCarUnitID;
                Services.Get<EventManager>().SendEvent(EGameEvents.LOBBY_SHOW_VEHICLE_PLATFORM, tempData.GetCarModelType().ToString());
                Services.Get<EventManager>().SendEvent(EGameEvents.LOBBY_SELECT_CAR_UPDATE, scd);
                Services.Get<EventManager>().SendEvent(EGameEvents.LOBBY_SHOW_VEHICLE_PLATFORM_ANIM);
            });

            ShowGarageUI();
        }        

        /// <summary>
        /// Locks input and subscribes to the discard-gift event. Unlocking and the return to the
        /// garage happen in OnGotDiscardGift, while this method only works out the scrap price,
        /// shows it and reports it.
        /// </summary>
        public void ScrapCar()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_GACHA_WIN_COIN, false, false, 0f, 0.5f, 1f);
            Services.Get<EventManager>().SendEvent(EGameEvents.LOBBY_LOCKED_USER_INPUT, true);
            if (eventListener != null)
            {
                eventListener.ListenForEvent(EGameEvents.LOBBY_GOT_DISCARD_GIFT, OnGotDiscardGift);
            }
            ELNONEX.HTTPRequests.Gacha.GachaData tempData = Services.Get<GarageService>().CurrentGachaData;
            if (tempData != null && tempData.gift != null && tempData.gift.changes[0] != null)
            {
                SingleCarDataRoot carRoot = Services.Get<GarageService>().GetCarInfoBySku(tempData.gift.changes[0].target);
                if (carRoot != null)
                {
                    m_scripPrice = ELNONEX.Utils.Services.Get<GarageService>().GetCarSellingPrice(carRoot.data.tier);
                    m_platformView.SetScrapPriceTxt(m_scripPrice.ToString("N0"));
                    // Reports the coins earned from selling to the analytics service under the
                    // "sell_car" source.
                    ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>().SendCoinPlayerGot("sell_car", m_scripPrice);
                }
            }
        }

        /// <summary>
        /// Unlocks input and drops the subscription, so the handler runs once for each ScrapCar
        /// call. Only a true boolean result returns to the garage and hides the platform, passing
        /// along the player's currently selected car.
        /// </summary>
        private EventResult OnGotDiscardGift(object evtResult)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.LOBBY_LOCKED_USER_INPUT, false);

            if (eventListener != null)
            {
                eventListener.StopListeningForEvent(EGameEvents.LOBBY_GOT_DISCARD_GIFT);
            }
            if (evtResult is bool && ((bool)evtResult) == true)
            {
                ShowGarageUI();
                MainGameDataManager.SelectedCarData scd = new MainGameDataManager.SelectedCarData();
                scd.SelectedCarUnitId = Services.Get<PlayerManager>().GetLocalPlayer(false).GetSelectedCarUnitId();
                scd.SelectedCarId = Services.Get<PlayerManager>().GetLocalPlayer(false).GetSelectedCarId();
                Services.Get<EventManager>().SendEvent(EGameEvents.LOBBY_HIDE_VEHICLE_PLATFORM, scd);
            }
            return null;
        }

        private EventResult OnPracticeModeComplete(object data)
        {
            m_isFtueCompleted = true;

            return null;
        }

        /// <summary>
        /// Always announces that the vehicle has been shown. In the first-time flow, or after a
        /// practice completion, the event system is turned off. A pending practice completion takes
        /// priority: it is cleared and starts the garage rotation; otherwise the tour button is
        /// activated.
        /// </summary>
        private void ShowGarageUI()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.LOBBY_VEHILCE_SHOWN);

            if (FtueStatus.ShouldStart() || m_isFtueCompleted)
            {
                MainUiManager.Instance.DeactiveEventSystem();
                
                if (m_isFtueCompleted)
                {
                    m_isFtueCompleted = false;
                    Services.Get<EventManager>().SendEvent(EGameEvents.LOBBY_GARAGE_START_ROTATION);
                }
                else
                {
                    Services.Get<EventManager>().SendEvent(EGameEvents.STORE_SET_TOUR_BUTTON_ACTIVATED);
                }
            }
        }
	}

}
