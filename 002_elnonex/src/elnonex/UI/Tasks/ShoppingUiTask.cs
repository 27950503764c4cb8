/*
 * Runs the shop screen as a state-management task. It listens for UI and network events, switches
 * between the Exchange, Purchase, Gacha and DailyDeal product types, and fills the ShoppingView
 * with product tiles, chest views and daily-deal slots. Exchange and Purchase tiles are rebuilt
 * from IAP settings merged with server data; the data travels through UpdateScreen,
 * GetEconomyData, the IAP settings callback, GetIapData and OnGotIapDataComplete before SetStore
 * lays the tiles out. A product click stores its setting in m_productSetting, and the confirm
 * callbacks read it later to send an exchange or start a store purchase. Daily-deal slot skus and
 * sold-out flags are kept in PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ELNONEX.RB.Data;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;
using ELNONEX.UI.Views;
using ELNONEX.Event;
using ELNONEX.SDK;
using ELNONEX.Service;
using ELNONEX.Chest;

namespace ELNONEX.UI.Tasks
{
    /// <summary>
    /// Task that owns one ShoppingView for its whole lifetime. All of its behaviour is driven by
    /// the event handlers registered in the constructor, and Pause and Resume gate tab switching
    /// through Visible.
    /// </summary>
    public class ShoppingUiTask : ELNONEX.StateManagement.Task
    {
        /** UI prefab path */
        public const string UI_PREFAB_PATH = "converted/ShoppingUi.prefab";

        /** Shopping view */
        private ELNONEX.UI.Views.ShoppingView m_shoppingView;

        /// <summary>
        /// Product tiles created by CreateProducts. ClearGridChilds destroys their game objects and
        /// empties this list before every rebuild, so tiles from an earlier tab never pile up.
        /// </summary>
        private List<ShoppingProductView> m_shoppingProductViews = new List<ShoppingProductView>();

        /** Iap type */
        private IAPSettings.EProductType m_type;
        /// <summary>
        /// Fetched from IAPManager in UpdateScreen. CreateProducts and OnProductClicked read it, so
        /// they need UpdateScreen to have run at least once beforehand.
        /// </summary>
        private IAPSettings m_iapSettings;

        /** Cached product setting */
        private IAPSettings.Setting m_productSetting;

        /** Server side data */
        private IapDataRoot m_serverData;
        /// <summary>
        /// Amount reported by the last exchange response. GetCurrencyExchangeComplete sets it, and
        /// OnGotProfile shows it in the result dialog.
        /// </summary>
        private int m_currentPurchaseAmount;
        
        /** Default product type to open */
        private IAPSettings.EProductType m_defaultType = IAPSettings.EProductType.Exchange;

        /// <summary>
        /// Number of daily-deal offer slots. Slots are numbered from 1 to 9, not from 0, in both
        /// the view dictionary and the PlayerPrefs keys.
        /// </summary>
        private const int m_slotAmount = 9;

		/// <summary>
		/// Localization id used as the item name in the bought dialog when the offer item has no
		/// display name.
		/// </summary>
		private int m_defaultDisplayItemNameId = 1535;
		
        /// <summary>
        /// Slot index of the offer item being bought. OnDailyOfferItemBuyClick sets it, and
        /// OnBoughtInventory uses it to mark that slot sold out.
        /// </summary>
        private int m_currentBuyOfferItemSlotIndex;
        /// <summary>
        /// Sku of the offer confirmed in BuyOfferItem. OnBoughtInventory passes it to the garage
        /// service and then clears it.
        /// </summary>
        private string m_currentBuyOfferItemSku;
		/// <summary>
		/// Set only after the player confirms an offer purchase. OnBoughtInventory acts only while
		/// this is non-empty, so it ignores inventory purchases that did not come from this screen.
		/// </summary>
		private string m_currentBuyOfferItemName;
        /// <summary>
        /// PlayerPrefs key prefix. The slot number is appended to it, so slot 4 is stored under
        /// "DAILYDEAL_OFFERITEM_SLOT_4" and holds the sku shown there.
        /// </summary>
        private const string DAILYDEAL_OFFERITEM_SLOT_INDEX = "DAILYDEAL_OFFERITEM_SLOT_";
        /// <summary>
        /// PlayerPrefs key prefix for each slot's sold-out flag. The value is 1 when the slot was
        /// bought and 0 after the slot is reassigned.
        /// </summary>
        private const string DAILYDEAL_OFFERITEM_SOLDOUT_SLOT_INDEX_  = "DAILYDEAL_OFFERITEM_SOLDOUT_SLOT_";
		
        /// <summary>
        /// One chest view per chest available to buy, keyed from 0. It stays null until the first
        /// Show(true) builds it.
        /// </summary>
        private Dictionary<int, ShopChestItemView> m_gachaViews;
        /// <summary>
        /// Daily-deal slot views keyed 1 to m_slotAmount. It is created lazily in Show, and
        /// UpdateDailyDealPage indexes it directly, so it must exist before that method runs.
        /// </summary>
        private Dictionary<int, DailyDealOfferItemView> m_dailyDealOffetItemViews;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ShoppingUiTask()
        {
            /* Get all needed views */
            m_shoppingView = MainUiManager.Instance.GetView<ELNONEX.UI.Views.ShoppingView>(UI_PREFAB_PATH);
            // The view is fetched and preloaded here, before any handler below can run and touch
            // it.
            m_shoppingView.Preload(null);

            /* Specify what events to listen for */
            this.ListenForEvent(EGameEvents.Network_Purchase, this.GetCurrencyExchangeComplete);
            // The soft-to-hard exchange and the plain purchase responses share one handler, which
            // later waits for a profile refresh before showing the result.
            this.ListenForEvent(EGameEvents.Network_Soft2HardCurrency, this.GetCurrencyExchangeComplete);
            // The success and failure of the IAP data request both end the loading screen that
            // UpdateScreen started.
            this.ListenForEvent(EGameEvents.Network_GotIapData, this.OnGotIapDataComplete);
            this.ListenForEvent(EGameEvents.Network_GotIapDataFailed, this.OnGotIapDataFailed);
            this.ListenForEvent(EGameEvents.Network_PurchaseFulfilled, this.OnPurchaseFulfilled);

            // Pressing OK after a purchase re-runs SetProductType for the current tab, which
            // reloads its data.
            this.ListenForEvent(EGameEvents.UI_Shopping_PurchaseOkPressed, OnPurchaseOKBtnClick);
            this.ListenForEvent(EGameEvents.UI_Shopping_BackButtonPressed, CloseView);
            
            this.ListenForEvent(EGameEvents.UI_Shopping_CoinTabPressed, this.OnClickCoinTab);
            this.ListenForEvent(EGameEvents.UI_Shopping_BillTabPressed, this.OnClickBillTab);
            this.ListenForEvent(EGameEvents.UI_Shopping_CratesTabPressed, this.OnClickCratesTab);
            this.ListenForEvent(EGameEvents.UI_Shopping_ProductItemClick, this.OnProductClicked);
            this.ListenForEvent(EGameEvents.UI_Shopping_InviteCodeItemClick, this.OnShareCodeClicked);
            // The Facebook login tile and the chest info button are both wired here. Two
            // registrations share this line.
            this.ListenForEvent(EGameEvents.UI_Shopping_FBLoginItemClick, this.OnFBLoginClicked);            this.ListenForEvent(EGameEvents.UI_Shopping_ChestItemInfoClick, this.OnChestInfoButtonClicked);
            this.ListenForEvent(EGameEvents.UI_Shopping_ChestItemInfoCloseClick, this.OnChestInfoCloseButtonClicked);
            /* Specifie for another user case */
            this.ListenForEvent(EGameEvents.Lobby_SetDefaultStoreType, this.OnSetCurrencyDefaultType, true, 99);
            // Gacha buy clicks carry the chest sku as a string, which OnGachaBuyClick casts
            // directly.
            this.ListenForEvent(EGameEvents.UI_Garage_GachaBuyClick, this.OnGachaBuyClick);
            ListenForEvent(EGameEvents.FB_Update_Profile_Image, this.OnFacebookUpdateProfileImage);
            // A successful social link rebuilds the current tab, so the Facebook login tile can
            // disappear.
            this.ListenForEvent(EGameEvents.Network_SocialLinkSuccess, this.OnUpadtePanel);

            // Daily Deal Events
            this.ListenForEvent(EGameEvents.UI_Shopping_DailyDealsTabPressed, this.OnClickDailyDealTab);
            this.ListenForEvent(EGameEvents.UI_Shopping_DailyOfferItemBuyClick, OnDailyOfferItemBuyClick);
            this.ListenForEvent(EGameEvents.UI_Shopping_DailyPromoItemBuyClick, OnDailyPromoItemBuyClick);
            this.ListenForEvent(EGameEvents.UI_Shopping_RefreshOfferItemClick, OnRefreshItemClick);
            this.ListenForEvent(EGameEvents.UI_Shopping_DailyPromoItemInfoClick, OnPromoItemInfoClick);
            this.ListenForEvent(EGameEvents.UI_Shopping_DailyOfferItemInfoClick, OnOfferItemInfoClick);
            // Fires after any inventory purchase. OnBoughtInventory uses m_currentBuyOfferItemName
            // to tell whether the purchase was a daily-deal offer confirmed here.
            this.ListenForEvent(EGameEvents.Network_BoughtInventory, OnBoughtInventory);
        }

        /// <summary>
        /// Clean up the task and release the handle to all assets.
        /// </summary>
        public override void Destroy()
        {
            // Base cleanup runs first, then the view releases its assets. The null check guards
            // the case where the view was never obtained.
            base.Destroy();

            if (null != this.m_shoppingView)
            {
                this.m_shoppingView.Destroy();
            }
        }
        
        /// <summary>
        /// Pause this game object.
        /// </summary>
        public override void Pause()
        {
            // Hiding the task also makes OnSetCurrencyDefaultType only record the default tab
            // instead of switching to it.
            Visible = false;
        }

        /// <summary>
        /// Resume this game object.
        /// </summary>
        public override void Resume()
        {
            // Becoming visible again does not rebuild the current tab; the next tab event or Show
            // does that.
            Visible = true;
        }
        
        /// <summary>
        /// Shows or hide diffrent elements.
        /// </summary>
        /// <param name="show">Whether or not to show.</param>
        public override void Show(bool show)
		{
		    if (show)
            {
                // Chest views and daily-deal slots are built only on the first show, and later
                // shows reuse them.
                if (m_gachaViews == null)
                {
                    CreateGachaItemView();
                }

                if (m_dailyDealOffetItemViews == null)
                {
                    CreateDailyDealOfferItemView();
                }

                /* Tell view to show with transition */
                m_shoppingView.TransitionIn(null);
                
                // Applies the remembered default tab. OnSetCurrencyDefaultType switches the page
                // only if Visible is already true at this point.
                OnSetCurrencyDefaultType(m_defaultType);

                MainUiManager.Instance.ShowMainBg(true);
                Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_ShowTopbarOnly, true);
                // Tells the lobby which page is open and hides the bottom bar, leaving only the
                // top bar over the shop.
                Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_OpenPage, ELNONEX.UI.Views.LobbyView.SEL_ITEM.SHOPPING_INDEX);

                Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_ShowBottombar, false);
            }
            else
            {
                // Hiding only transitions the view out. Tiles and cached views stay in place for
                // the next show.
                m_shoppingView.TransitionOut(null);
            }
		}

        /// <summary>
        /// Update this task.
        /// </summary>
        /// <param name="deltaTime">Delta time.</param>
        public override void Update(float deltaTime)
        {
        }

        private void ClearGridChilds()
        {
            // The view clears its own grid first. The tracked tiles are then destroyed one by one;
            // Unity destroys them at the end of the frame.
            m_shoppingView.ClearGridChilds();
            for(int i = 0; i< m_shoppingProductViews.Count; i++)
            {
                UnityEngine.Object.Destroy(m_shoppingProductViews[i].gameObject);
            }
            m_shoppingProductViews.Clear();
	    }

        /// <summary>
        /// Central tab switch used by every tab handler and refresh path. Gacha and DailyDeal pages
        /// are built from local views with no server round trip. Every other type goes through
        /// UpdateScreen, whose response later calls SetStore for m_type. m_type is stored first
        /// because that asynchronous path reads it.
        /// </summary>
        public void SetProductType(IAPSettings.EProductType type)
        {
            m_type = type;
            if (m_type == IAPSettings.EProductType.Gacha)
            {
                // The grid tiles of the previous tab are removed, so the gacha page does not show
                // them underneath.
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_Garage_ShowGarageGachaIcon, null);
                ClearGridChilds();
                m_shoppingView.ShowDailyDealPage(false);
                OpenGachaPage();
            }
            else if (m_type == IAPSettings.EProductType.DailyDeal)
            {
                ClearGridChilds();
                m_shoppingView.ShowGachaPage(false);
                OpenDailyDealPage();
            }
            else
            {
                // For Exchange and Purchase the tiles appear only after the IAP data arrives,
                // while the gacha and daily-deal pages are hidden at once.
                UpdateScreen();
                m_shoppingView.ShowGachaPage(false);
                m_shoppingView.ShowDailyDealPage(false);
            }
        }

        /// <summary>
        /// Starts the data load for the Exchange and Purchase tabs. The loading screen is shown,
        /// OnIapSettingsLoadingFinished is registered as the settings callback, and the economy
        /// data request is sent. OnGotIapDataComplete or OnGotIapDataFailed hides the loading
        /// screen again.
        /// </summary>
        public void UpdateScreen()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowLoadingScreen, true);	    
            m_iapSettings = Services.Get<IAPManager>().IAPSettings;

            m_iapSettings.SetIAPSettingsCallBack(OnIapSettingsLoadingFinished);
            GetEconomyData.Send();
        }

        private void OnIapSettingsLoadingFinished()
        {
            // Second step of the load chain. It requests the IAP data whose response event reaches
            // OnGotIapDataComplete.
            GetIapData.Send();
        }

        private void SetStore(IAPSettings.EProductType p_type)
        {
            // Rebuilds the grid from scratch. Old tiles are destroyed before new ones are created
            // for the given type.
            ClearGridChilds();
            CreateProducts(p_type);
        }

        /// <summary>
        /// Creates one tile for each IAP setting whose productEnumType matches the requested type.
        /// Settings are visited in index order, so tiles follow the settings order. On the Purchase
        /// tab it also toggles the Facebook login and invite tiles.
        /// </summary>
        private void CreateProducts(IAPSettings.EProductType _productType)
        {
            int productCount = 0;
            // Get latest purchase
            PurchaseLog _purchaseLog = Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.economy_purchase_log;

            if (_productType == IAPSettings.EProductType.Purchase)
            {
                AchievementListRequest.AchievementListDataRoot _achievementListData = Services.Get<PlayerManager>().GetLocalPlayer().GetAchievementListData();
                AchievementListRequest.AchievementData _fbData = _achievementListData.GetData("facebook_incentive");
                // The Facebook bonus tile shows only when the Facebook manager exists, the player
                // is not logged in, and the "facebook_incentive" achievement exists with no unlock
                // time. Any other case hides it.
                if (ServiceLocator<FaceBookManager>.Instance != null && !ServiceLocator<FaceBookManager>.Instance.IsLogInSuccess &&
                    _fbData != null && string.IsNullOrEmpty(_fbData.unlockedTime))
                {
                    m_shoppingView.ShowFBLoginObj(true);
                    m_shoppingView.SetFBLoginBonus(ServiceLocator<FaceBookManager>.Instance.LoginFBBonus.ToString());
                }
                else
                {
                    m_shoppingView.ShowFBLoginObj(false);
                }
                // The invite-code tile is always shown on the Purchase tab. This method does not
                // change it on other tabs.
                m_shoppingView.ShowInviteCodeObj(true);
            }

            ShoppingProductView newView = null;
            for (int i = 0; i < m_iapSettings.GetCount(); i++)
            {
                IAPSettings.Setting currentIapSetting = m_iapSettings.GetSettingAtIdx(i);

                if (currentIapSetting.productEnumType == _productType)
                {
                    // Purchase settings with cost type None are hidden entirely when the daily
                    // exchange limit is zero or less.
                    if (currentIapSetting.costEnumType == IAPSettings.EItemType.None && currentIapSetting.productEnumType == IAPSettings.EProductType.Purchase &&
                        m_iapSettings.GetMaxExchangeAmountInOneDay() <= 0)
                    {
                        continue;
                    }

                    // They are also hidden once today's purchase log reaches the daily limit. For
                    // example, with a limit of 100 and a logged hard_currency value of 100 for
                    // today, the tile is skipped; at 99 it is shown. A null log, or a log with
                    // missing purchases, never hides the tile.
                    if (currentIapSetting.costEnumType == IAPSettings.EItemType.None && currentIapSetting.productEnumType == IAPSettings.EProductType.Purchase && 
                        _purchaseLog != null && _purchaseLog.hasPurchasedToday() && _purchaseLog.purchases != null && _purchaseLog.purchases.soft_currency != null &&
                        _purchaseLog.purchases.soft_currency.hard_currency >= m_iapSettings.GetMaxExchangeAmountInOneDay())
                    {
                        continue;
                    }
					
                    // Each tile is activated explicitly after the view creates it, and it is
                    // tracked so the next ClearGridChilds destroys it.
                    newView = m_shoppingView.CreateProductObj();
                    newView.gameObject.SetActive(true);

                    SetupProdouct(newView, currentIapSetting);
                    m_shoppingProductViews.Add(newView);
                    productCount++;
                }
            }

            // Hack for 2 lines
            if (_productType == IAPSettings.EProductType.Purchase)
            {
                // productCount is only counted here and is not read again in this method.
                productCount++;
            }
        }

        /// <summary>
        /// Starts a Facebook login when a FaceBookManager instance exists, and returns without
        /// doing anything when there is none.
        /// </summary>
        public void OnFbBtnClick()
        {
            if (ServiceLocator<FaceBookManager>.Instance == null)
            {
                return;
            }
            ServiceLocator<FaceBookManager>.Instance.LoginFb();
        }

        /// <summary>
        /// Handles an Exchange tile click and reads m_productSetting, so OnProductClicked must set
        /// it first. It returns early when the setting is null or when
        /// NeedToShowNotEnoughCurrencyDialog reports too little hard currency for the price.
        /// Otherwise it asks for confirmation, and only confirming sends Purchase with HardToSoft
        /// for the setting's amount.
        /// </summary>
        private void ExchangeConfirmCoinsOKCb()
        {
            if (this == null)
            {
                return;
            }

            if(m_productSetting == null)
            {
                return;
            }

            // The price is cast to int for the currency check, so any fractional part is dropped.
            if (PopupManager.Instance.NeedToShowNotEnoughCurrencyDialog((int)m_productSetting.price, "hard_currency"))
            {
                return;
            }
			
            Services.Get<CountlyService>().SendStoreSelectCoinItem(
                    m_productSetting.amount);
            PopupManager.Instance.LoadDialoguePopup((p_popup) => {
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize(1126));
                p_popup.SetBodyText(LocalizationManager.LocalizeFormat(1225,
                    new object[] {
                            string.Format("{0} {1}", m_productSetting.amount,
                            LocalizationManager.Localize(332)),
                            string.Format("{0} {1}", m_productSetting.price,
                            LocalizationManager.Localize(427))}));
                p_popup.SetButtonCount(2);
                p_popup.SetButtonColor(
                    DialoguePopup.ButtonType.Left,
                    DefaultImageColor.ColorType.Red);
                // The right button is the confirm action. The left button is coloured red and has
                // no callback set here.
                p_popup.SetRightButtonCallback(() => {
                    Services.Get<CountlyService>().SendStoreConfirmCoinItem(
                        m_productSetting.amount);
                    Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowLoadingScreen, true);
                    // The response arrives through the Network_Purchase or
                    // Network_Soft2HardCurrency handler, which hides the loading screen.
                    Purchase.Send(m_productSetting.amount,
                            Purchase.Type.HardToSoft);
                });
            });
        }
        
        /// <summary>
        /// Confirm step for Purchase tiles whose cost type is None. The soft currency check runs
        /// only for that combination. The request then shows the loading screen and sends Purchase
        /// with SoftToHard for m_productSetting's amount.
        /// </summary>
        private void PurchaseConfirmCoinsOKCb()
        {
            if (this == null)
            {
                return;
            }

            if(m_productSetting == null)
            {
                return;
            }

            if (m_productSetting.costEnumType == IAPSettings.EItemType.None &&
                m_productSetting.productEnumType ==
                    IAPSettings.EProductType.Purchase &&
                PopupManager.Instance.NeedToShowNotEnoughCurrencyDialog(
                    (int)m_productSetting.price, "soft_currency"))
            {
                return;
            }

            Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowLoadingScreen, true);
            Purchase.Send(m_productSetting.amount,
                Purchase.Type.SoftToHard);
        }

        /// <summary>
        /// Confirm step for Purchase tiles with a cost type other than None. It hands the setting's
        /// productId to the IAP purchase flow through IAP_PurchaseStart, and OnPurchaseFulfilled
        /// handles the result.
        /// </summary>
        private void PurchaseConfirmBillsOKCb()
        {
            if (this == null)
            {
                return;
            }

            if(m_productSetting == null)
            {
                return;
            }

            Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowLoadingScreen, true);
            Services.Get<EventManager>().SendEvent(EGameEvents.IAP_PurchaseStart, m_productSetting.productId);
        }

		/// <summary>
		/// Fills one tile. The setting id is the value the tile's buy button sends back, and
		/// OnProductClicked uses it to look up the setting again.
		/// </summary>
		private void SetupProdouct(ShoppingProductView view, IAPSettings.Setting setting)
		{
            view.SetBuyButtonActionData(setting.id);
            view.SetName(setting.id.ToString());
			view.SetBackground(setting);
            SetAmountText(view, setting);
            SetBottomIconWithText(view, setting);
		}
		
		private void SetAmountText(ShoppingProductView view, IAPSettings.Setting setting)
		{
			// Only Exchange and Purchase tiles get an amount text, formatted with group
			// separators; for example, 12000 becomes "12,000" in an en-US culture. Other types
			// leave it unset.
			switch (setting.productEnumType)
			{
				case IAPSettings.EProductType.Exchange:
				case IAPSettings.EProductType.Purchase:
				{
					view.SetAmountText(setting.amount.ToString("N0"));
					break;
				}
			}
		}

        /// <summary>
        /// The icon follows the cost type. A Purchase setting with cost type None shows its price
        /// with a "$ " prefix, and every other setting shows the bare price.
        /// </summary>
        private void SetBottomIconWithText(ShoppingProductView view, IAPSettings.Setting setting)
        {
        	view.SetBottomIconSprite(setting.costEnumType);

            if (setting.productEnumType == IAPSettings.EProductType.Purchase &&
                setting.costEnumType == IAPSettings.EItemType.None)
            {
                view.SetBottomIconText(string.Format("$ {0}", setting.price));
            }
            else
            {
                view.SetBottomIconText(setting.price.ToString());
            }
        }
        private void OpenGachaPage()
        {
            m_shoppingView.ShowGachaPage(true);
        }

        /// <summary>
        /// Builds one chest view for each chest the ChestService lists as available to buy, keyed 0
        /// to n-1. The grid width is sized to that count, and the page is hidden until the Gacha
        /// tab opens it.
        /// </summary>
        private void CreateGachaItemView()
        {
            ShopChestItemView newView = null;
            m_gachaViews = new Dictionary<int, ShopChestItemView>();

            ChestInventoryData[] tempChests = Services.Get<ChestService>().GetAvailableToBuyChests();
            for (int i = 0; i < tempChests.Length; i++)
            {
                newView = m_shoppingView.CreateGachaItemView();
                newView.gameObject.SetActive(true);

                m_shoppingView.SetToGachaItemParent(newView.transform);
                InitialChestItem(newView, tempChests[i].sku);
                m_gachaViews.Add(i, newView);
            }
            
            m_shoppingView.SetChestItemGridWidth(tempChests.Length);
            m_shoppingView.ShowGachaPage(false);
        }

        /// <summary>
        /// Copies a chest's name, rarity colour, image, soft currency and card amounts, and
        /// hard-currency cost from ChestService into the view.
        /// </summary>
        private void InitialChestItem(
            ShopChestItemView view, string sku)
        {
            ChestService tempChestService = Services.Get<ChestService>();

            view.SetChestSku(sku);

            //Set Chest items
            view.SetChestNameText(
                tempChestService.GetChestName(sku));
            view.SetChestNameColor(
                tempChestService.GetChestRarityColor(sku));
            view.SetChestImage(
                tempChestService.GetChestImageName(sku));
            view.SetSoftCurrencyAmountText(
                tempChestService.GetChestSoftCurrencyAmount(sku).ToString());
            view.SetCardAmountText(
                tempChestService.GetChestCardAmount(sku).ToString());

            // The "chest_ftue" sku hides the minimum-contents panel. Every other sku gets its
            // quality image, colour and text filled in.
            if (sku == "chest_ftue")
            {
                view.SetCaontainAtLeastPanelActive(false);
            }
            else
            {
                view.SetCaontainAtLeastPanelActive(true);
                view.SetContainAtLeastCardImage(
                    tempChestService.GetChestCardQualityImageName(
                        sku));
                view.SetContainAtLeastAmountColor(
                    tempChestService.GetChestCardQualityColor(
                        sku));
                view.SetContainAtLeastAmountText(
                    tempChestService.GetContainAtLeastString(sku));
            }

            view.SetCostCurrencyText(
                tempChestService.GetPuchaseChestCost(
                    sku, "hard_currency").ToString());
        }
        
        /// <summary>
        /// Event data must be the chest sku string. A value of any other type fails the cast.
        /// </summary>
        private EventResult OnGachaBuyClick(object eventData)
        {
            string sku = (string)eventData;
            this.BuyGacha(sku);
            return null;
        }

        /// <summary>
        /// Buys a chest with hard currency. It stops when NeedToShowNotEnoughCurrencyDialog returns
        /// true for the price. Otherwise it shows a confirmation with the price, and only the right
        /// button acts.
        /// </summary>
        private void BuyGacha(string sku)
        {
            ChestService tempChestService = Services.Get<ChestService>();
            int price = tempChestService.GetPuchaseChestCost(sku, "hard_currency");

            if (PopupManager.Instance.NeedToShowNotEnoughCurrencyDialog(
                price, "hard_currency"))
            {
                return;
            }

            PopupManager.Instance.LoadDialoguePopup(
                (p_popup) => {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(
                        LocalizationManager.Localize(143));
                    p_popup.SetBodyText(
                        LocalizationManager.LocalizeFormat(
                            1229,
                            new object[] {price}));
                    p_popup.SetButtonCount(2);

                    p_popup.SetRightButtonCallback(
                        () => {
                        // On confirm, the price is taken off the local player's gold before the
                        // loading screen is shown and the Gacha request is sent with the sku.
                        Services.Get<PlayerManager>().GetLocalPlayer().AddGold(-price, "gacha", "0", true);
                        Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowLoadingScreen, true);
                        Gacha.Send(sku);
                    });
            });
        }

        /// <summary>
        /// Opens the chest info panel and fills it for the sku in the event. A null event is
        /// ignored and leaves the panel closed.
        /// </summary>
        private EventResult OnChestInfoButtonClicked(object eventData)
        {
            //null check
            if (eventData == null)
            {
                return null;
            }
            
            //get the sku in data
            string sku = (string)eventData;

            //show the panel and refresh it's information
            m_shoppingView.SetChestItemsInfoPanelActive(true);

            m_shoppingView.InitialChestItemsInfoPanel(
                sku);

            return null;
        }

        private EventResult OnChestInfoCloseButtonClicked(object eventData)
        {
            //hide the panel
            m_shoppingView.SetChestItemsInfoPanelActive(false);
            
            return null;
        }

        /// <summary>
        /// Receives the IAP data response. The loading screen is hidden before any checks, so empty
        /// or non-string data still clears it. A JSON string is parsed, and only a response whose
        /// code is 0 is merged into the IAP settings before the tiles are rebuilt for m_type.
        /// </summary>
        private EventResult OnGotIapDataComplete(object eventData)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowLoadingScreen, false);
            if (eventData == null)
            {
                return null;
            }

            if (!(eventData is string))
            {
                return null;
            }

            IapDataRoot iapData = Tools.Json.FromJson<IapDataRoot>((string)eventData);

            m_serverData = iapData;
            m_serverData.PostProcess();

            if (m_serverData != null && m_serverData.code == 0)
            {
                m_iapSettings.IntegrateServerData(m_serverData.data);
				
				if (m_type == IAPSettings.EProductType.Purchase)
				{
				    // On the Purchase tab, an IAP manager that failed to initialise closes the
				    // current popup, shows the failure reason, and falls back to the Exchange tab.
				    // That fallback starts a new data load.
				    if (!Services.Get<IAPManager>().m_IsInitilized)
				    {
                        PopupManager.Instance.CloseCurrentPopup();

                        PopupManager.Instance.LoadDialoguePopup(
                            (p_popup) => {
                                p_popup.transform.SetAsLastSibling();
                                p_popup.SetTitleText(
                                    LocalizationManager.Localize(110));
                                p_popup.SetBodyText(
                                    Services.Get<IAPManager>().
                                        InitFailureReason.ToString());
                                p_popup.SetRightButtonCallback(
                                    () => {
                                        Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowLoadingScreen, false);
                                });
                            });

                        SetProductType(IAPSettings.EProductType.Exchange);
                    }
				    else
				    {
				        SetStore(m_type);
				    }
				}
				else
				{
				    // All tabs other than Purchase go straight to building tiles from the merged
				    // settings.
				    SetStore(m_type);
				}
			}
            return null;
        }

        /// <summary>
        /// A failed IAP data request only hides the loading screen, and the current tiles stay as
        /// they were.
        /// </summary>
        private EventResult OnGotIapDataFailed(object eventdata)
        {
			Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowLoadingScreen, false);
			return null;
        }

        /// <summary>
        /// Handles two payload shapes. A PurchaseFufilled result shows the gold received, and OK
        /// reloads the current tab. A list of chest gift items closes the current popup and
        /// forwards the list to the lobby's chest gift panel. A null payload or any other type only
        /// hides the loading screen.
        /// </summary>
        private EventResult OnPurchaseFulfilled(object eventdata)
        {
			Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowLoadingScreen, false);
            if (eventdata == null)
            {
                return null;
            }
            if (eventdata is IapFulfillPurchase.PurchaseFufilled)
            {
                IapFulfillPurchase.PurchaseFufilled resultData =
                    (IapFulfillPurchase.PurchaseFufilled)eventdata;

                PopupManager.Instance.LoadDialoguePopup(
                    (p_popup) => {
                        p_popup.transform.SetAsLastSibling();
                        p_popup.SetTitleText(
                            LocalizationManager.Localize(1127));
                        p_popup.SetBodyText(
                            LocalizationManager.LocalizeFormat(1226,
                                new object[] {
                                    string.Format("{0} {1}",
                                        resultData.gold,
                                        LocalizationManager.Localize(427))}));
                        p_popup.SetRightButtonCallback(
                            () => {
                                SetProductType(m_type);
                    });
                });
            }
            else if(eventdata is List<ClaimChestGift.ChestGiftItemData>)
            {
                Services.Get<EventManager>().SendEvent(
                    EGameEvents.UI_CloseCurrentPopup, null);
                Services.Get<EventManager>().SendEvent(
                    EGameEvents.UI_Lobby_ShowChestGiftPanel,
                    eventdata);
            }
			return null;
        }

        /// <summary>
        /// Rebuilds the current tab after a social link, so the Facebook login tile state is
        /// checked again.
        /// </summary>
        private EventResult OnUpadtePanel(object eventdata)
        {
            SetProductType(m_type);
            return null;
        }
        
        /// <summary>
        /// Called for both exchange directions. With null data it rebuilds the tiles at once and
        /// hides the loading screen. Otherwise it stores the purchased amount and requests the
        /// profile, and OnGotProfile finishes the flow. The profile listener is registered before
        /// either branch runs.
        /// </summary>
        private EventResult GetCurrencyExchangeComplete(object eventData)
        {
            this.ListenForEvent(EGameEvents.Network_GotProfile, this.OnGotProfile);
            if (eventData == null)
            {
                this.SetStore(m_type);
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowLoadingScreen, false);
                return null;
            }
            
            // Non-null data must be a BillExchangeCoinDataRoot, and a value of any other type
            // fails the cast.
            BillExchangeCoinDataRoot resultData = (BillExchangeCoinDataRoot)eventData;

            m_currentPurchaseAmount = resultData.data.purchased;
            GetProfile.Send();
            return null;
        }

        /// <summary>
        /// Runs once per exchange because it stops listening for the profile event first. It
        /// rebuilds the tiles and shows the stored amount with a currency label chosen by tab. The
        /// label is empty for any tab other than Purchase or Exchange.
        /// </summary>
        private EventResult OnGotProfile(object eventData)
        {
            this.StopListeningForEvent(EGameEvents.Network_GotProfile);
            this.SetStore(m_type);
            string currencyType = string.Empty;
            if (m_type == IAPSettings.EProductType.Purchase)
            {
                currencyType = LocalizationManager.Localize(427);
            }
            else if (m_type == IAPSettings.EProductType.Exchange)
            {
                currencyType = LocalizationManager.Localize(332);
            }
            PopupManager.Instance.LoadDialoguePopup(
                (p_popup) => {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize(1127));
                    p_popup.SetBodyText(LocalizationManager.LocalizeFormat(1226,
                        new object[] {
                            string.Format("{0} {1}", m_currentPurchaseAmount, currencyType)}));
                    p_popup.SetButtonCount(1);
                    p_popup.SetRightButtonCallback(
                        () => {
                            // OK reloads the current tab through SetProductType, which fetches the
                            // IAP data again for Exchange and Purchase.
                            this.SetProductType(m_type);
                        });
                });
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowLoadingScreen, false);
            return null;
        }
        
        /// <summary>
        /// Each tab handler reports the selection through CountlyService and then switches the
        /// product type. The coin tab maps to Exchange.
        /// </summary>
        private EventResult OnClickCoinTab(object eventData)
        {
            Services.Get<CountlyService>().SendStoreSelectCoin();
            this.SetProductType(IAPSettings.EProductType.Exchange);
            return null;
        }
        
        /// <summary>
        /// The bill tab maps to Purchase.
        /// </summary>
        private EventResult OnClickBillTab(object eventData)
        {
            Services.Get<CountlyService>().SendStoreSelectGold();
            this.SetProductType(IAPSettings.EProductType.Purchase);
            return null;
        }
        
        /// <summary>
        /// The crates tab maps to Gacha.
        /// </summary>
        private EventResult OnClickCratesTab(object eventData)
        {
            Services.Get<CountlyService>().SendStoreSelectCrate();
            this.SetProductType(IAPSettings.EProductType.Gacha);
            return null;
        }
        
        private EventResult OnClickDailyDealTab(object eventData)
        {
            this.SetProductType(IAPSettings.EProductType.DailyDeal);
            return null;
        }

        private EventResult OnPurchaseOKBtnClick(object eventData)
        {
            this.SetProductType(m_type);
            return null;
        }

        /// <summary>
        /// Hides the loading screen in case a request is still pending, then asks the lobby to
        /// return to its home page.
        /// </summary>
        private EventResult CloseView(object eventData)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowLoadingScreen, false);
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_RequestBackToLobbyHomePage, null);
            return null;
        }
        
        /// <summary>
        /// Event data must be an EProductType. It is remembered as the default and mapped to a view
        /// tab index: DailyDeal to 0, Gacha to 1, Purchase to 2 and Exchange to 3. Other types
        /// leave the tab unchanged. The page is switched only while the task is visible.
        /// </summary>
        private EventResult OnSetCurrencyDefaultType(object eventData)
        {
            m_defaultType = (IAPSettings.EProductType)eventData;

            switch (m_defaultType)
            {
            case IAPSettings.EProductType.Gacha:
                m_shoppingView.SetDefaultTab(1);
                break;
            case IAPSettings.EProductType.Purchase:
                m_shoppingView.SetDefaultTab(2);
                break;
            case IAPSettings.EProductType.Exchange:
                m_shoppingView.SetDefaultTab(3);
                break;
            case IAPSettings.EProductType.DailyDeal:
                m_shoppingView.SetDefaultTab(0);
                break;
            }
            if (Visible)
            {
                this.SetProductType(m_defaultType);
            }
            return null;
        }
        

        /// <summary>
        /// Event data is the setting id set by SetupProdouct. The setting is cached in
        /// m_productSetting for the confirm callbacks. Purchase tiles branch on cost type: None
        /// opens the coins popup and anything else opens the store purchase popup. Exchange tiles
        /// go straight to the exchange confirmation, and other types do nothing.
        /// </summary>
        private EventResult OnProductClicked(object eventData)
        {
            int _productID = (int)eventData;
            m_productSetting = m_iapSettings.GetSetting(_productID);
            if (m_productSetting.productEnumType == IAPSettings.EProductType.Purchase)
            {
                if (m_productSetting.costEnumType == IAPSettings.EItemType.None)
                {
                    OpenPurchaseCoinsPopup(m_productSetting);
                }
                else
                {
                    OpenPurchaseGoldPopup(m_productSetting);
                }
            }
            else if(m_productSetting.productEnumType == IAPSettings.EProductType.Exchange)
            {
                ExchangeConfirmCoinsOKCb();
            }
            return null;
        }
        
        /// <summary>
        /// Confirmation for a store purchase. It shows the amount and the price with a "$" prefix,
        /// and confirming reports the choice and calls PurchaseConfirmBillsOKCb.
        /// </summary>
        private void OpenPurchaseGoldPopup(IAPSettings.Setting productSetting)
        {
            Services.Get<CountlyService>().SendStoreSelectGoldItem(
                productSetting.amount);
            PopupManager.Instance.LoadDialoguePopup(
                (p_popup) => {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize(1126));
                    p_popup.SetBodyText(LocalizationManager.LocalizeFormat(1225,
                        new object[] {string.Format("{0} {1}", productSetting.amount,
                            LocalizationManager.Localize(427)),
                            "$" + productSetting.price
                }));
                p_popup.SetButtonCount(2);
                p_popup.SetButtonColor(DialoguePopup.ButtonType.Left, DefaultImageColor.ColorType.Red);
                p_popup.SetRightButtonCallback(
                    () => {
                        Services.Get<CountlyService>().SendStoreConfirmGoldItem(
                            productSetting.amount);
                        this.PurchaseConfirmBillsOKCb();
                    });
            });
        }

        /// <summary>
        /// Confirmation for a Purchase setting with cost type None. The price and amount appear in
        /// the opposite order from OpenPurchaseGoldPopup in the same format string, and confirming
        /// calls PurchaseConfirmCoinsOKCb.
        /// </summary>
        private void OpenPurchaseCoinsPopup(IAPSettings.Setting productSetting)
        {
            Services.Get<CountlyService>().SendStoreSelectCoinItem(
                productSetting.amount);
            PopupManager.Instance.LoadDialoguePopup(
                (p_popup) => {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize(1126));
                    p_popup.SetBodyText(LocalizationManager.LocalizeFormat(1225,
                        new object[] {
                            "$" + productSetting.price,
                        string.Format("{0} {1}", productSetting.amount,
                            LocalizationManager.Localize(427))
                    }));
                    p_popup.SetButtonCount(2);
                    p_popup.SetButtonColor(DialoguePopup.ButtonType.Left, DefaultImageColor.ColorType.Red);
                    p_popup.SetRightButtonCallback(
                        () => {
                            Services.Get<CountlyService>().SendStoreConfirmCoinItem(
                                productSetting.amount);
                            this.PurchaseConfirmCoinsOKCb();
                        });
                });
        }

        /// <summary>
        /// The invite tile reports the click and opens the Facebook contact popup.
        /// </summary>
        private EventResult OnShareCodeClicked(object eventData)
        {
            Services.Get<CountlyService>().SendStoreSelectGoldBonus();
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_LoadFbContactPopUp, null);
            return null;
        }

        private EventResult OnFBLoginClicked(object eventData)
        {
            OnFbBtnClick();
            return null;
        }

        private EventResult OnFacebookUpdateProfileImage(object eventData)
        {
            OnLoginCallback();
            return null;
        }

        /// <summary>
        /// Runs after the Facebook profile image update. It hides the login tile only when the
        /// login succeeded, and otherwise leaves the tile as it is.
        /// </summary>
        private void OnLoginCallback()
        {
            if (ServiceLocator<FaceBookManager>.Instance.IsLogInSuccess)
            {
                m_shoppingView.ShowFBLoginObj(false);
            }
        }

        //DailyDeal
        private void SetPromoItem()
        {
            // Without an initialised IAP manager, the promotion area is hidden and nothing is
            // filled.
            if (!Services.Get<IAPManager>().m_IsInitilized)
            {
                m_shoppingView.SetPromotionActive(false);
                return;
            }

            // Reads the IAP setting with id 25. Its info, price, currency amounts and end date
            // fill the promo item.
            IAPSettings.Setting tempStaterPackIapSetting = 
                Services.Get<IAPManager>().IAPSettings.GetSetting(25);

            m_shoppingView.GetDailyDealPromoItem().SetTitleName(ParseTitleNameLocalizeID(tempStaterPackIapSetting.info));
            m_shoppingView.GetDailyDealPromoItem().SetIapPrice("$" + tempStaterPackIapSetting.price);
            m_shoppingView.GetDailyDealPromoItem().SetLeftCurrencyAmount("+" + tempStaterPackIapSetting.hard_currency);
            m_shoppingView.GetDailyDealPromoItem().SetRightCurrencyAmount("+" + tempStaterPackIapSetting.soft_currency);
            m_shoppingView.GetDailyDealPromoItem().SetExpiredTime(tempStaterPackIapSetting.end_date);
            m_shoppingView.GetDailyDealPromoItem().SetSoldOutButton(Services.Get<PlayerManager>().GetLocalPlayer().PurchaseStarterPackIap);
            // The promotion is shown only while the current time lies between the setting's start
            // and end dates.
            m_shoppingView.SetPromotionActive(CheckPromotionItemAvailableDate(tempStaterPackIapSetting.start_date, tempStaterPackIapSetting.end_date));
        }

        /// <summary>
        /// Daily-deal page entry. Slots are refreshed before the promo item. The info buttons and
        /// refresh button are then hidden, so OnRefreshItemClick runs only if something else raises
        /// its event.
        /// </summary>
        private void OpenDailyDealPage()
        {
            m_shoppingView.ShowDailyDealPage(true);
            UpdateDailyDealPage();
            SetPromoItem();

            m_shoppingView.GetDailyDealPromoItem().SetInfoButtonActive(false);
            m_shoppingView.SetOfferInfoButtonActive(false);
            m_shoppingView.SetRefreshButtonActive(false);
        }

        /// <summary>
        /// Creates m_slotAmount slot views numbered 1 to 9. Each view is told its slot index so its
        /// buy click can report it back, and the page is hidden until the DailyDeal tab opens it.
        /// </summary>
        private void CreateDailyDealOfferItemView()
        {
            DailyDealOfferItemView newView = null;
            m_dailyDealOffetItemViews = new Dictionary<int, DailyDealOfferItemView>();
            for (int i = 1; i <= m_slotAmount; i++)
            {
                newView = m_shoppingView.CreateDailyDealOfferItem();
                newView.gameObject.SetActive(true);

                m_shoppingView.SetToDailyDealOfferItemParent(newView.transform);
                newView.SetupSlotIndex(i);

                m_dailyDealOffetItemViews.Add(i, newView);
            }

            m_shoppingView.ShowDailyDealPage(false);
        }

        /// <summary>
        /// Redraws every slot. needRefresh is true once the current tick count passes the player's
        /// stored next-refresh time, and isManual forces the same path. When either holds, every
        /// unlocked slot draws a new sku and clears its sold-out flag. Otherwise each slot reuses
        /// the sku saved in PlayerPrefs.
        /// </summary>
        private void UpdateDailyDealPage(bool isManual = false)
        {
            bool needRefresh = System.DateTime.Now.Ticks > Services.Get<PlayerManager>().GetLocalPlayer().GetNextRefreshOfferItemDateTime();
            if (needRefresh || isManual)
            {
                // SetNextRefreshOfferItemDateTime is called with null before any slot is
                // reassigned. The countdown at the end reads the stored value back afterwards.
                Services.Get<PlayerManager>().GetLocalPlayer().SetNextRefreshOfferItemDateTime(null);
            }

            for (int i = 1; i <= m_slotAmount; i++)
            {
                // Slots 1 to 3 are always open. Slot i above 3 needs player level (i - 3) * 5, so
                // slot 4 needs level 5 and slot 9 needs level 30. A locked slot shows its level
                // and keeps its stored sku and flag.
                if (i > 3 )
                {
                    int levelRequirement = (i-3) * 5;

                    if (Services.Get<PlayerManager>().GetLocalPlayerLevel() < levelRequirement)
                    {
                        m_dailyDealOffetItemViews[i].SetLockParentActive(true);
                        m_dailyDealOffetItemViews[i].SetUnlockLevel(LocalizationManager.LocalizeFormat(1519, new object[] { levelRequirement }));
                        continue;
                    }
                }

                string tempDailyDealItemSKu;
                // A slot with no saved sku also draws a new one, which fills every slot the first
                // time the page opens.
                if (string.IsNullOrEmpty(PlayerPrefs.GetString(DAILYDEAL_OFFERITEM_SLOT_INDEX + i, string.Empty)) || needRefresh || isManual)
                {
                    tempDailyDealItemSKu = Services.Get<DailyDealService>().GetSlotShowItemSkuByIndex(i);
                    PlayerPrefs.SetString(DAILYDEAL_OFFERITEM_SLOT_INDEX + i, tempDailyDealItemSKu);
                    PlayerPrefs.SetInt(DAILYDEAL_OFFERITEM_SOLDOUT_SLOT_INDEX_ + i, 0);
                }
                else//show the daily deal offer item sorted in last day
                {
                    tempDailyDealItemSKu = PlayerPrefs.GetString(DAILYDEAL_OFFERITEM_SLOT_INDEX + i, string.Empty);
                }

                SingleCarDataRoot tempItemData = Services.Get<GarageService>().GetInventoryBySku(tempDailyDealItemSKu);
                GameInventoryServices.InventoryDataRoot tempInventoryData = Services.Get<DailyDealService>().CreateInventoryData(tempDailyDealItemSKu);
                // If either the garage or the daily-deal service has no data for the sku, the slot
                // is shown locked with the sku as error text instead of being filled.
                if (tempItemData == null || tempInventoryData == null)
                {
                    RiDebug.LogError("no sku in slot: "+i+", inventory sku: "+tempDailyDealItemSKu);
                    m_dailyDealOffetItemViews[i].SetLockParentActive(true);
                    m_dailyDealOffetItemViews[i].SetUnlockLevel("ERROR: "+tempDailyDealItemSKu);
                }
                else
                {
                    // The inventory data gets its price currency from the garage item before the
                    // slot shows it. Skill cards are sold in threes, so they show "x 3".
                    m_dailyDealOffetItemViews[i].SetupItem(this.SetInventoryDataCurrency(tempItemData, tempInventoryData));
                    if (tempInventoryData.InventoryType ==
                        GameInventoryServices.InventoryTypeEnum.SKILL_CARD)
                    {
                        m_dailyDealOffetItemViews[i].SetItemAmount("x 3");
                    }
                    else
                    {
                        m_dailyDealOffetItemViews[i].SetItemAmount(string.Empty);
                    }

                    // The sold-out flag comes from PlayerPrefs, so a bought slot stays sold out
                    // until the next refresh reassigns it.
                    if (PlayerPrefs.GetInt(DAILYDEAL_OFFERITEM_SOLDOUT_SLOT_INDEX_ + i, 0)==1)
                    {
                        m_dailyDealOffetItemViews[i].SetSoldOutActive(true);
                    }
                    else
                    {
                        m_dailyDealOffetItemViews[i].SetSoldOutActive(false);
                    }
                }
            }

            m_shoppingView.SetRefreshCost(Services.Get<DailyDealService>().DailyDealRefreshCost.ToString());
            // The countdown uses the player's next refresh time as read after any refresh above.
            SetRefreshTime(Services.Get<PlayerManager>().GetLocalPlayer().GetNextRefreshOfferItemDateTime());
        }

        /// <summary>
        /// Confirms and sends an offer purchase. It stops when NeedToShowNotEnoughCurrencyDialog
        /// returns true for the cost and currency. The confirmation text id is chosen by currency
        /// type, and an unknown type keeps the hard_currency text. Skill cards are bought through
        /// BuyCardInventory with amount, which defaults to 3, and other items through BuyInventory.
        /// </summary>
        private void BuyOfferItem(
            GameInventoryServices.InventoryTypeEnum itemType, 
            string sku,
            string name, 
            string currencyType, 
            int currencyCost, 
            int amount = 3)
        {
            if (PopupManager.Instance.NeedToShowNotEnoughCurrencyDialog(
                currencyCost, currencyType))
            {
                return;
            }
            
            int tempLocalization = 1229;
            //check item price currency type
            switch (currencyType)
            {
                case "hard_currency":
                    tempLocalization = 1229;
                    break;
                case "parts_currency":
                    tempLocalization = 1513;
                    break;
                case "soft_currency":
                    tempLocalization = 1512;
                    break;
            }

            PopupManager.Instance.LoadDialoguePopup(
                (p_popup) =>
                {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(
                        LocalizationManager.Localize(143));
                    p_popup.SetBodyText(
                        LocalizationManager.LocalizeFormat(
                            tempLocalization,
                            new object[] { currencyCost.ToString() }));
                    p_popup.SetButtonCount(2);

                    p_popup.SetRightButtonCallback(
                        () =>
                        {
                            Services.Get<EventManager>().SendEvent(
                                EGameEvents.UI_ShowLoadingScreen, true);

                            if (itemType ==
                                GameInventoryServices.InventoryTypeEnum
                                    .SKILL_CARD)
                            {
                                BuyCardInventory.Send(sku,
                                    currencyType, amount);
                            }
                            else
                            {
                                BuyInventory.Send(sku,
                                    currencyType);
                            }

                            // The sku and display name are stored only after confirmation.
                            // OnBoughtInventory needs the name to be non-empty, so an empty name
                            // is replaced by the default localized name.
                            m_currentBuyOfferItemSku = sku;
							if (string.IsNullOrEmpty(name))
							{
								m_currentBuyOfferItemName = LocalizationManager.Localize(m_defaultDisplayItemNameId);
							}
							else
							{
								m_currentBuyOfferItemName = name;
							}
                        });
                });
        }

        /// <summary>
        /// Picks the first non-zero price on the garage item, checking soft, then hard, then parts
        /// currency. If all three are zero, the existing currency data is left untouched. Skill
        /// card prices are tripled to match the three cards sold; for example, a soft price of 200
        /// becomes 600.
        /// </summary>
        private GameInventoryServices.InventoryDataRoot SetInventoryDataCurrency(SingleCarDataRoot itemData, GameInventoryServices.InventoryDataRoot tempInventory)
        {
            if (itemData.data.soft_currency != 0)
            {
                tempInventory.CurrencyData.CurrencyType = "soft_currency";
                tempInventory.CurrencyData.Amount = itemData.data.soft_currency;
            }
            else if (itemData.data.hard_currency != 0)
            {
                tempInventory.CurrencyData.CurrencyType = "hard_currency";
                tempInventory.CurrencyData.Amount = itemData.data.hard_currency;
            }
            else if (itemData.data.parts_currency != 0)
            {
                tempInventory.CurrencyData.CurrencyType = "parts_currency";
                tempInventory.CurrencyData.Amount = itemData.data.parts_currency;
            }

            if (tempInventory.InventoryType == GameInventoryServices.InventoryTypeEnum.SKILL_CARD)
            {
                tempInventory.CurrencyData.Amount *= 3;
            }

            return tempInventory;
        }

        /// <summary>
        /// The argument is a tick count. It is shown as the hours and minutes left until that time,
        /// with seconds dropped. For example, 2 h 35 min 10 s gives 9310 seconds, so 9310 / 3600 =
        /// 2 hours and 9310 % 3600 / 60 = 35 minutes, and the text is "2H 35M". A time already past
        /// gives zero or negative parts.
        /// </summary>
        private void SetRefreshTime(long lastRefreshTime)
        {
            DateTime refreshTime = new DateTime(lastRefreshTime);
            TimeSpan ts = refreshTime - System.DateTime.Now;
            int totalSecond = (int)(ts.TotalSeconds);
            int totalMinute = (totalSecond % (60 * 60) / 60);
            int totalHour = (totalSecond / (60 * 60));
            m_shoppingView.SetRefreshTime(string.Format("{0}H {1}M", totalHour, totalMinute));
        }

        /// <summary>
        /// Event data is the slot index. It is stored for the later sold-out marking, and the slot
        /// view's inventory data supplies the type, sku, currency and amount. The name comes from
        /// the garage item's translated display name.
        /// </summary>
        private EventResult OnDailyOfferItemBuyClick(object eventData)
        {
            int slotIndex = (int)eventData;
            m_currentBuyOfferItemSlotIndex = slotIndex;

            GameInventoryServices.InventoryDataRoot inventoryData = 
                m_dailyDealOffetItemViews[slotIndex].InventoryData;
            SingleCarDataRoot itemData = Services.Get<GarageService>().GetInventoryBySku(inventoryData.Sku);
            this.BuyOfferItem(
                inventoryData.InventoryType, 
                inventoryData.Sku, 
                itemData.translated.display_name, 
                inventoryData.CurrencyData.CurrencyType, 
                inventoryData.CurrencyData.Amount);
            return null;
        }

        /// <summary>
        /// Starts the store purchase for the setting found by a fixed product id string. The
        /// loading screen stays up until the purchase events hide it.
        /// </summary>
        private EventResult OnDailyPromoItemBuyClick(object eventData)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowLoadingScreen, true);
            IAPSettings.Setting tempStaterPackIapSetting =
                Services.Get<IAPManager>().IAPSettings.GetSettingByProductId("com.tsp.supercharged.30005");
            Services.Get<EventManager>().SendEvent(
                    EGameEvents.IAP_PurchaseStart,
                    tempStaterPackIapSetting.productId);

            return null;
        }

        /// <summary>
        /// A manual refresh redraws every unlocked slot with new skus and clears their sold-out
        /// flags.
        /// </summary>
        private EventResult OnRefreshItemClick(object eventData)
        {
            // Do Refresh Action
            UpdateDailyDealPage(true);

            return null;
        }

        private EventResult OnPromoItemInfoClick(object eventData)
        {
            return null;
        }

        private EventResult OnOfferItemInfoClick(object eventData)
        {
            return null;
        }

        /// <summary>
        /// Acts only while an offer purchase confirmed in BuyOfferItem is pending. It requests the
        /// profile and inventory again and updates the garage data for the sku. After one second it
        /// hides the loading screen, shows the bought item's name in upper case, and on OK marks
        /// the stored slot sold out and redraws the page.
        /// </summary>
        private EventResult OnBoughtInventory(object eventData)
        {

			//Set Buy InventoryItem Data Sold Out
			if (!string.IsNullOrEmpty(m_currentBuyOfferItemName))
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowLoadingScreen, true);
                GetProfile.Send();
                GetInventory.Send(null);
                Services.Get<GarageService>().UpdateInventoryItemsBySku(m_currentBuyOfferItemSku);

                //reset local cache
                Services.Get<TimerManager>().Schedule(
                    1f, (_timer) => 
                        {
                        Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowLoadingScreen, false);

                
                        // Show Dialog
                        PopupManager.Instance.LoadDialoguePopup(
                            (p_popup) =>
                            {
                                string bodyText = string.Format(
                                    LocalizationManager.Localize(788),
                                    m_currentBuyOfferItemName);

                                p_popup.transform.SetAsLastSibling();
                                p_popup.SetTitleText(LocalizationManager.Localize(786));
                                p_popup.SetBodyText(bodyText.ToUpper());
                                p_popup.SetRightButtonCallback(
                                    () =>
                                    {
                                        PlayerPrefs.SetInt(DAILYDEAL_OFFERITEM_SOLDOUT_SLOT_INDEX_ + m_currentBuyOfferItemSlotIndex, 1);
                                        UpdateDailyDealPage();
                                    });
                            });

                        // The pending sku and name are cleared inside the timer callback, so
                        // another bought event before then would use the same values.
                        m_currentBuyOfferItemSku = string.Empty;
                        m_currentBuyOfferItemName = string.Empty;
                    });
            }
            
            return null;
        }

		/// <summary>
		/// Every title, "StarterPack" included, currently resolves to the same localized string.
		/// </summary>
		private string ParseTitleNameLocalizeID(string titleName)
		{
			switch(titleName)
			{
			case "StarterPack":
				return LocalizationManager.Localize(1518);
			default:
				return LocalizationManager.Localize(1518);
			}
		}
		
		/// <summary>
		/// Parses both strings with Convert.ToDateTime under the current culture, and an
		/// unparseable string throws FormatException. The result is true when start is at or before
		/// now and end is at or after now. For example, with start one day ago and end in six days
		/// the check passes, and with end one hour ago it fails.
		/// </summary>
		private bool CheckPromotionItemAvailableDate(string startDate, string endDate)
		{
			DateTime tempStartTime = Convert.ToDateTime(startDate);
			DateTime tempEndTime = Convert.ToDateTime(endDate);

			if(tempStartTime > DateTime.Now || tempEndTime < DateTime.Now)
			{
			    return false;
			}

		    return true;
		}
    }
}
