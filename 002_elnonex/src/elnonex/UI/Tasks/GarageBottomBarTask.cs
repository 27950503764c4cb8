/*
 * Drives the garage bottom bar UI by reacting to game events: it slides the side bar and car page
 * in and out, builds a pooled grid of car icons or car model icons for the chosen sub tab, builds
 * a collections grid, and updates the activate, in-use and buy controls. Init pulls the current
 * garage data from GarageService and rebuilds the view, and most tab and reset handlers funnel
 * into SetupCarsPage to refill the grid. The selected and previewed car is shared through
 * GarageService.CurrentPreviewCarId and CurrentPreviewCarUnitId. A purchase records the car id in
 * OnBuyNewCarClick. The server reply in OnBoughtInventory or OnPurchaseFulfilled then sets a flag,
 * so the next Init selects the bought car after a short timer.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ELNONEX.StateManagement;
using ELNONEX.UI.Views;
using ELNONEX.Event;
using ELNONEX.Utils;
using ri;

namespace ELNONEX.UI.Tasks
{
    public class GarageBottomBarTask : Task
    {
        /// <summary>
        /// Assigned once in the constructor. Destroy, Init and SwitchSubTabButtons test it for null
        /// before use.
        /// </summary>
        GarageBottomBarView m_view;

        /// <summary>
        /// Keyed by the inventory entry id as a string and refilled by SetupCarsPage after
        /// ClearCarIcons empties it. On a repeated key the first icon stays and an error is logged.
        /// Its count is what GarageCarCount reports.
        /// </summary>
        Dictionary<string, GarageCarIcon> m_carIconMap = new Dictionary<string, GarageCarIcon> ();
        /// <summary>
        /// Keyed by data.car_id as a string, so two inventory entries of the same car share one key
        /// and only the first icon is kept.
        /// </summary>
        Dictionary<string, GarageCarIcon> m_carIdVsIconMap = new Dictionary<string, GarageCarIcon> ();
        /// <summary>
        /// Collection icons keyed by the integer inventory id. Unlike the car icon pool, these are
        /// destroyed rather than hidden when cleared.
        /// </summary>
        Dictionary<int, GarageCarIcon> m_collectionsCarIdVsIconMap = new Dictionary<int, GarageCarIcon> ();
        /// <summary>
        /// Maps a tag to its list of model keys. SetCarModelMap fills it once, and
        /// SetupCarsPage("AllCars") indexes it directly, so SetCarModelMap has to run first, as
        /// Init does.
        /// </summary>
        Dictionary<string, List<string>> m_carModelTextureSubTabsMap = new Dictionary<string, List<string>> ();

        /// <summary>
        /// Pool of car icons reused by position: CreateCarIcon hands out entry i for the i-th icon
        /// of a rebuild. ClearCarIcons hides entries instead of destroying them.
        /// </summary>
        List<GarageCarIcon> m_carIconTemplates = new List<GarageCarIcon> ();
        /// <summary>
        /// Pool of model icons used by the AllCars grid, reused by index the same way as the car
        /// icon pool.
        /// </summary>
        List<GarageCarModelIcon> m_carModelIconTemplates = new List<GarageCarModelIcon> ();

        /// <summary>
        /// Replaced from GarageService in Init and SetupCarsPage, and by the payload of the
        /// inventory event. OnTappingCarIcon and SetupCollectionsPage read it.
        /// </summary>
        GarageData m_setting;

        /// <summary>
        /// Set by OnBuyNewCarClick and OnPurchaseFulfilled, and cleared by OnLeftSideOpen and by
        /// the delayed step in Init. OnBoughtInventory ignores a purchase reply while it is 0.
        /// </summary>
        int m_currentBuyingCarId;
        /// <summary>
        /// Unit id of the car just bought. It comes from the purchase reply or from the car's first
        /// owner entry, and is reset to 0 after Init selects that car.
        /// </summary>
        int m_boughtCarUnitId;
        /// <summary>
        /// When true, the next Init previews and selects the bought car instead of only the
        /// player's active car. Init clears it inside its timer callback.
        /// </summary>
        bool m_isDirectlyBuyCarBack;

        /// <summary>
        /// Holds the icon last handed out by CreateCarIcon. It is reset to null at the start of
        /// every call.
        /// </summary>
        GarageCarIcon m_cacheIcon;
        GarageCarModelIcon m_cacheModelIcon;

        /// <summary>
        /// Never assigned, so it stays 0 and the side bar travel distance is |0 - 340| = 340.
        /// </summary>
        float m_sideBarStartPos;
        float m_sideBarEndPos = 340.0f;
        // 車被點擊後的位置
        float m_carPageStartPos = 625.0f;
        /// <summary>
        /// Travel distance of the car page tween is |625 - 945| = 320.
        /// </summary>
        float m_carPageEndPos = 945.0f;
        // 次級界面的位置
        float m_subTabStartPos = 2530.0f;
        /// <summary>
        /// PlaySubTabAnimation snaps the sub tab row between these two x values with no tween.
        /// </summary>
        float m_subTabEndPos = 325.0f;

        /// <summary>
        /// Shared by the side bar tween, the car page tween and the delay in Close before toggles
        /// become interactable again.
        /// </summary>
        float m_animationDuration = 0.3f;
        /// <summary>
        /// Y slots for the right-hand buy buttons. ShowBuyButtons puts the first visible button at
        /// -244 and a later one at -420.
        /// </summary>
        float m_firstRightButtonPosY = -244.0f;
        float m_secondRightButtonPosY = -420.0f;
        /// <summary>
        /// Sub tab count above which the sub tab row becomes scrollable. Exactly 6 tabs does not
        /// scroll; 7 does.
        /// </summary>
        int m_subTabNeedScroll = 6;

        #region For Car Model Icons New UI
        /// <summary>
        /// Only OnSubTabSwitchTo sets it. While it is non-empty, ResetCarsPage rebuilds the grid
        /// with this tag.
        /// </summary>
        string m_currentCarPage = string.Empty;
        /// <summary>
        /// Sub tab objects owned by this task. They are destroyed and recreated on every
        /// SetupCarModelSubTabs call.
        /// </summary>
        List<GameObject> m_subTabTemplates = new List<GameObject> ();
        /// <summary>
        /// Target of the activate and sell button events. While it is null, those events do
        /// nothing.
        /// </summary>
        GarageCarIcon currentSelectCarIcon;
        #endregion

        public GarageBottomBarTask()
        {
            // Fetches the bar's UI by prefab path from the shared UI manager and starts its
            // preload. OnPreload is empty, so nothing waits on the preload here.
            m_view = MainUiManager.Instance.GetUi<GarageBottomBarView> ("converted/GarageBottomBar.prefab");
            m_view.Preload (OnPreload);

            // Registers every handler. UI_Garage_CarsPageTabClick and UI_Garage_MyCarsTabClick
            // both go to OnMyCarsTabClick, and VehiclePlatform_UpdateCar and
            // UI_Garage_SetLookingAtIcon both go to OnTappingCarIcon.
            ListenForEvent (EGameEvents.UI_Garage_IsBottomBarMoving, OnBottomMoving);
            ListenForEvent (EGameEvents.UI_Garage_LeftSidebarOpen, OnLeftSideOpen);
            ListenForEvent (EGameEvents.UI_Garage_LeftSidebarClose, OnLeftSideClose);
            ListenForEvent (EGameEvents.UI_Garage_BottombarClose, OnBottomClose);
            ListenForEvent (EGameEvents.UI_Garage_CarsPageTabClick, OnMyCarsTabClick);
            ListenForEvent (EGameEvents.UI_Garage_CollectionsPageTabClick, OnCollectionsPageTabClick);

            ListenForEvent (EGameEvents.UI_Garage_ResetCarsPage, ResetCarsPage, true);
            ListenForEvent (EGameEvents.UI_Garage_SetSelectedCar, ChangeSelectedCarBG);
            ListenForEvent (EGameEvents.Garage_PurchaseSlot, OnPurchaseCarSlotComplete);

            ListenForEvent (EGameEvents.Network_GotInventory, OnGotInventory);
            ListenForEvent (EGameEvents.VehiclePlatform_UpdateCar, OnTappingCarIcon);

            #region For Car Model Icons New Function
            ListenForEvent (EGameEvents.UI_Garage_MyCarsTabClick, OnMyCarsTabClick);
            ListenForEvent (EGameEvents.UI_Garage_SubTabClick, OnSubTabClick);
            ListenForEvent (EGameEvents.UI_Garage_SubTabSwitchTo, OnSubTabSwitchTo);
            #endregion

            ListenForEvent (EGameEvents.UI_Garage_ActivateCar, OnActivateCar);
            ListenForEvent (EGameEvents.UI_Garage_SellCar, OnSellCar);
            ListenForEvent (EGameEvents.UI_Garage_ShowActiveButton, OnShowActiveButton);
            ListenForEvent (EGameEvents.UI_Garage_ShowInUseImage, OnShowInUseImage);
            ListenForEvent (EGameEvents.UI_Garage_ShowSellButton, OnShowSellButton);
            ListenForEvent (EGameEvents.UI_Garage_OnGetNewCarClick, OnGetNewCarClick);
            ListenForEvent (EGameEvents.UI_Garage_OnBuyNewCarClick, OnBuyNewCarClick);
            ListenForEvent (EGameEvents.UI_Garage_BuyLuckyGacha, OnBuyLuckyGacha);

            ListenForEvent (EGameEvents.Network_BoughtInventory, OnBoughtInventory);
            ListenForEvent (EGameEvents.Network_PurchaseFulfilled, OnPurchaseFulfilled);
            ListenForEvent (EGameEvents.UI_Garage_SetLookingAtIcon, OnTappingCarIcon);

            ListenForEvent (EGameEvents.UI_Garage_OnSubTabBackButtonClicked, OnSubTabBackButtonClicked);

            ListenForEvent (EGameEvents.FTUE_GET_MASK_DATA_UPGRADE_BUTTON, OnGetUpgradeButtonMaskData, true);
        }

        /// <summary>
        /// Counts icons built in the latest SetupCarsPage call. After the AllCars model grid is
        /// built it is 0, because ClearCarIcons emptied the map and that path adds no car icons.
        /// </summary>
        public int GarageCarCount { get { return m_carIconMap.Count; } }

        private void OnPreload()
        {
        }

        public override void Destroy()
        {
            // Lets the base task tear down first, then destroys the view if it was created.
            base.Destroy ();

            if (null != m_view)
            {
                m_view.Destroy ();
            }
        }

        public override void Pause()
        {
            // Starts the view's exit transition before Show(false) runs Close and turns off the
            // rarity camera.
            m_view.TransitionOut ();
            Show (false);
        }

        public override void Resume()
        {
            // Show(true) runs the full Init, so resuming rebuilds every grid and reloads garage
            // data rather than restoring the paused state.
            Show (true);
        }

        public override void Show(bool show)
        {
            // Showing rebuilds through Init before the enter transition. Hiding only calls Close,
            // which returns early if the bar is moving or already closed.
            if (show)
            {
                Init ();
                m_view.TransitionIn ();
            }
            else
            {
                Close ();
            }

            // The rarity camera follows visibility in both branches, even when Close returned
            // early.
            m_view.SetCarRarityCameraActive(show);
        }
        public override void Update(float deltaTime)
        {
        }

        /// <summary>
        /// Rebuilds the whole bar: view reset, model map, sub tabs, the AllCars grid, and buttons
        /// for the current preview car. If a purchase just completed, it also schedules selection
        /// of the bought car.
        /// </summary>
        public void Init()
        {
            m_setting = Services.Get<GarageService>().CurrentGarageData;

            // set view
            m_view.Initial ();
            m_view.ResetAnimation ();
            m_view.ResetTogglesImage();
            m_view.ResetSubToggles();
            m_view.Show ();

            // Must run before SetupCarsPage below, whose default AllCars tag reads
            // m_carModelTextureSubTabsMap.
            SetCarModelMap ();

            // 重製各個動畫的位置
            SetSideBarPositionY (m_sideBarStartPos);
            // 初始化內容
            SetupCarModelSubTabs();
            // Passing true snaps the sub tab row to x = 2530 through SetSubTabPositionX; no tween
            // runs.
            PlaySubTabAnimation(true);

            // Passed as a boxed bool because the handler is shaped like an event callback that
            // casts its argument.
            OnShowPreviewText (false);
            ResetAllButtons ();

            // The default tag is AllCars, so Init starts on the car model grid, not on a car list.
            SetupCarsPage ();

            if(null != m_view)
            {
                m_view.ShowSubTabBackButton(false);
                m_view.ShowSubTabModelName(false);
            }

            // Resets the preview unit to the player's active car. CurrentPreviewCarId is left as
            // is unless the purchase branch below overwrites it.
            Services.Get<GarageService>().CurrentPreviewCarUnitId=Services.Get<PlayerManager>()
            .GetLocalPlayer().GetSelectedCarUnitId();

            // Set by OnBoughtInventory or OnPurchaseFulfilled before their inventory refresh
            // brings the garage back here.
            if(m_isDirectlyBuyCarBack)
            {
                SingleCarDataRoot tempCarRoot = Services.Get<GarageService>().GetCarInfoById(m_currentBuyingCarId);
                if(tempCarRoot!=null && tempCarRoot.owner_data!=null
                    && tempCarRoot.owner_data.Length>0)
                {
                    // Uses the first owner entry's unit id. When there is none, m_boughtCarUnitId
                    // keeps the value OnBoughtInventory stored, or its current value after
                    // OnPurchaseFulfilled.
                    m_boughtCarUnitId = tempCarRoot.owner_data[0].unitId;
                }

                Services.Get<GarageService>().CurrentPreviewCarId = m_currentBuyingCarId;
                Services.Get<GarageService>().CurrentPreviewCarUnitId = m_boughtCarUnitId;

                // Marks the bought unit as the active one and shows the inactive marker on other
                // owned cars in the current icon pool.
                ChangeSelectedCarBG(m_boughtCarUnitId);

                // The 0.1 s delay lets the rebuild above settle before the selected car page
                // opens. Clearing the three fields inside the callback keeps a later Init from
                // repeating this selection.
                Services.Get<TimerManager>().Schedule(0.1f, (timer) =>
                {
                    // Directly select the new car
                    Services.Get<EventManager>().SendEvent(EGameEvents.UI_Garage_ShowSelectedCarPage, null);

                    #region Car Model Icons New Funcstion
                    SetCurrentSelectedCarIcon(m_boughtCarUnitId);
                    #endregion

                    m_boughtCarUnitId=0;
                    m_currentBuyingCarId=0;
                    m_isDirectlyBuyCarBack=false;
                });
            }

            // Refreshes activate or in-use state for whichever car ended up previewed. With a
            // preview unit id of 0 both are simply hidden.
            UpdateBuyAndActivateButtons (Services.Get<GarageService>().CurrentPreviewCarId,
                Services.Get<GarageService>().CurrentPreviewCarUnitId);
            m_view.SetUpgradeButtonActive(true);
        }

        EventResult OnGotInventory(object eventData)
        {
            // Replaces the cached garage data with the event payload, which must be a GarageData.
            // Init and SetupCarsPage still reload from GarageService, so this copy mainly serves
            // OnTappingCarIcon and SetupCollectionsPage between rebuilds.
            m_setting = (GarageData)eventData;

            return null;
        }

        #region 1.BarPhase
        // 開啟左邊按鈕
        public void Open()
        {
			// Returns early while a tween is running or the bar is already open, so repeated tab
			// clicks do not stack animations.
			if (m_view.IsBarMoving () || m_view.IsBarOpen ())
            {
                return;
            }

            Services.Get<EventManager> ().SendEvent (EGameEvents.GameSystem_GarageOpenSnapshotCamera);

            var dataService = Services.Get<StadiumDataService>();
            // Refreshes lock flags from stadium data before the bar opens, so icons built
            // afterwards show current lock state.
            Services.Get<GarageService>().UpdateCarLockStatus(dataService.stadiumData.m_StadiumDataRoot);

            PlayBottomBarAnimation (true);
            m_view.SetCloseButtonActive (true);
        }

        EventResult OnBottomMoving(object eventData)
        {
            // Answers a query event: the response carries whether the bar tween is still running.
            return new EventResult(true, m_view.IsBarMoving());
        }

        EventResult OnLeftSideOpen(object eventData)
        {
            // Clearing the buying id makes OnBoughtInventory ignore any purchase reply that
            // arrives after the left sidebar took over.
            m_currentBuyingCarId = 0;

            Close ();
            m_view.TransitionOut ();
            return null;
        }

        EventResult OnLeftSideClose(object eventData)
        {
            // Asks who owns the top bar. A missing response counts as false, and when the answer
            // is true this handler does nothing.
            bool isFirstTask = (bool)(Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Garage_IsOwnTopBarTask)?.Response ?? false);
            if(isFirstTask)
            {   
                return null;
            }

            m_view.TransitionIn ();

            #region For Car Model Icons New UI Function
            // Puts the sub tab grid back in place when the bar returns after the left sidebar
            // closes.
            m_view.SetSubTabGridToSlideIn();
            #endregion

            return null;
        }

        EventResult OnBottomClose(object eventData)
        {
            // Same ownership query as OnLeftSideClose. When it answers true the close request is
            // ignored.
            bool isFirstTask = (bool)(Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Garage_IsOwnTopBarTask)?.Response ?? false);
            if(isFirstTask)
            {    
                return null;
            }

            Close ();
            return null;
        }

        // 關閉左邊按鈕
        public void Close()
        {
            // Runs before the open check below, so the profile request is sent even when the bar
            // is already closed or moving.
            if (FtueStatus.ShouldStart())
            {
                HTTPRequests.GetProfile.Send();
            }

			// Closing is skipped while a tween runs or when the bar is not open, which makes
			// repeated close events harmless.
			if (m_view.IsBarMoving () || !m_view.IsBarOpen ())
            {
                return;
            }

            m_view.ResetToggles ();
            m_view.ResetSubToggles ();
            m_view.ShowPreviewText (false);
            m_view.SetCloseButtonActive (false);
            PlayBottomBarAnimation (false);
            // Toggles stay non-interactable until OnDelayClosed re-enables them once the closing
            // tween's duration has passed.
            m_view.SetAllTogglesInteractable (false);

            #region For Car Model Icons New Function
            // Hides the back button and model name and shows the sub tab grid again.
            SwitchSubTabButtons(false);
            #endregion

            Services.Get<EventManager>().SendEvent(EGameEvents.UI_Garage_BottombarClosed);
            // Fires after m_animationDuration (0.3 s), which matches the bar tween length, so the
            // pages are hidden only after the bar has slid away.
            Services.Get<TimerManager>().Schedule(m_animationDuration, OnDelayClosed);
        }

        public void OnDelayClosed(Timer timer)
        {
            m_view.SetAllTogglesInteractable (true);
            // Deactivates every page after the close tween, so the next tab click activates only
            // the page it needs.
            m_view.SetAllPagesActive (false);
        }

        /// <summary>
        /// Snaps the side bar to its start or end y, then tweens by the 340 distance. Opening: y is
        /// set to 0, target = current local y + 340. Closing: y is set to 340, target = current
        /// local y - 340.
        /// </summary>
        void PlayBottomBarAnimation(bool isOpen)
        {
            if (isOpen)
            {
                SetSideBarPositionY (m_sideBarStartPos);

            }
            else
            {
                SetSideBarPositionY (m_sideBarEndPos);
            }
            float change = m_sideBarStartPos - m_sideBarEndPos;
            change = Mathf.Abs (change);

            float posY = m_view.GetSideTabsLocalPosition().y;
            if (isOpen)
            {
                posY += change;
            }
            else
            {
                posY -= change;
            }

            m_view.OnBarAnimationPlay (posY, m_animationDuration);
        }

        void SetSideBarPositionY(float posY)
        {
            // Keeps the x of the position read from the view and replaces only y before applying
            // it to the side tabs.
            Vector2 tempPos = m_view.GetCarPageAnchoredPosition();
            tempPos.y = posY;
            m_view.SetSideTabsAnchoredPosition(tempPos);
        }
        #endregion

        #region 2.CarPhase
        // 點車後的狀態
        void PlayCarPageAnimation(bool isOpen)
        {
            if (isOpen)
            {
                SetCarPagePositionY (m_carPageStartPos);

            }
            else
            {
                SetCarPagePositionY (m_carPageEndPos);
            }
            float change = m_carPageStartPos - m_carPageEndPos;
            change = Mathf.Abs (change);

            float posY = m_view.GetCarPageLocalPosition().y;
            if (isOpen)
            {
                posY += change;
            }
            else
            {
                posY -= change;
            }

            m_view.OnCarPageAnimationPlay (posY, m_animationDuration);
        }

        void SetCarPagePositionY(float posY)
        {
            // Keeps the current x and replaces only y, so horizontal scroll placement of the car
            // page is untouched.
            Vector2 tempPos = m_view.GetCarPageLocalPosition();
            tempPos.y = posY;
            m_view.SetCarPageAnchoredPosition(tempPos);
        }
        #endregion


        #region 3.SubTabPhase
        // 次選單
        void PlaySubTabAnimation(bool isOpen)
        {
            // True snaps to x = 2530 and false to x = 325. Unlike the bar and car page, no tween
            // is started.
            if (isOpen)
            {
                SetSubTabPositionX (m_subTabStartPos);
            }
            else
            {
                SetSubTabPositionX (m_subTabEndPos);
            }
        }

        void SetSubTabPositionX(float posX)
        {
            // Keeps the current y and replaces only x.
            Vector2 tempPos = m_view.GetSubTabAnchoredPosition();
            tempPos.x = posX;
            m_view.SetSubTabAnchoredPosition(tempPos);
        }
        #endregion

        #region 4.CarPage Related
        #region 4-1.SubTabsStuff
        /// <summary>
        /// Rebuilds the sub tab row from GarageService's tab names. Each tab carries its name as
        /// toggle event data, which later arrives in OnSubTabClick. A view that fails to create a
        /// tab just logs an error and that tab is skipped.
        /// </summary>
        void SetupCarModelSubTabs()
        {
            // clear pool
            for (int i=0;i<m_subTabTemplates.Count;++i)
            {
                // Previous tabs are destroyed, not pooled, so every Init recreates the whole row.
                GameObject.Destroy(m_subTabTemplates[i]);
            }
            m_subTabTemplates.Clear();

            List<ScTabBtnHelper> tempSubTabToggles = new List<ScTabBtnHelper>();
            List<string> tempSubTabNames = Services.Get<GarageService>().GetCarModelSubTabs();

            for(int i = 0; i < tempSubTabNames.Count; i++)
            {
                GameObject tempSubTabGO = m_view.CreateSubTabs();
                if(null != tempSubTabGO)
                {
                    m_subTabTemplates.Add(tempSubTabGO);

                    // setup ui
                    string eventData = tempSubTabNames[i];

                    Text tempSubTabName = GameObjectUtils.GetChildComponentByPath<Text>(tempSubTabGO, "Name");
                    // The name is parsed as a VehicleModelTypeTag. Only AllCars maps to a specific
                    // text id; other tags fall back to id 0.
                    tempSubTabName.text = GetCarModelLocaliztionTextID(tempSubTabNames[i]);

                    RIToggleActionWithEventData toggleAction = tempSubTabGO.GetComponent<RIToggleActionWithEventData>();
                    if(toggleAction != null)
                    {
                        toggleAction.EventData = eventData;
                    }

                    // Collected even when the component is missing, so the array handed to
                    // SetupSubToggles can hold nulls in that case.
                    tempSubTabToggles.Add(tempSubTabGO.GetComponent<ScTabBtnHelper>());
                }
                else
                {
                    RiDebug.LogError("Unable to instantiate sub tab.");
                }
            }

            #region Scroll Rect Stuff
            // Compares the requested name count, not the created object count. With 7 names,
            // scrolling is enabled even if one tab failed to instantiate.
            if(tempSubTabNames.Count > m_subTabNeedScroll)
            {
                m_view.SetSubTabScrollActive(true);
            }
            else
            {
                m_view.SetSubTabScrollActive(false);
            }
            #endregion

            m_view.SetupSubToggles(tempSubTabToggles.ToArray());
        }
        #endregion

        #region 4-2.CarsPage
        /// <summary>
        /// Refreshes lock state and rebuilds the grid. A model tag in eventData also opens the bar
        /// and switches to that model's list; null only rebuilds the last sub tab page, if any.
        /// </summary>
        EventResult ResetCarsPage(object eventData)
        {
            var dataService = Services.Get<StadiumDataService>();
            Services.Get<GarageService>().UpdateCarLockStatus(dataService.stadiumData.m_StadiumDataRoot);

            #region For Car Model Icons New UI Function
            // Rebuilds the sub tab page chosen through OnSubTabSwitchTo. When eventData is null,
            // the else branch below rebuilds it a second time.
            if(!string.IsNullOrEmpty(m_currentCarPage))
            {
                SetupCarsPage(m_currentCarPage);
            }
            #endregion

            if (eventData != null)
            {
                // The payload must be a string tag. It goes straight to SetupCarsPage, so an
                // unknown tag logs an error there and leaves the grid empty.
                string model = (string)eventData;

                // Open bottom bar and show front page
                Open();
                m_view.SetCarsPageActive(true);

                SetupCarsPage(model);
                // Highlights the previewed car among the freshly built icons. Without this step,
                // the rebuild leaves preview marks from the old grid state.
                ShowLookingAtIcon();
            }
            else
            {
                #region For Car Model Icons New UI Function
                if(!string.IsNullOrEmpty(m_currentCarPage))
                {
                    SetupCarsPage(m_currentCarPage);
                }
                #endregion
            }

            UpdateBuyAndActivateButtons (Services.Get<GarageService>().CurrentPreviewCarId, 
                Services.Get<GarageService>().CurrentPreviewCarUnitId);

            return null;
        }

        #region For Car Model Icons New UI Function
        /// <summary>
        /// Refreshes lock state, then for a tab being switched on rebuilds the grid for that tab's
        /// tag, opens the bar and replays the car page slide. Unlike OnSubTabSwitchTo, it does not
        /// record the tag in m_currentCarPage.
        /// </summary>
        EventResult OnSubTabClick(object eventData)
        {
            var dataService = Services.Get<StadiumDataService>();
            Services.Get<GarageService>().UpdateCarLockStatus(dataService.stadiumData.m_StadiumDataRoot);

            m_view.SetCarsPageActive(true);
            GameEventTypes.ToggleActionDataObject tempToggle = (GameEventTypes.ToggleActionDataObject)eventData;

            // A toggle group also reports the tab being switched off; ignoring isOn == false
            // avoids a second rebuild per click.
            if (tempToggle.isOn)
            {
                SetupCarsPage(tempToggle.eventData.ToString());
                Open();

                // Snapping to y = 625 first and tweening 0.2 s later makes the page visibly slide
                // up after the grid has been rebuilt.
                SetCarPagePositionY(m_carPageStartPos);
                Services.Get<TimerManager>().Schedule(0.2f, (timer) =>
                {
                    PlayCarPageAnimation (true);
                });

                ShowLookingAtIcon();
            }

            return null;
        }

        private EventResult OnSubTabSwitchTo(object eventData)
        {
            // Remembers the tag so later ResetCarsPage calls rebuild this same page.
            m_currentCarPage = eventData.ToString();

            SetupCarsPage(eventData.ToString());
            Open();

            SetCarPagePositionY(m_carPageStartPos);
            Services.Get<TimerManager>().Schedule(0.2f, (timer) =>
            {
                PlayCarPageAnimation (true);
            });

            return null;
        }
        #endregion

        /// <summary>
        /// Empties both lookup maps and hides every pooled car and model icon, ready for
        /// CreateCarIcon to hand them out again. Collection icons are destroyed and their map
        /// cleared, as in ClearCollectionsPage.
        /// </summary>
        void ClearCarIcons()
        {
            m_carIconMap.Clear ();
            m_carIdVsIconMap.Clear ();

            #region For Car Model Icons New UI Function
            // m_carIconTemplates doesn't need to be destoryed anymore, just hide it
            for(int i = 0; i < m_carIconTemplates.Count; i++)
            {
                if(null != m_carIconTemplates[i])
                {
                    m_carIconTemplates[i].gameObject.SetActive(false);
                }
            }

            for(int i = 0; i < m_carModelIconTemplates.Count; i++)
            {
                if(null != m_carModelIconTemplates[i])
                {
                    m_carModelIconTemplates[i].gameObject.SetActive(false);
                }
            }

            // Destroying here means switching back to the cars page also drops the collections
            // grid, which SetupCollectionsPage recreates on demand.
            foreach (KeyValuePair<int, GarageCarIcon> pair in m_collectionsCarIdVsIconMap)
            {
                if(null != pair.Value)
                {
                    GameObject.Destroy(pair.Value.gameObject);
                }
            }
            m_collectionsCarIdVsIconMap.Clear ();
            #endregion
        }

        /// <summary>
        /// Updates the preview to the tapped car and refreshes highlight and buttons. The payload
        /// must be a SelectedCarData. When both ids are non-zero it first picks the matching pooled
        /// icon and stops if the car id is missing from m_setting.
        /// </summary>
        EventResult OnTappingCarIcon(object eventData)
        {
            MainGameDataManager.SelectedCarData selectedCarData = (MainGameDataManager.SelectedCarData)eventData;
            // A zero car id or unit id skips the icon lookup and the existence check, but the
            // preview ids below are still overwritten with those values.
            if (selectedCarData != null && selectedCarData.SelectedCarId != 0 &&
                selectedCarData.SelectedCarUnitId != 0)
            {
                #region For Car Model Icons New UI Function
                SetCurrentSelectedCarIcon(selectedCarData.SelectedCarUnitId);
                #endregion

                SingleCarDataRoot garageSettingCarProfile = m_setting.GetCarInfoById(selectedCarData.SelectedCarId);
                // Leaves the preview unchanged for a car id the cached garage data does not know.
                if (garageSettingCarProfile == null)
                    return null;
            }

            Services.Get<GarageService>().CurrentPreviewCarId = selectedCarData.SelectedCarId;
            Services.Get<GarageService>().CurrentPreviewCarUnitId = selectedCarData.SelectedCarUnitId;
            // With a car id of 0, ShowLookingAtIcon returns at once and earlier highlights stay as
            // they were.
            ShowLookingAtIcon();
            UpdateBuyAndActivateButtons (Services.Get<GarageService>().CurrentPreviewCarId,
                Services.Get<GarageService>().CurrentPreviewCarUnitId);

            return null;
        }
        #endregion

        #region For Car Model Icons New UI Function
        /// <summary>
        /// Leaves a model's car list: restores the sub tab grid and rebuilds the default AllCars
        /// model grid.
        /// </summary>
        EventResult OnSubTabBackButtonClicked(object eventData)
        {
            SwitchSubTabButtons(false);
            SetupCarsPage();
            return null;
        }

        /// <summary>
        /// Linear scan of the whole pool for the first icon with this unit id. With no match the
        /// field stays null, which disables the activate and sell events.
        /// </summary>
        void SetCurrentSelectedCarIcon(int unitId)
        {
            currentSelectCarIcon = null;
            for (int i = 0; i < m_carIconTemplates.Count; i++)
            {
                if (m_carIconTemplates[i].CarUnitID == unitId)
                {
                    currentSelectCarIcon = m_carIconTemplates[i];
                    break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Central rebuild of the car grid. "MyCars" lists owned cars, "AllCars" shows the model
        /// icons, and any other tag lists that model's cars with a back button. Pooled icons are
        /// reused by index, and the active car is placed first.
        /// </summary>
        public void SetupCarsPage(string Tag = "AllCars")
        {
            bool showGameBoy = false;
            bool partialReset = false;
            m_setting = Services.Get<GarageService>().CurrentGarageData;

            // Must run before any icon is created, because CreateCarIcon counts indices from 0
            // against the pool.
            ClearCarIcons ();

            SingleCarDataRoot[] tempCarDatas = null;
            if (Tag == "MyCars")
            {
                // Only owned entries survive the owner_data check in the second loop, because
                // showGameBoy is set here.
                tempCarDatas = m_setting.GetSortCarData();
                showGameBoy = true;
            }
            else if(Tag == "AllCars")
            {
                #region For Car Model Icons New UI Function
                GarageCarModelIcon tempCarModelIcon = null;
                // Builds one model icon per key, each showing how many owned cars carry that tag.
                // Example: five keys give model icons 0 to 4 and a grid width of 5.
                for(int i = 0; i < m_carModelTextureSubTabsMap[Tag].Count; i++)
                {
                    tempCarModelIcon = CreateCarModelIcon(i);
                    tempCarModelIcon.Setup(m_carModelTextureSubTabsMap[Tag][i]);
                    tempCarModelIcon.SetCarNumberText(Services.Get<GarageService>().GetCountOfOwnedCarByTag(m_carModelTextureSubTabsMap[Tag][i]));
                }
                
                m_view.CarsPage.UpdateGridSizeX(m_carModelTextureSubTabsMap[Tag].Count);
                // Skips the car list, the back button switch and the selection lookup, so the car
                // icon maps stay empty for this tag.
                return;
                #endregion
            }
            else
            {
                // Any other string is treated as a model tag looked up in GarageService. A null
                // result logs the tag and leaves the grid empty after ClearCarIcons.
                tempCarDatas = Services.Get<GarageService>().GetCarDataByTag (Tag);
                if (tempCarDatas == null)
                {
                    RiDebug.LogError (Tag + " is null.");
                    return;
                }
                // Makes SwitchSubTabButtons below show the back button and the localized model
                // name instead of the tab grid.
                partialReset = true;
            }
               

            tempCarDatas = Services.Get<GarageService>().SortCars(tempCarDatas);            
            GarageCarIcon tempCarIcon = null;
            int index = 0;

			// This first pass looks only for the player's active car and gives it index 0, so the
			// active car leads the grid. If the active car is not in the list, no icon is created
			// here.
			int currentSelectedCarUnitId = Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedCarUnitId();
            var currentSelectedCarRoot = Services.Get<GarageService>().GetCarDataByUnitId(currentSelectedCarUnitId);
            for (int i = 0; i < tempCarDatas.Length; ++i)
            {
                SingleCarDataRoot tempCarRoot = tempCarDatas [i];
                // Every entry that is not the active car is skipped, and the break below ends the
                // pass after the active car is handled.
                if(tempCarRoot != currentSelectedCarRoot)
                {
                    continue;
                }

                tempCarIcon = CreateCarIcon(index);       
                if (null != tempCarIcon)
                {
                    string strKey = tempCarRoot.id.ToString();
                    string carIdKey = tempCarRoot.data.car_id.ToString();

                    // The active car is assumed owned, so its first owner entry supplies the unit
                    // id and the icon is unmasked.
                    tempCarIcon.Setup(tempCarRoot, tempCarRoot.owner_data[0], tempCarRoot.owner_data[0].unitId);
                    tempCarIcon.SetMask (false);

                    if (!m_carIconMap.ContainsKey (strKey))
                    {
                        m_carIconMap.Add (strKey, tempCarIcon);
                    }
                    else
                    {
                        RiDebug.LogErrorFormat ("repeat key = {0}", strKey);
                    }

                    if (!m_carIdVsIconMap.ContainsKey (carIdKey))
                    {
                        m_carIdVsIconMap.Add (carIdKey, tempCarIcon);
                    }
                    else
                    {
                        RiDebug.LogErrorFormat ("repeat key = {0}", carIdKey);
                    }

                    index++;
                }

                break;
            }

            // Second pass adds the remaining cars after the active one. It skips null entries,
            // cars with no owner entry when listing MyCars, unreleased cars, the active car, and
            // cars with no resource setting.
            for (int i = 0; i < tempCarDatas.Length; ++i)
            {
                SingleCarDataRoot tempCarRoot = tempCarDatas [i];
                if (tempCarRoot == null || tempCarRoot.data == null)
                    continue;
                
                if (showGameBoy && (tempCarRoot.owner_data == null || tempCarRoot.owner_data.Length <= 0))
                    continue;

                if (!tempCarRoot.data.IsReleased ())
                    continue;

                // && binds tighter than ||, so an unowned car is skipped only when Tag is empty,
                // and the active car is skipped in every case because the first pass already
                // placed it.
                if (!tempCarRoot.owned && string.IsNullOrEmpty (Tag)
					|| tempCarRoot == currentSelectedCarRoot)
                {
                    continue;
                }

                // Cars without a resource setting are left out of the grid entirely.
                ELNONEX.RB.Data.CarResSettings.Setting tempSetting = Services.Get<RB.Data.CarResSettings>().GetSetting(tempCarRoot.data.car_id);
                if (tempSetting == null)
                    continue;

                tempCarIcon = CreateCarIcon(index);       
                if (null != tempCarIcon)
                {
                    string strKey = tempCarRoot.id.ToString();
                    string carIdKey = tempCarRoot.data.car_id.ToString();

                    // Owned cars get their first owner entry and unit id and are shown unmasked.
                    if (tempCarRoot.owner_data != null && tempCarRoot.owner_data.Length > 0)
                    {
                        tempCarIcon.Setup(tempCarRoot, tempCarRoot.owner_data[0], tempCarRoot.owner_data[0].unitId);
                        tempCarIcon.SetMask (false);
                    }
                    else
                    {
                        // Unowned cars are set up without owner data, with unit id 0, and masked.
                        tempCarIcon.Setup(tempCarRoot, null, 0);
                        tempCarIcon.SetMask (true);
                    }

                    if (!m_carIconMap.ContainsKey (strKey))
                    {
                        m_carIconMap.Add (strKey, tempCarIcon);
                    }
                    else
                    {
                        RiDebug.LogErrorFormat ("repeat key = {0}", strKey);
                    }

                    if (!m_carIdVsIconMap.ContainsKey (carIdKey))
                    {
                        m_carIdVsIconMap.Add (carIdKey, tempCarIcon);
                    }
                    else
                    {
                        RiDebug.LogErrorFormat ("repeat key = {0}", carIdKey);
                    }

                    index++;
                }
            }

            // partialReset is true only for a model tag, which then shows the back button and that
            // model's localized name.
            SwitchSubTabButtons(partialReset, Tag);
            // Picks the pooled icon matching the previewed unit, which the activate and sell
            // events act on.
            SetCurrentSelectedCarIcon(Services.Get<GarageService>().CurrentPreviewCarUnitId);

            // Update the grid x
            m_view.CarsPage.UpdateGridSizeX(index);
        }

        /// <summary>
        /// Returns the pooled icon for this index, creating one only when the index is past the
        /// pool end. Example: a pool of 3 and index 3 creates a fourth icon, while index 1 reuses
        /// the second. Reused and new icons are activated before being returned.
        /// </summary>
        GarageCarIcon CreateCarIcon(int index)
        {
            m_cacheIcon = null;
            if(index >= m_carIconTemplates.Count)
            {
                GameObject tempGO = m_view.CarsPage.CreateCarIcons();     
                if (null != tempGO)
                {
                    m_cacheIcon = tempGO.GetComponent<GarageCarIcon>();

                    m_carIconTemplates.Add(m_cacheIcon);
                }
                else
                {
                    RiDebug.LogError("Unable to instantiate car icon");
                }
            }
            else
            {
                m_cacheIcon = m_carIconTemplates[index];
            }

            // If the view could not create the object, m_cacheIcon is still null here.
            m_cacheIcon.gameObject.SetActive(true);

            return m_cacheIcon;
        }

        #region For Car Model Icons New Function
        /// <summary>
        /// Same pooling as CreateCarIcon, applied to the model icon pool and the view's model icon
        /// factory.
        /// </summary>
        GarageCarModelIcon CreateCarModelIcon(int index)
        {
            m_cacheModelIcon = null;
            if(index >= m_carModelIconTemplates.Count)
            {
                GameObject tempGO = m_view.CarsPage.CreateCarModelIcons();     
                if (null != tempGO)
                {
                    m_cacheModelIcon = tempGO.GetComponent<GarageCarModelIcon>();
                    m_carModelIconTemplates.Add(m_cacheModelIcon);
                }
                else
                {
                    RiDebug.LogError("Unable to instantiate car icon");
                }
            }
            else
            {
                m_cacheModelIcon = m_carModelIconTemplates[index];
            }

            m_cacheModelIcon.gameObject.SetActive(true);

            return m_cacheModelIcon;
        }
        #endregion

        #region 4-3.CollectionsPage
        // setup non car icon
        void SetupCollectionsPage()
        {
            // Destroys all previous collection icons, then builds one per released car from the
            // sorted garage data. Owned cars are unmasked and unowned cars are masked. Nothing is
            // built when m_setting or its items are null.
            ClearCollectionsPage ();

            if (m_setting == null)
            {
                return;
            }

            if (m_setting.items == null)
            {
                return;
            }

            SingleCarDataRoot[] tempCarDatas = m_setting.GetSortCarData();
            for (int i = 0; i < tempCarDatas.Length; ++i)
            {
                if (tempCarDatas [i] == null || tempCarDatas [i].data == null)
                    continue;
                
                if (!tempCarDatas [i].data.IsReleased ())
                    continue;

                // The map was just emptied, so this branch only sees an id repeated within the
                // same array. The else branch then refreshes the icon made earlier for that id.
                if (!m_collectionsCarIdVsIconMap.ContainsKey (tempCarDatas [i].id))
                {
                    GameObject tempGO = m_view.CollectionPage.CreateCarIcons();     
                    if (null != tempGO)
                    {
                        // New icons get a reset rotation and their toggle is registered with the
                        // collection page, so they join its toggle group.
                        tempGO.transform.localRotation = Quaternion.identity;
                        tempGO.SetActive(true);

                        Toggle toggle = tempGO.GetComponent<Toggle>();
                        m_view.CollectionPage.RegisterToggle (toggle);

                        GarageCarIcon tempCarIcon = tempGO.GetComponent<GarageCarIcon>();
                        tempCarIcon.Setup (tempCarDatas [i], null, 0);
                        tempCarIcon.SetMask (!tempCarDatas [i].owned);

                        m_collectionsCarIdVsIconMap.Add (tempCarDatas [i].id, tempCarIcon);
                    }
                }
                else
                {
                    // For a repeated id, the later entry's data overwrites the earlier icon's
                    // setup and mask.
                    GarageCarIcon tempCarIcon = m_collectionsCarIdVsIconMap [tempCarDatas [i].id];
                    tempCarIcon.Setup(tempCarDatas [i], null, 0);
                    tempCarIcon.SetMask(!tempCarDatas [i].owned);
                }
            }
        }

        void ClearCollectionsPage()
        {
            foreach (KeyValuePair<int, GarageCarIcon> pair in m_collectionsCarIdVsIconMap)
            {
                if(null != pair.Value)
                {
                    GameObject.Destroy(pair.Value.gameObject);
                }
            }
            m_collectionsCarIdVsIconMap.Clear();
        }
        #endregion
        #endregion

        #region 5.Events
        /// <summary>
        /// Opens the bar and shows the cars page, then rebuilds the default AllCars model grid and
        /// slides the car page in after 0.2 s. Passing unit id 0 to UpdateBuyAndActivateButtons
        /// leaves the activate button and in-use image hidden.
        /// </summary>
        EventResult OnMyCarsTabClick(object eventData)
        {
            m_view.ResetTogglesImage();
            Open();

            m_view.OnCarsPageTabClick ();
            m_view.SetCarsPageActive(true);

            SetupCarsPage();

            SetCarPagePositionY(m_carPageStartPos);
            Services.Get<TimerManager>().Schedule(0.2f, (timer) =>
            {
                PlayCarPageAnimation (true);
            });

            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4);

            ShowLookingAtIcon();
            // The 0 unit id means only ResetAllButtons takes effect, whatever car is previewed.
            UpdateBuyAndActivateButtons (Services.Get<GarageService>().CurrentPreviewCarId,0);

            return null;
        }

        /// <summary>
        /// Switches from the cars page to the collections page and rebuilds the collection icons
        /// from the cached garage data.
        /// </summary>
        EventResult OnCollectionsPageTabClick(object eventData)
        {
            m_view.ResetTogglesImage();
            Open();
    
            m_view.OnCollectionsPageTabClick ();
            m_view.SetCarsPageActive(false);
            m_view.SetCollectionsPageActive(true);
            
            SetupCollectionsPage ();

            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_4);
            return null;
        }

        /// <summary>
        /// Marks the icon whose unit id equals the payload as active and clears its inactive
        /// marker. Other icons with a setting lose the active marker, and owned ones also get the
        /// inactive marker. Icons without a Setting are left untouched.
        /// </summary>
        public EventResult ChangeSelectedCarBG(object eventData)
        {
            SingleCarDataRoot data = null;
            // The payload must be a boxed int unit id; Init and OnBoughtInventory pass their int
            // fields straight in.
            int carUnitId = (int)eventData;
            for (int i = 0; i < m_carIconTemplates.Count; ++i)
            {
                if (null != m_carIconTemplates [i] &&
                    null != m_carIconTemplates [i].GetComponent<GarageCarIcon> () &&
                    m_carIconTemplates [i].GetComponent<GarageCarIcon> ().Setting != null)
                {
                    if (m_carIconTemplates [i].GetComponent<GarageCarIcon> ().CarUnitID == carUnitId)
                    {
                        // Tell the toggle to open
                        m_carIconTemplates[i].SetActivateActive(true);
                        m_carIconTemplates[i].SetInActivateActive(false);
                    }
                    else
                    {
                        m_carIconTemplates[i].SetActivateActive(false);

                        // Looks the car up by unit id through GarageService, so ownership comes
                        // from service data rather than the icon.
                        data = Services.Get<GarageService>().GetCarDataByUnitId(
                        m_carIconTemplates[i].GetComponent<GarageCarIcon>().CarUnitID);
                        if(data != null && 
                            data.owner_data != null &&
                            data.owner_data.Length > 0 )
                        {
                            // Tell the toggle to close
                            m_carIconTemplates[i].SetInActivateActive(true);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Applies a bought garage slot locally: plays the expand sound, adds one slot to the
        /// profile, deducts the cost in the paid currency, rebuilds the car page and hides the
        /// processing overlay.
        /// </summary>
        public EventResult OnPurchaseCarSlotComplete(object p_data)
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_GARAGE_EXPAND);

            HTTPRequests.PurchaseCarSlotData tempData = p_data as HTTPRequests.PurchaseCarSlotData;
            LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer();
            if (null != localPlayer)
            {
                    localPlayer.GetProfile().data.garage_slots++;
            }

            // The currency string picks the wallet: "hard_currency" deducts through AddGold,
            // "soft_currency" through AddCoin. Any other value only logs an error, and the slot
            // count has already been raised.
            if ("hard_currency" == tempData.currency)
            {
                localPlayer.AddGold(-tempData.cost, "purchase");
            }
            else if ("soft_currency" == tempData.currency)
            {
                localPlayer.AddCoin(-tempData.cost, "purchase");
            }
            else
            {
                RiDebug.LogError(string.Format("Unknown currency: {0}", tempData.currency));
            }
           
            // A null payload makes ResetCarsPage rebuild only the remembered sub tab page without
            // opening the bar.
            ResetCarsPage (null);

			Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowProcessingUI, false);

            return null;
        }
        #endregion

        #region 6.ButtonEvents
        /// <summary>
        /// Forwards the activate click to the icon chosen by SetCurrentSelectedCarIcon.
        /// </summary>
        EventResult OnActivateCar(object eventData)
        {
            if (currentSelectCarIcon != null)
            {
                currentSelectCarIcon.OnActiveBtnClick();
            }
            return null;
        }

        EventResult OnSellCar(object eventData)
        {
            if (currentSelectCarIcon != null)
            {
                currentSelectCarIcon.OnSellBtnClick();
            }
            return null;
        }

        /// <summary>
        /// The payload must be a boxed bool. The same holds for the in-use, sell and preview text
        /// handlers below, which this class also calls directly with literals.
        /// </summary>
        EventResult OnShowActiveButton(object eventData)
        {
            m_view.ShowActiveButton((bool)eventData);
            return null;
        }

        EventResult OnShowInUseImage(object eventData)
        {
            m_view.ShowInUseImage((bool)eventData);
            return null;
        }

        EventResult OnShowSellButton(object eventData)
        {
            m_view.ShowSellButton((bool)eventData);
            return null;
        }

        EventResult OnShowPreviewText(object eventData)
        {
            m_view.ShowPreviewText((bool)eventData);
            return null;
        }

        /// <summary>
        /// Recomputes activate and in-use state for the current preview without changing any
        /// selection.
        /// </summary>
        EventResult OnGetNewCarClick(object eventData)
        {
            UpdateBuyAndActivateButtons (Services.Get<GarageService>().CurrentPreviewCarId,
                Services.Get<GarageService>().CurrentPreviewCarUnitId);
            return null;
        }

        /// <summary>
        /// 玩家下層按下購買按鈕
        /// </summary>
        EventResult OnBuyNewCarClick(object eventData)
        {
            // A null payload cancels the request before any lookup. Otherwise the previewed car is
            // loaded and the currency type is cast from the payload.
            if(eventData==null)
                return null;
            
            SingleCarDataRoot tempCarData = Services.Get<GarageService>().GetCarInfoById(
                Services.Get<GarageService>().CurrentPreviewCarId);
            if(tempCarData==null)
            {
                return null;
            }

            GarageService.BuyCarCurrencyType tempType = (GarageService.BuyCarCurrencyType)eventData;
            // A true result means the player lacks the currency and the not-enough-currency dialog
            // is shown, so the purchase stops before the confirmation popup.
            if(CheckShowEnoughMoneyWindow(tempCarData,tempType))
            {
                // show not enough currency dialog
                return null;
            }

            // Recorded before the confirmation, so OnBoughtInventory will accept the server reply
            // for this car.
            m_currentBuyingCarId=Services.Get<GarageService>().CurrentPreviewCarId;

            // Builds a two-button confirmation popup. The body is the localized template filled
            // with display name and sub name, then upper-cased, and the popup is moved to the last
            // sibling so it draws on top of other UI.
            PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) =>
            {
                string strContent = string.Format(LocalizationManager.Localize(790),
                    (tempCarData.translated.display_name + " " + tempCarData.translated.sub_name));


                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize(789));
                p_popup.SetBodyText(strContent.ToUpper());
                p_popup.SetButtonCount(2);
                p_popup.SetLeftButtonText(LocalizationManager.Localize(2));
                // Cancelling keeps m_currentBuyingCarId set, so a later purchase reply is still
                // accepted until OnLeftSideOpen or Init clears it.
                p_popup.SetLeftButtonCallback(() =>
                {
                    // do nothing
                });
                p_popup.SetRightButtonText(LocalizationManager.Localize(1));
                // Confirming shows the processing overlay, then sends the buy request with the
                // matching currency string and reports the purchase and price to analytics. The
                // reply arrives through OnBoughtInventory.
                p_popup.SetRightButtonCallback(() =>
                {
                    Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowProcessingUI, true);

                    switch(tempType)
                    {
                        case GarageService.BuyCarCurrencyType.SoftCurrency:
                            ELNONEX.HTTPRequests.BuyInventory.Send(tempCarData.sku,"soft_currency");
                            Services.Get<ELNONEX.Service.CountlyService>().SendCarPurchase(tempCarData.sku);
                            Services.Get<ELNONEX.Service.CountlyService>().SendCoinPlayerPaid("car", tempCarData.data.soft_currency);
                        break;
                        case GarageService.BuyCarCurrencyType.PartCurrency:
                            ELNONEX.HTTPRequests.BuyInventory.Send(tempCarData.sku,"parts_currency");
                            Services.Get<ELNONEX.Service.CountlyService>().SendCarPurchase(tempCarData.sku);
                            Services.Get<ELNONEX.Service.CountlyService>().SendPartsPlayerPaid("car", tempCarData.data.parts_currency);
                        break;
                        case GarageService.BuyCarCurrencyType.HardCurrency:
                            ELNONEX.HTTPRequests.BuyInventory.Send(tempCarData.sku,"hard_currency");
                            Services.Get<ELNONEX.Service.CountlyService>().SendCarPurchase(tempCarData.sku);
                            Services.Get<ELNONEX.Service.CountlyService>().SendGoldPlayerPaid("car", tempCarData.data.hard_currency);
                        break;
                        // IAP purchases are handed to the IAP manager by product id instead of the
                        // inventory request. If no IAP setting exists for the car, no request is
                        // sent.
                        case GarageService.BuyCarCurrencyType.IAP:
                            ELNONEX.RB.Data.IAPSettings.Setting setting = Services.Get<IAPManager>().IAPSettings.GetSettingByCarId(Services.Get<GarageService>().CurrentPreviewCarId);
                            if (setting != null)
                            {
                                Services.Get<EventManager>().SendEvent(EGameEvents.IAPManager_BuyItem, setting.productId);
                            }
                        break;
                    }
                });
            });
            return null;
        }

        EventResult OnBuyLuckyGacha(object eventData)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_Garage_ShowLuckyGacha);
            return null;
        }

        /// <summary>
        /// Raises the bought inventory event.
        /// It will update the inventory and profile.
        /// When update finished, we will initial the garage to reflect the new changes.
        /// </summary>
        /// <param name="eventData">Event data.</param>
        EventResult OnBoughtInventory(object eventData)
        {
            // The reply is applied only when it parses as BuyInventoryData and a purchase was
            // started here. Both are needed: the buying id tells which car the reply belongs to.
            HTTPRequests.BuyInventoryData tempData = eventData as HTTPRequests.BuyInventoryData;
            if(tempData!=null && m_currentBuyingCarId!=0)
            {
                m_boughtCarUnitId = tempData.unit;

                HTTPRequests.GetProfile.Send();
                HTTPRequests.GetInventory.Send(null);

                // Marks the new unit as active in the current pool right away; the profile and
                // inventory requests above refresh the data that the next Init rebuild reads.
                ChangeSelectedCarBG(m_boughtCarUnitId);

                m_isDirectlyBuyCarBack=true;
				Services.Get<GarageService>().IsDirectlyBuyCar = true;

                Services.Get<EventManager>().SendEvent(EGameEvents.UI_Garage_CloseNewCarResultPage);

                // This task listens for the same event, so it also runs OnTappingCarIcon, making
                // the bought car the preview with its new unit id.
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_Garage_SetLookingAtIcon, 
                    new MainGameDataManager.SelectedCarData (m_currentBuyingCarId, m_boughtCarUnitId));
                
                Services.Get<ELNONEX.Service.CountlyService>().SendCarCount();
            }

            return null;
        }

		/// <summary>
		/// Raises the purchase fulfilled event. Avoid soft-lock.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		EventResult OnPurchaseFulfilled(object eventData)
		{
			// On success it refreshes profile and inventory, marks the current preview car as the
			// one bought, and previews it with unit id 0. Init later resolves the unit id from the
			// car's first owner entry.
			if (eventData != null)
			{
				HTTPRequests.GetProfile.Send();
				HTTPRequests.GetInventory.Send(null);

				m_currentBuyingCarId=Services.Get<GarageService>().CurrentPreviewCarId;
				Services.Get<GarageService>().IsDirectlyBuyCar = true;
				m_isDirectlyBuyCarBack=true;

				Services.Get<EventManager>().SendEvent(EGameEvents.UI_Garage_CloseNewCarResultPage);
				// With unit id 0, OnTappingCarIcon skips the icon lookup and
				// UpdateBuyAndActivateButtons only hides both controls.
				Services.Get<EventManager>().SendEvent(EGameEvents.UI_Garage_SetLookingAtIcon, new MainGameDataManager.SelectedCarData (m_currentBuyingCarId, 0));

				Services.Get<ELNONEX.Service.CountlyService>().SendCarCount();
			}

			// The overlay is hidden even for a null payload, so a failed purchase does not leave
			// the processing screen up.
			Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowProcessingUI, false);

			return null;
        }
        #endregion

        #region Private Helper Functions
        /// <summary>
        /// Lights the up selected car icon.
        /// </summary>
        /// <description>
        /// UI will light up the current preview icon
        /// </description>
        bool ShowLookingAtIcon()
        {
            // Returns the unchanged initial value; callers ignore it.
            bool result = false;

            // A preview car id of 0 leaves every icon's preview state as it was.
            if (Services.Get<GarageService>().CurrentPreviewCarId==0) 
            { 
                return result;
            }

            for (int i = 0; i < m_carIconTemplates.Count; ++i)
            {
                if (null != m_carIconTemplates [i] &&
                    null != m_carIconTemplates [i].GetComponent<GarageCarIcon> () &&
                    m_carIconTemplates [i].GetComponent<GarageCarIcon> ().Setting != null)
                {
                    // Compares car ids, not unit ids, so every icon of the previewed car model
                    // shows the preview mark.
                    m_carIconTemplates [i].ShowPreview (
                        m_carIconTemplates [i].GetComponent<GarageCarIcon> ().GetCarId () ==
                    Services.Get<GarageService>().CurrentPreviewCarId);
                }
            }

            return result;
        }

        /// <summary>
        /// Hides both controls, then shows one of them only for a non-zero unit id: the in-use
        /// image when carId is the player's active car, or the activate button when another car is
        /// owned. Example: unitId 0 leaves both hidden.
        /// </summary>
        void UpdateBuyAndActivateButtons(int carId, int unitId=0)
        {
            ResetAllButtons ();

            if(unitId!=0)
            {
                if (Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedCarId() != carId)
				{
                    // Reads ownership from GarageService's current data, not from the cached
                    // m_setting.
                    if (Services.Get<GarageService>().CurrentGarageData.GetCarInfoById(carId).owned)
                    {
                        OnShowActiveButton(true);
                    }
                }
                else
                {
					OnShowInUseImage(true);
                }
            }
        }

        /// <summary>
        /// Both handlers take event-style arguments, so the bools are boxed here.
        /// </summary>
        void ResetAllButtons()
        {
            OnShowActiveButton (false);
            OnShowInUseImage (false);
        }

        /// <summary>
        /// Sets the price on all three buy buttons, then stacks the non-zero ones in the order
        /// parts, hard, soft. Example: part 0, hard 50, soft 1000 puts hard at -244 and soft at
        /// -420, and with two buttons the "or" text is shown.
        /// </summary>
        void ShowBuyButtons(int soft, int part, int hard)
        {
            int totalButton = 0;

            m_view.SetPartCurrencyBuyButton (part);
            m_view.SetHardCurrencyBuyButton (hard);
            m_view.SetSoftCurrencyBuyButton (soft);

            if (part > 0)
            {
                m_view.SetPartCurrencyBuyButtonPosY (m_firstRightButtonPosY);
                totalButton++;
            }

            if (hard > 0)
            {
                if (totalButton > 0)
                {
                    m_view.SetHardCurrencyBuyButtonPosY (m_secondRightButtonPosY);
                }
                else
                {
                    m_view.SetHardCurrencyBuyButtonPosY (m_firstRightButtonPosY);
                }

                totalButton++;
            }

            if (soft > 0)
            {
                if (totalButton > 0)
                {
                    m_view.SetSoftCurrencyBuyButtonPosY (m_secondRightButtonPosY);
                }
                else
                {
                    m_view.SetSoftCurrencyBuyButtonPosY (m_firstRightButtonPosY);
                }
                totalButton++;
            }

            // When all three prices are 0, the "or" text keeps whatever state it had before.
            if (totalButton > 1)
            {
                m_view.ShowOrText (true);
            }
            else if (totalButton == 1)
            {
                m_view.ShowOrText (false);
            }
        }
        /// <summary>
        /// Shows or hides the IAP button and sets its price.
        /// </summary>
        void SetIapBuyButton(bool show, float price)
        {
            m_view.ShowIapBuyButton (show);
            m_view.SetIapBuyButtonPrice (price);
        }

        /// <summary>
        /// Returns true when the purchase must stop: no car data, or the popup manager decides the
        /// player lacks the needed amount. IAP has no case, so it checks a needed amount of 0
        /// against "hard_currency".
        /// </summary>
        bool CheckShowEnoughMoneyWindow(SingleCarDataRoot tempCarData, GarageService.BuyCarCurrencyType currencyType)
        {
            if(tempCarData==null)
                return true;

            string currencyName="hard_currency";
            int neededCurrencyValue=0;

            switch(currencyType)
            {
                case GarageService.BuyCarCurrencyType.SoftCurrency:
                    currencyName="soft_currency";
                    neededCurrencyValue = tempCarData.data.soft_currency;
                    break;
                case GarageService.BuyCarCurrencyType.HardCurrency:
                    currencyName="hard_currency";
                    neededCurrencyValue = tempCarData.data.hard_currency;
                    break;
                case GarageService.BuyCarCurrencyType.PartCurrency:
                    currencyName="parts_currency";
                    neededCurrencyValue = tempCarData.data.parts_currency;
                    break;
            }

            // The popup manager both decides and shows the dialog, so a true result means the
            // dialog is already up.
            if(PopupManager.Instance.NeedToShowNotEnoughCurrencyDialog(neededCurrencyValue,
                currencyName))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Parses the tag case-insensitively as a VehicleModelTypeTag. Enum.Parse throws for a name
        /// that is not in the enum. Only AllCars picks text id 1037; every other tag keeps id 0.
        /// </summary>
        string GetCarModelLocaliztionTextID(string vehicleModelType)
        {
            int tempID = 0;
            GarageService.VehicleModelTypeTag tempTag = (GarageService.VehicleModelTypeTag)System.Enum.Parse(typeof(GarageService.VehicleModelTypeTag), vehicleModelType, true);
            switch(tempTag)
            {
                case GarageService.VehicleModelTypeTag.AllCars: // all car use for now
                    tempID = 1037;
                break;
            }

            return LocalizationManager.Localize(tempID);
        }

        string GetCarTextureLocaliztionTextID(string vehicleTextureType)
        {
            // Parses the tag as a CarModelType, case-insensitively, and takes the localization id
            // from SkillCardService. An unknown name makes Enum.Parse throw.
            SkillCardService.CarModelType tempType = (SkillCardService.CarModelType)System.Enum.Parse(typeof(
                SkillCardService.CarModelType), vehicleTextureType, true);

            return LocalizationManager.Localize(Services.Get<SkillCardService>().GetCarTypeLocalizationID(tempType));
        }

        void SetCarModelMap()
        {
            // Fills the map once with the single AllCars entry of five model keys. Later Init
            // calls find it non-empty and leave it as it is.
            if(m_carModelTextureSubTabsMap.Count == 0)
            {
                List<string> tempAllCars = new List<string>();
                tempAllCars.Add("truck_A");
                tempAllCars.Add("muscle_A");
                tempAllCars.Add("sports_A");
                tempAllCars.Add("sports_B");
                tempAllCars.Add("van_A");
                m_carModelTextureSubTabsMap.Add("AllCars", tempAllCars);
            }
        }

        /// <summary>
        /// Switches between the sub tab grid and the model view. With showBackButton true it shows
        /// the back button and the localized model name and hides the grid. With false it does the
        /// reverse and sets the raw ModelName text, which is empty by default.
        /// </summary>
        void SwitchSubTabButtons(bool showBackButton, string ModelName = "")
        {
            if(null == m_view)
            {
                return;
            }

            if(showBackButton)
            {
                // Localized only when the back button shows, because this path parses the name as
                // a CarModelType, and the empty default would not parse.
                ModelName = GetCarTextureLocaliztionTextID(ModelName);
            }

            m_view.SetSubTabModelNameText(ModelName);
            m_view.ShowSubTabBackButton(showBackButton);
            m_view.ShowSubTabModelName(showBackButton);
            m_view.ShowSubTabGrid(!showBackButton);
        }
        #endregion

        /// <summary>
        /// Answers the tutorial mask query with the upgrade button's position, size and bias, so a
        /// mask can be placed over that button.
        /// </summary>
        EventResult OnGetUpgradeButtonMaskData(object eventData)
        {
            FtueMaskController.FtueMaskData maskData = new FtueMaskController.FtueMaskData();
            maskData.position = m_view.GetUpgradeButtonPosition();
            maskData.sizeDelta = m_view.GetUpgradeButtonSize();
            maskData.bias = m_view.GetUpgradeButtonBias();
            return new EventResult(true, maskData);
        }
    }
}
