/*
 * A garage list entry that shows one car's 2D icon and drives the garage view when its toggle is
 * switched. Setup supplies the car data, the GarageUi and a unit id, and a null car makes the
 * entry an empty, non-interactive slot. Selecting an entry records it as the selected item,
 * focuses the view on the car and shows the activate and sell buttons according to ownership and
 * the active unit. Activate and sell each register a callback on their button effect before
 * starting it. Selling confirms, sends a request and on reply updates garage data, coins, the
 * active car and the sidebar, while the same component also buys an extra garage slot.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ELNONEX.Event;

public class GarageCarIcon : MonoBehaviour
{
    [SerializeField]
    UnityEngine.UI.Image m_carIcon;
    [SerializeField]
    GameObject m_activeBtn;
    [SerializeField]
    GameObject m_sellBtn;
    [SerializeField]
    GarageSideBar m_sideBar;
    /// <summary>
    /// Shown for empty slots and for owned cars that are not the active unit, and hidden for the
    /// active unit.
    /// </summary>
    [SerializeField]
    GameObject m_OnImg;
    [SerializeField]
    GameObject m_OnImgMask;
	/// <summary>
	/// Switched only through SetMask.
	/// </summary>
	[SerializeField]
	GameObject m_OnImgCollectMask;
    [SerializeField]
    public Sprite m_activeCarBg;
    [SerializeField]
    public Sprite m_inactiveCarBg;

    [SerializeField]
    TextMeshProUGUI m_amountText;

    /// <summary>
    /// Both effects are checked through m_IsShowing, so neither button starts while either
    /// animation is running.
    /// </summary>
    [SerializeField]
    private ScBtnEffect m_sellBtnEffect;
    [SerializeField]
    private ScBtnEffect m_activeBtnEffect;

    /// <summary>
    /// Null when the entry is an empty slot.
    /// </summary>
    public SingleCarDataRoot    Setting     { get { return m_setting; } }
    /// <summary>
    /// Identifies one owned copy of a car, because the garage data keeps per-item unit lists
    /// (owner_data) and removes units by this id.
    /// </summary>
    public int                  CarUnitID   { get { return carUnitID; } }

    private float                       m_timer = 0f;
    private GarageUi                    m_garageUi = null;
    private SingleCarDataRoot           m_setting = null;
    /// <summary>
    /// Looked up by car_id in Setup and set to null for an empty slot, which turns SetupColor into
    /// a no-op.
    /// </summary>
    private ELNONEX.RB.Data.CarResSettings.Setting
                                        m_resSetting = null;
    /// <summary>
    /// Cached in OnEnable, so slot purchases need the entry to have been enabled first.
    /// </summary>
    private LocalPlayerCtrl             tempPlayer;
    private int                         carUnitID;

    /// <summary>
    /// Written in OnAddCarBlockBtnClick and read later by SendPurchaseSlotRequest when the confirm
    /// button is pressed.
    /// </summary>
    private string m_currencyType = string.Empty;

    /// <summary>
    /// Runs each time the entry is shown; before Setup, m_resSetting is null, so the icon is left
    /// unchanged.
    /// </summary>
    void OnEnable()
    {
        UpdateCarButton();
        tempPlayer = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer();
        SetupColor();
    }

    /// <summary>
    /// unitID defaults to 0, which is also the value SetNextSelectedCar treats as "no unit found".
    /// </summary>
    public void Setup(SingleCarDataRoot p_setting, GarageUi p_garageUi, int unitID = 0)
    {
        carUnitID = unitID;
        m_garageUi = p_garageUi;
        m_setting = p_setting;
        if (m_setting == null)
        {
            Toggle toggle = gameObject.GetComponent<Toggle>();
            if (null != toggle)
            {
                toggle.interactable = false;
            }
            // An empty slot hides the car icon and shows m_OnImg in its place.
            m_carIcon.sprite = null;
            m_carIcon.gameObject.SetActive(false);
            m_OnImg.SetActive(true);
            m_resSetting = null;
        }
        else
        {
            m_resSetting = ELNONEX.Utils.Services.Get<ELNONEX.RB.Data.CarResSettings>().GetSetting(m_setting.data.car_id);
            SetupColor();
            UpdateCarButton();

            if (null != m_amountText)
            {
                // The amount label is visible only for owned cars and is cleared either way.
                m_amountText.gameObject.SetActive(m_setting.owned);
                m_amountText.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Loads the icon sprite by name from the car's atlas and hides the icon if loading returns
    /// null. It re-enables the toggle, which reverses the disabling done by Setup for an empty
    /// slot.
    /// </summary>
    public void SetupColor()
    {
        if (m_resSetting != null)
        {
            string imgName = m_resSetting.car2Dimage;
            m_carIcon.sprite = ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite(imgName, m_resSetting.car2DimagesAtlas);
            m_carIcon.gameObject.SetActive(null != m_carIcon.sprite);

            Toggle toggle = gameObject.GetComponent<Toggle>();
            if (null != toggle)
            {
                toggle.interactable = true;
            }
        }
    }

    private void UpdateCarButton()
    {
        if (m_setting == null)
        {
            return;
        }
    }

    /// <summary>
    /// Toggle handler, ignored while the garage UI is hidden. For a locked car it only records the
    /// selection and leaves the buttons as they were.
    /// </summary>
    public void OnClick(Toggle p_toggle)
    {
        if (m_garageUi != null && !m_garageUi.gameObject.activeSelf)
        {
            return;
        }

        if (p_toggle.isOn)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx((int)SfxEnum.Panel, true, false);
            if (m_setting != null)
            {
                // Stored before the lock check, so a locked car still becomes the selected item.
                m_garageUi.m_UiSelectedItemData.SelectedCarId = m_setting.id;
				m_garageUi.m_UiSelectedItemData.SelectedCarUnitId = carUnitID;

                if (!m_setting.m_Locked)
                {
                    if (m_setting.owned)
                    {
                        // The comparison is by unit, so when two units of the same car are owned,
                        // only the active one hides its activate button.
                        if (ELNONEX.Utils.Services.Get<MainGameDataManager>().selectedCarData.SelectedCarUnitId == carUnitID)
                        {
                            m_activeBtn.SetActive(false);

                            m_OnImg.SetActive(false);
                            m_OnImgMask.SetActive(false);
                        }
                        else
                        {
                            m_activeBtn.SetActive(true);

                            m_OnImg.SetActive(true);
                            m_OnImgMask.SetActive(true);
                        }
                        m_sellBtn.SetActive(true);
                    }
                    else
                    {
						m_activeBtn.SetActive(false);
                        m_sellBtn.SetActive(false);
                        m_OnImgMask.SetActive(false);
                    }

                    m_garageUi.AutoMoveToCar(m_setting.data.car_id);
                    m_garageUi.SetCarCanRotate(true);

                    m_garageUi.UpdateCarStars(m_setting.data);
                    
                    // This overrides the sell visibility set above: tier 6 and the two listed car
                    // ids are never sellable, and any other car is sellable only when owned. For
                    // example, an owned tier 6 car first gets the button and then loses it here.
                    if (m_setting.data.tier == 6)
                    {
                        m_sellBtn.SetActive (false);
                    }
                    else if (m_setting.data.car_id == (int)InGameCars.LAST_JUNCTION || m_setting.data.car_id == (int)InGameCars.THE_KING)
                    {
                        m_sellBtn.SetActive(false);
                    }
                    else
                    {
                        m_sellBtn.SetActive(m_setting.owned);
                    }
                }
            }
        }
        else
        {
            // Switching off hides the buttons and the on-image mask of this entry.
            m_activeBtn.SetActive(false);
            m_sellBtn.SetActive(false);
            m_OnImgMask.SetActive(false);

            if (!gameObject.activeSelf)
            {
                return;
            }
        }
    }

    /// <summary>
    /// Display-only variant: it hides all buttons first and never records a selection, so it only
    /// focuses the view and updates the stars.
    /// </summary>
    public void OnShowBoxClick(Toggle p_toggle)
    {
        if (m_garageUi != null && !m_garageUi.gameObject.activeSelf)
        {
            return;
        }

        m_activeBtn.SetActive(false);
        m_sellBtn.SetActive(false);
        m_OnImgMask.SetActive(false);

        if (p_toggle.isOn)
        {
            ManagerComponent<SoundManager>.Instance.PlaySfx((int)SfxEnum.Panel, true, false);
            if (m_setting != null)
            {
                m_garageUi.AutoMoveToCar(m_setting.data.car_id);
                m_garageUi.SetCarCanRotate(true);

                m_garageUi.UpdateCarStars(m_setting.data);
            }
            else
            {
                RiDebug.LogError("Car data is null!");
            }
        }
    }

    /// <summary>
    /// Buys the next garage slot after a currency check and a confirmation popup.
    /// </summary>
    public void OnAddCarBlockBtnClick()
    {
        GarageAddSlotBtn garageAddSlots = gameObject.GetComponent<GarageAddSlotBtn>();
        if (null != garageAddSlots)
        {
            m_currencyType = garageAddSlots.GetCurrencyType();
        }

        // The next slot's cost entry is garage_slots + 1. For example, with 3 slots the price is
        // read from m_SlotCostData[4].
        int nextIndex = tempPlayer.GetProfile().data.garage_slots + 1;
        int price = (int)garageAddSlots.m_SlotCostData[nextIndex].price;
        // "hard_currency" prices are compared against Bill, and any other currency against Coin.
        int currentAmount = ("hard_currency" == garageAddSlots.m_SlotCostData[nextIndex].currency ? tempPlayer.Bill : tempPlayer.Coin);

        // When funds are short, the popup manager takes over and no confirmation is shown.
        if (ManagerComponent<PopupManager>.Instance.NeedToShowNotEnoughCurrencyDialog(currentAmount, price, garageAddSlots.m_SlotCostData[nextIndex].currency))
        {
            return;
        }

        ManagerComponent<PopupManager>.Instance.LoadDialogTwoButtonBox(delegate (TwoBtnDialoguePopup p_popup)
        {
            p_popup.SetTitleText(ELNONEX.LocalizationManager.Localize(151));
            p_popup.SetBodyText(ELNONEX.LocalizationManager.Localize(152));
            p_popup.SetLeftBtnText(ELNONEX.LocalizationManager.Localize(3));
            p_popup.SetRightBtnText(ELNONEX.LocalizationManager.Localize(16));
            p_popup.SetRightBtnCb(SendPurchaseSlotRequest);
            // Moves the popup to the end of its parent's children so it draws above its siblings.
            p_popup.transform.SetAsLastSibling();
        }, false);
    }

    void SendPurchaseSlotRequest()
    {
        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.ShowPopupLoading, true);
        // Uses the currency type stored when the slot button was clicked.
        ELNONEX.HTTPRequests.PurchaseCarSlots.Send(m_currencyType, OnPurchaseCarSlotComplete, OnPurchaseCarSlotFailed);
    }

    /// <summary>
    /// Hides the loading overlay that SendPurchaseSlotRequest showed.
    /// </summary>
    void OnPurchaseCarSlotFailed()
    {
        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.ShowPopupLoading, false);
    }

    void OnPurchaseCarSlotComplete(ELNONEX.HTTPRequests.PurchaseCarSlotData p_data)
    {
        // Listeners of CarSlotPurchased receive the server response.
        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.CarSlotPurchased, p_data);
    }

    /// <summary>
    /// Requires Setup to have been given a non-null car.
    /// </summary>
    public bool IsOwned()
    {
        return m_setting.owned;
    }


    /// <summary>
    /// The callback makes this unit the active car, hides its activate button and on-image, and
    /// moves the sidebar's active background to this unit.
    /// </summary>
    public void OnActiveBtnClick()
    {
		if (!m_activeBtnEffect.m_IsShowing && !m_sellBtnEffect.m_IsShowing)
		{
			ManagerComponent<SoundManager>.Instance.PlaySfx((int)SfxEnum.Garage_Car_Active, false, false, 0f, 0.5f, 1f);

			m_activeBtnEffect.RegisterCb(() =>
			{
				ELNONEX.Utils.Services.Get<MainGameDataManager>().SetSelectedCarData(m_setting.data.car_id, carUnitID);

				m_activeBtn.SetActive(false);
				m_OnImg.SetActive(false);
				m_OnImgMask.SetActive(false);

                m_sideBar.ChangeSelectedCarBG(carUnitID);
			});
			m_activeBtnEffect.ShowEffect();
		}
    }

    public void OnSellBtnClick()
    {
		if (!m_sellBtnEffect.m_IsShowing && !m_activeBtnEffect.m_IsShowing)
		{
			m_sellBtnEffect.RegisterCb(() =>
			{
				// Selling needs at least two cars in the garage. With GarageCarCount 1, an
				// information dialog is shown instead and nothing is sent.
				if(m_sideBar.GarageCarCount > 1)
                {
					ManagerComponent<PopupManager>.Instance.LoadDialogTwoButtonBox(delegate (TwoBtnDialoguePopup p_popup)
					{
						p_popup.SetTitleText(ELNONEX.LocalizationManager.Localize(143));
						// The confirmation text includes the car's selling_price.
						p_popup.SetBodyText(string.Format(ELNONEX.LocalizationManager.Localize(153), m_setting.data.selling_price.ToString()));
						p_popup.SetLeftBtnText(ELNONEX.LocalizationManager.Localize(3));
						p_popup.SetRightBtnText(ELNONEX.LocalizationManager.Localize(16));
						p_popup.SetRightBtnCb(SendSellCarInfo);
					}, false);
				}
				else
                {
					ManagerComponent<PopupManager>.Instance.LoadDialogBox(delegate (DialogueBoxUI p_popup)
					{
						p_popup.SetTitle(ELNONEX.LocalizationManager.Localize(14));
						p_popup.SetBodyText(ELNONEX.LocalizationManager.Localize(15));
						p_popup.SetBtnText(ELNONEX.LocalizationManager.Localize(16));
					}, true);
				}
				
			});
			m_sellBtnEffect.ShowEffect();
		}
		
    }

    void SendSellCarInfo()
    {
        ELNONEX.HTTPRequests.SellCarsRequest.Send(carUnitID, SellCarsCallback);

        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.ShowPopupLoading, true);
    }

    /// <summary>
    /// Order matters: the unit is removed first, then the item is looked up again, and the refund
    /// is paid only if the item still exists. After that the active car is replaced if needed, and
    /// the sidebar is cleared and rebuilt from the updated data.
    /// </summary>
    private void SellCarsCallback(ELNONEX.HTTPRequests.SellCarsRequest.SellCarsDataRoot p_data)
    {
        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.ShowPopupLoading, false);

        ELNONEX.Utils.Services.Get<MainGameDataManager>().m_GarageData.RemoveOneByItemId(m_setting.id, carUnitID);

        var setting = ELNONEX.Utils.Services.Get<MainGameDataManager>().m_GarageData.GetCarInfoByItemId(m_setting.id);
        if (null != setting)
        {
			LocalPlayerCtrl player = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer();
			player.AddCoin(setting.data.selling_price, purchaseType: "purchase");
        }

        SetNextSelectedCar();

        m_sideBar.ClearCarIcons();
        m_sideBar.SetupCarsPage();
    }

    /// <summary>
    /// The null checks let this run when referenced objects are unassigned or already destroyed.
    /// </summary>
    void OnDisable()
    {
        if (m_activeBtn != null)
        {
            m_activeBtn.SetActive(false);
        }
        if (m_sellBtn != null)
        {
            m_sellBtn.SetActive(false);
        }

        if (m_OnImgMask != null)
        {
            m_OnImgMask.SetActive(false);
        }
    }

    public void EnableSellBtn(bool p_enable)
    {
        m_sellBtn.gameObject.SetActive(p_enable);
    }

    public void SetMask(bool show)
    {
        m_OnImgCollectMask.SetActive(show);
	}

    /// <summary>
    /// Replaces the active car only when the sold unit was the active one. It scans the items in
    /// order and picks the first with ownedAmount above 0, using that item's first unit. The view
    /// is then refocused on the active car in every case.
    /// </summary>
    private void SetNextSelectedCar()
    {
        if (carUnitID == ELNONEX.Utils.Services.Get<MainGameDataManager>().selectedCarData.SelectedCarUnitId)
        {
            int newCarId = 0;
            int newUnitId = 0;
            for (int i=0; i<ELNONEX.Utils.Services.Get<MainGameDataManager>().m_GarageData.items.Length; i++)
            {
                if (ELNONEX.Utils.Services.Get<MainGameDataManager>().m_GarageData.items[i] != null && 
                    ELNONEX.Utils.Services.Get<MainGameDataManager>().m_GarageData.items[i].ownedAmount > 0)
                {
                    newCarId = ELNONEX.Utils.Services.Get<MainGameDataManager>().m_GarageData.items[i].data.car_id;
                    newUnitId = ELNONEX.Utils.Services.Get<MainGameDataManager>().m_GarageData.items[i].owner_data[0].unitId;
                    break;
                }
            }

            // A unit id of 0 means no owned car was found, so the selection is left unchanged.
            if (newUnitId != 0)
            {
                ELNONEX.Utils.Services.Get<MainGameDataManager>().SetSelectedCarData(newCarId, newUnitId);
                ELNONEX.Utils.Services.Get<MainGameDataManager>().selectedCarData.SelectedCarId = newCarId;
                ELNONEX.Utils.Services.Get<MainGameDataManager>().selectedCarData.SelectedCarUnitId = newUnitId;
                m_sideBar.ChangeSelectedCarBG(ELNONEX.Utils.Services.Get<MainGameDataManager>().selectedCarData.SelectedCarUnitId);
            }
        }

        m_garageUi.AutoMoveToCar(ELNONEX.Utils.Services.Get<MainGameDataManager>().selectedCarData.SelectedCarId);
        m_garageUi.UpdateCarStars(ELNONEX.Utils.Services.Get<MainGameDataManager>().m_GarageData.GetCarInfoById(ELNONEX.Utils.Services.Get<MainGameDataManager>().selectedCarData.SelectedCarId).data);
        m_garageUi.SetCarCanRotate(true);
    }
}
