/*
 * Runs the shop screen and its three tabs: trading hard currency for soft currency (Exchange),
 * buying currency (Purchase), and gacha crates. All work is driven by events that the constructor
 * subscribes to. For the Exchange and Purchase tabs, SetProductType calls UpdateScreen, which
 * sends an economy request; once the IAP settings finish loading, GetIapData is sent, and
 * OnGotIapDataComplete merges the server reply and rebuilds the grid through SetStore,
 * CreateProducts and SetupProdouct. A product click stores the chosen setting in m_productSetting
 * and opens a confirm popup. That popup either sends a Purchase request or raises
 * Store_Purchase_Product, and each completion handler shows a success popup and then calls
 * SetProductType(m_type) to rebuild the current tab.
 */
using System;
using System.Collections.Generic;
using ELNONEX.SDK;
using ELNONEX.Event;
using ELNONEX.FTUE;
using ELNONEX.HTTPRequests;
using ELNONEX.RB.Data;
using ELNONEX.RB.Units;
using ELNONEX.StateManagement;
using ELNONEX.UI;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using UnityEngine;
using Player = ELNONEX.RB.Player;

namespace ELNONEX.Tasks
{
    public class ShoppingUiTask : Task
    {
        /// <summary>
        /// X position where ResetSlide parks the slide title, the exchange confirm panel and the OK
        /// object before a refresh; UpdateScreen then moves only the title back to 0.
        /// </summary>
        private const float RESET_SLIDE_INIT_POSX = 1400f;
        /// <summary>
        /// Owned by this task: created and preloaded in the constructor, destroyed in Destroy.
        /// </summary>
        private ELNONEX.UI.Views.ShoppingView m_shoppingView;
        /// <summary>
        /// Tab currently shown. The asynchronous handlers read it when replies arrive to decide
        /// which store to rebuild, so it must stay set between a request and its reply.
        /// </summary>
        private ELNONEX.RB.Data.IAPSettings.EProductType m_type;
        /// <summary>
        /// Tab that Show opens. It stays Exchange until a Lobby_SetDefaultStoreType event replaces
        /// it.
        /// </summary>
        private ELNONEX.RB.Data.IAPSettings.EProductType m_defaultType = ELNONEX.RB.Data.IAPSettings.EProductType.Exchange;
        /// <summary>
        /// Filled from IAPManager in UpdateScreen and null before then, so CreateProducts and
        /// OnProductClicked rely on UpdateScreen having run at least once.
        /// </summary>
        private ELNONEX.RB.Data.IAPSettings m_iapSettings;
        /// <summary>
        /// Setting of the most recently clicked product. The confirm callbacks return without doing
        /// anything while it is null, and because they read the field rather than a copy, a later
        /// click changes what a pending popup will buy.
        /// </summary>
        private ELNONEX.RB.Data.IAPSettings.Setting m_productSetting;
        private IapDataRoot m_serverData;
        /// <summary>
        /// Amount taken from the last currency exchange reply. OnGotProfile shows it in the success
        /// popup after the profile reload finishes.
        /// </summary>
        private int currentPurchaseAmount = 0;
        /// <summary>
        /// Gacha item views keyed 1 to GACHA_ITEM_COUNT, matching the tier numbers passed to
        /// GarageService. The dictionary is built once, on the first Show.
        /// </summary>
        private Dictionary<int, GarageGachaItemView> m_gachaViews;
        /// <summary>
        /// Tier of the last gacha buy. The success callbacks read this field when they run, not
        /// when the buy started.
        /// </summary>
        private int m_curTier = 0;

        /// <summary>
        /// Builds and preloads the view, then subscribes every handler, so the task reacts to
        /// network replies and button events from construction onward, whether or not it is
        /// visible.
        /// </summary>
        public ShoppingUiTask()
        {
            m_shoppingView = new ShoppingView();
            m_shoppingView.Preload();

            ListenForEvent(EGameEvents.Network_Purchase, GetCurrencyExchangeComplete);
            ListenForEvent(EGameEvents.Network_Soft2HardCurrency, GetCurrencyExchangeComplete);
            ListenForEvent(EGameEvents.Network_GotIapData, OnGotIapDataComplete);
            ListenForEvent(EGameEvents.Network_GotIapDataFailed, OnGotIapDataFailed);
            ListenForEvent(EGameEvents.Network_PurchaseFulfilled, OnPurchaseFulfilled);

            ListenForEvent(EGameEvents.UI_Shopping_PurchaseOkPressed, OnPurchaseOKBtnClick);
            ListenForEvent(EGameEvents.UI_Shopping_BackButtonPressed, CloseView);
            ListenForEvent(EGameEvents.UI_Shopping_CoinTabPressed, OnClickCoinTab);
            ListenForEvent(EGameEvents.UI_Shopping_BillTabPressed, OnClickBillTab);
            ListenForEvent(EGameEvents.UI_Shopping_CratesTabPressed, OnClickCratesTab);
            ListenForEvent(EGameEvents.UI_Shopping_ProductItemClick, OnProductClicked);
            ListenForEvent(EGameEvents.UI_Shopping_InviteCodeItemClick, OnShareCodeClicked);
            ListenForEvent(EGameEvents.UI_Shopping_FBLoginItemClick, OnFBLoginClicked);

            // The default tab can arrive before the shop is shown; OnSetCurrencyDefaultType
            // applies it at once only while Visible, and otherwise the next Show uses it.
            ListenForEvent(EGameEvents.Lobby_SetDefaultStoreType, OnSetCurrencyDefaultType, true, 99);
            // Balance events update the view's coin and gold labels. Show also calls the same
            // handlers directly with the local player's values.
            ListenForEvent(EGameEvents.UI_HUD_SetCoin, OnSetCoin, true, 0);
            ListenForEvent(EGameEvents.UI_HUD_SetGold, OnSetGold, true, 0);

            ListenForEvent(EGameEvents.UI_Garage_GachaBuyClick, OnGachaBuyClick);
            ListenForEvent(EGameEvents.UI_Garage_GachaFreeBuyClick, OnGachaFreeBuyClick);
            ListenForEvent(EGameEvents.UI_Garage_GachaPageUpdate, OnGachaPageUpdate);
            ListenForEvent(EGameEvents.FTUE_GET_MASK_DATA_GACHA_BUTTON, OnGetGachaButtonMaskData);

            ListenForEvent(EGameEvents.FB_Update_Profile_Image, OnFacebookUpdateProfileImage);
            ListenForEvent(EGameEvents.UI_Shopping_GachaItemClick, OnGachaItemClicked);
            ListenForEvent(EGameEvents.Network_SocialLinkSuccess, OnUpadtePanel);
        }

