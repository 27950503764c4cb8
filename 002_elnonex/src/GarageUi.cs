using System.Collections.Generic;
using UnityEngine;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;
using ri.MainGame;

/// <summary>
/// The garage base page of the bottom-tab lobby: the left side bar (cars, trails, collection),
/// the right side bar (crates, parts, purchase), the right panel, the gacha slot machine and the
/// new-car screen. The car on the vehicle platform is driven through the platform's events
/// (update, rotate, camera); a car won from a crate is shown on the new-car screen, and cars won
/// while that screen is up wait in a queue.
/// </summary>
public class GarageUi : MonoBehaviour
{
    /// <summary>
    /// Where the platform camera moves while the left side bar is open.
    /// </summary>
    private static readonly Vector2 SIDE_BAR_CAMERA_POS = new Vector2(-0.23f, 0f);

    public GarageSideBar m_SideBar;
    public GarageRightSideBar m_RightSideBar;

    public RectTransform LeftSideBar;
    public RectTransform RightSideBar;
    public RectTransform RightPanel;

    public GachaSlotController gachaSlotController;
    public GarageGetNewCar m_GarageGetNewCar;

    public OnEndEvent m_gachaReel1Event;
    public OnEndEvent m_gachaReel2Event;
    public OnEndEvent m_gachaReel3Event;

    [SerializeField]
    private GachaSlotUI m_gachaSlotUI;

    [SerializeField]
    private GarageController m_garageController;

    [SerializeField]
    private GameObject m_boostEffect;

    /// <summary>
    /// Set by a side bar when one of its tabs was clicked while it was already open.
    /// </summary>
    [HideInInspector]
    public bool m_isTabClicked;

    /// <summary>
    /// When false, a tap on the car does not move the platform to another car.
    /// </summary>
    [HideInInspector]
    public bool PassCheckMoveCar = true;

    /// <summary>
    /// Cost of the next garage slot, as UpdateAddSlotPriceInfo last found it.
    /// </summary>
    [HideInInspector]
    public GarageSlotCost m_TempSlotCostData;

    private bool m_currentCarActive;
    private Queue<string> m_queuedGachaPrizes = new Queue<string>();

    /// <summary>
    /// Shows the page once it is loaded; the lobby then calls OnGarageScreenOpened.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Fills both side bars from the garage and shows the local player's selected car.
    /// </summary>
    public void OnGarageScreenOpened()
    {
        GarageData garageData = Services.Get<GarageService>().CurrentGarageData;
        m_SideBar.Init(garageData);
        m_RightSideBar.Init(garageData);
        m_GarageGetNewCar.SetGarageUIRef(this);
        m_gachaSlotUI.SetGarageUIRef(this);

        ShowGarageMainUI();
        SetCurrentCarActive(true);
        AutoMoveToCar(Services.Get<MainGameDataManager>().selectedCarData.SelectedCarId);
        UpdateAddSlotPriceInfo();
    }

    public void OnGarageScreenClosed()
    {
        CloseSideBar();
        CloseRightSideBar();
        RotateCar(false);
        Services.Get<EventManager>().SendEvent(EGameEvents.VehiclePlatform_ResetCamera);
    }

    /// <summary>
    /// Hides or shows the page's bars, panel and car without closing anything.
    /// </summary>
    public void SimpleSwitch(bool on)
    {
        LeftSideBar.gameObject.SetActive(on);
        RightSideBar.gameObject.SetActive(on);
        RightPanel.gameObject.SetActive(on);
        SetCurrentCarActive(on);
    }

    public void ShowGarageMainUI()
    {
        LeftSideBar.gameObject.SetActive(true);
        RightSideBar.gameObject.SetActive(true);
        RightPanel.gameObject.SetActive(true);
    }

    public void CloseSideBar()
    {
        if (m_SideBar.m_IsOpen)
        {
            m_SideBar.Close();
        }
    }

    public void CloseRightSideBar()
    {
        if (m_RightSideBar.m_IsOpen)
        {
            m_RightSideBar.Close();
        }
    }

    #region Car on the platform
    public void MoveCameraWhenSideBarOpen()
    {
        Services.Get<EventManager>().SendEvent(EGameEvents.VehiclePlatform_SetCameraPos, SIDE_BAR_CAMERA_POS);
    }

    public void MoveCameraWhenSideBarClose()
    {
        Services.Get<EventManager>().SendEvent(EGameEvents.VehiclePlatform_ResetCamera);
    }

