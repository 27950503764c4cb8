/*
 * Runs the 3D car showcase behind the lobby, garage and loot-crate screens. It keeps a cache of
 * loaded vehicles keyed by car id, puts the selected one on a rotating platform, and reacts to UI
 * and network events sent through the EventManager. Loading goes UpdatePlatformCar, then CreateCar
 * and the two OnCarLoaded overloads for an uncached car, then OnCarAddInWorldFinish. That last
 * step swaps the shown car and runs a one-shot callback: ShowCarInPlatform for a plain switch or
 * DebutCarInPlatform for a new-car reveal. Update turns drags into platform rotation, while
 * OnFixedUpdate and OnLateUpdate keep the car's physics and position in step with the platform.
 */
using UnityEngine;
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.RB.Data;
using ELNONEX.HTTPRequests;
using ELNONEX.StateManagement;
using ELNONEX.UI;
using ELNONEX.UI.Views;

namespace ELNONEX.Tasks
{
	using Input = UnityEngine.Input;

	/// <summary>
	/// Task subclass; ListenForEvent, StopListeningForEvent, Visible and the lifecycle overrides
	/// used here come from the base class.
	/// </summary>
	public class VehicleShowPlatformTask : Task
	{
		/// <summary>
		/// Static, so the last and current lobby states outlive any single instance. lastState
		/// changes only in Show, when the platform moves between GARAGE and LobbyUI, which limits
		/// the camera move to the first switch. currentState is the last response to
		/// Lobby_ShouldShowPlatform and decides in OnCarAddInWorldFinish whether items are
		/// installed in lobby mode.
		/// </summary>
		private static LobbyState.ETask lastState = LobbyState.ETask.LobbyUI;
		private static LobbyState.ETask currentState = LobbyState.ETask.LobbyUI;

		/// <summary>
		/// Cache of every vehicle built so far, keyed by car id. The single-argument OnCarLoaded
		/// fills it, and UpdatePlatformCar reuses entries instead of loading again. Cars not on
		/// show stay inactive here until Destroy tears them down.
		/// </summary>
		private Dictionary<int, BulletVehicle> m_cars               = new Dictionary<int, BulletVehicle>();

		private VehicleShowPlatformView m_platformView;
		private Light m_globalDirectionalLight;
		const string LOOT_DROP_ANIMATION_STATE = "LootCrateDrop";
		const string LOOT_OPEN_ANIMATION_STATE = "LootCrate_Open";
		const int GOLD_LOOT_CRATE = 3;
		const int SILVER_LOOT_CRATE = 2;
		const int BRONZE_LOOT_CRATE = 1;
		private VehiclePlatformCarName m_carNameCtrl;
		private VehiclePlatformAddCarConfirm m_addCarConfirmCtrl;
		private Color m_vehicleTeamColor;
		/// <summary>
		/// m_currentCar is the car on show. m_lastCar is the one it replaced in
		/// OnCarAddInWorldFinish, kept hidden but still positioned and stepped so the skin-change
		/// effect can use it.
		/// </summary>
		private BulletVehicle m_currentCar;
		private BulletVehicle m_lastCar;
		private bool m_isTrailSwitching = false;
		private int m_carId;   //目前展示小车碼
		/// <summary>
		/// Unit id of the shown car, written to GarageService.CurrentPreviewCarUnitId when the car
		/// appears.
		/// </summary>
		private int m_carUnitID;   //目前展示小车碼
		/// <summary>
		/// The shown wheel and topper skus start at the service defaults and are set to null on
		/// each car swap. As a result, the first InstallWheel or InstallTopper with a non-null sku
		/// after a swap is not skipped by its same-sku check.
		/// </summary>
		private string m_currentShowWheelSku = ELNONEX.Utils.Services.Get<GarageService> ().GetDefaultWheelSku ();
		private string m_currentShowTopperSku = ELNONEX.Utils.Services.Get<GarageService> ().GetDefaultTopperSku ();
		private bool m_isDebutCreateCar = false;
		private delegate void OnUpdateCarFinish();
		/// <summary>
		/// One-shot callback set by UpdatePlatformCar, then run and cleared at the end of
		/// OnCarAddInWorldFinish. A newer UpdatePlatformCar made before a load finishes replaces
		/// it.
		/// </summary>
		private OnUpdateCarFinish m_onUpdateCarCb;
		/// <summary>
		/// Timer from AutoBoost, kept so a new boost or StopCameraShake can remove the pending
		/// shake-stop before it fires.
		/// </summary>
		private Timer m_cameraShakeSchedule = null;//停止圖片震動的計時器
		private bool m_isShowCarRasing = false;    //是否為新車展示場景
		private bool m_updateCarInit = true;    //是否第一次小car showplatform
		private bool m_isShowGachaCarAnimation = false;    //是否成新車特效表演中
		private bool m_leftSideBarOpen = false;    //左邊sidebar有沒有開
		private bool m_isTrailPage = false; 	   //是否為頭飾介面
		private bool m_bottomBarOpen = false;    //下方有沒有開選單
		private bool m_isAutoRotate = false;    //是否自動旋轉(給UI選擇車子排灰時用)--
		/// <summary>
		/// While m_isCarDropState is set, Update adds frame time to m_currentWaitCarDropTime until
		/// it passes m_waitCarDropTime and ignores all platform input meanwhile. The item
		/// installers choose the starting value.
		/// </summary>
		private bool m_isCarDropState = false;
		private float m_currentWaitCarDropTime = 0f;
		private float m_waitCarDropTime = 1f;
		/// <summary>
		/// Last value EnableCarEffect applied, used to skip repeat calls. It is reset to false in
		/// OnCarAddInWorldFinish because a newly shown car has had its effects turned off.
		/// </summary>
		private bool m_lastCarEffectState = false;

		//普通狀態設定
		float m_touchRangeLeftEdge = 0.3f;
		/// <summary>
		/// Screen fractions used by InTouchRange. On a 1920x1080 screen the normal drag zone is x 0
		/// to 1920 and y 97.2 to 982.8 pixels. With the left sidebar open, m_touchRangeLeftEdge
		/// puts the x cutoff at 576.
		/// </summary>
		const float m_touchRangeXMinRatio = 0f;
		const float m_touchRangeXMaxRatio = 1f;
		const float m_touchRangeYMaxRatio = 0.91f;
		/// <summary>
		/// Not const: the bottom bar handlers change it, and OnBottomBarClose puts it back to 0.09.
		/// </summary>
		float m_touchRangeYMinRatio = 0.09f;
		bool m_mousePressed;
		float m_rotateSpeed;
		/// <summary>
		/// Drag speed is eased toward minus the Mouse X axis times m_maxRotateSpeed, with a lerp
		/// factor of m_lerpTime times deltaTime. At deltaTime 0.02 the factor is 0.05, so from rest
		/// with a Mouse X of 1 the speed moves from 0 to -0.25 in one frame.
		/// </summary>
		float m_maxRotateSpeed = 5.0f;
		float m_lerpTime = 2.5f;
		/// <summary>
		/// Set when the pointer is released or leaves the zone. The next Update then clears
		/// m_isHolding, so handlers running on the release frame still see the drag as a hold.
		/// </summary>
		bool m_waitFrameToDisableDragFlag = false;
		/// <summary>
		/// Returned by OnGetIsHoldingPlatform and checked by the bar close handlers, so a drag that
		/// ends over empty space does not close a bar.
		/// </summary>
		bool m_isHolding = false;   //有沒有holding(至少0.3s)(要當按鍵來判定了)
		float m_currentholdingTime = 0;	//現在長按時間
		const float m_holdingTime = 0.3f;	//現在長按時間
		Vector3 m_downPosition = Vector3.zero;

		const float m_carNameShowPosX = -720f;
		const float m_carNameHidePosX = 1000f;

		/// <summary>
		/// Base yaw of the car on the platform. The car's rotation is the platform's Euler angles
		/// plus this offset, so a platform yaw of 30 gives a car yaw of 130.
		/// </summary>
		Vector3 VEHICLE_INIT_ROTATE = new Vector3(0, 100f, 0);  //車子旋轉初始值
		/// <summary>
		/// Seconds for the camera moves started by the reset and offset handlers and at the end of
		/// AutoBoost.
		/// </summary>
		float MOVE_CAMERA_TIME = 0.3f;

		//把視覺效果套入車子之類的
		bool m_isTriggerImpulse = false;
		/// <summary>
		/// m_isTriggerImpulse is set for 1 s after a wheel or topper impulse and makes
		/// OnFixedUpdate step physics even while the car is grounded. m_dontUpdateCarPosition is
		/// set during the podium spin and makes OnLateUpdate and OnCarTurnTableRotate leave the car
		/// alone.
		/// </summary>
		bool m_dontUpdateCarPosition = false;

		/// <summary>
		/// Crate index from the last ShowLootCrate or OnChestOpenStart, read later by the delayed
		/// timer callbacks and the camera shake reset.
		/// </summary>
		int currentCrateIndex = 0;
		/// <summary>
		/// isPreviousStateLobbyOrGarage is true between a Show(true) and the next Show(false). A
		/// second Show(true) in that span turns off m_updateCarInit, so the garage branch keeps the
		/// current car. isShowingCratre blocks platform input in Update and marks a crate show in
		/// progress for OnLootCrateOpenFinished.
		/// </summary>
		bool isPreviousStateLobbyOrGarage = false;
		bool isShowingCratre = false;

		/// <summary>
		/// Carries the car id and the completion callback through GameVehicleManager.CreateVehicle
		/// as its user data; the two-argument OnCarLoaded reads it back.
		/// </summary>
		public class LoadBulletVehicleData
		{
			public System.Action<BulletVehicle> callback;
			public int carId;
		}

