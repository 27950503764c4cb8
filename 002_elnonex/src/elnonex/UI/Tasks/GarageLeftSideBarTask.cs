/*
 * Drives the garage's left side bar from game events and keeps its selection state in a few
 * fields. A tab event opens the bar if needed, sets the current page and calls SetupPage, which
 * clears the page's grid and refills it from the catalogue, honouring the owned-only filter. A
 * selection event stores the picked sku (and boost item id for trails), asks the vehicle platform
 * to preview it and switches the name, buy, activate and in-use widgets. Activate and buy then act
 * on the current page and the stored sku, so they only work after a pick made since the last page
 * change. A bought-inventory event marks the catalogue entry owned and rebuilds the page.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.StateManagement;
using ELNONEX.UI.Views;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.RB.Data;

namespace ELNONEX.UI.Tasks
{
    /// <summary>
    /// The garage's left side bar: the trails, wheels, toppers and explosions pages. A tab opens
    /// the bar on its page and fills it from the garage catalogue; picking an item previews it on
    /// the platform and shows buy, activate or in-use; activate equips it on the local player's
    /// profile and buy purchases it.
    /// </summary>
    public class GarageLeftSideBarTask : Task
    {
        /// <summary>
        /// None means no page is chosen; SetupPage does nothing for it and GetInfo finds no
        /// catalogue, so activate and buy do nothing.
        /// </summary>
        enum Page
        {
            None,
            Trails,
            Wheels,
            Toppers,
            Explosions
        }

        /// <summary>
        /// Equip show type of the page's dropdown: every item, or only the owned ones.
        /// </summary>
        const int SHOW_ALL = 0;
        const int SHOW_OWNED = 1;

        GarageLeftSideBarView m_view;

        Page m_currentPage = Page.None;
        /// <summary>
        /// Shared by all pages and kept across page switches; OpenPage pushes it back into the
        /// dropdown so the control matches the filter in use.
        /// </summary>
        int m_showType = SHOW_ALL;
        /// <summary>
        /// Set only by Open and cleared by Close and by hiding; it keeps Open and Close from
        /// running twice and gates OnBoughtInventory.
        /// </summary>
        bool m_isOpen;

        /// <summary>
        /// Key for ownership, price, activate and buy; cleared on every page open and on close, so
        /// the buttons act only on an item picked on the current page.
        /// </summary>
        string m_selectedSku;
        /// <summary>
        /// Set only by trail selection and never cleared; activate on the Trails page writes it to
        /// the player together with the sku.
        /// </summary>
        int m_selectedBoostItemId;

        /// <summary>
        /// Target x positions passed to the view's animation: open slides to 0, close to -600, both
        /// over the same duration.
        /// </summary>
        float m_barOpenPosX = 0.0f;
        float m_barClosePosX = -600.0f;
        float m_animationDuration = 0.3f;

        /// <summary>
        /// Gets and prepares the view, then subscribes every handler; all handlers return null
        /// except the bar-moving query, which returns a result.
        /// </summary>
        public GarageLeftSideBarTask()
        {
            m_view = MainUiManager.Instance.GetUi<GarageLeftSideBarView>(GarageLeftSideBarView.UI_PREFAB_PATH);
            m_view.Preload(OnPreload);
            m_view.Initial();

            ListenForEvent(EGameEvents.UI_Garage_LeftSidebarOpen, OnLeftSidebarOpen);
            ListenForEvent(EGameEvents.UI_Garage_LeftSidebarClose, OnLeftSidebarClose);
            ListenForEvent(EGameEvents.UI_Garage_IsLeftSideBarMoving, OnLeftSideBarMoving);

            ListenForEvent(EGameEvents.UI_Garage_TrailsPageTabClick, OnTrailsPageTabClick);
            ListenForEvent(EGameEvents.UI_Garage_WheelsPageTabClick, OnWheelsPageTabClick);
            ListenForEvent(EGameEvents.UI_Garage_ToppersPageTabClick, OnToppersPageTabClick);
            ListenForEvent(EGameEvents.UI_Garage_ExplosionsPageTabClick, OnExplosionsPageTabClick);
            ListenForEvent(EGameEvents.GARAGE_EQUIP_SHOW_TYPE_CHANGE, OnShowTypeChange);

            ListenForEvent(EGameEvents.Somewhere_TrailEffectSelected, OnTrailSelected);
            ListenForEvent(EGameEvents.Somewhere_WheelEffectSelected, OnWheelSelected);
            ListenForEvent(EGameEvents.Somewhere_TopperEffectSelected, OnTopperSelected);
            ListenForEvent(EGameEvents.Somewhere_ExplosionEffectSelected, OnExplosionSelected);

            ListenForEvent(EGameEvents.UI_Garage_LeftSideActivateClick, OnActivateClick);
            ListenForEvent(EGameEvents.UI_Garage_LeftSideBuyClick, OnBuyClick);
            ListenForEvent(EGameEvents.Network_BoughtInventory, OnBoughtInventory);
        }

        private void OnPreload()
        {
        }

        /// <summary>
        /// The base is torn down first, then the view if one was obtained.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();

            if (null != m_view)
            {
                m_view.Destroy();
            }
        }

        /// <summary>
        /// Pause and Resume reuse Show, so a pause drops the open state and a resume shows the bar
        /// closed again.
        /// </summary>
        public override void Pause()
        {
            Show(false);
        }

        public override void Resume()
        {
            Show(true);
        }

        /// <summary>
        /// The bar is shown closed with no tab selected; a tab or the open event opens it.
        /// </summary>
        public override void Show(bool show)
        {
            if (show)
            {
                // m_isOpen is not set here; it was cleared when the bar was hidden, so the next
                // Open is allowed.
                m_view.ResetAnimation();
                m_view.ResetToggles();
                m_view.TransitionIn(null);
                m_view.SetCloseButtonActive(false);
                m_view.SetItemNameActive(false);
            }
            else
            {
                // Hiding clears the open flag and page directly instead of calling Close, so no
                // platform close event is sent and m_selectedSku is left as it was.
                m_isOpen = false;
                m_currentPage = Page.None;
                m_view.TransitionOut(null);
            }
        }

        public override void Update(float deltaTime)
        {
        }

        #region Bar
        EventResult OnLeftSidebarOpen(object eventData)
        {
            Open();
            return null;
        }

        EventResult OnLeftSidebarClose(object eventData)
        {
            Close();
            return null;
        }

        EventResult OnLeftSideBarMoving(object eventData)
        {
            // Lets other listeners ask whether the view's bar animation is still running.
            return new EventResult(true, m_view.IsBarMoving());
        }

        void Open()
        {
            // A request that arrives while the bar animates is dropped, not queued; m_isOpen stays
            // false and a later event has to open it.
            if (m_isOpen || m_view.IsBarMoving())
            {
                return;
            }

            m_isOpen = true;
            m_view.SetCloseButtonActive(true);
            m_view.SetRightDarkBg(true);
            m_view.OnAnimationPlay(m_barOpenPosX, m_animationDuration);
        }

        /// <summary>
        /// Closing drops the preview, so the platform shows the equipped items again.
        /// </summary>
        void Close()
        {
            // Close has no moving check, so it may start while the open animation still runs.
            if (!m_isOpen)
            {
                return;
            }

            m_isOpen = false;
            m_currentPage = Page.None;
            m_selectedSku = null;

            m_view.ResetToggles();
            m_view.SetAllPagesActive(false);
            m_view.SetAllButtonsActive(false);
            m_view.SetItemNameActive(false);
            m_view.SetCloseButtonActive(false);
            m_view.SetRightDarkBg(false);
            m_view.OnAnimationPlay(m_barClosePosX, m_animationDuration);

            // Sent only after the view is reset, and only when the bar really was open.
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_Garage_LeftSidebarClose_Platform, null);
        }
        #endregion

        #region Pages
        EventResult OnTrailsPageTabClick(object eventData)
        {
            OpenPage(Page.Trails);
            return null;
        }

        EventResult OnWheelsPageTabClick(object eventData)
        {
            OpenPage(Page.Wheels);
            return null;
        }

        EventResult OnToppersPageTabClick(object eventData)
        {
            OpenPage(Page.Toppers);
            return null;
        }

        EventResult OnExplosionsPageTabClick(object eventData)
        {
            OpenPage(Page.Explosions);
            return null;
        }

        EventResult OnShowTypeChange(object eventData)
        {
            // eventData must be a boxed int; any other type throws on the cast. With no page open
            // the rebuild does nothing.
            m_showType = (int)eventData;
            SetupPage();
            return null;
        }

        /// <summary>
        /// A tab on a closed bar opens it first, telling the bottom bar and the platform.
        /// </summary>
        void OpenPage(Page page)
        {
            if (!m_isOpen)
            {
                // This task also listens for that event, so opening goes through
                // OnLeftSidebarOpen; if the bar is moving the open is skipped but the page below
                // is still set up.
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_Garage_LeftSidebarOpen, null);
            }

            m_currentPage = page;
            // A new page drops the old pick so activate or buy cannot act on an item from another
            // page.
            m_selectedSku = null;

            m_view.SetAllPagesActive(false);
            m_view.SetAllButtonsActive(false);
            m_view.SetItemNameActive(false);
            m_view.SetDropDownValue(m_showType);

            switch (page)
            {
                case Page.Trails:
                    m_view.SetTrailsPageActive(true);
                    break;
                case Page.Wheels:
                    m_view.SetWheelsPageActive(true);
                    break;
                case Page.Toppers:
                    m_view.SetToppersPageActive(true);
                    break;
                case Page.Explosions:
                    m_view.SetExplosionsPageActive(true);
                    break;
            }

            // The platform only gets a flag: true for the Trails page, false for the other three.
            Services.Get<EventManager>().SendEvent(EGameEvents.VehiclePlatform_OnReceiveGarageCurrentPage, page == Page.Trails);
            SetupPage();
        }

        /// <summary>
        /// Rebuilds the current page's items from the catalogue, keeping only owned ones when the
        /// show type asks for it.
        /// </summary>
        void SetupPage()
        {
            switch (m_currentPage)
            {
                case Page.Trails:
                    SetupTrailsPage();
                    break;
                case Page.Wheels:
                    SetupWheelsPage();
                    break;
                case Page.Toppers:
                    SetupToppersPage();
                    break;
                case Page.Explosions:
                    SetupExplosionsPage();
                    break;
            }
        }

        void SetupTrailsPage()
        {
            GarageTrailsPage page = m_view.TrailsPage;
            // Clearing first keeps repeated SetupPage calls, such as after a filter change or
            // purchase, from adding duplicate items.
            ClearGrid(page.transform);

            // Trails come from the boost trail list, not the garage catalogue, and use IsOwned, so
            // the default trail counts as owned and is kept by the owned-only filter; wheels,
            // toppers and explosions read the catalogue's owned flag directly.
            BoostEffectData[] trails = Services.Get<BoostTrailService>().GetBoostTrailList();
            for (int i = 0; i < trails.Length; ++i)
            {
                bool owned = IsOwned(Page.Trails, trails[i].sku);
                if (m_showType == SHOW_OWNED && !owned)
                    continue;

                GarageLeftSideItem item = CreateItem(page.CreateItem(trails[i].sku, GetPrice(Page.Trails, trails[i].sku)), page.RegisterToggle);
                item.SetData_Trail(trails[i], "GarageTrailIconAtlas", owned);
                // Trails highlight by boost item id, while the other pages compare skus.
                item.SetActiveBgActive(trails[i].boost_item_id == Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedBoostItemId());
            }
            page.UpdateGridSize();
        }

        void SetupWheelsPage()
        {
            GarageWheelsPage page = m_view.WheelsPage;
            ClearGrid(page.transform);

            GarageData catalogue = Services.Get<GarageService>().WheelData;
            // The condition rechecks catalogue and items each pass, so a missing catalogue just
            // yields an empty page; entries with no CarResSettings wheel data are skipped.
            for (int i = 0; catalogue != null && catalogue.items != null && i < catalogue.items.Length; ++i)
            {
                WheelItemData data = Services.Get<CarResSettings>().GetWheelItemData(catalogue.items[i].sku);
                if (data == null || (m_showType == SHOW_OWNED && !catalogue.items[i].owned))
                    continue;

                GarageLeftSideItem item = CreateItem(page.CreateItem(data.sku, GetPrice(Page.Wheels, data.sku)), page.RegisterToggle);
                item.SetData_Wheel(data, data.imageAtlas, catalogue.items[i].owned);
                item.SetActiveBgActive(data.sku == Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedWheelSku());
            }
            page.UpdateGridSize();
        }

        void SetupToppersPage()
        {
            GarageToppersPage page = m_view.ToppersPage;
            ClearGrid(page.transform);

            GarageData catalogue = Services.Get<GarageService>().TopperData;
            for (int i = 0; catalogue != null && catalogue.items != null && i < catalogue.items.Length; ++i)
            {
                TopperItemData data = Services.Get<CarResSettings>().GetTopperItemData(catalogue.items[i].sku);
                if (data == null || (m_showType == SHOW_OWNED && !catalogue.items[i].owned))
                    continue;

                GarageLeftSideItem item = CreateItem(page.CreateItem(data.sku, GetPrice(Page.Toppers, data.sku)), page.RegisterToggle);
                item.SetData_Topper(data, data.imageAtlas, catalogue.items[i].owned);
                item.SetActiveBgActive(data.sku == Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedTopperSku());
            }
            page.UpdateGridSize();
        }

        void SetupExplosionsPage()
        {
            GarageExplosionsPage page = m_view.ExplosionsPage;
            ClearGrid(page.transform);

            GarageData catalogue = Services.Get<GarageService>().ExplosionData;
            for (int i = 0; catalogue != null && catalogue.items != null && i < catalogue.items.Length; ++i)
            {
                if (m_showType == SHOW_OWNED && !catalogue.items[i].owned)
                    continue;

                // Explosions get no settings lookup: a fresh data object carries only the
                // catalogue sku to the item.
                StadiumGoalCelebrateData data = new StadiumGoalCelebrateData();
                data.sku = catalogue.items[i].sku;

                GarageLeftSideItem item = CreateItem(page.CreateItem(data.sku, GetPrice(Page.Explosions, data.sku)), page.RegisterToggle);
                item.SetData_Explosion(data, "atlas", catalogue.items[i].owned);
                item.SetActiveBgActive(data.sku == Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedExplosionSku());
            }
            page.UpdateGridSize();
        }

        /// <summary>
        /// Takes the page's new item, shows it and joins its toggle to the page's toggle group.
        /// </summary>
        GarageLeftSideItem CreateItem(GameObject itemObj, System.Action<Toggle> registerToggle)
        {
            // The item is shown, its Toggle is handed to the page's register callback, and its
            // GarageLeftSideItem component is returned (null if the object lacks one).
            itemObj.SetActive(true);
            registerToggle(itemObj.GetComponent<Toggle>());
            return itemObj.GetComponent<GarageLeftSideItem>();
        }

        /// <summary>
        /// Destroys the page's active items; the item template stays inactive in the prefab, so it
        /// is kept.
        /// </summary>
        void ClearGrid(Transform page)
        {
            // Passing false skips inactive objects, which is why the inactive template survives;
            // Unity's Object.Destroy takes effect at the end of the frame, not at once.
            GarageLeftSideItem[] items = page.GetComponentsInChildren<GarageLeftSideItem>(false);
            for (int i = 0; i < items.Length; ++i)
            {
                Object.Destroy(items[i].gameObject);
            }
        }
        #endregion

        #region Items
        EventResult OnTrailSelected(object eventData)
        {
            // eventData is a boxed int boost item id; if no trail matches, the sku becomes null
            // and an empty name is shown. The trail's id, not a display name, is used as the name.
            m_selectedBoostItemId = (int)eventData;
            BoostEffectData trail = Services.Get<BoostTrailService>().GetBoostTrailByBoostItemId(m_selectedBoostItemId);
            m_selectedSku = trail != null ? trail.sku : null;

            // The platform preview is requested before the widgets change.
            Services.Get<EventManager>().SendEvent(EGameEvents.VehiclePlatform_InstallTrail, m_selectedBoostItemId);
            UpdateSelectedItem(Page.Trails, trail != null ? trail.id : string.Empty,
                m_selectedBoostItemId == Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedBoostItemId());
            return null;
        }

        EventResult OnWheelSelected(object eventData)
        {
            // eventData is the wheel sku; the shown name is the catalogue's translated display
            // name, falling back to the sku.
            m_selectedSku = (string)eventData;

            Services.Get<EventManager>().SendEvent(EGameEvents.VehiclePlatform_InstallWheel, m_selectedSku);
            UpdateSelectedItem(Page.Wheels, GetItemName(Services.Get<GarageService>().WheelData),
                m_selectedSku == Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedWheelSku());
            return null;
        }

        EventResult OnTopperSelected(object eventData)
        {
            m_selectedSku = (string)eventData;

            Services.Get<EventManager>().SendEvent(EGameEvents.VehiclePlatform_InstallTopper, m_selectedSku);
            UpdateSelectedItem(Page.Toppers, GetItemName(Services.Get<GarageService>().TopperData),
                m_selectedSku == Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedTopperSku());
            return null;
        }

        EventResult OnExplosionSelected(object eventData)
        {
            m_selectedSku = (string)eventData;

            // Explosions send no platform preview event; only the side bar widgets change.
            UpdateSelectedItem(Page.Explosions, GetItemName(Services.Get<GarageService>().ExplosionData),
                m_selectedSku == Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedExplosionSku());
            return null;
        }

        /// <summary>
        /// An owned item shows in use or activate; one not owned shows its price and buy.
        /// </summary>
        void UpdateSelectedItem(Page page, string name, bool inUse)
        {
            // Example: an owned wheel equal to the player's selected wheel shows only the in-use
            // image; an owned wheel that differs shows activate; an unowned one shows buy and its
            // price.
            bool owned = IsOwned(page, m_selectedSku);

            m_view.SetItemNameText(name);
            m_view.SetItemNameActive(true);
            m_view.SetBuyButtonActive(!owned);
            m_view.SetActivateButtonActive(owned && !inUse);
            m_view.SetInUseImageActive(owned && inUse);
            if (!owned)
            {
                // The price is 0 when the sku has no catalogue entry.
                m_view.SetBuyPriceText(GetPrice(page, m_selectedSku).ToString());
            }
        }

        EventResult OnActivateClick(object eventData)
        {
            // Checks ownership against the current page, not the page the selection came from.
            if (string.IsNullOrEmpty(m_selectedSku) || !IsOwned(m_currentPage, m_selectedSku))
            {
                return null;
            }

            LocalPlayerCtrl player = Services.Get<PlayerManager>().GetLocalPlayer();
            switch (m_currentPage)
            {
                case Page.Trails:
                    // Trails store both the boost item id and the sku on the player.
                    player.SetSelectedBoostItemId(m_selectedBoostItemId);
                    player.SetSelectedTrailSku(m_selectedSku);
                    break;
                case Page.Wheels:
                    player.SetSelectedWheelSku(m_selectedSku);
                    break;
                case Page.Toppers:
                    player.SetSelectedTopperSku(m_selectedSku);
                    break;
                case Page.Explosions:
                    player.SetSelectedExplosionSku(m_selectedSku);
                    break;
            }

            m_view.SetActivateButtonActive(false);
            m_view.SetInUseImageActive(true);
            // Rebuilding moves the active highlight to the newly equipped item.
            SetupPage();
            return null;
        }

        /// <summary>
        /// Buys the selected item with the currency its catalogue entry is priced in.
        /// </summary>
        EventResult OnBuyClick(object eventData)
        {
            // Null when nothing is selected or the sku has no catalogue entry, so a default item
            // missing from the catalogue cannot be bought; ownership here is the catalogue flag
            // only.
            SingleCarDataRoot info = GetInfo(m_currentPage, m_selectedSku);
            if (info == null || info.owned)
            {
                return null;
            }

            // Same rule as GetPrice, so price and currency match. Example: hard 0, soft 500 gives
            // "soft_currency" and 500.
            string currency = info.data.hard_currency > 0 ? "hard_currency" : "soft_currency";
            // When the popup manager reports the dialog is needed, no request is sent.
            if (PopupManager.Instance.NeedToShowNotEnoughCurrencyDialog(GetPrice(m_currentPage, m_selectedSku), currency))
            {
                return null;
            }

            // The processing overlay stays up until OnBoughtInventory hides it.
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowProcessingUI, true);
            HTTPRequests.BuyInventory.Send(info.sku, currency);
            return null;
        }

        /// <summary>
        /// A bought item is marked owned in the catalogue and the page and buttons show it so.
        /// </summary>
        EventResult OnBoughtInventory(object eventData)
        {
            // The response is handled only while the bar is open with a selection; otherwise even
            // the overlay is left as it is.
            if (!m_isOpen || string.IsNullOrEmpty(m_selectedSku))
            {
                return null;
            }

            Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowProcessingUI, false);
            // Null data is treated as a failed purchase: the overlay is hidden and nothing is
            // marked owned.
            if (eventData == null)
            {
                return null;
            }

            SingleCarDataRoot info = GetInfo(m_currentPage, m_selectedSku);
            if (info != null)
            {
                // Marking the entry locally lets IsOwned and the owned-only filter see the
                // purchase at once; a profile request follows.
                info.owned = true;
            }
            HTTPRequests.GetProfile.Send();

            m_view.SetBuyButtonActive(false);
            m_view.SetActivateButtonActive(true);
            SetupPage();
            return null;
        }
        #endregion

        #region Catalogue
        /// <summary>
        /// Returns null for an empty sku, Page.None, or a missing catalogue or item array;
        /// otherwise whatever GetItemBySku finds.
        /// </summary>
        SingleCarDataRoot GetInfo(Page page, string sku)
        {
            if (string.IsNullOrEmpty(sku))
            {
                return null;
            }

            GarageData catalogue = null;
            switch (page)
            {
                case Page.Trails:
                    catalogue = Services.Get<GarageService>().TrailData;
                    break;
                case Page.Wheels:
                    catalogue = Services.Get<GarageService>().WheelData;
                    break;
                case Page.Toppers:
                    catalogue = Services.Get<GarageService>().TopperData;
                    break;
                case Page.Explosions:
                    catalogue = Services.Get<GarageService>().ExplosionData;
                    break;
            }
            return catalogue == null || catalogue.items == null ? null : catalogue.GetItemBySku(sku);
        }

        /// <summary>
        /// The default trail, wheel and topper are always owned.
        /// </summary>
        bool IsOwned(Page page, string sku)
        {
            // Defaults are checked before the catalogue, so they count as owned even without an
            // entry; explosions have no default rule.
            if ((page == Page.Trails && sku == Services.Get<BoostTrailService>().GetDefaultBoostSku())
                || (page == Page.Wheels && sku == Services.Get<GarageService>().GetDefaultWheelSku())
                || (page == Page.Toppers && sku == Services.Get<GarageService>().GetDefaultTopperSku()))
            {
                return true;
            }

            SingleCarDataRoot info = GetInfo(page, sku);
            return info != null && info.owned;
        }

        int GetPrice(Page page, string sku)
        {
            SingleCarDataRoot info = GetInfo(page, sku);
            if (info == null || info.data == null)
            {
                return 0;
            }
            // A positive hard price wins. Example: hard 20 and soft 500 gives 20; hard 0 gives the
            // soft price.
            return info.data.hard_currency > 0 ? info.data.hard_currency : info.data.soft_currency;
        }

        string GetItemName(GarageData catalogue)
        {
            SingleCarDataRoot info = catalogue == null || catalogue.items == null ? null : catalogue.GetItemBySku(m_selectedSku);
            // Falls back to the raw sku when there is no entry or no translation.
            return info != null && info.translated != null ? info.translated.display_name : m_selectedSku;
        }
        #endregion
    }
}