        /// <summary>
        /// Base teardown runs first, then the view is destroyed if it was created.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();

            if (m_shoppingView != null)
                m_shoppingView.Destroy();
        }

        #region Event Handler
        /// <summary>
        /// Pause and Resume only toggle Visible. The view and all fields are kept, so the shop
        /// resumes in the tab it was left in.
        /// </summary>
        public override void Pause()
        {
            Visible = false;
        }

        public override void Resume()
        {
            Visible = true;
        }
        #endregion

        /// <summary>
        /// When showing, this builds gacha items if needed, refreshes the balances, transitions the
        /// view in and opens the default tab before the lobby-wide events. When hiding, it only
        /// transitions out.
        /// </summary>
        public override void Show(bool show)
        {
            if (show)
            {
                // Gacha items are created on the first Show only; later Shows reuse the same
                // dictionary.
                if (m_gachaViews == null)
                    CreateGachaItemView();
                // Balances are seeded from the local player, because HUD balance events sent while
                // the shop was hidden may have been missed.
                OnSetCoin(ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().Coin);
                OnSetGold(ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().Gold);
                m_shoppingView.TransitionIn();
                // For Exchange or Purchase this starts the network loading chain in UpdateScreen,
                // so the loading window shows right after the transition begins.
                SetProductType(m_defaultType);

                MainUiManager.Instance.ShowMainBg(true);
                ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.SetControl_3D_UI, true);
                ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.MusicPlay, (int)SfxTypes.SFX.Tutorial_Select);
                ELNONEX.Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_Local_Chat_SetVisible, false);
            }
            else
            {
                // Hiding keeps m_type, m_productSetting and the built grid; the next Show rebuilds
                // from m_defaultType anyway.
                m_shoppingView.TransitionOut();
            }
        }

        /// <summary>
        /// Nothing runs per frame; every update is triggered by an event.
        /// </summary>
        public override void Update(float deltaTime)
        {
        }

        /// <summary>
        /// Clears all three tab highlights and the purchase OK object, then highlights the chosen
        /// tab and sets its texts. Every purchase success path calls this again with m_type to
        /// rebuild the current tab from fresh data.
        /// </summary>
        public void SetProductType(IAPSettings.EProductType type)
        {
            m_type = type;
            m_shoppingView.SetBillsTabImg(false);
            m_shoppingView.SetCoinsTabImg(false);
            m_shoppingView.SetCratesTabImg(false);
            m_shoppingView.ShowPurchaseOkGo(false);

            switch (type)
            {
                case IAPSettings.EProductType.Exchange:
                    m_shoppingView.SetCoinsTabImg(true);
                    m_shoppingView.SetTitleText(LocalizationManager.Localize(LocalizationManager.TERM_SHOP_EXCHANGE_TITLE));
                    m_shoppingView.SetDescriptionText(LocalizationManager.Localize(LocalizationManager.TERM_SHOP_EXCHANGE_DESCRIPTION));
                    m_shoppingView.ShoppingExchangeConfirm.SetTitle(LocalizationManager.Localize(LocalizationManager.TERM_SHOP_EXCHANGE_TITLE));
                    // The Exchange confirm panel gets an empty description, while the Purchase tab
                    // sets a purchase message.
                    m_shoppingView.ShoppingExchangeConfirm.SetDescription(string.Empty);
                    break;
                case IAPSettings.EProductType.Purchase:
                    m_shoppingView.SetBillsTabImg(true);
                    m_shoppingView.SetTitleText(LocalizationManager.Localize(LocalizationManager.TERM_SHOP_PURCHASE_TITLE));
                    m_shoppingView.SetDescriptionText(LocalizationManager.Localize(LocalizationManager.TERM_SHOP_PURCHASE_DESCRIPTION));
                    m_shoppingView.ShoppingExchangeConfirm.SetTitle(LocalizationManager.Localize(LocalizationManager.TERM_SHOP_PURCHASE_TITLE));
                    m_shoppingView.ShoppingExchangeConfirm.SetDescription(LocalizationManager.Localize(LocalizationManager.TERM_SHOP_PURCHASE_MSG));
                    break;
                case IAPSettings.EProductType.Gacha:
                    m_shoppingView.SetCratesTabImg(true);
                    // Asks the FTUE system to activate its mask. The mask position is later
                    // requested through FTUE_GET_MASK_DATA_GACHA_BUTTON and answered by
                    // OnGetGachaButtonMaskData.
                    ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.FTUE_REQUEST_ACTIVE_MASK, null);
                    break;
                default:
                    break;
            }

            // Exchange and Purchase reload from the server and hide the gacha page. For example,
            // picking Purchase runs UpdateScreen, the loading window appears, and the grid fills
            // only when OnGotIapDataComplete handles the reply.
            if (type != IAPSettings.EProductType.Gacha)
            {
                UpdateScreen();
                m_shoppingView.ShowGachaPage(false);
                m_shoppingView.ShowEffect(false);
            }
            else
            {
                // The product grid is cleared on the gacha tab because gacha items live on their
                // own page.
                m_shoppingView.ClearGridChilds();
                OpenGachaPage();
            }
        }

        /// <summary>
        /// Starts a two-step load. It registers OnIapSettingsLoadingFinished on the settings and
        /// sends the economy request; when the settings finish loading, the callback sends
        /// GetIapData, whose reply arrives as Network_GotIapData. The loading window stays up until
        /// OnGotIapDataComplete or OnGotIapDataFailed hides it.
        /// </summary>
        public void UpdateScreen()
        {
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.UI_SHOW_LOADING_WINDOW, true);
            ResetSlide();
            m_shoppingView.MoveSlideTitleToPosX(0f);
            m_iapSettings = ELNONEX.Utils.Services.Get<ELNONEX.RB.Data.IAPManager>().IAPSettings;
            // The callback is registered before the economy request is sent, so it is in place
            // when that load completes.
            m_iapSettings.SetIAPSettingsCallBack(OnIapSettingsLoadingFinished);
            ELNONEX.HTTPRequests.GetEconomyData.Send();
        }

        private void OnIapSettingsLoadingFinished()
        {
            ELNONEX.HTTPRequests.GetIapData.Send();
        }

        /// <summary>
        /// Moves the slide title, confirm panel and OK object to RESET_SLIDE_INIT_POSX. The title
        /// is made visible again because UpdateProduct hides it while a confirm panel is open.
        /// </summary>
        private void ResetSlide()
        {
            m_shoppingView.SetSlideTitlePosX(RESET_SLIDE_INIT_POSX);
            m_shoppingView.SetSlideTitleVisible(true);
            m_shoppingView.SetExchangeConfirmUiPosX(RESET_SLIDE_INIT_POSX);
            m_shoppingView.SetSlideOKGoPosX(RESET_SLIDE_INIT_POSX);
        }

        /// <summary>
        /// Clearing before creating keeps repeated rebuilds, such as those after each purchase,
        /// from stacking duplicate product objects.
        /// </summary>
        private void SetStore(IAPSettings.EProductType p_type)
        {
            m_shoppingView.ClearGridChilds();
            CreateProducts(p_type);
        }

        /// <summary>
        /// Walks every setting in index order and keeps those of the requested type. Soft-priced
        /// Purchase offers are dropped when the daily cap forbids them. productIdx counts only the
        /// objects actually created, so view slots stay consecutive even when settings are skipped.
        /// </summary>
        private void CreateProducts(ELNONEX.RB.Data.IAPSettings.EProductType _productType)
        {
            int productIdx = 0;
            GameObject productObj = null;
            // The purchase log comes from the local profile, which GetCurrencyExchangeComplete
            // reloads after each exchange, so the cap check below sees the latest totals.
            PurchaseLog purchaseLog = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.economy_purchase_log; 

            // The Facebook login tile shows only when the manager exists, the user is not logged
            // in, and the "facebook_incentive" achievement exists with no unlock time. The invite
            // code tile is always shown on this tab.
            if (_productType == ELNONEX.RB.Data.IAPSettings.EProductType.Purchase)
            {
                ELNONEX.HTTPRequests.AchievementListRequest.AchievementListDataRoot achievementListData = ELNONEX.Utils.Services.Get<ELNONEX.RB.PlayerManager>().GetLocalPlayer().GetAchievementListData();
                ELNONEX.HTTPRequests.AchievementListRequest.AchievementData achievementData = achievementListData.GetData("facebook_incentive");

                if (ServiceLocator<ELNONEX.SDK.FaceBookManager>.Instance != null && !ServiceLocator<ELNONEX.SDK.FaceBookManager>.Instance.IsLogInSuccess && achievementData != null && string.IsNullOrEmpty(achievementData.unlockedTime))
                {
                    m_shoppingView.ShowFBLoginObj(true);
                    m_shoppingView.SetFBLoginBonus(ServiceLocator<ELNONEX.SDK.FaceBookManager>.Instance.LoginFBBonus.ToString());
                }
                else
                {
                    m_shoppingView.ShowFBLoginObj(false);
                }

                m_shoppingView.ShowInviteCodeObj(true);
            }
            for (int i = 0; i < m_iapSettings.GetCount(); i++)
            {
                ELNONEX.RB.Data.IAPSettings.Setting setting = m_iapSettings.GetSettingAtIdx(i);
                if (setting.productEnumType == _productType)
                {
                    // A Purchase setting with cost type None is paid in soft currency
                    // (PurchaseConfirmCoinsOKCb checks soft_currency and sends SoftToHard). A
                    // daily cap of zero or less hides such offers entirely.
                    if (setting.costEnumType == ELNONEX.RB.Data.IAPSettings.EItemType.None && setting.productEnumType == ELNONEX.RB.Data.IAPSettings.EProductType.Purchase)
                    {
                        if (m_iapSettings.GetMaxExchangeAmountInOneDay() <= 0)
                            continue;
                    }
                    // Hides the offer once today's hard currency bought with soft currency reaches
                    // the cap. For example, with a cap of 100, a logged total of 100 hides it and
                    // 99 keeps it. The total counts only when hasPurchasedToday is true, so a log
                    // from an earlier day never hides it.
                    if (setting.costEnumType == ELNONEX.RB.Data.IAPSettings.EItemType.None && setting.productEnumType == ELNONEX.RB.Data.IAPSettings.EProductType.Purchase)
                    {
                        if (purchaseLog != null && purchaseLog.hasPurchasedToday() 
                            && purchaseLog.purchases != null && purchaseLog.purchases.soft_currency != null
                            && purchaseLog.purchases.soft_currency.hard_currency>=m_iapSettings.GetMaxExchangeAmountInOneDay())
                            continue;   
                    }
                    productObj = m_shoppingView.CreateProductObj();
                    productObj.SetActive(true);
                    // The click data is the setting id, not productIdx, and OnProductClicked
                    // resolves it with GetSetting.
                    m_shoppingView.SetProductClickData(productIdx, setting.id);
                    SetupProdouct(productIdx, setting);
                    productIdx++;
                }
            }
        }

        /// <summary>
        /// Does nothing when no Facebook manager exists. The login tile is hidden later, in
        /// OnLoginCallback, once the profile image update event arrives.
        /// </summary>
        public void OnFbBtnClick()
        {
            if (ServiceLocator<ELNONEX.SDK.FaceBookManager>.Instance == null)
                return;
            ServiceLocator<ELNONEX.SDK.FaceBookManager>.Instance.LoginFb();
        }

        #region call back
        /// <summary>
        /// Runs directly on an Exchange product click. It returns early when
        /// NeedToShowNotEnoughCurrencyDialog reports that the player lacks the hard currency price.
        /// Otherwise it opens a confirm popup, and its right button sends a HardToSoft request
        /// whose reply reaches GetCurrencyExchangeComplete.
        /// </summary>
        private void ExchangeConfirmCoinsOKCb()
        {
            if (this == null)
                return;

            if (m_productSetting == null)
                return;

            if (PopupManager.Instance.NeedToShowNotEnoughCurrencyDialog((int) m_productSetting.price, "hard_currency", null))
            {
                return;
            }
            PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) => {
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize(LocalizationManager.SHOP_HUD_CONFIRM_POPUP_TITLE));
                // The body text reads m_productSetting when the popup loads. For example, amount
                // 1000 and price 50 fill the body's placeholders with "1000" plus the soft
                // currency name and "50" plus the hard currency name.
                p_popup.SetBodyText(LocalizationManager.LocalizeFormat(LocalizationManager.SHOP_HUD_CONFIRM_POPUP_BODY, string.Format("{0} {1}", m_productSetting.amount, LocalizationManager.Localize(LocalizationManager.SOFT_CURRENCY)), string.Format("{0} {1}", m_productSetting.price, LocalizationManager.Localize(LocalizationManager.HARD_CURRENCY))));
                p_popup.SetButtonCount(2);
                p_popup.SetButtonColor(DialoguePopup.ButtonType.Left, ELNONEX.UI.DefaultImageColor.ColorType.Red);
                // Only the right button gets a callback; the left button is coloured red.
                p_popup.SetRightButtonCallback(() => {
                    m_shoppingView.ShoppingExchangeConfirm.Hide();
                    ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.UI_SHOW_LOADING_WINDOW, true);
                    // The confirm panel is hidden and the loading window shown before the request,
                    // and GetCurrencyExchangeComplete or OnGotProfile hides the loading window
                    // later.
                    ELNONEX.HTTPRequests.Purchase.Send(m_productSetting.amount, ELNONEX.HTTPRequests.Purchase.Type.HardToSoft);
                });
            });
        }

        /// <summary>
        /// Confirms a Purchase product. Only soft-priced offers (cost type None) get the soft
        /// currency balance check; then the loading window is shown and a SoftToHard request is
        /// sent for the setting's amount, with the reply handled by GetCurrencyExchangeComplete.
        /// </summary>
        private void PurchaseConfirmCoinsOKCb()
        {
            if (this == null)
                return;

            if (m_productSetting == null)
                return;
            if (m_productSetting.costEnumType == ELNONEX.RB.Data.IAPSettings.EItemType.None && m_productSetting.productEnumType == ELNONEX.RB.Data.IAPSettings.EProductType.Purchase)
            {
                if (PopupManager.Instance.NeedToShowNotEnoughCurrencyDialog((int) m_productSetting.price, "soft_currency", null))
                {
                    return;
                }
            }
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.UI_SHOW_LOADING_WINDOW, true);
            ELNONEX.HTTPRequests.Purchase.Send(m_productSetting.amount, ELNONEX.HTTPRequests.Purchase.Type.SoftToHard);
        }
        
        /// <summary>
        /// Confirms a real-money product by passing its productId to the store through
        /// Store_Purchase_Product. The result arrives as Network_PurchaseFulfilled, and
        /// OnPurchaseFulfilled hides the loading window.
        /// </summary>
        private void PurchaseConfirmBillsOKCb()
        {
            if (this == null)
                return;

            if (m_productSetting == null)
                return;

            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.UI_SHOW_LOADING_WINDOW, true);
            m_shoppingView.ShoppingExchangeConfirm.Hide();
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Store_Purchase_Product, m_productSetting.productId);
        }
        #endregion

        /// <summary>
        /// Fills view slot idx from one setting: name from the id, amount on top, cost at the
        /// bottom, then the background.
        /// </summary>
        private void SetupProdouct(int idx, ELNONEX.RB.Data.IAPSettings.Setting setting)
        {
            m_shoppingView.SetProductName(idx, setting.id.ToString());
            SetTopIconWithText(idx, setting);
            SetBottomIconWithText(idx, setting);
            m_shoppingView.SetProductBackGround(idx,setting);
		}

        /// <summary>
        /// Only Exchange and Purchase items show an amount, formatted with N0 and group separators
        /// (12500 becomes "12,500" in an English culture). Other types leave the top text unset.
        /// </summary>
        private void SetTopIconWithText(int idx, ELNONEX.RB.Data.IAPSettings.Setting setting)
        {
            switch (setting.productEnumType)
            {
                case ELNONEX.RB.Data.IAPSettings.EProductType.Exchange:
                case ELNONEX.RB.Data.IAPSettings.EProductType.Purchase:
                    m_shoppingView.SetProductTopIconText(idx, setting.amount.ToString("N0"));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The icon follows the cost type. Soft-priced Purchase offers get a "$ " prefix, so a
        /// price of 5 becomes "$ 5"; every other item shows the bare price.
        /// </summary>
        private void SetBottomIconWithText(int idx, ELNONEX.RB.Data.IAPSettings.Setting setting)
        {
            m_shoppingView.SetProductBottomIconSprite(idx, setting.costEnumType);
            if (setting.productEnumType == ELNONEX.RB.Data.IAPSettings.EProductType.Purchase && setting.costEnumType == ELNONEX.RB.Data.IAPSettings.EItemType.None)
            {
                m_shoppingView.SetProductBottomIconText(idx, string.Format("$ {0}", setting.price));
            }
            else
            {
                m_shoppingView.SetProductBottomIconText(idx, setting.price.ToString());
            }
        }

        /// <summary>
        /// Shows the gacha page, then refreshes its items.
        /// </summary>
        private void OpenGachaPage()
        {
            m_shoppingView.ShowGachaPage(true);
            UpdateGachaPage();
        }

        /// <summary>
        /// Keys start at 1 so they match the tier numbers used by UpdateGachaPage and
        /// GarageService. The page is hidden after building until the crates tab opens it.
        /// </summary>
        private void CreateGachaItemView()
        {
            GameObject gachaItemObj = null;
            m_gachaViews = new Dictionary<int, GarageGachaItemView>();
            for (int i = 1; i <= GarageGachaItemElements.GACHA_ITEM_COUNT; i++)
            {
                gachaItemObj = m_shoppingView.CreateGachaItem();
                gachaItemObj.SetActive(true);
                m_shoppingView.SetToGachaItemParent(gachaItemObj.transform);
                m_gachaViews.Add(i, new GarageGachaItemView(gachaItemObj.GetComponent<GarageGachaItemElements>()));
            }
            m_shoppingView.ShowGachaPage(false);
        }

        /// <summary>
        /// Turns the effect on, updates FTUE gacha state, resets the description to index 0, then
        /// refreshes each item view with its tier from 1 to GACHA_ITEM_COUNT. m_gachaViews must
        /// already be built, which Show ensures.
        /// </summary>
        private void UpdateGachaPage()
        {
            m_shoppingView.ShowEffect(true);
            ELNONEX.Utils.Services.Get<GarageService>().UpdateFTURGacha();
            m_shoppingView.SetGachaDisciption(0);
            for (int i = 1; i <= GarageGachaItemElements.GACHA_ITEM_COUNT; i++)
            {
                ELNONEX.Utils.Services.Get<GarageService>().UpdateGachaItem(m_gachaViews[i], i);
            }
        }

        #region event
        /// <summary>
        /// The event data must be a boxed int tier, or the cast throws.
        /// </summary>
        private ELNONEX.Event.EventResult OnGachaBuyClick(object eventData)
        {
            int tier = (int)eventData;
            m_curTier = tier;
            BuyGacha();
            return null;
        }

        private void BuyGacha()
        {
            // The false flag marks a paid buy. On success the callback sends the compress event,
            // then reports m_curTier as bought.
            ELNONEX.Utils.Services.Get<GarageService>().BuyGacha(m_curTier, false, () =>
            {
                ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.UI_Garage_GachaFTURcompress, null);
                ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.UI_Garage_GachaBuySucceeded, m_curTier);
            });
        }

        /// <summary>
        /// Same flow as BuyGacha, but the true flag requests the free buy.
        /// </summary>
        private ELNONEX.Event.EventResult OnGachaFreeBuyClick(object eventData)
        {
            int tier = (int)eventData;
            m_curTier = tier;
            ELNONEX.Utils.Services.Get<GarageService>().BuyGacha(m_curTier, true, () =>
            {
                ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.UI_Garage_GachaFTURcompress, null);
                ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.UI_Garage_GachaBuySucceeded, m_curTier);
            });

            return null;
        }

        /// <summary>
        /// Lets other code refresh the gacha page after its state changes.
        /// </summary>
        private ELNONEX.Event.EventResult OnGachaPageUpdate(object eventData)
        {
            UpdateGachaPage();
            return null;
        }

        /// <summary>
        /// Answers the FTUE mask query with the screen position and size of the tier 1 crate. It
        /// needs m_gachaViews, so Show must have run first.
        /// </summary>
        private ELNONEX.Event.EventResult OnGetGachaButtonMaskData(object eventData)
        {
            FtueMaskController.FtueMaskData data = new FtueMaskController.FtueMaskData();
            data.position = m_gachaViews[1].GetCrateScreenPosition();
            data.sizeDelta = m_gachaViews[1].GetCrateScreenSizeDelta();
            return new EventResult(true, data);
        }

        /// <summary>
        /// The loading window is hidden before any check, so every exit path clears it. The reply
        /// must be a JSON string, and code 0 means success. The server data is merged into
        /// m_iapSettings, then the current tab's store is rebuilt; the Purchase tab first requires
        /// an initialised IAPManager.
        /// </summary>
        private ELNONEX.Event.EventResult OnGotIapDataComplete(object eventData)
        {
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.UI_SHOW_LOADING_WINDOW, false);

            if (eventData == null)
                return null;

            if (!(eventData is string))
                return null;

            IapDataRoot serverData = Json.FromJson<IapDataRoot>((string)eventData);
            m_serverData = serverData;
            m_serverData.PostProcess();

            if (m_serverData != null && m_serverData.code == 0)
            {
                m_iapSettings.IntegrateServerData(m_serverData.data);
                if (m_type == ELNONEX.RB.Data.IAPSettings.EProductType.Purchase)
                {
                    if (!ELNONEX.Utils.Services.Get<IAPManager>().m_IsInitilized)
                    {
                        PopupManager.Instance.CloseCurrentPopup();
                        PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) => {
                            p_popup.transform.SetAsLastSibling();
                            p_popup.SetTitleText(LocalizationManager.Localize(LocalizationManager.SHOP_HUD_UNAVAILABLE_POPUP_TITLE));
                            p_popup.SetBodyText(ELNONEX.Utils.Services.Get<ELNONEX.RB.Data.IAPManager>().InitFailureReason.ToString());
                            p_popup.SetRightButtonCallback(() => {
                                ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.UI_SHOW_LOADING_WINDOW, false);
                            });
                        });
                        // Falling back to Exchange runs UpdateScreen again, so a second GetIapData
                        // round trip follows and this handler runs once more with m_type set to
                        // Exchange.
                        SetProductType(ELNONEX.RB.Data.IAPSettings.EProductType.Exchange);
                        return null;
                    }
                    else
                    {
                        SetStore(m_type);
                    }
                }
                else
                {
                    SetStore(m_type);
                }
            }

            return null;
        }

        /// <summary>
        /// A failed load only hides the loading window; the grid keeps whatever it held before.
        /// </summary>
        private ELNONEX.Event.EventResult OnGotIapDataFailed(object eventdata)
        {
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.UI_SHOW_LOADING_WINDOW, false);
            return null;
        }

        /// <summary>
        /// The event data must be a PurchaseFufilled. The popup reports its gold amount as hard
        /// currency, and its OK rebuilds the current tab.
        /// </summary>
        private EventResult OnPurchaseFulfilled(object eventdata)
        {
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.UI_SHOW_LOADING_WINDOW, false);
            ELNONEX.HTTPRequests.IapFulfillPurchase.PurchaseFufilled resultData = (ELNONEX.HTTPRequests.IapFulfillPurchase.PurchaseFufilled)eventdata;

            PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) => {
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize(LocalizationManager.PURCHASE_SUCCESS));
                p_popup.SetBodyText(LocalizationManager.LocalizeFormat(LocalizationManager.PURCHASE_SUCCESS_MSG, string.Format("{0} {1}", resultData.gold, LocalizationManager.Localize(LocalizationManager.HARD_CURRENCY))));
                p_popup.SetRightButtonCallback(() => {
                    this.SetProductType(m_type);
                });
            });

            return null;
        }

        /// <summary>
        /// After a social link succeeds, the current tab is rebuilt so its tiles, such as the
        /// Facebook login tile, are evaluated again.
        /// </summary>
        private EventResult OnUpadtePanel(object eventdata)
        {
            SetProductType(m_type);
            return null;
        }


        /// <summary>
        /// Handles both the HardToSoft and SoftToHard replies. With null data it rebuilds the store
        /// and hides loading straight away. Otherwise it keeps the purchased amount and reloads the
        /// profile, and OnGotProfile finishes the flow once the profile arrives.
        /// </summary>
        private ELNONEX.Event.EventResult GetCurrencyExchangeComplete(object eventData)
        {
            // The profile listener is added here and removed in OnGotProfile, so it is active only
            // between an exchange reply and the profile reload.
            ListenForEvent(EGameEvents.Network_GotProfile, OnGotProfile);
            if (eventData == null)
            {
                SetStore(m_type);
                ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.UI_SHOW_LOADING_WINDOW, false);
            }
            else
            {
                BillExchangeCoinDataRoot temp = (BillExchangeCoinDataRoot)eventData;
                this.currentPurchaseAmount = temp.data.purchased;
                ELNONEX.HTTPRequests.GetProfile.Send();
            }

            return null;
        }

        /// <summary>
        /// Unsubscribes first so the handler runs once per exchange. It rebuilds the store from the
        /// reloaded profile, which also rechecks the daily cap, and then shows the amount. The
        /// currency label is hard currency on Purchase, soft currency on Exchange, and empty on any
        /// other tab.
        /// </summary>
        private ELNONEX.Event.EventResult OnGotProfile(object eventData)
        {
            StopListeningForEvent(EGameEvents.Network_GotProfile);
            SetStore(m_type);

            string currencyType = string.Empty;
            if (m_type == ELNONEX.RB.Data.IAPSettings.EProductType.Purchase)
            {
                currencyType = LocalizationManager.Localize(LocalizationManager.HARD_CURRENCY);
            }
            else if (m_type == ELNONEX.RB.Data.IAPSettings.EProductType.Exchange)
            {
                currencyType = LocalizationManager.Localize(LocalizationManager.SOFT_CURRENCY);
            }

            PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) => {
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize(LocalizationManager.PURCHASE_SUCCESS));
                p_popup.SetBodyText(LocalizationManager.LocalizeFormat(LocalizationManager.PURCHASE_SUCCESS_MSG, string.Format("{0} {1}", this.currentPurchaseAmount, currencyType)));
                p_popup.SetButtonCount(1);
                p_popup.SetRightButtonCallback(() => {
                    SetProductType(m_type);
                });
            });

            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.UI_SHOW_LOADING_WINDOW, false);
            return null;
        }

        /// <summary>
        /// The three tab handlers only switch m_type through SetProductType, which reloads or opens
        /// the gacha page.
        /// </summary>
        private ELNONEX.Event.EventResult OnClickCoinTab(object eventData)
        {
            SetProductType(ELNONEX.RB.Data.IAPSettings.EProductType.Exchange);
            return null;
        }

        private ELNONEX.Event.EventResult OnClickBillTab(object eventData)
        {
            SetProductType(ELNONEX.RB.Data.IAPSettings.EProductType.Purchase);
            return null;
        }

        private ELNONEX.Event.EventResult OnClickCratesTab(object eventData)
        {
            SetProductType(ELNONEX.RB.Data.IAPSettings.EProductType.Gacha);
            return null;
        }

        /// <summary>
        /// The purchase OK button rebuilds the current tab.
        /// </summary>
        private ELNONEX.Event.EventResult OnPurchaseOKBtnClick(object eventData)
        {
            SetProductType(m_type);
            return null;
        }

        /// <summary>
        /// Hides the loading window in case a request is still pending, then asks for navigation
        /// back.
        /// </summary>
        private ELNONEX.Event.EventResult CloseView(object eventData)
        {
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.UI_SHOW_LOADING_WINDOW, false);
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Back, null);
            return null;
        }

        /// <summary>
        /// The event data must be a boxed EProductType.
        /// </summary>
        private ELNONEX.Event.EventResult OnSetCurrencyDefaultType(object eventData)
        {
            m_defaultType = (ELNONEX.RB.Data.IAPSettings.EProductType)eventData;
            if (Visible)
            {
                SetProductType(m_defaultType);
            }
            return null;
        }

        /// <summary>
        /// Expects the clicked product's id as a boxed int. Soft-priced Purchase items open the
        /// coins popup, other Purchase items open the real-money popup, and Exchange items go
        /// straight to the exchange confirm flow; other types do nothing.
        /// </summary>
        private ELNONEX.Event.EventResult OnProductClicked(object eventData)
        {
            int productIdx = (int)eventData;
            m_productSetting = m_iapSettings.GetSetting(productIdx);
            if (m_productSetting.productEnumType == ELNONEX.RB.Data.IAPSettings.EProductType.Purchase)
            {
                if (m_productSetting.costEnumType == ELNONEX.RB.Data.IAPSettings.EItemType.None)
                {
                    OpenPurchaseCoinsPopup(m_productSetting);
                }
                else
                {
                    OpenPurchaseGoldPopup(m_productSetting);
                }
            }
            else if (m_productSetting.productEnumType == ELNONEX.RB.Data.IAPSettings.EProductType.Exchange)
            {
                ExchangeConfirmCoinsOKCb();
            }
            return null;
        }

        /// <summary>
        /// Real-money confirm: the body shows the amount as hard currency and the price with a "$"
        /// prefix, and the right button runs PurchaseConfirmBillsOKCb.
        /// </summary>
        private void OpenPurchaseGoldPopup(ELNONEX.RB.Data.IAPSettings.Setting productSetting)
        {
            PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) => {
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize(LocalizationManager.SHOP_HUD_CONFIRM_POPUP_TITLE));
                p_popup.SetBodyText(LocalizationManager.LocalizeFormat(LocalizationManager.SHOP_HUD_CONFIRM_POPUP_BODY, string.Format("{0} {1}", productSetting.amount, LocalizationManager.Localize(LocalizationManager.HARD_CURRENCY)), "$" + productSetting.price));
                p_popup.SetButtonCount(2);
                p_popup.SetButtonColor(DialoguePopup.ButtonType.Left, ELNONEX.UI.DefaultImageColor.ColorType.Red);
                p_popup.SetRightButtonCallback(() => {
                    PurchaseConfirmBillsOKCb();
                });
            });
        }

        /// <summary>
        /// Soft-priced confirm: the body passes the "$"-prefixed price first and the hard currency
        /// amount second, and the right button runs PurchaseConfirmCoinsOKCb, which checks the
        /// balance.
        /// </summary>
        private void OpenPurchaseCoinsPopup(ELNONEX.RB.Data.IAPSettings.Setting productSetting)
        {
            PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) => {
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize(LocalizationManager.SHOP_HUD_CONFIRM_POPUP_TITLE));
                p_popup.SetBodyText(LocalizationManager.LocalizeFormat(LocalizationManager.SHOP_HUD_CONFIRM_POPUP_BODY, "$" + productSetting.price, string.Format("{0} {1}" ,productSetting.amount, LocalizationManager.Localize(LocalizationManager.HARD_CURRENCY))));
                p_popup.SetButtonCount(2);
                p_popup.SetButtonColor(DialoguePopup.ButtonType.Left, ELNONEX.UI.DefaultImageColor.ColorType.Red);
                p_popup.SetRightButtonCallback(() => {
                    PurchaseConfirmCoinsOKCb();
                });
            });
        }

        /// <summary>
        /// Fills the inline confirm panel for one product and binds its OK to the matching
        /// callback. For example, amount 1000 and price 50 show "+1,000" and "-50", or "$50" for a
        /// real-money item. The slide title is hidden while the panel shows, and ResetSlide makes
        /// it visible again.
        /// </summary>
        private void UpdateProduct(ELNONEX.RB.Data.IAPSettings.Setting productSetting)
        {
            m_shoppingView.ShoppingExchangeConfirm.SetIcons(productSetting);
            m_shoppingView.ShowPurchaseOkGo(false);
            switch (productSetting.productEnumType)
            {
                case ELNONEX.RB.Data.IAPSettings.EProductType.Purchase:
                    
                    if (productSetting.costEnumType == IAPSettings.EItemType.None)
                    {
                        m_shoppingView.ShoppingExchangeConfirm.SetFirstPriceTxt(string.Format("+{0}", productSetting.amount.ToString("N0")));
                        m_shoppingView.ShoppingExchangeConfirm.SetSecondPriceTxt(string.Format("-{0}", productSetting.price.ToString("N0")));
                        m_shoppingView.ShoppingExchangeConfirm.SetOKBtnCb(PurchaseConfirmCoinsOKCb);
                    }
                    else
                    {
                        m_shoppingView.ShoppingExchangeConfirm.SetFirstPriceTxt(string.Format("+{0}", productSetting.amount.ToString("N0")));
                        m_shoppingView.ShoppingExchangeConfirm.SetSecondPriceTxt(string.Format("${0}", productSetting.price.ToString("N0")));
                        m_shoppingView.ShoppingExchangeConfirm.SetOKBtnCb(PurchaseConfirmBillsOKCb);
                    }
                    m_shoppingView.SetSlideTitleVisible(false);
                    m_shoppingView.ShoppingExchangeConfirm.SetVisible(true);
                    m_shoppingView.ShoppingExchangeConfirm.Show();
                    break;
                case ELNONEX.RB.Data.IAPSettings.EProductType.Exchange:
                    m_shoppingView.ShoppingExchangeConfirm.SetFirstPriceTxt(string.Format("+{0}", productSetting.amount.ToString("N0")));
                    m_shoppingView.ShoppingExchangeConfirm.SetSecondPriceTxt(string.Format("-{0}", productSetting.price.ToString("N0")));
                    m_shoppingView.ShoppingExchangeConfirm.SetOKBtnCb(ExchangeConfirmCoinsOKCb);
                    m_shoppingView.SetSlideTitleVisible(false);
                    m_shoppingView.ShoppingExchangeConfirm.SetVisible(true);
                    m_shoppingView.ShoppingExchangeConfirm.Show();
                    break;
            }
        }

        /// <summary>
        /// Forwards the invite code tile click as a request to show the invitation code screen.
        /// </summary>
        private ELNONEX.Event.EventResult OnShareCodeClicked(object eventData)
        {
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.UI_InvitationCode_Show, null);
            return null;
        }

        private ELNONEX.Event.EventResult OnFBLoginClicked(object eventData)
        {
            OnFbBtnClick();
            return null;
        }

        /// <summary>
        /// The balance handlers expect a boxed int and pass it straight to the view.
        /// </summary>
        private ELNONEX.Event.EventResult OnSetCoin(object eventData)
        {
            m_shoppingView.SetCoins((int)eventData);
            return null;
        }

        private ELNONEX.Event.EventResult OnSetGold(object eventData)
        {
            m_shoppingView.SetGold((int)eventData);
            return null;
        }

        private ELNONEX.Event.EventResult OnFacebookUpdateProfileImage(object eventData)
        {
            OnLoginCallback();
            return null;
        }

        /// <summary>
        /// Hides the login tile once Facebook login has succeeded; otherwise the tile stays as
        /// CreateProducts left it.
        /// </summary>
        private void OnLoginCallback()
        {
            if (ServiceLocator<ELNONEX.SDK.FaceBookManager>.Instance.IsLogInSuccess)
            {
                m_shoppingView.ShowFBLoginObj(false);
            }
        }

        private ELNONEX.Event.EventResult OnGachaItemClicked(object eventData)
        {

            // Non-int data is ignored. Index 0 is the value UpdateGachaPage uses to reset the
            // description.
            if (eventData == null || !(eventData is int))
            {
                return null;
            }

            int idx = (int)eventData;
            m_shoppingView.SetGachaDisciption(idx);
            return null;
        }
        #endregion
    }
}
