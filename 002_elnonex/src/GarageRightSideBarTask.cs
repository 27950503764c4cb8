/*
 * Drives the garage's right-hand gacha side bar. It builds and preloads the view, and once preload
 * finishes it creates the tier items and sizes the scroll area. Garage events from the left bar,
 * bottom bar and gacha buttons arrive through ListenForEvent handlers, which open or close the bar
 * by sliding the side tabs between a start and an end X over a shared duration. Closing schedules
 * a timer for that same duration, so the gacha page is hidden and the toggles are re-enabled after
 * the slide. Purchases go through GarageService, whose callback raises a page update and an
 * open-gacha event for the stored tier.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.StateManagement;
using ELNONEX.UI.Views;
using ELNONEX.Utils;

public class GarageRightSideBarTask : Task {
    private ELNONEX.UI.Views.GarageRightSideBarView m_view;
    /// <summary>
    /// Not assigned in this class, so it stays 0 and serves as the open X of the side tabs.
    /// </summary>
    private float m_sideBarStartPos;
    /// <summary>
    /// The constructor replaces this with -1536 * width / height * 0.75, so the slide distance
    /// follows the aspect ratio; at 1920x1080 that gives -2048.
    /// </summary>
    private float m_sideBarEndPos = -1700f;
    private float m_animationDuration = 0.3f;
    /// <summary>
    /// Keyed by tier 1 to 3 and filled only after preload, so the lookups in UpdateGachaPage and
    /// OnGetGachaButtonMaskData need preload to have finished.
    /// </summary>
    private System.Collections.Generic.Dictionary<int, GarageGachaItemView> m_gachaViews;
    /// <summary>
    /// Held in a field because the BuyGacha callbacks read it when they run rather than when the
    /// click happens.
    /// </summary>
    private int m_curTier;
    // ctor
    public GarageRightSideBarTask() {
            
        // ratio based side bars
        m_sideBarEndPos = -1536f * Screen.width/Screen.height * 0.75f;
            
        m_view = new ELNONEX.UI.Views.GarageRightSideBarView();
        // The gacha items are created in the preload callback, not here.
        m_view.Preload(OnPreloadFinished);

        ListenForEvent(EGameEvents.UI_Garage_IsRightSideBarMoving, OnRightSideBarMoving);
        ListenForEvent(EGameEvents.UI_Garage_LeftSidebarOpen, OnLeftSideBarOpen);
        ListenForEvent(EGameEvents.UI_Garage_LeftSidebarClose, OnLeftSideBarClose);
        ListenForEvent(EGameEvents.UI_Garage_BottombarOpen, OnBottomBarOpen);
        ListenForEvent(EGameEvents.UI_Garage_BottombarClose, OnLeftSideBarClose);
        ListenForEvent(EGameEvents.UI_Garage_RightSidebarClose, OnRightSideBarClose);
        ListenForEvent(EGameEvents.UI_Garage_GachaTabClick, OnGachaTabClick);
        ListenForEvent(EGameEvents.UI_Garage_GachaBuyClick, OnGachaBuyClick);
        ListenForEvent(EGameEvents.UI_Garage_GachaFreeBuyClick, OnGachaFreeBuyClick);
        ListenForEvent(EGameEvents.UI_Garage_GachaPageUpdate, OnGachaPageUpdate);
    }

    private void OnPreloadFinished() {
        CreateGachaItemView();
    }

    public override void Destroy() {
        base.Destroy();
        if (m_view != null) {
            m_view.Destroy();
        }
    }

    public override void Pause() {
        Show(false);
    }

    public override void Resume() {
        Show(true);
    }

    /// <summary>
    /// Showing snaps the tabs back to the start X and hides the close button, so each reappearance
    /// starts from the rest layout.
    /// </summary>
    public override void Show(bool show) {
        if (show) {
            m_view.TransitionIn();
            m_view.ResetAnimation();
            m_view.ResetToggleGroup();
            ResetGachaContentPosition();
            SetSideBarPositionX(m_sideBarStartPos);
            m_view.SetCloseButtonActive(false);
            m_view.Show();
        } else {
            m_view.TransitionOut();
        }
    }

    public override void Update(float deltaTime) {
    }

    private void ResetGachaContentPosition() {
        Vector3 position = m_view.GetGachaContentPosition();
        position.x = 1000;
        m_view.SetGachaContentPosition(position);
    }
    private void SetSideBarPositionX(float posX) {
        Vector2 position = m_view.GetSideTabsAnchoredPosition();
        position.x = posX;
        m_view.SetSideTabsAnchoredPosition(position);
    }

    /// <summary>
    /// A missing or null InFreeRocket response counts as not in the free rocket. eventData must be
    /// a boxed bool, or the cast throws.
    /// </summary>
    private bool CanOpenSideBar(object eventData) {
        bool inFreeRocket = false;
        EventResult inFreeRocketResult = Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_Garage_InFreeRocket);
        if (inFreeRocketResult != null && inFreeRocketResult.Response != null) {
            inFreeRocket = (bool)inFreeRocketResult.Response;
        }
        return !inFreeRocket && (bool)eventData;
    }
    /// <summary>
    /// Ignored while the bar is moving or already open, so repeated tab clicks don't restart the
    /// slide.
    /// </summary>
    private void OnSideBarOpen() {
        if (m_view.IsBarMoving() || m_view.IsBarOpen()) {
            return;
        }
        Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_Garage_OpenGachaPage);
        PlaySideBarAnimation(true); //open
        m_view.SetCloseButtonActive(true);
        UpdateGachaPage();
    }
    private void OnSideBarClose() {
        // Runs before the guard, so the toggles reset even when the close itself is skipped.
        m_view.ResetToggleGroup();
        if (m_view.IsBarMoving()
        || !m_view.IsBarOpen()
        ) {
            return;
        }
        PlaySideBarAnimation(false); //close
        m_view.SetCloseButtonActive(false);
        m_view.SetAllTogglesInteractable(false);
        // Waits exactly the slide duration, so the page disappears after the bar is off screen.
        // The toggles stay locked until then so that no open can start mid-close.
        Services.Get<ELNONEX.TimerManager>().Schedule(m_animationDuration, OnDelayClosed);
    }
    private void OnDelayClosed(ELNONEX.Timer timer) {
        m_view.SetGachaPageActive(false); //close
        m_view.SetAllTogglesInteractable(true);
    }

    /// <summary>
    /// Snaps the tabs to one end and then slides them by the full gap. With start 0 and end -2048,
    /// opening sets X to 0 and targets local X minus 2048, while closing sets X to -2048 and
    /// targets local X plus 2048.
    /// </summary>
    private void PlaySideBarAnimation(bool isOpen) {
        if (isOpen) {
            SetSideBarPositionX(m_sideBarStartPos);
        } else {
            SetSideBarPositionX(m_sideBarEndPos);
        }
        
        float distance = m_sideBarStartPos - m_sideBarEndPos;
        distance = Mathf.Abs(distance);
        float movePos = m_view.GetSideTabsLocalPosition().x;
        if (isOpen) {
            movePos -= distance;
        }
        else {
            movePos += distance;
        }
        m_view.OnAnimationPlay(movePos, m_animationDuration);
    }

    #region - Receive Event -

    /// <summary>
    /// The response carries whether the slide is in progress, so other bars can wait for it.
    /// </summary>
    private EventResult OnRightSideBarMoving(object eventData) {
        return new EventResult(true, m_view.IsBarMoving());
    }

    private EventResult OnLeftSideBarOpen(object eventData) {
        // The right bar's own close can be skipped during a tab switch, but the view is closed
        // either way.
        OnRightSideBarClose(null);
        m_view.Close();
        return null;
    }
    private EventResult OnLeftSideBarClose(object eventData) {
        // When the flag reports a switch from the left bar to the right, the view is left
        // untouched.
        bool isFromLeftBarToRightBar = (bool)Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_Garage_IsFromLeftBarToRightBar).Response;
        if (isFromLeftBarToRightBar) { //if it's switching tabs, there is a issue with the timing of show/close, so return to fix it.
            return null;
        }
        m_view.Show();
        return null;
    }
    private EventResult OnBottomBarOpen(object eventData) {
        OnRightSideBarClose(null);
        m_view.Close();
        return null;
    }
    private EventResult OnBottomBarClose(object eventData) {
        bool isFromLeftBarToRightBar = (bool)Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_Garage_IsFromLeftBarToRightBar).Response;
        if (isFromLeftBarToRightBar) { //if it's switching tabs, there is a issue with the timing of show/close, so return to fix it.
            return null;
        }
        m_view.Show();
        return null;
    }
    private EventResult OnRightSideBarClose(object eventData) {
        bool isFromLeftBarToRightBar = (bool)Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_Garage_IsFromLeftBarToRightBar).Response;
        if (isFromLeftBarToRightBar) { //if it's switching tabs, there is a issue with the timing of show/close, so return to fix it.
            return null;
        }
        OnSideBarClose();
        return null;
    }

    #endregion

    #region - Gacha Page -

    private EventResult OnGachaTabClick(object eventData) {
        if (!CanOpenSideBar(eventData)) {
            return null;
        }

        // The bar must open first, because OnSideBarOpen bails if it is already open. The page is
        // made active only after the tab state is set.
        OnSideBarOpen();
        m_view.OnGachaTabClicked();
        m_view.SetGachaPageActive(true);
        return null;
    }

    private void CreateGachaItemView() {
        const int totalGachaTierNum = 3;
        const int startGachaTier = 1;
        GameObject gachaGo = null;
        m_gachaViews = new System.Collections.Generic.Dictionary<int, GarageGachaItemView>();

        for (int i = startGachaTier; i <= totalGachaTierNum; i++) {
            gachaGo = m_view.CreateGachaItem();
            gachaGo.SetActive(true);
            m_view.SetToGachaItemParent(gachaGo.transform);
            m_gachaViews.Add(i, new GarageGachaItemView(gachaGo.GetComponent<GarageGachaItemElements>()));
        }

        UpdateGachaPageSize();
    }

    private void UpdateGachaPageSize() {
        Vector2 gachaScrollViewSize = m_view.GetGachaScrollViewSize();
        // The scroll view is exactly as wide as the slide distance, for example 2048.
        gachaScrollViewSize.x = -m_sideBarEndPos;
        m_view.SetGachaScrollViewSize(gachaScrollViewSize);

        Vector2 gachaContentSize = m_view.GetGachaContentSize();
        // Cells plus one gap on each side and between them: with cell 500, spacing 20 and 3 items,
        // that is 1500 + 80 = 1580.
        gachaContentSize.x = m_view.GetGridLayoutCellSize().x * m_gachaViews.Count +
                             m_view.GetGridLayoutSpacing().x * (m_gachaViews.Count + 1);
        m_view.SetGachaContentSize(gachaContentSize);
    }

    private void UpdateGachaPage() {
        // The FTUR gacha state is refreshed before the three tier items are redrawn.
        Services.Get<GarageService>().UpdateFTURGacha();
        for (int tier = 1; tier <= 3; tier++) {
            Services.Get<GarageService>().UpdateGachaItem(m_gachaViews[tier], tier);
        }
    }

    private EventResult OnGachaBuyClick(object eventData) {
        // eventData must be a boxed int tier from 1 to 3.
        int tier = (int)eventData;
        m_curTier = tier;
        // The page refresh and the open-gacha event fire only from the purchase callback.
        Services.Get<GarageService>().BuyGacha(m_curTier, false, ()=>{
            Services.Get<EventManager>().SendEvent((int) EGameEvents.UI_Garage_GachaPageUpdate);
            Services.Get<EventManager>().SendEvent((int) EGameEvents.UI_Garage_OpenGacha, m_curTier);
        });
        return null;
    }

    private EventResult OnGachaFreeBuyClick(object eventData) {
        int tier = (int)eventData;
        m_curTier = tier;
        // Same flow as a paid buy, with the free flag set.
        Services.Get<GarageService>().BuyGacha(m_curTier, true, ()=>{
            Services.Get<EventManager>().SendEvent((int) EGameEvents.UI_Garage_GachaPageUpdate);
            Services.Get<EventManager>().SendEvent((int) EGameEvents.UI_Garage_OpenGacha, m_curTier);
        });
        return null;
    }

    private EventResult OnGachaPageUpdate(object eventData) {
        UpdateGachaPage();
        return null;
    }

    /// <summary>
    /// Gives the FTUE mask the screen position and size of the tier 1 crate.
    /// </summary>
    private EventResult OnGetGachaButtonMaskData(object eventData) {
        FtueMaskController.FtueMaskData result = new FtueMaskController.FtueMaskData();
        result.position = m_gachaViews[1].GetCrateScreenPosition();
        result.sizeDelta = m_gachaViews[1].GetCrateScreenSizeDelta();
        return new EventResult(true, result);
    }
    

    #endregion
}