		/// <summary>
		/// Loads and preloads the platform view, builds the car-name and add-car-confirm helpers
		/// around it, and registers the event handlers. Nothing is shown until Show(true), and
		/// AddNewCarAfterDebut is registered later, only when a debut is expected.
		/// </summary>
		public VehicleShowPlatformTask() : base()
		{
			m_platformView = MainUiManager.Instance.GetUi<VehicleShowPlatformView>("converted/VehicleShowPlatform.prefab");
			m_platformView.Preload();

            m_carNameCtrl = new VehiclePlatformCarName(m_platformView);
            m_addCarConfirmCtrl = new VehiclePlatformAddCarConfirm(m_platformView);

			ListenForEvent(EGameEvents.VehiclePlatform_UpdateCar, OnUpdateCar);
			ListenForEvent(EGameEvents.MainGame_FixedUpdate, OnFixedUpdate);
			ListenForEvent(EGameEvents.MainGame_LateUpdate, OnLateUpdate);
			ListenForEvent(EGameEvents.VehiclePlatform_AutoRotate, OnEnableAutoRotate);
			ListenForEvent(EGameEvents.VehiclePlatform_SetCameraPos, OnCameraPosChange);
			ListenForEvent(EGameEvents.VehiclePlatform_ResetCamera, OnResetCameraPos);
			ListenForEvent(EGameEvents.VehiclePlatform_Debut, OnVehicleDebut);
			ListenForEvent(EGameEvents.VehiclePlatform_OnPlatformRisingEnd, OnPlatformRisingEnd);
			ListenForEvent(EGameEvents.VehiclePlatform_OnPlatformCarReady, OnPlatformAnimEnd);
			ListenForEvent(EGameEvents.Garage_UpdatePriceInfo, UpdateExpandPriceInfo, true);
			ListenForEvent(EGameEvents.UI_AddNewCarConfirm_AddCar, OnAddCar);
			ListenForEvent(EGameEvents.UI_AddNewCarConfirm_ExpandGarage, OnExpandGarage);
			ListenForEvent(EGameEvents.UI_AddNewCarConfirm_ScrapCar, OnScrapCar);
            ListenForEvent(EGameEvents.UI_Garage_LeftSidebarOpen, OnLeftSideBarOpen);
			ListenForEvent(EGameEvents.UI_Garage_LeftSidebarClose_Platform, OnLeftSideBarClose);
			ListenForEvent(EGameEvents.UI_Garage_BottombarOpen, OnBottomBarOpen);
			ListenForEvent(EGameEvents.UI_Garage_BottombarClose_Platform, OnBottomBarClose);
			ListenForEvent(EGameEvents.OnCarTurnTableRotate, OnCarTurnTableRotate);
			ListenForEvent(EGameEvents.VehiclePlatform_OnConfirmFinish, OnVehcilePlatformConfirm, false, 99);
			ListenForEvent(EGameEvents.VehiclePlatform_GetIsHoldingPlatform, OnGetIsHoldingPlatform);
			ListenForEvent(EGameEvents.VehiclePlatform_InstallTrail, OnInstallBoostEffect, true);
			ListenForEvent(EGameEvents.VehiclePlatform_InstallWheel, OnInstallWheel, true);
			ListenForEvent(EGameEvents.VehiclePlatform_InstallTopper, OnInstallTopper, true);
			ListenForEvent(EGameEvents.VehiclePlatform_UpdateCarName, OnUpdateCarName);
			ListenForEvent(EGameEvents.VehiclePlatform_GetConfirmUIVisible, OnGetConfirmUIVisible);
			ListenForEvent(EGameEvents.VehiclePlatform_GetGachaCarAnimationIsPlaying, OnGetGachaCarAnimationIsPlaying);
			ListenForEvent(EGameEvents.VehiclePlatform_OnReceiveGarageCurrentPage, OnReceiveGarageCurrentPage);
			ListenForEvent(EGameEvents.UI_LootCrate_ShowLootCrate, ShowLootCrate);
			ListenForEvent(EGameEvents.UI_LootCrate_OpenFinished, OnLootCrateOpenFinished);
			ListenForEvent(EGameEvents.Network_BoughtInventory, OnBoughtInventory);
			ListenForEvent(EGameEvents.Network_PurchaseFulfilled, OnPurchaseFulfilled);

			//Chest Animation combined
			ListenForEvent(EGameEvents.ChestAnimation_PodiumRotateStart, OnPodiumRotateStart, true);
			ListenForEvent(EGameEvents.ChestAnimation_PodiumRotateEnd, OnPodiumRotateEnd, true);
			ListenForEvent(EGameEvents.ChestAnimation_Start, OnChestAnimationStart);
			ListenForEvent(EGameEvents.ChestAnimation_ChestOpenStart, OnChestOpenStart);
			ListenForEvent(EGameEvents.ChestAnimation_OpenResultScreen, OnOpenChestResultScreen);
			ListenForEvent(EGameEvents.ChestAnimation_Finish, OnChestAnimationFinish);
		}

		/// <summary>
		/// Base teardown runs first. Then each cached car object, the view and both helper
		/// controllers are destroyed, and the cache is emptied so no stale entries remain.
		/// </summary>
		public override void Destroy ()
		{
			base.Destroy();

			foreach(var pair in m_cars)
				if(pair.Value != null)
			{
				pair.Value.DestroyObj();
			}
			m_cars.Clear();

			if (null != m_platformView)
				m_platformView.Destroy ();
			if (m_addCarConfirmCtrl != null)
				m_addCarConfirmCtrl.Destroy ();
			if(m_carNameCtrl != null)
				m_carNameCtrl.Destroy();
		}

		/// <summary>
		/// Pause hides the task and clears the view's car effect; Resume only restores visibility
		/// and does not replay effects.
		/// </summary>
		public override void Pause ()
		{
			Visible = false;
			m_platformView.ResetCarEffect ();
		}

		public override void Resume ()
		{
			Visible = true;
		}

		/// <summary>
		/// Reset shared by show and hide. It clears the bar, rotation, drop and reveal flags so
		/// they do not carry over between visits.
		/// </summary>
		private void InitValue()
		{
			m_leftSideBarOpen = false;
			m_bottomBarOpen = false;
			m_isAutoRotate = false;	//不自動旋轉
			m_isCarDropState = false;	//車子不再drop
			m_rotateSpeed = 0;	//旋轉數值到0
			m_isShowCarRasing = false;	//不再表演中
			m_isShowGachaCarAnimation = false;
			ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Garage_HideInfo_Platform, null);	//讓justboost等UI都沒有顯示
		}

