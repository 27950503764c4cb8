/*
 * A garage card for one car that shows its state and turns clicks into garage events and server
 * requests. Setup binds the car's data and optional owner data, loads the icon and tier-coloured
 * card art, and switches the activate, inactive, lock and unlock panels by ownership, the selected
 * car and the player's level. Toggle clicks do not drive the garage panel directly: they broadcast
 * selection events through EventManager. The activate, sell and repair buttons register a callback
 * on an ScBtnEffect and then show the effect, and each checks both effects' m_IsShowing so only
 * one runs at a time. Sell, repair and slot purchase send HTTP requests under a loading screen,
 * and their callbacks update garage state, refresh the page and hide that screen.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;
using ELNONEX.RB.Data;

namespace ELNONEX.UI
{
	public class GarageCarIcon : MonoBehaviour
	{
		[SerializeField]
		Image m_nameImage;
		[SerializeField]
		Image m_carImageBg;
		[SerializeField]
		RawImage m_rawImage;
		[SerializeField]
		Image m_carIcon;
		[SerializeField]
		GameObject m_activeBtn;
		[SerializeField]
		GameObject m_sellBtn;
		[SerializeField]
		GameObject m_unlockBtn;
		[SerializeField]
		GameObject m_OnImg;
		[SerializeField]
		GameObject m_OnImgMask;
		[SerializeField]
		GameObject m_OnImgCollectMask;
		[SerializeField]
		public Sprite m_activeCarBg;
		[SerializeField]
		public Sprite m_inactiveCarBg;
		/// <summary>
		/// The repair buttons use this effect too, so selling and repairing share one animation and
		/// one busy flag.
		/// </summary>
		[SerializeField]
		ScBtnEffect m_sellBtnEffect;
		[SerializeField]
		ScBtnEffect m_activeBtnEffect;
		[SerializeField]
		Text m_subNameText;
		[SerializeField]
		Text m_nameText;
		[SerializeField]
		Text m_sellPriceText;
		[SerializeField]
		Text m_lockLevelText;
		[SerializeField]
		Text m_amountText;

		[SerializeField]
		GameObject m_activateParent;
		[SerializeField]
		GameObject m_inActivateParent;
		[SerializeField]
		GameObject m_lockParent;
		[SerializeField]
		GameObject m_unlockParent;
		[SerializeField]
		GameObject m_previewIcon;
		[SerializeField]
		GameObject m_activateButtonParent;

		SingleCarDataRoot m_setting;
		SingleCarOwnerData m_ownerData;
		ELNONEX.RB.Data.CarResSettings.Setting m_resSetting;
		/// <summary>
		/// OnAddCarBlockBtnClick sets this and SendPurchaseSlotRequest reads it, so it holds the
		/// currency of the slot purchase the dialog confirms.
		/// </summary>
		string m_currencyType = string.Empty;

		/// <summary>
		/// Set in OnEnable; OnAddCarBlockBtnClick reads the slot count from it, so that handler
		/// needs the card to have been enabled first.
		/// </summary>
		LocalPlayerCtrl tempPlayer;

		/// <summary>
		/// Stays 0 unless Setup gets a unit id; activation, selling and repairing all send this
		/// value.
		/// </summary>
		private int m_carUnitID = 0;

		public SingleCarDataRoot Setting
		{
			get
			{
				return m_setting;
			}
		}
		public int CarUnitID
		{
			get
			{
				return m_carUnitID;
			}
		}

		/// <summary>
		/// Returns 0 for an empty card or one whose setting has no data block.
		/// </summary>
		public int GetCarId()
		{
			return (null != m_setting && null != m_setting.data) ? m_setting.data.car_id : 0;
		}

		/// <summary>
		/// Reloads the icon each time the card is enabled. SetupColor does nothing until Setup has
		/// resolved m_resSetting, so a card enabled before Setup stays blank.
		/// </summary>
		void OnEnable()
		{
			UpdateCarButton();

			tempPlayer = Services.Get<PlayerManager>().GetLocalPlayer();
			SetupColor();
		}

		/// <summary>
		/// Everything else in the card reads the three values stored here, so they are set before
		/// any branch.
		/// </summary>
		public void Setup(SingleCarDataRoot p_setting, SingleCarOwnerData p_ownerData, int unitID = 0)
		{
			m_carUnitID = unitID;
			m_setting = p_setting;
			m_ownerData = p_ownerData;

			// A null setting makes an empty slot: the toggle can't be clicked, the icon is hidden,
			// and m_resSetting is cleared so a later SetupColor (e.g. from OnEnable) won't restore
			// an old icon.
			if (m_setting == null)
			{
				Toggle toggle = gameObject.GetComponent<Toggle>();
				if (null != toggle)
				{
					toggle.interactable = false;
				}

				m_carIcon.sprite = null;
				m_carIcon.gameObject.SetActive(false);
				m_OnImg.SetActive(false);
				m_resSetting = null;
				return;
			}
			// m_resSetting has to be resolved before SetupColor below, which loads the icon from
			// it.
			m_resSetting = Services.Get<CarResSettings>().GetSetting(m_setting.data.car_id);

			UpdateCarButton();
			SetGetNewCarButtonActionID(m_setting.data.car_id);
			SetupColor();
			SetCarSlotBG(m_setting.data.tier);
			m_nameText.text = string.Format("{0} {1}", m_setting.translated.display_name, m_setting.translated.sub_name);
			m_subNameText.text = string.Empty;

			if (null != p_ownerData)
			{
				m_amountText.gameObject.SetActive(true);
				m_OnImg.SetActive(true);

				// The count comes from the setting's owner_data array, not from p_ownerData, so it
				// gives how many units of this car are owned.
				m_amountText.text = string.Format("x {0}", m_setting.owner_data.Length.ToString());
				// Compares car ids, not unit ids, so any owned unit of the selected car's model
				// shows the activate panel.
				if (m_setting.data.car_id == Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedCarId())
				{
					SetActivateActive(true);
					SetInActivateActive(false);
					SetUnlockActive(false);
					SetLockActive(false);
				}
				else
				{
					SetActivateActive(false);
					SetInActivateActive(true);
					SetUnlockActive(false);
					SetLockActive(false);
				}
			}
			else
			{
				m_sellPriceText.gameObject.SetActive(false);
				m_amountText.gameObject.SetActive(false);
				m_OnImg.SetActive(false);
				SetActivateActive(false);
				SetInActivateActive(false);

				// An unowned car is locked only if the player's level is below the car's required
				// level. At player level 5 with car level 8 the lock panel shows text formatted
				// with 8; at level 8 neither panel shows.
				if (Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.level >= m_setting.data.level)
				{
					SetLockActive(false);
					SetUnlockActive(false);
				}
				else
				{
					SetLockActive(true);
					SetUnlockActive(false);
					m_lockLevelText.text = LocalizationManager.LocalizeFormat(1020, m_setting.data.level);
				}
			}
		}

		/// <summary>
		/// Loads the icon sprite from the car's atlas and makes the toggle clickable again, undoing
		/// the empty-slot state Setup sets.
		/// </summary>
		public void SetupColor()
		{
			if (m_resSetting != null)
			{
				string carIconResString = m_resSetting.car2Dimage;
				Services.Get<ResourceManager>().LoadSprite(carIconResString, m_resSetting.car2DimagesAtlas, m_carIcon, "atlas", false);

				m_carIcon.gameObject.SetActive(true);
				Toggle toggle = gameObject.GetComponent<Toggle>();
				if (null != toggle)
				{
					toggle.interactable = true;
				}
			}
		}

		void UpdateCarButton()
		{
			if (null == m_setting)
				return;
		}

		public void OnClick(Toggle p_toggle)
		{
			// Ignores the click when GarageService already has this car as its selected icon car,
			// so the events and sound are not sent again.
			if (Services.Get<GarageService>().CurrentSelectedIconCarID == m_setting.data.car_id)
			{
				return;
			}

			if (p_toggle.isOn)
			{
				Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.GAME_SELECT_DIFFERENT_GARAGE_ICON_CAR, m_setting.data.car_id);

				// An unowned car is sent with unit id 0 and hides the active and in-use views,
				// since there is no unit to activate.
				if (null == m_ownerData)
				{
					Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.MAIN_GAME_GARAGE_SELECTED_CAR_DATA, new MainGameDataManager.SelectedCarData(m_setting.data.car_id, 0));

					ShowActiveButton(false);
					ShowInUseImage(false);
					ShowSellButton(false);
				}
				else
				{
					Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.MAIN_GAME_GARAGE_SELECTED_CAR_DATA, new MainGameDataManager.SelectedCarData(m_setting.data.car_id, m_ownerData.unitId));

					// Only one of these two is true: a unit that isn't the player's selected unit
					// offers activation, and the selected unit shows the in-use image instead.
					ShowActiveButton(m_ownerData.unitId != Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedCarUnitId());
					ShowInUseImage(m_ownerData.unitId == Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedCarUnitId());

					// Selling is offered only while the player owns more than one car.
					if (Services.Get<GarageService>().GetPlayersCarNumber() > 1)
					{
						ShowSellButton(true);
					}
					else
					{
						ShowSellButton(false);
					}
				}

				SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_CAR_CHOICE, loop: false);
			}
			else
			{
				// A toggle group can switch off icons that are already inactive; those return
				// early so they don't hide the views the newly selected icon just set.
				if (!gameObject.activeSelf)
				{
					return;
				}

				ShowActiveButton(false);
				ShowInUseImage(false);
				ShowSellButton(false);
			}
		}

		/// <summary>
		/// Hides the mask on every call, whether the toggle turned on or off; it sends selection
		/// data only when the toggle turns on.
		/// </summary>
		public void OnShowBoxClick(Toggle p_toggle)
		{
			m_OnImgMask.SetActive(false);
			if (p_toggle.isOn)
			{
				SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_CAR_CHOICE, loop: false);

				if (null != m_setting)
				{
					if (m_ownerData == null)
					{
						Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.MAIN_GAME_GARAGE_SELECTED_CAR_DATA, new MainGameDataManager.SelectedCarData(m_setting.data.car_id, 0));
					}
					else
					{
						Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.MAIN_GAME_GARAGE_SELECTED_CAR_DATA, new MainGameDataManager.SelectedCarData(m_setting.data.car_id, m_ownerData.unitId));
					}

				}
				else
				{
					RiDebug.LogError("Car data is null!");
				}
			}
		}

		public void OnAddCarBlockBtnClick()
		{
			GarageAddSlotBtn garageAddSlotBtn = gameObject.GetComponent<GarageAddSlotBtn>();
			if (null != garageAddSlotBtn)
			{
				m_currencyType = garageAddSlotBtn.GetCurrencyType();
			}

			// Cost entries are indexed by the slot count the purchase would reach: a player with 3
			// slots pays the price and currency of entry 4.
			int nextSlotCount = tempPlayer.GetProfile().data.garage_slots + 1;
			int garagePrice = garageAddSlotBtn.m_SlotCostData[nextSlotCount].price;

			// If the player can't afford it, PopupManager shows its dialog and the purchase stops
			// before any confirm dialog opens.
			if (PopupManager.Instance.NeedToShowNotEnoughCurrencyDialog(garagePrice, garageAddSlotBtn.m_SlotCostData[nextSlotCount].currency))
			{
				return;
			}

			PopupManager.Instance.LoadDialoguePopup(delegate (DialoguePopup p_popup)
			{
				p_popup.transform.SetAsLastSibling();
				p_popup.SetTitleText(LocalizationManager.Localize(151));
				p_popup.SetBodyText(LocalizationManager.Localize(152));
				p_popup.SetButtonCount(2);
				// Only the right button of the confirm dialog sends the purchase request.
				p_popup.SetRightButtonCallback(SendPurchaseSlotRequest);
			});
		}

		private void SendPurchaseSlotRequest()
		{
			Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.SHOW_LOADING_SCREEN, true);
			// Failure only hides the loading screen. Success only raises GARAGE_SLOT_PURCHASED
			// with the response and does not hide the screen itself.
			ELNONEX.HTTPRequests.PurchaseCarSlots.Send(m_currencyType, OnPurchaseCarSlotComplete, OnPurchaseCarSlotFailed);
		}

		private void OnPurchaseCarSlotFailed()
		{
			Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.SHOW_LOADING_SCREEN, false);
		}

		private void OnPurchaseCarSlotComplete(ELNONEX.HTTPRequests.PurchaseCarSlotData p_data)
		{
			Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.GARAGE_SLOT_PURCHASED, p_data);
		}

		/// <summary>
		/// Needs Setup to have been called with a non-null setting.
		/// </summary>
		public bool IsOwned()
		{
			return m_setting.owned;
		}

		/// <summary>
		/// Also called from the repair-finished dialog to activate the repaired unit.
		/// </summary>
		public void OnActiveBtnClick()
		{
			if (!m_activeBtnEffect.m_IsShowing && !m_sellBtnEffect.m_IsShowing)
			{
				SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_ACTIVATE_CAR);
				// The callback must be registered before ShowEffect. It stores this unit as the
				// selected one, then updates the local panels and the garage views.
				m_activeBtnEffect.RegisterCb(() =>
				{
					Services.Get<MainGameDataManager>().SetSelectedCarUnitId(m_carUnitID);

					SetActivateActive(true);
					m_OnImgMask.SetActive(false);
					ShowActiveButton(false);
					ShowInUseImage(true);
					Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.MAIN_GAME_GARAGE_LOBBY_ACTIVE_CAR, m_carUnitID);
					SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_CAR_CHOICE, loop: false);
				});
				m_activeBtnEffect.ShowEffect();
			}
		}

		/// <summary>
		/// Chooses one of three dialogs after the effect plays. With more than one car and a
		/// positive sell value it opens a confirm dialog showing that value. A sell value of 0 gets
		/// one info dialog. Any other case, such as a positive value with a single car, gets a
		/// different info dialog.
		/// </summary>
		public void OnSellBtnClick()
		{
			if (!m_sellBtnEffect.m_IsShowing && !m_activeBtnEffect.m_IsShowing)
			{
				m_sellBtnEffect.RegisterCb(() =>
				{
					if (Services.Get<GarageService>().GetPlayersCarNumber() > 1 && m_setting.data.sell_parts_currency > 0)
					{
						PopupManager.Instance.LoadDialoguePopup(delegate (DialoguePopup p_popup)
						{
							p_popup.transform.SetAsLastSibling();
							p_popup.SetTitleText(LocalizationManager.Localize(143));
							p_popup.SetBodyText(LocalizationManager.LocalizeFormat(1096, m_setting.data.sell_parts_currency));
							p_popup.SetButtonCount(2);
							p_popup.SetRightButtonCallback(SendSellCarInfo);
						});
					}
					else if (m_setting.data.sell_parts_currency == 0)
					{
						PopupManager.Instance.LoadDialoguePopup(delegate (DialoguePopup p_popup)
						{
							p_popup.transform.SetAsLastSibling();
							p_popup.SetTitleText(LocalizationManager.Localize(1118));
							p_popup.SetBodyText(LocalizationManager.Localize(1119));
						});
					}
					else
					{
						PopupManager.Instance.LoadDialoguePopup(delegate (DialoguePopup p_popup)
						{
							p_popup.transform.SetAsLastSibling();
							p_popup.SetTitleText(LocalizationManager.Localize(1118));
							p_popup.SetBodyText(LocalizationManager.Localize(1322));
						});
					}
				});

				m_sellBtnEffect.ShowEffect();
			}
		}

		void SendSellCarInfo()
		{
			// The request sends this unit's id and "parts_currency". The analytics events below go
			// out when the request is sent, before the server replies.
			ELNONEX.HTTPRequests.SellCarsRequest.Send(m_carUnitID, "parts_currency", SellCarsCallback);

			Services.Get<ELNONEX.Service.CountlyService>().SendPartsPlayerGot("car", m_setting.data.sell_parts_currency);
			Services.Get<ELNONEX.Service.CountlyService>().SendCarSale(m_setting.sku);

			Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.SHOW_LOADING_SCREEN, true);
		}

		void SellCarsCallback(ELNONEX.HTTPRequests.SellCarsRequest.SellCarsDataRoot p_data)
		{
			// The unit is removed from the garage first, so the re-lookup by sku and
			// SetNextSelectedCar both see the garage after the sale.
			Services.Get<GarageService>().RemoveOneByItemId(m_setting.id, m_carUnitID);
			SingleCarDataRoot carData = Services.Get<GarageService>().GetCarInfoBySku(m_setting.sku);
			if (null != carData)
			{
				LocalPlayerCtrl playerCtrl = Services.Get<PlayerManager>().GetLocalPlayer();
				// The part reward uses the sell value from the looked-up entry and is granted only
				// if the car still has an entry by that sku.
				playerCtrl.AddPart(carData.data.sell_parts_currency, "purchase", string.Empty, true);
			}

			SetNextSelectedCar();

			// The profile fetch, garage refresh and hiding of the loading screen run 0.3 seconds
			// later through TimerManager.
			Services.Get<TimerManager>().Schedule(0.3f, delegate (Timer timer)
			{
				ELNONEX.HTTPRequests.GetProfile.Send();

				Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.GARAGE_REFRESH);

				Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.SHOW_LOADING_SCREEN, false);
			});

			Services.Get<ELNONEX.Service.CountlyService>().SendCarCount();
		}

		/// <summary>
		/// If the sold unit was the selected one, a replacement is picked. It prefers another unit
		/// of the same car (owner_data[0]) while ownedAmount is still above 0, or else the first
		/// garage item with any owned units. If neither exists, unitId stays 0 and no event is
		/// sent. If another unit was selected, the current selection is broadcast again so the
		/// views resync after the refresh.
		/// </summary>
		void SetNextSelectedCar()
		{
			int currentSelectedCarUnitID = Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedCarUnitId();
			if (m_carUnitID == currentSelectedCarUnitID)
			{
				int carId = 0;
				int unitId = 0;
				if (m_setting.ownedAmount > 0)
				{
					carId = m_setting.data.car_id;
					unitId = m_setting.owner_data[0].unitId;
				}
				else
				{
					for (int i = 0; i < Services.Get<GarageService>().CurrentGarageData.items.Length; i++)
					{
						if (null != Services.Get<GarageService>().CurrentGarageData.items[i])
						{
							if (Services.Get<GarageService>().CurrentGarageData.items[i].ownedAmount <= 0)
							{
								continue;
							}
							else
							{
								carId = Services.Get<GarageService>().CurrentGarageData.items[i].data.car_id;
								unitId = Services.Get<GarageService>().CurrentGarageData.items[i].owner_data[0].unitId;
								break;
							}
						}
					}
				}

				if (unitId != 0)
				{
					Services.Get<MainGameDataManager>().SetSelectedCarUnitId(unitId);
					Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.MAIN_GAME_GARAGE_LOBBY_ACTIVE_CAR, unitId);
					Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.MAIN_GAME_GARAGE_SELECTED_CAR_DATA, new MainGameDataManager.SelectedCarData(carId, unitId));
				}
			}
			else
			{
				Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.MAIN_GAME_GARAGE_LOBBY_ACTIVE_CAR, currentSelectedCarUnitID);
				Services.Get<ELNONEX.Event.EventManager>().SendEvent(
					EGameEvents.MAIN_GAME_GARAGE_SELECTED_CAR_DATA,
					new MainGameDataManager.SelectedCarData(
						Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedCarId(),
						currentSelectedCarUnitID));
			}
		}

		public void OnRepairBtnClick_Gold()
		{
			if (!m_sellBtnEffect.m_IsShowing && !m_activeBtnEffect.m_IsShowing)
			{
				m_sellBtnEffect.RegisterCb(() =>
				{
					SendRepairCarInfo_Gold();
				});

				m_sellBtnEffect.ShowEffect();
			}
		}

		/// <summary>
		/// Checks the tier's repair cost (flag true) against "hard_currency" and sends repair type
		/// 1. The coin variant below uses flag false, "soft_currency" and type 0.
		/// </summary>
		void SendRepairCarInfo_Gold()
		{
			if (PopupManager.Instance.NeedToShowNotEnoughCurrencyDialog(Services.Get<GarageService>().GetRepairCost(m_setting.data.tier, true), "hard_currency"))
			{
				return;
			}

			ELNONEX.HTTPRequests.RepairCarsRequest.Send(m_carUnitID, 1, RepairCarsCallback);
			Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.SHOW_LOADING_SCREEN, true);
		}

		public void OnRepairBtnClick_Coin()
		{
			if (!m_sellBtnEffect.m_IsShowing && !m_activeBtnEffect.m_IsShowing)
			{
				m_sellBtnEffect.RegisterCb(() =>
				{
					SendRepairCarInfo_Coin();
				});

				m_sellBtnEffect.ShowEffect();
			}
		}

		void SendRepairCarInfo_Coin()
		{
			if (PopupManager.Instance.NeedToShowNotEnoughCurrencyDialog(Services.Get<GarageService>().GetRepairCost(m_setting.data.tier, false), "soft_currency"))
			{
				return;
			}

			ELNONEX.HTTPRequests.RepairCarsRequest.Send(m_carUnitID, 0, RepairCarsCallback);
			Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.SHOW_LOADING_SCREEN, true);
		}

		void RepairCarsCallback(ELNONEX.HTTPRequests.RepairCarsRequest.RepairCarsResponse p_data)
		{
			// The profile is always fetched again. The inventory fetch then either opens the
			// finished dialog when the status is "ready" or just refreshes the page.
			ELNONEX.HTTPRequests.GetProfile.Send();

			if (p_data.data.status == "ready")
			{
				ELNONEX.HTTPRequests.GetInventory.Send(ShowRepairFinishedPopup);
			}
			else
			{
				ELNONEX.HTTPRequests.GetInventory.Send(RefreshCarPage);
			}
		}

		private void ShowRepairFinishedPopup()
		{
			PopupManager.Instance.LoadDialoguePopup(delegate (DialoguePopup p_popup)
			{
				p_popup.transform.SetAsLastSibling();
				p_popup.SetTitleText(LocalizationManager.Localize(800));
				p_popup.SetBodyText(LocalizationManager.Localize(801));
				p_popup.SetButtonCount(2);
				p_popup.SetLeftButtonText(LocalizationManager.Localize(401));
				// The left button only refreshes. The right button activates the repaired unit and
				// then refreshes.
				p_popup.SetLeftButtonCallback(() =>
				{
					RefreshCarPage();
				});
				p_popup.SetRightButtonText(LocalizationManager.Localize(802));
				p_popup.SetRightButtonCallback(() =>
				{
					OnActiveBtnClick();
					RefreshCarPage();
				});
			});
		}

		/// <summary>
		/// Also hides the loading screen that the repair request showed.
		/// </summary>
		private void RefreshCarPage()
		{
			Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.GARAGE_REFRESH); //car count text should be up to date
			Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.SHOW_LOADING_SCREEN, false);
		}

		void OnDisable()
		{
			if (m_OnImgMask != null)
			{
				m_OnImgMask.SetActive(false);
			}
		}

		public void SetActivateActive(bool active)
		{
			m_activateParent.SetActive(active);
		}
		public void SetInActivateActive(bool active)
		{
			m_inActivateParent.SetActive(active);
		}
		public void SetUnlockActive(bool active)
		{
			m_unlockParent.SetActive(active);
		}
		public void SetLockActive(bool active)
		{
			m_lockParent.SetActive(active);
		}

		public void ShowPreview(bool active)
		{
			m_previewIcon.SetActive(active);
		}

		/// <summary>
		/// Like ShowInUseImage and ShowPreviewText, this raises a garage event instead of changing
		/// this card's own objects.
		/// </summary>
		public void ShowActiveButton(bool active)
		{
			Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.GARAGE_SHOW_ACTIVE_BUTTON, active);
		}
		public void ShowInUseImage(bool active)
		{
			Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.GARAGE_SHOW_IN_USE_IMAGE, active);
		}

		public void ShowSellButton(bool active)
		{
		}

		public void ShowPreviewText(bool active)
		{
			Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.GARAGE_SHOW_PREVIEW_TEXT, active);
		}

		public void SetMask(bool show)
		{
			if (show)
			{
				// Dims the icon to 30% grey; false restores full white.
				m_carIcon.color = new Color(0.3f, 0.3f, 0.3f);
			}
			else
			{
				m_carIcon.color = Color.white;
			}
		}


		/// <summary>
		/// Tiers 4 and 5 both map to Gold. Any tier outside 1–6 falls back to Green.
		/// </summary>
		GarageService.CarSlotLevel GetCarSlotLevel(int carTier)
		{
			switch (carTier)
			{
			case 1:
				return GarageService.CarSlotLevel.Green;
			case 2:
				return GarageService.CarSlotLevel.Blue;
			case 3:
				return GarageService.CarSlotLevel.Purple;
			case 4:
				return GarageService.CarSlotLevel.Gold;
			case 5:
				return GarageService.CarSlotLevel.Gold;
			case 6:
				return GarageService.CarSlotLevel.Platinum;
			default:
				return GarageService.CarSlotLevel.Green;
			}
		}

		void SetCarSlotBG(int carTier)
		{
			// Skipped when any of the three card images is not assigned.
			if (null == m_rawImage || null == m_nameImage || null == m_carImageBg)
			{
				return;
			}

			float colorStart = 0.05f;
			GarageService.CarSlotLevel carSlotLevel = GetCarSlotLevel(carTier);
			string cardNameResName = "UI_garage_cardName_01";
			string cardImageBgResName = "UI_garage_Card_01";

			switch (carSlotLevel)
			{
			case GarageService.CarSlotLevel.Green:
				colorStart = 0.025f;
				cardNameResName = "UI_garage_cardName_02";
				cardImageBgResName = "UI_garage_Card_02";
				break;
			case GarageService.CarSlotLevel.Blue:
				colorStart = 0.216f;
				cardNameResName = "UI_garage_cardName_03";
				cardImageBgResName = "UI_garage_Card_03";
				break;
			case GarageService.CarSlotLevel.Purple:
				colorStart = 0.398f;
				cardNameResName = "UI_garage_cardName_04";
				cardImageBgResName = "UI_garage_Card_04";
				break;
			case GarageService.CarSlotLevel.Gold:
				colorStart = 0.599f;
				cardNameResName = "UI_garage_cardName_05";
				cardImageBgResName = "UI_garage_Card_05";
				break;
			case GarageService.CarSlotLevel.Platinum:
				colorStart = 0.79f;
				cardNameResName = "UI_garage_cardName_06";
				cardImageBgResName = "UI_garage_Card_06";
				break;
			}

			// The rect is 0.186 wide and 0.245 high, starting at the tier's x offset. Tier 3 maps
			// to Purple, so it shows x from 0.398 to 0.584 on the lower 0.245 of the texture.
			m_rawImage.uvRect = new Rect(colorStart, 0f, 0.186f, 0.245f);
			Services.Get<ResourceManager>().LoadSprite(cardNameResName, "CardsAtlas", m_nameImage, "ui_skillcard", false);
			Services.Get<ResourceManager>().LoadSprite(cardImageBgResName, "CardsAtlas", m_carImageBg, "ui_skillcard", false);
		}


		/// <summary>
		/// Stores the car id on the unlock button's RIButtonAction, so that button's action carries
		/// this car.
		/// </summary>
		void SetGetNewCarButtonActionID(int carId)
		{
			RIButtonAction buttonAction = m_unlockBtn.GetComponent<RIButtonAction>();
			if (null != buttonAction)
			{
				buttonAction.EventData = carId;
			}
		}
	}
}