    public void RotateCar(bool rotate)
    {
        Services.Get<EventManager>().SendEvent(EGameEvents.VehiclePlatform_AutoRotate, rotate);
    }

    /// <summary>
    /// Puts the car with this id on the platform (its first unit when several are owned) and,
    /// when updateName is set, its name under it.
    /// </summary>
    public void AutoMoveToCar(int carId, bool updateName = true)
    {
        SingleCarDataRoot car = Services.Get<GarageService>().GetCarInfoById(carId);
        int unitId = car != null && car.owner_data != null && car.owner_data.Length > 0 ? car.owner_data[0].unitId : 0;
        MainGameDataManager.SelectedCarData carData = new MainGameDataManager.SelectedCarData(carId, unitId);

        Services.Get<EventManager>().SendEvent(EGameEvents.VehiclePlatform_UpdateCar, carData);
        if (updateName)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.VehiclePlatform_UpdateCarName, carData);
        }
    }

    public void SetCurrentCarActive(bool active)
    {
        m_currentCarActive = active;
        if (m_garageController != null)
        {
            m_garageController.GarageHanger.SetActive(active);
        }
    }

    public bool GetCurrentCarActive()
    {
        return m_currentCarActive;
    }

    /// <summary>
    /// Shows the boost effect on the car while the trails are looked at.
    /// </summary>
    public void SetForceBoostEffect(bool force)
    {
        m_boostEffect.SetActive(force);
    }

    /// <summary>
    /// The side bar's team toggles call this after choosing the player's team; the car is put on
    /// the platform again, which paints it in that team's colour.
    /// </summary>
    public void SetAllCarsColor(TeamType teamType)
    {
        AutoMoveToCar(Services.Get<MainGameDataManager>().selectedCarData.SelectedCarId, false);
    }

    /// <summary>
    /// Writes the car's name on the platform again, laid out for its new length.
    /// </summary>
    public void ReSetupSubNameWidth()
    {
        Services.Get<EventManager>().SendEvent(EGameEvents.VehiclePlatform_UpdateCarName, Services.Get<MainGameDataManager>().selectedCarData);
    }

    public void BakcToPodiumShow()
    {
        if (m_garageController != null)
        {
            m_garageController.DisplayPodiumShow();
        }
    }

    public void StartBackToGarageTransition()
    {
        MainUiManager.Instance.PlayWipeTransition();
    }
    #endregion

    #region Slots and gacha
    /// <summary>
    /// The cost of the next slot is the entry for the slot count after buying it.
    /// </summary>
    public void UpdateAddSlotPriceInfo()
    {
        Dictionary<int, GarageSlotCost> costs = m_SideBar.GetGarageSlotCostData();
        int nextSlotCount = Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.garage_slots + 1;

        m_TempSlotCostData = null;
        if (costs != null && costs.ContainsKey(nextSlotCount))
        {
            m_TempSlotCostData = costs[nextSlotCount];
        }
        Services.Get<EventManager>().SendEvent(EGameEvents.Garage_UpdatePriceInfo, m_TempSlotCostData);
    }

    public void ShowGachaScreen(Gacha.GachaData gachaData, int tier, GachaInfoData gachaInfoData)
    {
        Services.Get<GarageService>().ShowGachaScreen(gachaData, tier, gachaInfoData);
    }

    /// <summary>
    /// Shows the won car on the platform and the new-car screen for it; while that screen is
    /// already up the car waits in the queue.
    /// </summary>
    public void GetNewCarFromGacha(string sku)
    {
        if (m_GarageGetNewCar.gameObject.activeSelf)
        {
            m_queuedGachaPrizes.Enqueue(sku);
            return;
        }

        SingleCarDataRoot car = Services.Get<GarageService>().GetCarInfoBySku(sku);
        if (car == null)
        {
            RiDebug.LogError("GarageUi: no car for sku " + sku);
            return;
        }

        AutoMoveToCar(car.data.car_id);
        m_GarageGetNewCar.gameObject.SetActive(true);
        m_GarageGetNewCar.ResetItemsActive();
        m_GarageGetNewCar.SetGarageButton(Services.Get<MainGameDataManager>().m_GarageData.FreeSlotCount() <= 0);
    }

    /// <summary>
    /// Shows the next car waiting in the queue, if any.
    /// </summary>
    public void ShowQueuedGachaPrizes()
    {
        if (m_queuedGachaPrizes.Count > 0 && !m_GarageGetNewCar.gameObject.activeSelf)
        {
            GetNewCarFromGacha(m_queuedGachaPrizes.Dequeue());
        }
    }
    #endregion
}
