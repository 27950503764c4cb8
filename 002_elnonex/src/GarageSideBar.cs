/*
 * Runs a garage side panel that slides in and out and shows one of several pages: cars, trails,
 * collection or toppers. Init stores the garage data, builds the car grid and parks the panel at
 * its closed x. Open and Close tween the panel's local x with iTween, and the named completion
 * callbacks clear m_isMoving and set m_isOpen. Each tab handler blocks input while a tab effect
 * plays, opens the panel if it is closed and activates one page. The car grid draws icons from a
 * growing pool indexed by layout slot and lays them out two per row under tier headers.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using ri.MainGame;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;
using ELNONEX.UI;
#pragma warning disable 162

public class GarageSideBar : MonoBehaviour
{
    /// <summary>
    /// Owning garage UI. It moves the camera, rotates the car, closes the right side bar and holds
    /// the right bar's tab effect state that the tab handlers check.
    /// </summary>
    [SerializeField]
    private GarageUi m_garageUiRef;
    /// <summary>
    /// The sliding panel. Its anchored x is snapped to _sideBarStartPos or _sideBarEndPos before
    /// each tween starts.
    /// </summary>
    [SerializeField]
    private RectTransform m_sideTabs;
    [SerializeField]
    private ToggleGroup m_toggleGroup;
    [SerializeField]
    private Toggle m_carPageToggle;
    [SerializeField]
    private GameObject m_closeBtn;
    public RectTransform m_pageBg;

    [Header("Cars")]
    [SerializeField]
    private GameObject m_carsPage;
    [SerializeField]
    private ToggleGroup m_carToggleGroup;
    [SerializeField]
    private Transform m_carPageGrid;
    [SerializeField]
    private GarageCarIcon m_carIconTemplate;
    [SerializeField]
    private GarageCarIcon m_addCarBlockBtn;
    [SerializeField]
    private ScBtnEffect m_carsTabEffect;
    /// <summary>
    /// Tier header markers. m_cataS is for tier 0, and the next five in declared order are for
    /// tiers 2 to 6; tier 1 has none. SetupCarsPage hides them all and then shows only the ones for
    /// tiers it lays out.
    /// </summary>
    [SerializeField]
    private RectTransform m_cataS;
    [SerializeField]
    private RectTransform m_cataSE;
    [SerializeField]
    private RectTransform m_cataSEPlus;
    [SerializeField]
    private RectTransform m_cataLE;
    [SerializeField]
    private RectTransform m_cataLEPlus;
    [SerializeField]
    private RectTransform m_cataCE;
    /// <summary>
    /// GarageCarCount is the count of this map, so it covers owned car copies only and never empty
    /// slots.
    /// </summary>
    private Dictionary<string, GarageCarIcon> m_carIconMap = new Dictionary<string, GarageCarIcon>();  //key id vs icon
    private Dictionary<string, GarageCarIcon> m_carIdVsIconMap = new Dictionary<string, GarageCarIcon>();  //key:carid_index, e.g. 2_4   value：garagecaricon
    /// <summary>
    /// Closed and open anchored x of the panel. Each tween moves it by |-332 - 560| = 892 units.
    /// </summary>
    private float _sideBarStartPos = -332f;
    private float _sideBarEndPos = 560f;
    /// <summary>
    /// Tween length in seconds, used by both Open and Close.
    /// </summary>
    private float _animationDuration = 0.3f;

    [Header("Trails")]
    [SerializeField]
    private GameObject m_trailsPage;
    [SerializeField]
    private Transform m_trailsPageGrid;
    [SerializeField]
    private BoostEffectItem m_trailsItemTemplate;
    [SerializeField]
    private ScBtnEffect m_trailsTabEffect;
    [SerializeField]
    private Toggle m_trailsPageToggle;

    [Header("Collection")]
    [SerializeField]
    private CarShowBoxPage m_collectionPage;
    [SerializeField]
    private ScBtnEffect m_collectionTabEffect;
    [SerializeField]
    private Toggle m_collectionPageToggle;

    [Header("Topper")]
    [SerializeField]
    private GameObject m_toppersPage;
    [SerializeField]
    private ScTabBtnHelper[] m_toggles;

    /// <summary>
    /// m_isOpen becomes true only in the open tween's completion callback. It stays true for the
    /// whole close tween, until OnCloseMovingAnimFinished runs.
    /// </summary>
    private bool m_isOpen = false;
    private bool m_isMoving = false;

    private GarageData m_setting;
    /// <summary>
    /// 0 means no tab is current. The collection and topper handlers both pass _iTabsTopper (3), so
    /// those two tabs share one index.
    /// </summary>
    private int _iTabsCurrent = 0;
    private int _iTabsCar = 1;
    private int _iTabsTrail = 2;
    private int _iTabsTopper = 3;

    /// <summary>
    /// Holds only the icon most recently returned by CreateCarIcon.
    /// </summary>
    private GarageCarIcon m_cacheIcon = null;
    /// <summary>
    /// Icon pool indexed by layout slot. It only grows; slots past the last one used in a rebuild
    /// are hidden, not destroyed.
    /// </summary>
    private List<GarageCarIcon> m_carIconTemplates = new List<GarageCarIcon>();

    public GarageCarIcon m_AddCarBlockBtn
    {
        get
        {
            return m_addCarBlockBtn;
        }
    }

    public bool m_IsOpen
    {
        get
        {
            return m_isOpen;
        }
        set
        {
            m_isOpen = value;
        }
    }

    /// <summary>
    /// Owned car copies placed by the last SetupCarsPage, not counting empty-slot or add buttons.
    /// </summary>
    public int GarageCarCount
    {
        get
        {
            return m_carIconMap.Count;
        }
    }

    private void OnEnable()
    {
        // Stops any running tween and snaps the panel to closed, so a tween cut short by disabling
        // cannot leave m_isMoving stuck at true.
        iTween.Stop(m_sideTabs.gameObject);
        Vector2 startPos = m_sideTabs.anchoredPosition;
        m_sideTabs.anchoredPosition = new Vector2(_sideBarStartPos, startPos.y);
        OnCloseMovingAnimFinished();
    }

    /// <summary>
    /// Init this instance.
    /// </summary>
    public void Init(GarageData p_setting)
    {
        // Must run before Open or SetupCarsPage, because both read m_setting.
        m_setting = p_setting;
        SetupCarsPage();
        SetupToppersPage();
        m_toggleGroup.SetAllTogglesOff();
        Vector2 startPos = m_sideTabs.anchoredPosition;
        m_sideTabs.anchoredPosition = new Vector2(_sideBarStartPos, startPos.y);
        OnCloseMovingAnimFinished();
    }

    /// <summary>
    /// Open this instance.
    /// </summary>
    public void Open()
    {
        // The collection page is rebuilt from m_setting on every open.
        SetupCarShowBoxPage();
        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(597, null);
        IEnumerable<Toggle> _ienumAcs = m_carToggleGroup.ActiveToggles();
        foreach (Toggle t in _ienumAcs)
        {
            if(null != t)
            {
                GarageCarIcon icon = t.GetComponent<GarageCarIcon>();
            }
        }
        m_garageUiRef.MoveCameraWhenSideBarOpen();
        // Snaps the panel to the closed x, then targets that local x plus 892. With the anchored
        // and local x moving together, this lands on the open x of 560.
        Vector2 startPos = m_sideTabs.anchoredPosition;
        m_sideTabs.anchoredPosition = new Vector2(_sideBarStartPos, startPos.y);
        float tempDist = _sideBarStartPos - _sideBarEndPos;
        tempDist = Mathf.Abs(tempDist);
        Hashtable y_hash = new Hashtable();
        y_hash.Add("x", m_sideTabs.localPosition.x + tempDist);
        y_hash.Add("time", _animationDuration);
        y_hash.Add("islocal", true);
        // iTween calls this method by name on this gameObject, so renaming
        // OnOpenMovingAnimFinished breaks the open state update.
        y_hash.Add("oncomplete", "OnOpenMovingAnimFinished");
        y_hash.Add("oncompletetarget", this.gameObject);
        iTween.MoveTo(m_sideTabs.gameObject, y_hash);
        m_isMoving = true;
        // Draws the panel above its siblings.
        transform.SetAsLastSibling();
    }

    /// <summary>
    /// Closes this bar when the right bar opens, and forces the closed state at once instead of
    /// waiting for the tween callback. Close can return early while a tab effect plays, but
    /// m_isOpen is still cleared here. Every topper tab helper is set inactive, its image alpha is
    /// restored to 1 and its toggle is turned off.
    /// </summary>
    public void RightSideIsOpening()
    {
        Close();
        m_isOpen = false;
        m_toggleGroup.SetAllTogglesOff();
        for (int i = 0; i < m_toggles.Length; i++) {
            m_toggles [i].ShowActive (false);
            Image tmpImage = m_toggles [i].gameObject.GetComponent<Image> ();
            if (null != tmpImage)
                SetImageAlpha (tmpImage, 1.0f);
            
            Toggle toggle = m_toggles [i].gameObject.GetComponent<Toggle> ();
            toggle.isOn = false;
        }
    }

    /// <summary>
    /// Close this instance.
    /// </summary>
    public void Close()
    {
        // Ignored while any of this bar's tab effects plays, so the panel never closes in the
        // middle of an effect.
        if(IsTabEffectShowing())
            return;
        m_toggleGroup.SetAllTogglesOff();
        m_garageUiRef.MoveCameraWhenSideBarClose();
        m_garageUiRef.RotateCar(false);
        // Mirror of Open: snap to the open x, then tween 892 units back toward the closed x.
        Vector2 startPos = m_sideTabs.anchoredPosition;
        m_sideTabs.anchoredPosition = new Vector2(_sideBarEndPos, startPos.y);
        float tempDist = _sideBarStartPos - _sideBarEndPos;
        tempDist = Mathf.Abs(tempDist);
        Hashtable y_hash = new Hashtable();
        y_hash.Add("x", m_sideTabs.localPosition.x - tempDist);
        y_hash.Add("time", _animationDuration);
        y_hash.Add("islocal", true);
        y_hash.Add("oncomplete", "OnCloseMovingAnimFinished");
        y_hash.Add("oncompletetarget", this.gameObject);
        iTween.MoveTo(m_sideTabs.gameObject, y_hash);
        m_isMoving = true;
    }

    /// <summary>
    /// Setups the cars page.
    /// </summary>
    public void SetupCarsPage()
    {
        // Only the lookup maps are cleared. The icons themselves are reused from the pool by
        // CreateCarIcon, slot by slot.
        ClearCarIcons();

        ToggleGroup t_toggleGroup = m_carPageGrid.GetComponent<ToggleGroup>();

        // All headers start hidden; the loops below turn on only the headers for tiers that have
        // owned cars.
        m_cataS.gameObject.SetActive(false);
        m_cataSE.gameObject.SetActive(false);
        m_cataSEPlus.gameObject.SetActive(false);
        m_cataLE.gameObject.SetActive(false);
        m_cataLEPlus.gameObject.SetActive(false);
        m_cataCE.gameObject.SetActive(false);

        // Layout cursor. x alternates between 200 (left column) and 630 (right column); y steps
        // down 360 for each full row.
        Vector2 _initPosition = new Vector2(200f, -275f);

        int _prevtier = 0;
        bool _inleft = true;

        SingleCarDataRoot[] t_sortedSetting = m_setting.GetSortCarData();
        // Looks at the first car in sorted order with ownedAmount > 0. If its tier is 0, the S
        // header is shown and rows start at y -275 below it. Otherwise there is no top header, so
        // the first row starts higher, at -165. If no car is owned, the cursor stays at -275.
        if (t_sortedSetting != null && t_sortedSetting.Length > 0)
        {
            for (int _si = 0; _si < t_sortedSetting.Length; _si++)
            {
                int t_ownedAmount = t_sortedSetting[_si].ownedAmount;
                if (t_ownedAmount > 0)
                {
                    if (t_sortedSetting[_si].data.tier == 0)
                    {
                        m_cataS.gameObject.SetActive(true);
                        m_cataS.anchoredPosition = new Vector2(402, -56);
                    }
                    else
                    {
                        _initPosition = new Vector2(200f, -165f);
                    }

                    break;
                }
            }
        }

        GarageCarIcon t_useObj = null;
        int t_count = 0;
        int t_player_selected = ELNONEX.Utils.Services.Get<MainGameDataManager>().selectedCarData.SelectedCarUnitId;

        // A unit id of 0 means no unit is chosen. The first owned unit of the selected car id is
        // then picked and saved through SetSelectedCarData, so the loop below can highlight its
        // icon. If no match is found, the id stays 0.
        if (t_player_selected == 0) {
            for (int _si = 0; _si < t_sortedSetting.Length; _si++) {
                if (t_sortedSetting [_si].data.car_id == ELNONEX.Utils.Services.Get<MainGameDataManager>().selectedCarData.SelectedCarId) {
                    if (t_sortedSetting [_si].owner_data != null && t_sortedSetting [_si].owner_data.Length > 0) {
                        ELNONEX.Utils.Services.Get<MainGameDataManager>().selectedCarData.SelectedCarUnitId = t_sortedSetting [_si].owner_data [0].unitId;
                        ELNONEX.Utils.Services.Get<MainGameDataManager>().SetSelectedCarData(ELNONEX.Utils.Services.Get<MainGameDataManager>().selectedCarData.SelectedCarId, t_sortedSetting [_si].owner_data [0].unitId);
                        t_player_selected = ELNONEX.Utils.Services.Get<MainGameDataManager>().selectedCarData.SelectedCarUnitId;
                        break;
                    }
                }
            }
        }
        // One icon per owned copy of each car. t_count is the running pool slot across all cars
        // and the empty slots that follow.
        for (int _si = 0; _si < t_sortedSetting.Length; _si++)
        {
            int t_ownedAmount = t_sortedSetting[_si].ownedAmount;

            for (int i = 0; i < t_ownedAmount; i++)
            {
                t_useObj = CreateCarIcon(t_count);

                if (null != t_useObj)
                {
                    // _prevtier starts at 0, so tier 0 never enters here. Tier 1 updates _prevtier
                    // but gets no header and no extra gap. Tiers 2 to 6 get a header and start a
                    // new row.
                    if (_prevtier != t_sortedSetting[_si].data.tier)
                    {
                        _prevtier = t_sortedSetting[_si].data.tier;

                        if(_prevtier != 0 && _prevtier != 1)
                        {
                            // When _inleft is true, the previous row is full and the cursor has
                            // already dropped 360, so adding 360 returns it to the last filled
                            // row. When the cursor is still in a half row, it is already there.
                            // Example: last row at -275, header at -515, next row at -745. With no
                            // earlier row and a start of -165, the result is -165 + 360 = 195,
                            // header at -45, row at -275.
                            if(_inleft)                                
                            {
                                _initPosition.y += (360);
                            }
                            if(_prevtier == 2)
                            {
                                m_cataSE.gameObject.SetActive(true);
                                m_cataSE.anchoredPosition = new Vector2(402, _initPosition.y - 240);
                            }
                            else if(_prevtier == 3)
                            {
                                m_cataSEPlus.gameObject.SetActive(true);
                                m_cataSEPlus.anchoredPosition = new Vector2(402, _initPosition.y - 240);
                            }
                            else if(_prevtier == 4)
                            {
                                m_cataLE.gameObject.SetActive(true);
                                m_cataLE.anchoredPosition = new Vector2(402, _initPosition.y - 240);
                            }
                            else if(_prevtier == 5)
                            {
                                m_cataLEPlus.gameObject.SetActive(true);
                                m_cataLEPlus.anchoredPosition = new Vector2(402, _initPosition.y - 240);
                            }
                            else if(_prevtier == 6)
                            {
                                m_cataCE.gameObject.SetActive(true);
                                m_cataCE.anchoredPosition = new Vector2(402, _initPosition.y - 240);
                            }
                            _initPosition.y -= 470f;
                            _inleft = true;
                            _initPosition.x= 200f;
                        }

                        
                    }

                    // Places the icon, then advances the cursor: from the left column to x 630 on
                    // the same row; from the right column back to x 200 and down 360.
                    t_useObj.GetComponent<RectTransform>().anchoredPosition = _initPosition;

                    if(_inleft)
                    {
                        _initPosition.x += 430;
                    }
                    else
                    {
                        _initPosition.x = 200f;
                        _initPosition.y -= 360f;
                    }

                    // Both keys end in the copy index i of this car. t_key uses the data id and
                    // t_id_key uses car_id, so two cars with equal car_id collide only in the
                    // second map.
                    string t_key = string.Concat(t_sortedSetting[_si].id, "_", i.ToString());
                    string t_id_key = string.Concat(t_sortedSetting[_si].data.car_id, "_", i.ToString());

                    Toggle _tog = t_useObj.gameObject.GetComponent<Toggle>();

                    if(null != _tog && null != t_toggleGroup)
                    {
                        if (t_count >= m_carIconTemplates.Count)
                        {
                            t_toggleGroup.RegisterToggle(_tog);
                        }

                        // owner_data is indexed by copy index, so it must hold at least
                        // ownedAmount entries. Only the icon whose unit id equals the selected
                        // unit is toggled on and given the active background.
                        if(t_player_selected == t_sortedSetting[_si].owner_data [i].unitId)
                        {
                            _tog.isOn = true;
                            t_useObj.gameObject.GetComponent<Image>().sprite = t_useObj.m_activeCarBg;
                        }
                        else
                        {
                            _tog.isOn = false;
                            t_useObj.gameObject.GetComponent<Image>().sprite = t_useObj.m_inactiveCarBg;
                        }
                    }

                    t_useObj.Setup(t_sortedSetting[_si], t_sortedSetting [_si].owner_data [i], t_sortedSetting [_si].owner_data [i].unitId);

                    // On a duplicate key, the first icon stays in the map and the error is logged;
                    // the new icon is still placed and shown.
                    if (!m_carIconMap.ContainsKey(t_key))
                        m_carIconMap.Add(t_key, t_useObj);
                    else
                        RiDebug.LogErrorFormat("repeat key = {0}", t_key);
                    if(!m_carIdVsIconMap.ContainsKey(t_id_key))
                        m_carIdVsIconMap.Add(t_id_key, t_useObj);
                    else
                        RiDebug.LogErrorFormat("repeat key = {0}", t_id_key);

                    // Flipped for every placed icon. It drives both the column advance and the
                    // header row logic above.
                    _inleft = !_inleft;

                    ++t_count;
                }
            }
        }
        LocalPlayerCtrl t_localp = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(false);
        if (t_localp != null)
        {
            // Empty garage slots are added only when a local player exists. Each continues the
            // same two-column flow as a blank icon: Setup with null data and unit 0, toggle off,
            // inactive background.
            int t_emptyAmount = GetGarageEmptySlotNum();
            if (t_emptyAmount > 0)
            {
                for (int _i = 0; _i < t_emptyAmount; _i++)
                {
                    t_useObj = CreateCarIcon(t_count);
                    if (null != t_useObj)
                    {
                        t_useObj.GetComponent<RectTransform>().anchoredPosition = _initPosition;

                        if(_inleft)
                        {
                            _initPosition.x += 430;
                        }
                        else
                        {
                            _initPosition.x = 200f;
                            _initPosition.y -= 360f;
                        }

                        Toggle _tog = t_useObj.GetComponent<Toggle>();

                        if(null != _tog && null != t_toggleGroup)
                        {
                            if (t_count >= m_carIconTemplates.Count)
                            {
                                t_toggleGroup.RegisterToggle(_tog);
                            }

                            _tog.isOn = false;
                            t_useObj.gameObject.GetComponent<Image>().sprite = t_useObj.m_inactiveCarBg;
                        }

                        _inleft = !_inleft;
                        t_useObj.Setup(null, null, 0);
                        ++t_count;
                    }
                }
            }
        }

        // Pool icons past the last used slot are hidden, so a smaller garage leaves them for later
        // rebuilds.
        if (t_count < m_carIconTemplates.Count)
        {
            for (int i = t_count; i < m_carIconTemplates.Count; i++)
            {
                m_carIconTemplates[i].gameObject.SetActive(false);
            }
        }

		Toggle _addtoggle = m_addCarBlockBtn.GetComponent<Toggle>();

		if (null != _addtoggle)
		{
			// Takes the add button out of any toggle group, so toggling it does not change the car
			// selection.
			_addtoggle.group = null;
		}

        // The add button sits at the cursor after the last icon and is the last child of the grid.
        m_addCarBlockBtn.transform.SetParent(m_carPageGrid);
        m_addCarBlockBtn.transform.SetAsLastSibling();
		m_addCarBlockBtn.gameObject.SetActive(true);

        m_addCarBlockBtn.GetComponent<RectTransform>().anchoredPosition = _initPosition;

        ELNONEX.Utils.Services.Get<ELNONEX.TimerManager>().Schedule(0.15f, (ELNONEX.Timer timer) =>
            {
                //update the grid height
                UpdateGridSize(m_carPageGrid);
            }, null, false);
    }

    /// <summary>
    /// Returns the pooled icon at index, or instantiates a new one and appends it. Callers pass
    /// consecutive indexes starting at 0, so an appended icon always ends up at the requested
    /// index. Each returned icon is reparented to the car grid, its transform is reset and it is
    /// activated. Returns null if instantiation fails.
    /// </summary>
    private GarageCarIcon CreateCarIcon(int index)
    {
        m_cacheIcon = null;

        if (index >= m_carIconTemplates.Count)
        {
            GameObject t_tempObj = GameObject.Instantiate(m_carIconTemplate.gameObject);
            if (null != t_tempObj)
            {
                m_cacheIcon = t_tempObj.GetComponent<GarageCarIcon>();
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

        if (null != m_cacheIcon)
        {
            m_cacheIcon.transform.SetParent(m_carPageGrid);
            m_cacheIcon.transform.localScale = Vector3.one;
            m_cacheIcon.transform.localPosition = Vector3.zero;
            m_cacheIcon.transform.localRotation = Quaternion.identity;
            m_cacheIcon.gameObject.SetActive(true);
        }

        return m_cacheIcon;
    }

    public void ClearCarIcons()
    {
        m_carIconMap.Clear();   //key:dataid_0
        m_carIdVsIconMap.Clear();//key:carid_0
    }

    /// <summary>
    /// Updates the size of the grid.
    /// </summary>
    /// <param name="grid">Grid.</param>
    private void UpdateGridSize(Transform grid)
    {
        GridLayoutGroup layOut = grid.GetComponent<GridLayoutGroup> ();
        RectTransform trans = grid.GetComponent<RectTransform> ();

        if(null == layOut || null == trans)
            return;

        // grid.childCount counts every child, active or not, so hidden pool icons and the add
        // button are counted as well.
        int rowCount = grid.childCount / 2; //Because there are two items in a row.
        if (grid.childCount % 2 == 1)
        {
            rowCount++;
        }
        
        Vector2 nowSize = trans.sizeDelta;
        // Example: 5 children give 2 + 1 = 3 rows; with a cell height of 300 and spacing of 20,
        // the height is 900 + 40 + 10 = 950 and the local y becomes -950.
        nowSize.y = rowCount * layOut.cellSize.y + (rowCount - 1) * layOut.spacing.y + 10; //some more space.
        trans.sizeDelta = nowSize;
        Vector3 nowPos = trans.localPosition;
        nowPos.y = -nowSize.y;
        trans.localPosition = nowPos;
    }

    public void ResetCarPage(int _carId)
    {  
     
    }

    private void SetupToppersPage()
    {

    }

    private void SetupCarShowBoxPage()
    {
        m_collectionPage.Setup(m_setting);
    }

    public void SetupTrailsPage()
    {
        // Trail items are registered in this toggle group, which lets only one trail be on at a
        // time.
        ToggleGroup t_toggleGroup = m_trailsPageGrid.GetComponent<ToggleGroup>();

        BoostEffectData[] t_boostTrailDatas = ELNONEX.Utils.Services.Get<BoostTrailService>().GetBoostTrailList();

        for (int i = 0; i < t_boostTrailDatas.Length; i++)
        {
            BoostEffectItem t_boostEffectItem = null;

            // With an empty grid, a new item is created for each trail in order. Once the child
            // count equals the trail count, later calls reuse the children by index and only
            // refresh their data.
            if (m_trailsPageGrid.childCount < t_boostTrailDatas.Length)
            {
                GameObject t_tempObj = GameObject.Instantiate(m_trailsItemTemplate.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
                if (null != t_tempObj)
                {
                    t_tempObj.transform.SetParent(m_trailsPageGrid);
                    t_tempObj.transform.localScale = Vector3.one;
                    t_tempObj.transform.localPosition = Vector3.zero;
                    t_tempObj.transform.localRotation = Quaternion.identity;
                    t_tempObj.SetActive(true);

                    Toggle _tog = t_tempObj.GetComponent<Toggle>();

                    if (null != _tog && null != t_toggleGroup)
                    {
                        t_toggleGroup.RegisterToggle(_tog);
                        // Only newly created items get their on or off state from
                        // SelectedBoostItemId. Reused items keep the toggle state they already had.
                        if (ELNONEX.Utils.Services.Get<MainGameDataManager>().SelectedBoostItemId == t_boostTrailDatas[i].boost_item_id)
                        {
                            _tog.isOn = true;
                        }
                        else
                        {
                            _tog.isOn = false;
                        }
                    }

                    t_boostEffectItem = t_tempObj.GetComponent<BoostEffectItem>();
                }
            }
            else
            {
                t_boostEffectItem = m_trailsPageGrid.GetChild(i).gameObject.GetComponent<BoostEffectItem>();
            }

            // The default trail is always owned; any other is owned when the trail inventory says so.
            SingleCarDataRoot t_trailInfo = ELNONEX.Utils.Services.Get<GarageService>().GetTrailInfoBySku(t_boostTrailDatas[i].sku);
            t_boostEffectItem.SetData(t_boostTrailDatas[i], t_boostTrailDatas[i].sku == ELNONEX.Utils.Services.Get<BoostTrailService>().GetDefaultBoostSku() || (t_trailInfo != null && t_trailInfo.owned));
        }

        GridLayoutGroup t_gridLayoutGroup = m_trailsPageGrid.GetComponent<GridLayoutGroup>();
        RectTransform t_content = m_trailsPageGrid.GetComponent<RectTransform>();
        RectMask2D t_rectMask2D = m_trailsPageGrid.parent.GetComponent<RectMask2D>();
        // Height is trails × (cell + spacing) + spacing; for example, 4 trails with a cell height
        // of 100 and spacing of 10 give 450. UpdateGridSize below then recomputes sizeDelta.y from
        // the child count at two per row and sets the local y, replacing this height.
        t_content.sizeDelta = new Vector2(t_content.sizeDelta.x, t_boostTrailDatas.Length * (t_gridLayoutGroup.cellSize.y + t_gridLayoutGroup.spacing.y) + t_gridLayoutGroup.spacing.y);
        t_content.anchoredPosition = new Vector2(t_content.anchoredPosition.x, 0);
        UpdateGridSize(m_trailsPageGrid);
    }

    /// <summary>
    /// Called by iTween when the open tween ends. It marks the panel open and starts car rotation.
    /// </summary>
    public void OnOpenMovingAnimFinished()
    {
        m_isMoving = false;
        m_isOpen = true;
        m_garageUiRef.RotateCar(true);
        m_garageUiRef.PassCheckMoveCar = false;
    }

    /// <summary>
    /// Called by iTween after the close tween, and directly by OnEnable and Init to set the closed
    /// state without a tween.
    /// </summary>
    public void OnCloseMovingAnimFinished()
    {
        m_isMoving = false;
        m_isOpen = false;
    }

    private bool SetTabIndex(int index)
    {
        // Clicking the tab that is already current closes the panel and returns false;
        // OnCloseBtnClick then resets the index to 0. The callers ignore the return value.
        if (_iTabsCurrent == index) { OnCloseBtnClick(); return false; } else { _iTabsCurrent = index; return true; }
    }

    public void ForceCarPageOpen()
    {
        // Sets the toggle on first, so OnCarsTabClick takes its selected branch.
        m_carPageToggle.isOn = true;
        OnCarsTabClick();
    }
    /// <summary>
    /// Handles a click on the cars tab.
    /// </summary>
    public void OnCarsTabClick()
    {
        // Ignored while any tab effect plays, on this bar or on the right bar.
        if(IsTabEffectShowing() || m_garageUiRef.m_RightSideBar.IsTabEffectShowing()) return;

        // The tab image alpha works as state: a selected tab is set to alpha 0. The effect plays
        // only when the tab was still visible, with alpha above 0.
        Image tempImage = m_carPageToggle.gameObject.GetComponent<Image> ();
        if (m_carPageToggle.isOn)
        {
            if (!m_carsTabEffect.m_IsShowing) {
                if (tempImage.color.a > 0)
                {
                    // All three page toggles stay locked until the effect's registered callback
                    // unlocks them.
                    SetPageTogglesInteractable(false);
                    m_carsTabEffect.ShowEffect ();
                    m_carsTabEffect.RegisterCb(() => { SetPageTogglesInteractable(true); });
                }
            }
            SetTabIndex(_iTabsCar);
        }

        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1f);

        // If the panel is closed, the right side bar is closed first and this one opens. If it is
        // open, the garage UI is told that a tab was clicked.
        if (!m_isOpen)
        {
            m_garageUiRef.CloseRightSideBar();
            Open();
        }
        else
        {
            m_garageUiRef.m_isTabClicked = true;
        }

        // Only the cars page is shown and the selected tab image is hidden. When the toggle is
        // off, the image alpha goes back to 1.
        if (m_carPageToggle.isOn)
        {
            if(null != tempImage)
                SetImageAlpha (tempImage, 0);
            m_carsPage.SetActive(true);
            m_trailsPage.SetActive(false);
            m_collectionPage.gameObject.SetActive(false);
            m_garageUiRef.SetForceBoostEffect(false);
        }
        else
        {
            if(null != tempImage)
                SetImageAlpha (tempImage, 1);
        }
    }

    /// <summary>
    /// Same flow as OnCarsTabClick, with the trails effect and page. This handler does not rebuild
    /// the trail list; SetupTrailsPage has to be called on its own.
    /// </summary>
    public void OnTrailsTabClick(Toggle p_toggle)
    {
        if (IsTabEffectShowing() || m_garageUiRef.m_RightSideBar.IsTabEffectShowing()) return;
        Image tempImage = p_toggle.gameObject.GetComponent<Image> ();
        if (p_toggle.isOn)
        {
           if (!m_trailsTabEffect.m_IsShowing)
            {
                if (tempImage.color.a > 0)
                {
                    SetPageTogglesInteractable(false);
                    m_trailsTabEffect.ShowEffect ();
                    m_trailsTabEffect.RegisterCb(() => { SetPageTogglesInteractable(true); });
                }
            }
            SetTabIndex(_iTabsTrail);
        }

        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1f);

        if (!m_isOpen)
        {
            m_garageUiRef.CloseRightSideBar();
            Open();
        }
        else
        {
            m_garageUiRef.m_isTabClicked = true;
        }

        if (p_toggle.isOn)
        {
            if(null != tempImage)
                SetImageAlpha (tempImage, 0);
            m_carsPage.SetActive(false);
            m_trailsPage.SetActive(true);
            m_collectionPage.gameObject.SetActive(false);
            m_garageUiRef.SetForceBoostEffect(false);
        }
        else
        {
            if(null != tempImage)
                SetImageAlpha (tempImage, 1);
        }
    }

    /// <summary>
    /// Same flow as OnCarsTabClick, with the collection effect and page, under tab index
    /// _iTabsTopper.
    /// </summary>
    public void OnCollectionTabClick(Toggle p_toggle)
    {
        if (IsTabEffectShowing() || m_garageUiRef.m_RightSideBar.IsTabEffectShowing()) return;
        Image tempImage = p_toggle.gameObject.GetComponent<Image> ();

        if (p_toggle.isOn)
        {
            if (!m_collectionTabEffect.m_IsShowing)
            {
                if (tempImage.color.a > 0)
                {
                    SetPageTogglesInteractable(false);
                    m_collectionTabEffect.ShowEffect ();
                    m_collectionTabEffect.RegisterCb(() => { SetPageTogglesInteractable(true); });
                }
            }
            SetTabIndex(_iTabsTopper);
        }

        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1f);

        if (!m_isOpen)
        {
            m_garageUiRef.CloseRightSideBar();
            Open();
        }
        else
        {
            m_garageUiRef.m_isTabClicked = true;
        }

        if (p_toggle.isOn)
        {
            if(null != tempImage)
                SetImageAlpha (tempImage, 0);
            m_carsPage.SetActive(false);
            m_trailsPage.SetActive(false);
            m_collectionPage.gameObject.SetActive(true);
            m_garageUiRef.SetForceBoostEffect(false);
        }
        else
        {
            if(null != tempImage)
                SetImageAlpha (tempImage, 1);
        }
    }

    /// <summary>
    /// Unlike the other tab handlers, this one has no effect-playing guard and plays no tab effect.
    /// When on, it hides the cars, trails and collection pages.
    /// </summary>
    public void OnTopperTabClick(Toggle p_toggle)
    {
        if (p_toggle.isOn)
        {
            SetTabIndex(_iTabsTopper);
        }

        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1f);

        if (!m_isOpen)
        {
            m_garageUiRef.CloseRightSideBar();
            Open();
        }
        else
        {
            m_garageUiRef.m_isTabClicked = true;
        }

        Image tempImage = p_toggle.gameObject.GetComponent<Image> ();
        if (p_toggle.isOn)
        {
            if(null != tempImage)
                SetImageAlpha (tempImage, 0);
            m_carsPage.SetActive(false);
            m_trailsPage.SetActive(false);
            m_collectionPage.gameObject.SetActive(false);
            m_garageUiRef.SetForceBoostEffect(false);
        }
        else
        {
            if(null != tempImage)
                SetImageAlpha (tempImage, 1);
        }
    }

    private void SetImageAlpha(Image image, float value)
    {
        // Changes only the alpha and keeps the RGB of the image color.
        image.color = new Color (image.color.r, image.color.g, image.color.b, value);
    }


    public void OnCloseBtnClick()
    {

        // Works only when the panel is fully open and not moving. Resetting the tab index means
        // the next tab click is not treated as a repeat click.
        if (m_isOpen && !m_isMoving)
        {
             _iTabsCurrent = 0;
             Close();

        }
    }

    /// <summary>
    /// Raises the orange toggle click event.
    /// </summary>
    /// <param name="p_toggle">P_toggle.</param>
    public void OnOrangeToggleClick(Toggle p_toggle)
    {
        // Acts only when the toggle turns on. It stores TeamType.Red as the player's team,
        // recolors all garage cars and refreshes the car icon in the bottom bar.
        if (p_toggle.isOn)
        {
            ELNONEX.Utils.Services.Get<MainGameDataManager>().m_RealPlayerTeamType = TeamType.Red;
            m_garageUiRef.SetAllCarsColor(ELNONEX.Utils.Services.Get<MainGameDataManager>().m_RealPlayerTeamType);
            MainUiManager.Instance.m_BottomTabBar.RefreshGarageCarIcon();
        }
    }
    /// <summary>
    /// Raises the blue toggle click event.
    /// </summary>
    /// <param name="p_toggle">P_toggle.</param>
    public void OnBlueToggleClick(Toggle p_toggle)
    {
        // Same as the orange toggle, with TeamType.Blue.
        if (p_toggle.isOn)
        {
            ELNONEX.Utils.Services.Get<MainGameDataManager>().m_RealPlayerTeamType = TeamType.Blue;
            m_garageUiRef.SetAllCarsColor(ELNONEX.Utils.Services.Get<MainGameDataManager>().m_RealPlayerTeamType);
            MainUiManager.Instance.m_BottomTabBar.RefreshGarageCarIcon();
        }
    }

    public void ToggleSelectedIcon(int p_carId)
    {
    }

    public void ChangeSelectedCarBG(int carUnitID)
    {
        // Skips pool icons with no Setting, which includes the empty slots set up with null. Among
        // the rest, the icon with a matching unit id gets the active background and all others get
        // the inactive one.
        for (int i = 0; i < m_carIconTemplates.Count; i++) {
            if (null != m_carIconTemplates [i] && null != m_carIconTemplates [i].GetComponent<GarageCarIcon> () && m_carIconTemplates [i].GetComponent<GarageCarIcon> ().Setting != null) {
                if (m_carIconTemplates [i].GetComponent<GarageCarIcon> ().CarUnitID == carUnitID) {
                    m_carIconTemplates [i].GetComponent<Image> ().sprite = m_carIconTemplates [i].GetComponent<GarageCarIcon> ().m_activeCarBg;
                } else {
                    m_carIconTemplates [i].GetComponent<Image> ().sprite = m_carIconTemplates [i].GetComponent<GarageCarIcon> ().m_inactiveCarBg;
                }
            }
        }
    }

    public int GetGarageEmptySlotNum()
    {
        // Reads the free slot count from the game data manager's garage data, not from m_setting.
        return ELNONEX.Utils.Services.Get<MainGameDataManager>().m_GarageData.FreeSlotCount();
    }

    public Dictionary<int, GarageSlotCost> GetGarageSlotCostData()
    {
        // Returns null when the add button has no GarageAddSlotBtn component.
        GarageAddSlotBtn _addBtn = m_addCarBlockBtn.GetComponent<GarageAddSlotBtn>();
        if (null != _addBtn)
        {
            return _addBtn.m_SlotCostData;
        }
        return null;
    }

    public int GetGarageSlotLastCountIndex()
    {
        Dictionary<int, GarageSlotCost> tmp = GetGarageSlotCostData();
        int first = 0;
        // Returns the largest count among the cost entries, or 0 when there are none. For example,
        // counts 3, 5 and 4 give 5.
        foreach(KeyValuePair<int, GarageSlotCost> kvp in tmp)
        {
            if(kvp.Value.count > first)
                first = kvp.Value.count;
        }
        return first;
    }

    public bool IsTabEffectShowing() {
        // Covers the cars, trails and collection effects only; the topper tab has no effect.
        return m_carsTabEffect.m_IsShowing || m_trailsTabEffect.m_IsShowing || m_collectionTabEffect.m_IsShowing;
    }

    private void SetPageTogglesInteractable(bool p_interactable) {
        // The topper toggles are not affected here.
        m_carPageToggle.interactable = p_interactable;
        m_trailsPageToggle.interactable = p_interactable;
        m_collectionPageToggle.interactable = p_interactable;
    }
}