		/// <summary>
		/// On show, asks Lobby_ShouldShowPlatform which lobby state is active and sets up the car,
		/// camera and HUD for it. On hide, it restores the scene light, hides the car and resets
		/// the camera. If the event returns no result, only the light, particles and engine sound
		/// are set up.
		/// </summary>
		public override void Show (bool show)
		{
			InitValue();	//做開啟和關閉都會做的初始化

			if(show)
			{
				m_platformView.TransitionIn ();
				MainUiManager.Instance.ShowMainBg (false);
				object response = null;
				var result = ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_ShouldShowPlatform, null);
				if(null != result)
				{
					response = result.Response;
				}

				// m_updateCarInit goes false only on a second Show(true) without a Show(false) in
				// between. The GARAGE branch below then keeps the car already on the platform.
				if (isPreviousStateLobbyOrGarage)
				{
					m_updateCarInit = false;
				}
				isPreviousStateLobbyOrGarage = true;

				//讓整個游戲的ui隨LobbyState改變
				if (null != response)
				{
					// The response is cast straight to LobbyState.ETask, so whatever answers
					// Lobby_ShouldShowPlatform must return that enum type.
					currentState = (LobbyState.ETask)response;

					if (currentState == LobbyState.ETask.GARAGE)
					{
						//關掉別的lobby介面
						m_platformView.VisibleConfirmUI (false);

						//LobbyState.Garage
						if(ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer ().GetSelectedCarUnitId () > 0 && m_updateCarInit)	//在garage永遠不用管車車
						{
							// Reloads the selected car only when the player has one (unit id above
							// 0) and this is the first garage show since the platform was hidden
							// or confirmed.
							MainGameDataManager.SelectedCarData carData = new MainGameDataManager.SelectedCarData ();
							carData.SelectedCarUnitId = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer ().GetSelectedCarUnitId ();
							carData.SelectedCarId = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer ().GetSelectedCarId ();
							OnUpdateCar (carData);
						}

						ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Show_MainCurrencyInfo, true);
						ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Show_TopLeftUI, true);
						ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Show_TopLeftUI_WithoutEffect, false);
						ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Garage_ShowPage, CarPage.Stats_Garage);

						m_carNameCtrl.SetSubCarNameVisible (true);

						//初次進garage才有相機動畫，之後的lobbyui，garage互跳沒有
						if (lastState != LobbyState.ETask.GARAGE)
						{
							// The camera animates only when arriving from a different state.
							// lastState is updated here, so flipping between GARAGE and LobbyUI
							// plays each move once per change.
							m_platformView.MoveCameraToGarage ();
							lastState = currentState;
						}

					}
					else if (currentState == LobbyState.ETask.LobbyUI)
					{
						//關掉別的介面
						m_platformView.VisibleConfirmUI (false);

						//LobbyState.LobbyUI
                        if(ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedCarUnitId() > 0)
						{
							MainGameDataManager.SelectedCarData carData = new MainGameDataManager.SelectedCarData ();
                            carData.SelectedCarUnitId = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedCarUnitId ();
                            carData.SelectedCarId = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedCarId ();

							// Rebuilds the car only when none is shown or its id differs from the
							// selected car. The same car is just reactivated and keeps its
							// installed items and effects.
							if (m_currentCar == null || ((m_currentCar != null) && (m_currentCar.CarID != carData.SelectedCarId)))
							{
								//不一樣才重新更新車輛
								OnUpdateCar (carData);
							}
							else if (m_currentCar != null)
							{
								//一樣直接打開就好
								m_currentCar.gameObject.SetActive (true);
							}
						}

						//清掉CarName之類的
						m_carNameCtrl.SetSubCarNameVisible (false);

						//初次進garage才有相機動畫，之後的lobbyui，garage互跳沒有
						if (lastState != LobbyState.ETask.LobbyUI)
						{
							m_platformView.MoveCameraToLobby ();
							lastState = currentState;
						}
					}
					else if(currentState == LobbyState.ETask.GACHA_PLATFORM)
					{
						//lobbyState.Gacha_Platform
						if(m_currentCar != null)
						{
							m_currentCar.gameObject.SetActive(true);
						}
						IsShowCurrencyHud(!m_isShowCarRasing);
						m_carNameCtrl.SetSubCarNameVisible (true);
                        // The gacha state jumps the camera straight to the garage framing without
                        // the animated move and leaves lastState unchanged.
                        m_platformView.MoveCameraDirectToGarage();
					}
					else if(currentState == LobbyState.ETask.CAR_UPGRADE_UI)
					{
						m_carNameCtrl.SetSubCarNameVisible (false);
						if(m_currentCar != null)
						{
							m_currentCar.gameObject.SetActive(true);
						}
					}
				}


				if(m_globalDirectionalLight == null)
				{
					// The light is found once by object name and cached. EnableGlobalLight uses
					// the same lookup if Show has not run yet.
					m_globalDirectionalLight = GameObject.Find("Directional Light").GetComponent<Light>();
				}

				//平行光
				if(m_globalDirectionalLight != null)
				{
					// Showcase lighting while the platform is up: no shadows and intensity 1.7.
					// The hide branch switches to hard shadows at 0.8.
					m_globalDirectionalLight.enabled = true;
					m_globalDirectionalLight.shadows = LightShadows.None;
					m_globalDirectionalLight.intensity = 1.7f;
				}

				m_platformView.VisibleAllParticles(false);
				// Fades the idling engine loop in while the platform is shown; the hide branch
				// fades it out.
				SoundManager.Instance.PlaySfxVolumeFade(true,SoundManager.SFX_DEFINE.SFX_IDLING_ENGINE,0f,0.5f,true,2f,false,true);
			}
			else
			{
				// Setting m_updateCarInit back to true lets the next garage show reload the
				// selected car.
				m_updateCarInit = true;
				m_platformView.TransitionOut ();
				//平行光
				if(m_globalDirectionalLight != null)
				{
					m_globalDirectionalLight.shadows = LightShadows.Hard;
					m_globalDirectionalLight.intensity = 0.8f;
				}

				if(m_currentCar != null)
				{
                    m_currentCar.gameObject.SetActive (false);
				}

				OnResetCameraPos(null);	//相機回到原本的位置
				SoundManager.Instance.PlaySfxVolumeFade(false,SoundManager.SFX_DEFINE.SFX_IDLING_ENGINE,0.5f,0f,true,0.5f,false,true);
				m_platformView.HidePodiumFX();
				// Clearing this flag makes the next Show(true) count as a fresh entry.
				isPreviousStateLobbyOrGarage = false;

				MainUiManager.Instance.ShowMainBg (true);
			}
		}

		//顯示最上面的貨幣
		private void IsShowCurrencyHud(bool show)
		{
			ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Show_MainCurrencyInfo, false);//show
			ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Show_TopLeftUI_WithoutEffect,false);//show force enable
			ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Hide_TopLeftUI, null);
		}

		/// <summary>
		/// Keyboard hooks polled every frame from Update. Z and X send VehicleTrail_PlayEffect with
		/// fixed ids, C toggles auto-rotate by sending the opposite of the current flag, and B
		/// sends VehiclePlatform_DebutFreeCar with fixed car data.
		/// </summary>
		private void Test()
		{
			if (Input.GetKeyDown (KeyCode.Z))
			{
				ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.VehicleTrail_PlayEffect,61);

			}
			if (Input.GetKeyDown (KeyCode.X))
			{
				ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.VehicleTrail_PlayEffect,62);
			}

			if (Input.GetKeyDown (KeyCode.C))
			{
				ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.VehiclePlatform_AutoRotate,!m_isAutoRotate);
			}


			if (Input.GetKeyDown (KeyCode.B))
			{
				ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.VehiclePlatform_DebutFreeCar, new MainGameDataManager.SelectedCarData(62, 0));
			}
		}

		/// <summary>
		/// Per-frame input handling in priority order. A drop in progress, a crate show or a
		/// multi-touch gesture each end the frame early. Otherwise, a drag inside the touch zone
		/// eases m_rotateSpeed and tracks holding, and release or leaving the zone eases the speed
		/// back toward zero.
		/// </summary>
		public override void Update (float deltaTime)
		{
			Test();
						
			//需要較新名字
			m_carNameCtrl.Update();

			//開車之後可擺動，或是下落中之類的，不可轉車車
			if (m_currentCar != null && m_isCarDropState)
			{
				// After InstallWheel the count starts at 0, so input resumes on the first frame
				// past 1 s. After InstallTopper it starts at 0.6, so input resumes after about 0.4
				// s.
				m_currentWaitCarDropTime += deltaTime;	//增加時間

				//超過下落中可轉車
				if (m_currentWaitCarDropTime > m_waitCarDropTime)
				{
					m_currentWaitCarDropTime = 0;//計數器歸零
					m_isCarDropState = false;
				}

				return; //下落中不能轉動車子
			}

			//拿盒子的時候，不能跟平台互動
			if (isShowingCratre)
			{
				return;
			}

			//兩指滑動把旋轉速度歸零
			if (Input.touchCount > 1 && !m_leftSideBarOpen && !m_bottomBarOpen)
			{
				// Two or more fingers stop the rotation at once, but only while neither bar is
				// open.
				m_rotateSpeed = 0.0f;
				//車子特效重置成關閉（原本什麼都不動的時候會被多指操作開啟
				m_mousePressed = false;
				EnableCarEffect (false);

				return;	//這邊就不處理滑動了
			}

			//拖曳過去的時候是真的holding，但放開的時候需要多跑一frame來允許放開的時候展示滑過去的時間
			if (m_waitFrameToDisableDragFlag && m_isHolding)
			{
				m_isHolding = false;
				m_waitFrameToDisableDragFlag = false;
			}

			//在屏幕中間滑動幕
			if (InTouchRange())
			{
				//檢查鼠標有沒有按下滑鼠
				if (Input.GetMouseButtonDown(0))
				{
					// Records the press point so the hold check below can measure drag distance
					// from it.
					m_mousePressed = true;
					m_downPosition = Input.mousePosition;
				}
				else if (Input.GetMouseButton (0))
				{
					if (m_mousePressed)
					{
						//holding工作
						{
							// Lerp toward the drag target. The axis sign is flipped, so the
							// platform turns against the direction of the Mouse X value.
							m_rotateSpeed = Mathf.Lerp(m_rotateSpeed,-Input.GetAxis ("Mouse X") * m_maxRotateSpeed, m_lerpTime * deltaTime);
							m_currentholdingTime += deltaTime;
							// A press counts as holding after 0.3 s of continuous press or a move
							// of more than 10 pixels from the press point, whichever comes first.
							// The timer restarts after each 0.3 s span.
							if(m_currentholdingTime > m_holdingTime)
							{
								m_isHolding = true;
								m_currentholdingTime = 0;
							}

							//有移動超過10pixel就算是holding
							if (Vector3.Distance (Input.mousePosition, m_downPosition) > 10f)
							{
								m_isHolding = true;
							}
						}
					}
				}
				else
				{
					EnableCarEffect (false);
					//車子特效重置成關閉（原本什麼都不動的時候會被多指操作開啟
					m_rotateSpeed = Mathf.Lerp(m_rotateSpeed,0.0f, m_lerpTime * deltaTime);	//手移開的時候，會慢慢停下來
					m_mousePressed = false;
					m_waitFrameToDisableDragFlag = true;
				}
			}
			else
			{
				EnableCarEffect (false);
				//車子特效重置成關閉（原本什麼都不動的時候會被多指操作開啟
				m_rotateSpeed = Mathf.Lerp(m_rotateSpeed,0.0f, m_lerpTime * deltaTime);	//手移開的時候，會慢慢停下來
				m_mousePressed = false;
				m_waitFrameToDisableDragFlag = true;
			}

			//自動旋轉
			if(m_isAutoRotate && !m_mousePressed)	//給UI界面需要吃設定
			{
				// While nothing is pressed, auto-rotate replaces the eased speed with a fixed
				// per-frame amount, for example 0.1 at deltaTime 0.02.
				m_rotateSpeed = deltaTime * m_maxRotateSpeed;
			}

			// Speeds of 0.05 or less in magnitude count as stopped, which cuts off the slow tail
			// of the ease. Otherwise the platform turns, and OnPlatformRotate passes the speed to
			// any listeners.
			if (Mathf.Abs (m_rotateSpeed) > 0.05f)
			{
				m_platformView.RotatePlatform (0.0f, m_rotateSpeed, 0.0f);

				ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.OnPlatformRotate, m_rotateSpeed);
			}
		}

		/// <summary>
		/// Answers VehiclePlatform_GetIsHoldingPlatform so other UI can ask whether the current
		/// touch is a platform drag.
		/// </summary>
		private EventResult OnGetIsHoldingPlatform(object eventData)
		{
			return new EventResult (true, m_isHolding);
		}

		/// <summary>
		/// Turns off m_updateCarInit so the next garage show keeps the current car.
		/// </summary>
		private EventResult OnVehcilePlatformConfirm(object eventData)
		{
			m_updateCarInit = false;
			return null;
		}

		/// <summary>
		/// Locks the car's yaw to the platform, then forces its Bullet body active and awake so the
		/// new rotation is picked up.
		/// </summary>
		private EventResult OnCarTurnTableRotate(object eventData)
		{
			if(m_dontUpdateCarPosition)
				return null;			

			//如果有車的話車子要跟著轉動~~~需要被效果的話調整OnLateUpdate
			if (m_currentCar != null)
			{
				m_currentCar.SetRotation(Quaternion.Euler(m_platformView.GetPlatformEulerAngles()+VEHICLE_INIT_ROTATE));
				m_currentCar.GetRigidBody().GetCollisionObject().ForceActivationState(BulletSharp.ActivationState.ActiveTag);
				m_currentCar.GetRigidBody().GetCollisionObject().Activate();
			}
			return null;
		}

		//切換左邊局籃前調用
		private EventResult OnLeftSideBarClose(object eventData)
		{
			// Gacha windows answer these queries, and a missing result counts as closed. While
			// either window is open, the close request is ignored and the sidebar flag stays set.
			bool isGachaBuyCase = (bool)(ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_GachaBuyCase_IsOpen)?.Response ?? false);
			bool isGachaPopup = (bool)(ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.Gacha_IsMainGachaPopupOpen)?.Response ?? false);
            if (isGachaBuyCase||isGachaPopup)
               return null;			
			m_leftSideBarOpen = false;//沒有打開sidebar的時候可以進入touchrange吃操作
			// Slides the car name from the hidden x (1000) to the shown x (-720);
			// OnLeftSideBarOpen plays the reverse.
			m_carNameCtrl.OnCarNameAnim (m_carNameHidePosX, m_carNameShowPosX);
			StopCameraShake ();
			
			//重新開啟旋轉和滑動功能
			if(!m_isHolding)
			{
				ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Garage_ShowSideBar, null);
				ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Garage_HideInfo_Platform,null);
			}
			// Auto-rotate is tied to the bars: opening either bar starts it, and closing stops it.
			ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager> ().SendEvent (EGameEvents.VehiclePlatform_AutoRotate,false);

			return null;
		}

		//左邊sidebar開啟時調用
		private EventResult OnLeftSideBarOpen(object eventData)
		{
			// Opening the left bar clears the bottom bar flag, so only one bar counts as open.
			// InTouchRange then accepts drags only right of 30 percent of the width or in the top
			// and bottom bands.
			m_leftSideBarOpen = true;
			m_bottomBarOpen = false;
			m_carNameCtrl.OnCarNameAnim (m_carNameShowPosX, m_carNameHidePosX);
			//把時間滑動效果輸入
			ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.VehiclePlatform_SetCameraPos,new Vector2(-0.23f,0f));
			ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager> ().SendEvent (EGameEvents.VehiclePlatform_AutoRotate,true);
			return null;
		}
		//下方Topbar開啟時調用
		private EventResult OnBottomBarOpen(object eventData)
		{
			m_touchRangeYMinRatio = m_holdingTime;
			m_leftSideBarOpen = false;
			m_bottomBarOpen = true;

			//在customize頁面的時候，會被關掉
			if(lastState != LobbyState.ETask.LobbyUI && lastState != LobbyState.ETask.CAR_UPGRADE_UI)
			{
				// The sub name is shown unless the last recorded lobby state is LobbyUI or
				// CAR_UPGRADE_UI.
				m_carNameCtrl.SetSubCarNameVisible (true);
			}

			//把時間滑動效果輸入
			ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.VehiclePlatform_SetCameraPos,new Vector2(0f,-0.08f));
			ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager> ().SendEvent (EGameEvents.VehiclePlatform_AutoRotate,true);
			return null;
		}

		//沒有點到topbar或sidebar的時候才會執行
		private EventResult OnBottomBarClose(object eventData)
		{
			//如果車子不是Holding，就是可以關閉
			if (!m_isHolding)
			{
				// Close is refused while a hold is active, so releasing a drag does not collapse
				// the bottom bar. On close, the drag zone's lower edge returns to 9 percent of the
				// screen height.
				m_touchRangeYMinRatio = 0.09f;

				m_bottomBarOpen = false;

				//在customize頁面的時候，會被關掉
				if(lastState != LobbyState.ETask.LobbyUI && lastState != LobbyState.ETask.CAR_UPGRADE_UI)
				{
					m_carNameCtrl.SetSubCarNameVisible (true);
				}
				ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_CarStatsInfo_Close);

				ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Garage_HideInfo_Platform,null);
				ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager> ().SendEvent (EGameEvents.VehiclePlatform_AutoRotate,false);
			}


			return null;
		}

		/// <summary>
		/// These three forward the confirm dialog's button events to the add-car-confirm helper,
		/// which owns that UI.
		/// </summary>
		private EventResult OnExpandGarage(object eventData)
		{
			m_addCarConfirmCtrl.OnExpandGarage ();
			return null;
		}
		private EventResult OnAddCar(object eventData)
		{
			m_addCarConfirmCtrl.AddCar ();
			return null;
		}
		private EventResult OnScrapCar(object eventData)
		{
			m_addCarConfirmCtrl.ScrapCar ();
			return null;
		}

		private EventResult UpdateExpandPriceInfo(object eventData)
		{
			// A payload that is not a GarageSlotCost becomes null through the as cast and is
			// passed on as null.
			GarageSlotCost resultData = eventData as GarageSlotCost;
			m_addCarConfirmCtrl.SetItemSlotData (resultData);
			return null;
		}

		//平台升起之後，開火花
		private EventResult OnPlatformRisingEnd(object eventData)
		{
			// Second stage of the reveal. DebutCarInPlatform darkened the scene and saved the team
			// colour; here the car is reset to white, that colour is restored, the light comes
			// back and the screen flashes.
			m_platformView.PlayCarRasingEndAnim ();
			m_currentCar.SetVehicleColor (Color.white, true);	//重製成白色去跟著shader做選車的同時顏色
			m_currentCar.SetTeamColor (m_vehicleTeamColor);//把原本小隊的顏色回復

			//打開整體平行光
			EnableGlobalLight(true);

			PopupManager.Instance.ShowScreenFlash ();
			return null;
		}

		//平台的特效和動畫結束的時候所觸發
		private EventResult OnPlatformAnimEnd(object eventData)
		{
			// Last stage of the reveal. It re-enables the camera anchor, stops the platform
			// animation and fog, and plays podium FX for the tier of GachaCarId, skipping them if
			// that id has no data. The name animation then ends in OnCarNameShowFinish, which 1 s
			// later reopens controls and clears m_isShowGachaCarAnimation.
			m_platformView.SetCameraAnchorActive(true);
			m_platformView.EnablePlarformAnim (false);
			m_platformView.StopDarkFogs ();

			//加上底板雷射特效
			SingleCarDataRoot dataRoot = ELNONEX.Utils.Services.Get<GarageService>().GetCarInfoById(ELNONEX.Utils.Services.Get<GarageService>().GachaCarId);
			if (dataRoot != null)
			{
				int carTier = dataRoot.data.tier;
				m_platformView.PlayPodiumFX(carTier);
			}
				

			//車子名稱
			m_carNameCtrl.OnCarDebugAnimEnd(m_carNameHidePosX, m_carNameShowPosX, OnCarNameShowFinish);

			//延遲播放粒子特效
			ELNONEX.Utils.Services.Get<TimerManager>().Schedule(0.5f, delegate(Timer timer) {
				m_platformView.PlayCarWinParticle ();
			});				

			m_isShowCarRasing = false;
			IsShowCurrencyHud (true);
			return null;
		}		

		void OnCarNameShowFinish()
		{
			ELNONEX.Utils.Services.Get<TimerManager> ().Schedule (1f, delegate (Timer timer)
				{
					ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_CarGacha_AfterCarDebut,null);	//讓左上角UI顯示
					m_leftSideBarOpen = false; //解開銷毀鎖進行操作
					m_isShowGachaCarAnimation = false;
				});
		}
				
		/// <summary>
		/// Runs once per registration because it removes its own listener first. It then shows the
		/// new-car confirm UI and moves the camera to the garage. The name is set here only when
		/// the first-time tutorial should start.
		/// </summary>
		private EventResult AddNewCarAfterDebut(object eventData)
		{
			StopListeningForEvent (EGameEvents.VehiclePlatform_DebutFinish);

			if (FtueStatus.ShouldStart ()) {
				m_carNameCtrl.SetCarName (m_carId);
			}
			m_addCarConfirmCtrl.DisplayNewCarUI ();
			m_platformView.MoveCameraToGarage ();
			return null;
		}

		//// Event Function

		//車子出現
		//data = new add car shit
		private EventResult OnVehicleDebut(object eventData)
		{
			// Start of a reveal. The debut flag makes OnCarAddInWorldFinish install the default
			// topper instead of the player's items, and DebutCarInPlatform becomes the finish
			// callback.
			m_platformView.SetLobbyPodiumActive(true);
			var carData = (MainGameDataManager.SelectedCarData)eventData;

			m_isDebutCreateCar = true; //新增車輛為debut
			UpdatePlatformCar (carData, DebutCarInPlatform);
			return null;
		}

		//相機回到原本的位置
		private EventResult OnResetCameraPos(object eventData)
		{
			// An offset of 0,0 returns the camera to its base framing.
			m_platformView.MoveCameraPos (0f, 0f, MOVE_CAMERA_TIME);
			return null;
		}

		//把想移動去的方向傳進來
		private EventResult OnCameraPosChange(object eventData)
		{
			// The payload must be a Vector2 offset; unboxing any other type throws.
			var moveTarget = (Vector2)eventData;
			m_platformView.MoveCameraPos (moveTarget.x, moveTarget.y, MOVE_CAMERA_TIME);
			return null;
		}

		//設定自動旋轉
		private EventResult OnEnableAutoRotate(object eventData)
		{
			// The payload must be a bool; the bar handlers and Test send it.
			m_isAutoRotate = (bool)eventData;
			return null;
		}
			
		//用來把centerUI的車子更新的function
		//data = new add car shit
		private EventResult OnLateUpdate(object eventData)
		{
			// Runs after the frame's physics so the displayed car follows the platform. During the
			// reveal the car is pinned to the model root with the platform's yaw. Otherwise only x
			// and z follow, leaving y to physics so drops and bounces stay visible.
			if(m_dontUpdateCarPosition)
			{
				return null;
			}
			
			var carDisplayPos = m_platformView.GetCarModelRootPos ();

			//跟舊的更新
			if (m_currentCar != null)
			{	
				if (m_isShowCarRasing)
				{
					m_currentCar.SetPosition (carDisplayPos);
					m_currentCar.SetRotation(Quaternion.Euler(m_platformView.GetPlatformEulerAngles()+VEHICLE_INIT_ROTATE));
					m_currentCar.GetRigidBody().GetCollisionObject().ForceActivationState(BulletSharp.ActivationState.ActiveTag);
					m_currentCar.GetRigidBody().GetCollisionObject().Activate();
				}
				else
				{
					var carDisplayPos_Normal = m_platformView.GetCarModelRootPos ();
					m_currentCar.SetPosition (new Vector3 (carDisplayPos_Normal.x,m_currentCar.transform.position.y,carDisplayPos_Normal.z));
				}

			}

			//新的換上去，幫忙保持旋轉
			if (m_lastCar != null)
			{
				// The hidden previous car gets the root's full position and the platform yaw, so
				// it stays aligned for a later skin-change effect.
				var carDisplayPos_Normal = m_platformView.GetCarModelRootPos ();
				m_lastCar.SetPosition (new Vector3(carDisplayPos_Normal.x,carDisplayPos.y,carDisplayPos_Normal.z));
				m_lastCar.SetRotation(Quaternion.Euler(m_platformView.GetPlatformEulerAngles()+VEHICLE_INIT_ROTATE));
				m_lastCar.GetRigidBody().GetCollisionObject().ForceActivationState(BulletSharp.ActivationState.ActiveTag);
				m_lastCar.GetRigidBody().GetCollisionObject().Activate();
			}
            
			return null;
		}

		//用來更新予平台上的車子
		private EventResult OnFixedUpdate(object eventData)
		{
			// Without a car there is nothing to step. Stepping runs only while the car is airborne
			// or during the 1 s impulse window set by the item installers.
			if (null == m_currentCar)
			{
				return null;
			}

			//車子著地時，暫停模擬，讓車子不亂動
			if (!m_currentCar.IsGround () || m_isTriggerImpulse)
			{
				UpdateCarPhysics ();
			}

			return null;
		}

		//// Event Fuctions


		//用來更新予平台上的車子
		//data = new add car shit
		private EventResult OnUpdateCar(object eventData)
		{
			// Plain car switch: clears the debut flag and uses ShowCarInPlatform as the finish
			// callback. The velocity reset and single physics step below act on whichever cars are
			// current now; for an uncached car that is still the old one, because loading finishes
			// later.
			var carData = (MainGameDataManager.SelectedCarData)eventData;

			m_isDebutCreateCar = false; //不是新增輛，而是換車
			UpdatePlatformCar (carData, ShowCarInPlatform);

			m_carNameCtrl.OnCarNameAnim (m_carNameHidePosX, m_carNameShowPosX);//use the old anim

			//切換車子的時候，速度就直接歸零吧
			if (null != m_currentCar)
			{
				m_currentCar.SetVelocity (Vector3.zero);
				m_currentCar.SetAngularVelocity (Vector3.zero);
			}
			if (null != m_lastCar)
			{
				m_lastCar.SetVelocity (Vector3.zero);
				m_lastCar.SetAngularVelocity (Vector3.zero);
			}
			UpdateCarPhysics ();
			return null;
		}


		//更新在平台上的車輛物理效果
		void UpdateCarPhysics()
		{
			// Steps the shared Bullet world once, then copies the result into both the shown car
			// and the hidden previous car.
			BulletUtils.SimulatePhysics ();
			//更新物理狀態
			//注意這兩台車只在非攝影機動畫間播放，所以沒有加入物理是沒關係的，要改要先把瞬移代碼改掉
			{
				if (m_currentCar != null)
				{
					m_currentCar.UpdatePhysics ();
				}
				if (m_lastCar != null)
				{
					m_lastCar.UpdatePhysics ();
				}
			}
		}

		//更新車子名稱
		private EventResult OnUpdateCarName(object eventData)
		{
			var carData = (MainGameDataManager.SelectedCarData)eventData;
			m_carNameCtrl.SetCarName (carData.SelectedCarId);
			return null;
		}

		//更新拖尾
		private EventResult OnInstallBoostEffect(object eventData)
		{
			// Only int payloads are handled, and other payloads leave the install UI state
			// untouched. On success, AutoBoost shows the trail for 2.5 s and the install UI is
			// released.
			if (eventData is int)
			{
				EnableCarEffect (false);

				ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Garage_StartInstall,true);
				ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.WaitFrame_WaitSec,0f);
				InstallBoostEffect ((int)eventData,()=>
					{
						//成功執行觸發、車子亂動
						AutoBoost (2.5f);

						ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Garage_StartInstall,false);
					});
			}
			return null;
		}

		//替換輪子車車
		private EventResult OnInstallWheel(object eventData)
		{			
			ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Garage_StartInstall,true);
			ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.WaitFrame_WaitSec,0f);
			// The payload becomes a sku through ToString, and the final true asks the installer to
			// play its animation.
			InstallWheel(eventData.ToString(),()=>
				{
					ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Garage_StartInstall,false);
				},true);

			return null;
		}

		//替換上方装甲車車
		private EventResult OnInstallTopper(object eventData)
		{						
			ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Garage_StartInstall,true);
			ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.WaitFrame_WaitSec,0f);
			InstallTopper(eventData.ToString(),()=>{ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Garage_StartInstall,false);},true);

			return null;
		}

		//讓listen到切換頁面的event,來自garagePage
		private EventResult OnReceiveGarageCurrentPage(object eventData)
		{
			m_isTrailPage = (bool)eventData;
			return null;
		}

		//回應現在UI是不是顯示狀態
		private EventResult OnGetConfirmUIVisible(object eventData)
		{			
			return new EventResult (true, m_platformView.IsConfirmUIShow ());
		}

		//回應現在新車動畫是不是播放中
		private EventResult OnGetGachaCarAnimationIsPlaying(object eventData)
		{			
			return new EventResult (true, m_isShowGachaCarAnimation);
		}

		//用戶取得寶箱，需要做寶箱動畫
		private EventResult ShowLootCrate(object eventData)
		{
			// Ignores payloads that are not an int crate index. From here the crate drops at 1.6x
			// speed, the open animation starts at 1.875 s and the white fill at 3.125 s. At 5 s
			// OnLootCrateOpenFinished is forced if the open-finished event has not arrived.
			if (eventData == null || !(eventData is int))
				return null;

			//地面要先弄成標準狀態、為了避免剛抖完，沒歸回地面~~~
			isShowingCratre = true;
			currentCrateIndex = (int)eventData;
			StopCameraShake ();
			m_platformView.DisablePlatformTween ();
			m_platformView.ResetCameraPosition ();
			m_platformView.ResetCameraShakeSetting (currentCrateIndex);
			// The platform and camera are snapped to neutral before the crate drops, and the car
			// is hidden together with its sub name.
			m_platformView.SetPlatformRotation (Quaternion.Euler (Vector3.zero));

			m_platformView.ShowLootCrate (currentCrateIndex);
			m_platformView.PlayLootCrateAnimation (currentCrateIndex, LOOT_DROP_ANIMATION_STATE);
			ShowCurrentCar (false);

			m_platformView.SetSubCarNameVisible (false);
			m_platformView.SetSubCarNameText (string.Empty);
			m_carNameCtrl.SetSubCarNamePos(new Vector2(m_carNameHidePosX,-487f));

			m_platformView.SetCarNameFxVisible (false);
			m_platformView.MoveCameraDirectToGarage ();
			m_platformView.SetCrateAnimatorSpeed (currentCrateIndex, 1.6f);

            ELNONEX.Utils.Services.Get<TimerManager>().Schedule(1.875f, delegate (Timer timer) {
                m_platformView.PlayLootCrateAnimation(currentCrateIndex, LOOT_OPEN_ANIMATION_STATE);

                ELNONEX.Utils.Services.Get<TimerManager>().Schedule(1.25f, delegate (Timer t) {
                    m_platformView.PlayWhiteFill();
                });
            });			

		    ELNONEX.Utils.Services.Get<TimerManager>().Schedule(5f, delegate(Timer timer) {
                if (isShowingCratre){
                    OnLootCrateOpenFinished(null);
                }
            });			

			return null;
        }

        private EventResult OnLootCrateOpenFinished(object eventData)
        {
			// The first of the UI_LootCrate_OpenFinished event and the 5 s timer takes this branch
			// and clears the flag. A later call takes the else branch, which resets the camera and
			// asks the crate UI to close.
			if (isShowingCratre)
			{
				// GachaCarId is looked up by the sku of the first change in the gacha gift. If the
				// data is missing, the error is logged and the debut below uses whatever
				// GachaCarId the service already holds.
				if (ELNONEX.Utils.Services.Get<GarageService> ().CurrentGachaData == null ||
					ELNONEX.Utils.Services.Get<GarageService> ().CurrentGachaData.gift == null ||
					ELNONEX.Utils.Services.Get<GarageService> ().CurrentGachaData.gift.changes[0] == null ||
					ELNONEX.Utils.Services.Get<GarageService> ().CurrentGachaData.gift.changes[0].target == null)
				{
					RiDebug.LogError ("GachaData is null.");
				}
				else
				{
					string gachaCarSku = 
						ELNONEX.Utils.Services.Get<GarageService> ().CurrentGachaData.gift.changes[0].target;
					SingleCarDataRoot carDataRoot = 
						ELNONEX.Utils.Services.Get<GarageService> ().GetCarInfoBySku (gachaCarSku);				
					ELNONEX.Utils.Services.Get<GarageService> ().GachaCarId = carDataRoot.data.car_id;
				}
				
				// AddNewCarAfterDebut is registered before the free-car debut is requested, so the
				// confirm UI follows the reveal.
				ListenForEvent (EGameEvents.VehiclePlatform_DebutFinish, AddNewCarAfterDebut);//dubutfinish之後才addcarcomfirmUI
				ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.VehiclePlatform_DebutFreeCar, new MainGameDataManager.SelectedCarData (ELNONEX.Utils.Services.Get<GarageService> ().GachaCarId, 0));
				isShowingCratre = false;
				m_platformView.ResetCameraPosition ();
			}
			else
			{
				m_platformView.ResetCameraShakeSetting (currentCrateIndex);
				m_platformView.ResetCameraPosition ();
				ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_LootCrate_Close);//離開後自己打開自己remove
			}
			return null;
		}

		/// <summary>
		/// A purchase with a payload sets up AddNewCarAfterDebut for the next debut; this handler
		/// does not start a debut itself.
		/// </summary>
		private EventResult OnBoughtInventory(object eventData)
		{
			if (eventData == null)
				return null;
			
			ListenForEvent (EGameEvents.VehiclePlatform_DebutFinish, AddNewCarAfterDebut);	//dubutfinish之後才addcarcomfirmUI
			return null;
		}

		private EventResult OnPurchaseFulfilled(object eventData)
		{
			if (eventData == null)
				return null;

			//買車的時候，寶箱開完會事件丟到這邊來~~~
			if (eventData is IapFulfillPurchase.PurchaseFufilled)
			{
				// Only a PurchaseFufilled payload sets up the listener.
				ListenForEvent (EGameEvents.VehiclePlatform_DebutFinish, AddNewCarAfterDebut);	//dubutfinish之後才addcarcomfirmUI
			}
			return null;
		}

		//以下為寶箱動畫  
		private EventResult OnPodiumRotateStart(object eventData)
		{
			// Podium spin: the car leaves physics control with its BulletVehicle and BRigidBody
			// components disabled, and is parented to the podium root at zero offset so it spins
			// with it. m_dontUpdateCarPosition stops OnLateUpdate and OnCarTurnTableRotate from
			// pulling it back meanwhile.
			m_dontUpdateCarPosition = true;
			//車子脫離控制
			m_currentCar.GetComponent<BulletVehicle>().enabled = false;
			m_currentCar.GetComponent<BulletUnity.BRigidBody>().enabled = false;

			m_currentCar.transform.SetParent(m_platformView.GetPodiumCarRoot());
			m_currentCar.transform.localPosition = Vector3.zero;

			//開始旋轉平台
			// A crate bought in the shop turns the podium too: the podium, hidden there, shows to turn.
			m_platformView.SetLobbyPodiumActive(true);
			m_platformView.PlayPodiumRotateAnimation();

			return null;
		}

		/// <summary>
		/// Undoes OnPodiumRotateStart in reverse. The car is hidden, unparented and placed at the
		/// model root with the base yaw, its physics components are re-enabled, and then the
		/// position lock is released.
		/// </summary>
		private EventResult OnPodiumRotateEnd(object eventData)
		{
			//關掉、一同關掉visualrotate讓車子真的旋轉
			m_currentCar.gameObject.SetActive(false);
			m_currentCar.transform.SetParent(null);
			m_currentCar.SetPosition(m_platformView.GetCarModelRootPos());
			m_currentCar.SetRotation (Quaternion.Euler(VEHICLE_INIT_ROTATE));

			//這邊不能玩回來，要不然會跑掉（光環那些
			m_currentCar.GetComponent<BulletVehicle>().enabled = true;
			m_currentCar.GetComponent<BulletUnity.BRigidBody>().enabled = true;

			m_platformView.ResetPodiumRotateParent();

			m_dontUpdateCarPosition = false;
			return null;
		}

		/// <summary>
		/// Chest sequence. Start jumps the camera to the garage and hides the lobby podium, and
		/// chest open plays the crate drop and open. The result screen hides the podium again, and
		/// finish returns the camera to the lobby and shows the podium.
		/// </summary>
		private EventResult OnChestAnimationStart(object event_data)
		{
			m_platformView.MoveCameraDirectToGarage();
			m_platformView.SetLobbyPodiumActive(false);
			return null;
		}

		private EventResult OnChestOpenStart(object eventData)
		{
			// Same drop-then-open timing as ShowLootCrate, but without the white fill, the 5 s
			// fallback or the crate-show input lock.
			if (eventData == null || !(eventData is int))
				return null;
			
			currentCrateIndex = (int)eventData;
			m_platformView.ShowLootCrate(currentCrateIndex);
			m_platformView.PlayLootCrateAnimation(currentCrateIndex, LOOT_DROP_ANIMATION_STATE);
			m_platformView.SetCrateAnimatorSpeed(currentCrateIndex, 1.6f);
			ShowCurrentCar(false);

			ELNONEX.Utils.Services.Get<TimerManager>().Schedule(1.875f, delegate (Timer timer)
				{
					m_platformView.PlayLootCrateAnimation(currentCrateIndex, LOOT_OPEN_ANIMATION_STATE);
				});

			return null;
		}

		private EventResult OnOpenChestResultScreen(object eventData)
		{
			m_platformView.SetLobbyPodiumActive(false);
			return null;
		}

		private EventResult OnChestAnimationFinish(object event_data)
		{
			m_platformView.MoveCameraDirectToLobby();
			m_platformView.SetLobbyPodiumActive(true);
			return null;

		}

		//強制關閉特效(在gacha結束、或是其他狀況)
		void ForceEnableCarEffect(bool enable)
		{	
			// Sets car effects directly, bypassing the trail-switch and same-state guards of
			// EnableCarEffect, and turns the boost effect off. It does not update
			// m_lastCarEffectState.
			if (m_currentCar != null)
			{
				var carEffect = m_currentCar.gameObject.GetComponent<CarPresentationCtrl> ();
				if (carEffect != null)
				{
					carEffect.EnableEffects (enable);
					carEffect.EnableBoostEffect(false);
				}
			}
		}

		//偶爾才需要關掉的車子屬性
		void EnableCarEffect(bool enable)
		{
			// While AutoBoost runs, m_isTrailSwitching makes this a no-op, so Update's per-frame
			// disable calls cannot cut the trail short.
			if (m_isTrailSwitching)
				return;

			//此次執行和上次狀態一樣，不執行，這樣才不會把攝影機動畫中的特效開啟
			if (m_lastCarEffectState == enable)
				return;

			m_lastCarEffectState = enable;

			if (m_currentCar != null)
			{
				var carEffect = m_currentCar.gameObject.GetComponent<CarPresentationCtrl> ();
				if (carEffect != null)
				{
					carEffect.EnableEffects (enable);
				}
			}
		}

		void UpdatePlatformCar(MainGameDataManager.SelectedCarData carData, OnUpdateCarFinish cb)
		{
			// Records the target ids and finish callback first. A cached car completes at once; an
			// uncached car completes only after the vehicle loads and its rigid body is added to
			// the world.
			m_carId = carData.SelectedCarId;
			m_carUnitID = carData.SelectedCarUnitId;
			m_onUpdateCarCb = cb;	//設定callback
			bool isCached = m_cars.ContainsKey (m_carId);
			if (!isCached)
			{
				var data = new LoadBulletVehicleData();
				data.carId = m_carId;
				data.callback = OnCarLoaded;
				CreateCar (data);
			}
			else
			{
				// A cached car's effects are switched off before it is shown again.
				m_cars [m_carId].GetComponent<CarPresentationCtrl> ().EnableEffects (false);
				m_carNameCtrl.SetCarName (m_carId);
				OnCarAddInWorldFinish();
			}
		}

		/// <summary>
		/// The load result is stored under the id of the car that was loaded. A car that is no
		/// longer the selected one is kept hidden in the cache.
		/// </summary>
		void OnCarLoaded(BulletVehicle newCar)
		{
			// A failed load logs the requested id and stops. The finish callback stays pending
			// until the next UpdatePlatformCar replaces it.
			if (null == newCar)
			{
				RiDebug.LogErrorFormat("can't create car id = {0}", m_carId);
				return;
			}

			// Stored under the loaded car's own id, so a load overtaken by a newer selection still
			// fills the cache.
			m_cars[newCar.CarID] = newCar;
			newCar.GetComponent<CarPresentationCtrl> ().EnableEffects (false);
			if (newCar.CarID != m_carId)
			{
				newCar.gameObject.SetActive (false);
				return;
			}
			// OnCarAddInWorldFinish runs when the rigid body reports it was added to the world,
			// and clears this hook again there.
			m_cars[m_carId].GetRigidBody().AddInWorldCb = OnCarAddInWorldFinish;
			m_carNameCtrl.SetCarName (m_carId);
		}

		void OnCarAddInWorldFinish()
		{
			// The outgoing car is hidden and kept as m_lastCar. The car that held that slot before
			// leaves it but stays in the cache.
			if (null != m_currentCar)
			{
				m_currentCar.gameObject.SetActive (false);
				m_lastCar = m_currentCar;
				m_currentCar = null;
			}
			m_currentCar = m_cars[m_carId];
			m_currentShowWheelSku = null;
			m_currentShowTopperSku = null;

			// Other garage code reads the preview ids from GarageService, and InstallWheel uses
			// CurrentPreviewCarId for the default wheel.
			ELNONEX.Utils.Services.Get<GarageService> ().CurrentPreviewCarId = m_carId;
			ELNONEX.Utils.Services.Get<GarageService> ().CurrentPreviewCarUnitId = m_carUnitID;

			m_currentCar.GetRigidBody().AddInWorldCb = null;
			m_currentCar.gameObject.SetActive (true);

			m_lastCarEffectState = false;

			//將當前用戶配件穿戴上遊戲中
			if (m_isDebutCreateCar) {
				// A debut car gets the default topper right away. A switched car gets the player's
				// selected topper and wheel after 1 s, installed in lobby mode when the current
				// state is LobbyUI.
				InstallTopper (ELNONEX.Utils.Services.Get<GarageService> ().GetDefaultTopperSku (), null);
			} else {
				//有些特效需要1秒後載入
				ELNONEX.Utils.Services.Get<TimerManager>().Schedule (1, delegate(Timer timer) {
					InstallCarItems(
						ELNONEX.Utils.Services.Get<PlayerManager> ().GetLocalPlayer ().GetSelectedTopperSku (),
						ELNONEX.Utils.Services.Get<PlayerManager> ().GetLocalPlayer ().GetSelectedWheelSku (),
						currentState == LobbyState.ETask.LobbyUI);
				});
			}

			if (m_onUpdateCarCb != null)
			{
				m_onUpdateCarCb ();
				m_onUpdateCarCb = null;
			}
		}

		void ShowCarInPlatform()
		{
			// Places the car at the model root with the base yaw and wakes its body. It then picks
			// the entrance effect: a skin-change effect when the previous car has the same model
			// type, otherwise the plain show effect, which is also used when there is no previous
			// car.
			m_platformView.ResetChangeSkinEffect();
			m_platformView.ResetCarEffect ();
			m_currentCar.gameObject.SetActive (true);
			m_currentCar.SetPosition (m_platformView.GetCarModelRootPos ());
			m_currentCar.SetRotation (Quaternion.Euler (VEHICLE_INIT_ROTATE));

			//車子活動中
			m_currentCar.GetRigidBody().GetCollisionObject().ForceActivationState(BulletSharp.ActivationState.ActiveTag);
			m_currentCar.GetRigidBody().GetCollisionObject().Activate();


			//取得當前模型
			var data = ELNONEX.Utils.Services.Get<GarageService> ().GetCarInfoById(m_currentCar.CarID);
			var currentModelType = data.GetCarModelType ();

			//有last出現特效
            if (m_lastCar != null)
            {
				var lastData = ELNONEX.Utils.Services.Get<GarageService> ().GetCarInfoById(m_lastCar.CarID);
				var lastModelType = lastData.GetCarModelType ();

				//換車，有當前車、還有上台車子的時候，只要播一次被置出的特效
				if(currentModelType != lastModelType)
				{
					//不同車子，都是planeshow特效
					m_platformView.ShowCarShowEffect (m_currentCar.gameObject);
				}
				else
				{
					//相同車子，皮膚特效
					m_platformView.PlayChangeSkinEffect (m_lastCar.gameObject, m_currentCar.gameObject);
				}
            }
			else
			{
				//沒有車子的時候
				m_platformView.ShowCarShowEffect (m_currentCar.gameObject);
			}
		}

		void DebutCarInPlatform()
		{
			// First stage of the reveal: the crate closes after 0.5 s while the platform rises
			// with the global light off. The team colour saved here is restored in
			// OnPlatformRisingEnd after the car has been set to white.
			ELNONEX.Utils.Services.Get<TimerManager>().Schedule(0.5f, delegate(Timer timer) {
				m_platformView.CloseLootCrate();
			});
			//設定車子展示中狀態
			m_isShowCarRasing = true;
			m_isShowGachaCarAnimation = true;

			//車子展示
			m_platformView.PlayCarRasingAnim ();

			//關閉整體平行光
			EnableGlobalLight(false);

			//様車車已經換了，再次歸為隱藏
			m_carNameCtrl.SetSubCarNamePos(new Vector2(m_carNameHidePosX,-487f));
			IsShowCurrencyHud (false);//顯示貨幣或是隱藏貨幣

			//設定平台的代表色(把一部分火花混入平台，增強感覺，但是請美術出shader讓原本的車漆的光感變更低才對的)
			m_vehicleTeamColor = m_currentCar.GetTeamColor ();

			//車子開啟車子特效
			ForceEnableCarEffect (true);
		}

		/// <summary>
		/// Toggles the light's whole GameObject, unlike Show, which changes shadows and intensity
		/// but leaves the object active.
		/// </summary>
		public void EnableGlobalLight(bool value)
		{
			if(m_globalDirectionalLight == null)
			{
				m_globalDirectionalLight = GameObject.Find("Directional Light").GetComponent<Light>();
			}

			//平行光
			if(m_globalDirectionalLight)
			{
				m_globalDirectionalLight.gameObject.SetActive(value);
			}
		}

		private void CreateCar(LoadBulletVehicleData data)
		{
			// Marks the garage as installing until the two-argument OnCarLoaded clears it.
			ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Garage_StartInstall,true);
			ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.WaitFrame_WaitSec,0f);
			// CreateVehicle gets the two-argument OnCarLoaded with data as user data. That
			// overload finishes setup and calls data.callback, which is the single-argument
			// OnCarLoaded set in UpdatePlatformCar.
			ELNONEX.Utils.Services.Get<GameVehicleManager>().CreateVehicle(data.carId, OnCarLoaded, data);
		}

		int id = 0;
		private void OnCarLoaded (GameObject carObj, object userData)
		{
			LoadBulletVehicleData data = (LoadBulletVehicleData)userData;
			// Appends a running counter so each spawned copy gets a distinct name, such as Car0
			// for the first load and Car1 for the next.
			carObj.name = carObj.name + id.ToString ();
			id++;

			VehicleSimulationData newVehicleData = new VehicleSimulationData(carObj.GetComponent<BulletUnity.BRigidBody>());

			BulletVehicle newVehicle = carObj.GetComponent<BulletVehicle>();
			newVehicle.CarID = data.carId;
			newVehicle.SetData(newVehicleData);	//有add splines測式的動機
			newVehicle.DestroyShadow();
			newVehicle.DestroyArrow();
			newVehicle.DestroyCarName();
			// Turns the game vehicle into a display piece: the shadow, arrow and name tag are
			// removed, and isReplay and StopUpdate are set.
			newVehicle.isReplay = true;

			newVehicle.StopUpdate = true;

			carObj.AddComponent<CarPresentationCtrl> ();

			//讓拖尾可以安裝上去
			var effect = newVehicle.GetComponent<BoostEffectInstaller>();
			if (effect == null)
			{
				effect = newVehicle.gameObject.AddComponent<BoostEffectInstaller> ();
			}
			// Installs the player's selected boost trail up front, then gives the presentation
			// controller the installer and reassigns the shader.
			effect.InstallBoostEffect (ELNONEX.Utils.Services.Get<BoostTrailService> ().GetBoostTrailByBoostItemId (ELNONEX.Utils.Services.Get<PlayerManager> ().GetLocalPlayer ().GetSelectedBoostItemId () ));

			var presentation = newVehicle.gameObject.GetComponent<CarPresentationCtrl> ();
			if(null != presentation)
			{
				presentation.SetBoostEffectInstaller (effect);
				ApplyShader.ReassignShader (presentation.gameObject);
			}

			//設定相關參數
			carObj.transform.localScale = Vector3.one;
			// Scale is reset, the local rotation gets the base yaw, and the object moves to the
			// Car layer.
			carObj.transform.localRotation = Quaternion.Euler(VEHICLE_INIT_ROTATE);
			GameObjectUtils.ChangeLayer(carObj, "Car");

			data.callback(newVehicle);

			ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Garage_StartInstall,false);
		}

		//如果在範圍讓touchRange內的話
		bool InTouchRange()
		{
			// With the left sidebar open, a point counts if it lies right of 30 percent of the
			// width or in the top or bottom band. Otherwise it must be inside the full width and
			// between the two height ratios. On 1920x1080 with the sidebar open, (300, 500) is
			// outside and (600, 500) is inside.
			if (m_leftSideBarOpen)
			{
				//靠右
				if (Input.mousePosition.x >= Screen.width * m_touchRangeLeftEdge ||
				    Input.mousePosition.y >= Screen.height * m_touchRangeYMaxRatio ||
				    Input.mousePosition.y <= Screen.height * m_touchRangeYMinRatio)
				{
					return true;
				}
				return false;
			}
			else
			{
				if (Input.mousePosition.x <= Screen.width * m_touchRangeXMaxRatio &&
				    Input.mousePosition.x >= Screen.width * m_touchRangeXMinRatio &&
				    Input.mousePosition.y <= Screen.height * m_touchRangeYMaxRatio&&
				    Input.mousePosition.y >= Screen.height * m_touchRangeYMinRatio)
				{
					return true;
				}
				return false;
			}
		}


		//Boost相關函式
		public void InstallBoostEffect(int SelectedBoostItemId, System.Action OnInstallReady = null)
		{
			//如果設定不能選入的話回調
			if (null == m_currentCar)
			{
				// With no car, the install UI is released and OnInstallReady is not called.
				ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Garage_StartInstall, false);
				return;
			}

            // Negative ids are ignored. Otherwise the trail goes on the shown car, with a
            // BoostEffectInstaller added if missing, and OnInstallReady is handed to that
            // installer.
            if (SelectedBoostItemId>=0)
            {
                var effect = m_currentCar.gameObject.GetComponent<BoostEffectInstaller>();
                if (effect == null)
                {
                    effect = m_currentCar.gameObject.AddComponent<BoostEffectInstaller>();
                }
                effect.InstallBoostEffect(ELNONEX.Utils.Services.Get<BoostTrailService>().GetBoostTrailByBoostItemId(SelectedBoostItemId), OnInstallReady);

				CarPresentationCtrl carCtrl = m_currentCar.gameObject.GetComponent<CarPresentationCtrl>();
				if(null != carCtrl)
				{
					carCtrl.SetBoostEffectInstaller (effect);
					ApplyShader.ReassignShader (carCtrl.gameObject);
				}
            }
		}

		//auto boost
		public void AutoBoost(float time)
		{
			//關閉上一次計時器
			if (m_cameraShakeSchedule != null)
			{
				// A previous boost is cancelled and its effect forced off first, so the
				// EnableCarEffect(true) below is not skipped by the same-state guard.
				ELNONEX.Utils.Services.Get<TimerManager> ().Remove (m_cameraShakeSchedule);
				m_cameraShakeSchedule = null;
				m_isTrailSwitching = false;
				EnableCarEffect (false);
			}

			//無論如何，車子特效要開啟，在界面內的時候
			EnableCarEffect(true);	//幫忙重置開啟狀態，來源取自上方

			m_isTrailSwitching = true;

			// Spins the platform by the screen-dependent yaw over 1 s while the camera shakes.
			// Only the latest scheduled timer remains; it ends the shake and the trail and eases
			// the camera rotation back.
			m_platformView.RotatePlatform_Tween (0f, m_autoBoostRotationY, 0f, 1.0f);
			m_platformView.ShowCameraShaking (time - m_holdingTime);	//在車子旋轉結束之前晃一下試試看

			//每次都直接蓋掉上一次的，只取最後一次
			m_cameraShakeSchedule = ELNONEX.Utils.Services.Get<TimerManager>().Schedule(time, delegate (Timer timer)
				{
					m_isTrailSwitching = false;
					EnableCarEffect(false);
					m_platformView.StopCameraShaking ();
					m_platformView.MoveCameraRotation(0f,0f,0f,MOVE_CAMERA_TIME);
					
				});
		}

		/// <summary>
		/// Yaw for the boost spin. At 1920x1080 the ratio is about 1.78, giving 170 degrees; at
		/// 1024x768 it is about 1.33, giving -150.
		/// </summary>
		private float m_autoBoostRotationY
        {
            get
            {
                float ratio = (float)Screen.width / (float)Screen.height;
                //螢幕長寬大於1.7
                if (ratio > 1.7)
                {
                    return 170f;
                }
                else//全面屏
                {
                    return -150f;
                }
            }
        }
        private void StopCameraShake()
        {
			// Cancels any pending boost timer and stops the shake and car effects at once.
			// ShowLootCrate and the left bar close use it.
			ELNONEX.Utils.Services.Get<TimerManager> ().Remove (m_cameraShakeSchedule);
			m_cameraShakeSchedule = null;
			m_isTrailSwitching = false;
			EnableCarEffect(false);
			m_platformView.StopCameraShaking ();
        }

		void ShowCurrentCar(bool active)
		{
			if (m_currentCar != null)
			{
				m_currentCar.gameObject.SetActive (active);
			}
		}

		//更新車輛裝備
		public void InstallWheel(string SelectedWheelSku, System.Action OnInstallReady = null, bool playAnimation = false)
		{
			//如果設定不能選入的話回調
			if (null == m_currentCar || (SelectedWheelSku == m_currentShowWheelSku))
			{
				// Skips when there is no car or the sku is already shown, but still releases the
				// install UI so it does not stay busy.
				ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Garage_StartInstall, false);
				return;
			}

			if (!string.IsNullOrEmpty(SelectedWheelSku))
			{
				var itemInstaller = m_currentCar.gameObject.GetComponent<CarItemInstaller> ();

				if (itemInstaller == null)
				{
					itemInstaller = m_currentCar.gameObject.AddComponent<CarItemInstaller>();
				}

				//正在安裝就不掉了，可以幫忙檢查一下介面上的類型有問題
				if (!itemInstaller.IsWheelChanging)
				{
					//展示車子下落
					m_isCarDropState = true;
					m_currentWaitCarDropTime = 0;//wheel延遲為0
					// Unless a wheel change is already running, a 100 unit upward impulse kicks
					// the car for a drop-on-platform look, and input locks for 1 s.
					// m_isTriggerImpulse keeps physics stepping for the same second.
					Vector3 heightImpulse = new Vector3 (0f, 100f, 0f);
					m_currentCar.VehicleData.rigidBody.AddImpulse (heightImpulse);

					m_isTriggerImpulse = true;

					ELNONEX.Utils.Services.Get<TimerManager>().Schedule(1f, delegate(Timer timer) {
						m_isTriggerImpulse = false;
					});
				}


				//更新當前車輛輪子
				m_currentShowWheelSku = SelectedWheelSku;

				//是原廠的話，要獨立出去
				if (SelectedWheelSku == ELNONEX.Utils.Services.Get<GarageService> ().GetDefaultWheelSku ())
				{
					// The default wheel has no item data of its own, so one is built from the
					// preview car's resource settings.
					var carResSetting = ELNONEX.Utils.Services.Get<CarResSettings> ().GetSetting(ELNONEX.Utils.Services.Get<GarageService> ().CurrentPreviewCarId);

					var wheelItemData = new WheelItemData ();
					wheelItemData.sku = ELNONEX.Utils.Services.Get<GarageService> ().GetDefaultWheelSku ();
					wheelItemData.wheelMaterial = carResSetting.wheelMaterialPath;
					wheelItemData.wheelType = carResSetting.wheelResourcePath;
					itemInstaller.InstallWheel (wheelItemData, OnInstallReady,playAnimation);
				}
				else
				{
					itemInstaller.InstallWheel (ELNONEX.Utils.Services.Get<CarResSettings> ().GetWheelItemData (SelectedWheelSku), OnInstallReady,playAnimation);
				}
			}
		}

		//更新車輛裝備
		public void InstallTopper(string SelectedTopperSku, System.Action OnInstallReady = null, bool playAnimation = false)
		{
			//如果設定不能選入的話回調
			if (null == m_currentCar || (SelectedTopperSku == m_currentShowTopperSku))
			{
				ELNONEX.Utils.Services.Get<EventManager> ().SendEvent (EGameEvents.UI_Garage_StartInstall, false);			
				return;
			}

			if (!string.IsNullOrEmpty(SelectedTopperSku))
			{
				var itemInstaller = m_currentCar.gameObject.GetComponent<CarItemInstaller> ();
				if (itemInstaller == null)
				{
					itemInstaller = m_currentCar.gameObject.AddComponent<CarItemInstaller>();
				}

				//正在安裝就不掉了，可以幫忙檢查一下介面上的類型有問題
				if (!itemInstaller.IsTopperChanging)
				{
					//展示車子下落
					m_isCarDropState = true;
					// The topper kick is smaller (40 units), and the input lock is shorter because
					// the count starts at 0.6 of the 1 s wait.
					m_currentWaitCarDropTime = 0.6f;
					Vector3 heightImpulse = new Vector3 (0f, 40f, 0f);
					m_currentCar.VehicleData.rigidBody.AddImpulse (heightImpulse);
					m_isTriggerImpulse = true;

					ELNONEX.Utils.Services.Get<TimerManager>().Schedule(1f, delegate(Timer timer) {
						m_isTriggerImpulse = false;
					});
				}
				//更新當前車輛上面
				m_currentShowTopperSku = SelectedTopperSku;

				//是原廠的話，要獨立出去
				if (SelectedTopperSku == ELNONEX.Utils.Services.Get<GarageService> ().GetDefaultTopperSku ())
				{
					// The default topper means no topper, so the current one is removed.
					itemInstaller.RemoveTopper ();
				}
				else
				{
					itemInstaller.InstallTopper (ELNONEX.Utils.Services.Get<CarResSettings> ().GetTopperItemData (SelectedTopperSku), OnInstallReady,playAnimation);
				}
			}
		}

		//更新車輛裝備
		public void InstallExplosion(string SelectedExplosionSku, System.Action OnInstallReady = null, bool playAnimation = false)
		{
		}

		//更新車輛裝備_這個為初始化時，一次換車車，應該要遊戲安裝車車用這個~而不是用兩個，不然可能會部分成功卡住不動
		public void InstallCarItems(string selectedTopperSku, string selectedWheelSku, bool isLobby)
		{
			// Lobby mode installs directly on the car: the topper or its removal, the wheel only
			// when a sku is given, then a shader reassign. Other modes pass the player's selected
			// topper and wheel, read again from the player, to
			// GarageService.InstallSelectedCarItem.
			if (m_currentCar != null)
			{
				if (isLobby)
				{
					var itemInstaller = m_currentCar.gameObject.GetComponent<CarItemInstaller> ();
					if (itemInstaller == null)
					{
						itemInstaller = m_currentCar.gameObject.AddComponent<CarItemInstaller>();
					}

					//安裝topper
					if (!string.IsNullOrEmpty(selectedTopperSku))
					{
						var topperItemData = ELNONEX.Utils.Services.Get<CarResSettings> ().GetTopperItemData (selectedTopperSku);
						// The lobby topper plays its install animation, while the wheel goes on
						// without one.
						itemInstaller.InstallTopper (topperItemData, null,true);
					}
					else
					{
						itemInstaller.RemoveTopper ();
					}


					//安裝wheel
					if (!string.IsNullOrEmpty(selectedWheelSku))
					{
						var wheelItemData = ELNONEX.Utils.Services.Get<CarResSettings> ().GetWheelItemData (selectedWheelSku);
						itemInstaller.InstallWheel (wheelItemData, null,false);
					}

					ApplyShader.ReassignShader (itemInstaller.gameObject);
				}
				else
				{
					ELNONEX.Utils.Services.Get<GarageService> ().InstallSelectedCarItem (m_currentCar, ELNONEX.Utils.Services.Get<PlayerManager> ().GetLocalPlayer ().GetSelectedTopperSku (), ELNONEX.Utils.Services.Get<PlayerManager> ().GetLocalPlayer ().GetSelectedWheelSku ());
				}
			}
		}
	}
}
