/*
 * Runs client startup and routes the player once startup finishes. When the network check passes,
 * the constructor runs Setup: it starts two Countly timers, creates a task-manager state, resets
 * the UI and adds InitLoadingTask. It then waits for StartupInitFinished. OnInitFinished sends
 * those timings and either builds a two-player FTUE battle or moves to lobby preload.
 * Engine_Restart is handled whether or not Setup ran: it tears down UI, network and resource
 * services, then replaces this state with a new InitLoadingState.
 */
using System.Collections.Generic;
using UnityEngine;
using ri.Joystick;
using ri;
using ri.MainGame;
using ELNONEX.Utils;
using static ELNONEX.RB.Enums;
using ELNONEX.RB.Data;
using ELNONEX.Service;
using ELNONEX.Networking.Realtime;
using ELNONEX;
using ELNONEX.Tasks;
using ELNONEX.Event;
using GameEventResult = ELNONEX.Event.EventResult;
using static ELNONEX.Networking.Messages.StartBattle;
using EventListener = ELNONEX.Event.EventListener;
using ELNONEX.HTTPRequests;


public class InitLoadingState : ELNONEX.StateManagement.GameState {
    /// <summary>
    /// Task-manager state id created in Setup; when the network check fails Setup never runs, so it
    /// keeps its default 0 and Init still switches to that.
    /// </summary>
    long STATE_INIT_LOADING;

    public InitLoadingState(ELNONEX.StateManagement.StateManager stateManager) : base(stateManager) {
        // Registered before the network check, so a restart can be handled even when loading never
        // started.
        ListenForEvent(EGameEvents.Engine_Restart, OnEngineRestart, 0);

        if (Tools.Network.CheckNetwork()) {
            Setup();
        }
    }

    void Setup() {
        // Both timers started here are sent in OnInitFinished once startup completes.
        Services.Get<CountlyService>().RecordLoadTimeStart();
        Services.Get<CountlyService>().RecordFtue1DelayTimeStart();

        STATE_INIT_LOADING = TaskManager.CreateState();

        MainUiManager.Instance.ResetUISystem();
        // Added under all task states, so the loading task keeps running whatever state the task
        // manager is switched to.
        TaskManager.AddTask(new InitLoadingTask(), TaskManager.AllStates());

        ListenForEvent(EGameEvents.StartupInitFinished, OnInitFinished, 0);
    }


    /// <summary>
    /// Sends the two timings started in Setup, then picks the next state; every path plays a random
    /// background track before returning.
    /// </summary>
    GameEventResult OnInitFinished(object eventData) {
        Services.Get<CountlyService>().SendFtue1();
        Services.Get<CountlyService>().SendLoadTime();

        // Progress 0 means the tutorial was never started; if no stadium is named "FTUE", the
        // player goes to the lobby instead.
        if(FtueStatus.GetProgress() == 0) {
            // if find FTUE stadium, start FTUE battle
            StadiumResData ftueResData = GetFtueStadiumResData();

            if (ftueResData == null) {
                StateManager.ChangeState(new PreloadLobbyState(StateManager));
                SoundManager.Instance.PlayRandomBgm(true, 0.5f, 1.0f, false);
                return null;
            }
            // Career data is cleared before the tutorial battle is configured.
            ResetGameData();

            SetStadiumResData(ftueResData);
            
            // The tutorial battle puts the local player on JoyStickType.DpadMoba regardless of the
            // saved choice.
            Services.Get<PlayerManager>().GetLocalPlayer().
                SetJoystickType(JoyStickType.DpadMoba);

            Services.Get<NetworkDataManager>().GameMode = GameMode.FTUE;

            MainGameDataManager mgr = Services.Get<MainGameDataManager>();
            List<PlayerData> dataList = new List<PlayerData>();
            // The local player is placed first, followed by one AI vehicle, so the FTUE battle has
            // exactly two players.
            dataList.Add(mgr.CreatePlayerVehicleData());
            dataList.AddRange(mgr.CreateAiVehicleData(1));

            List<int> carType = new List<int>();
            for (int i = 0; i < dataList.Count; i++) {
                carType.Add(dataList[i].selectedCarId);
            }

            for (int pidx = 0; pidx < dataList.Count; ++pidx) {
                PlayerData p = dataList[pidx] ;
                dataList[pidx] = p;
            }

            // BattleInfo is copied into a local, changed and written back through the property, so
            // the changes reach NetworkDataManager whether Data is a class or a struct.
            Data battleInfo = Services.Get<NetworkDataManager>().BattleInfo;
            battleInfo.players = dataList.ToArray();
            battleInfo.countdownTimeInSec = Services.Get<MainGameDataManager>().CountdownTimeInSec;
            Services.Get<NetworkDataManager>().BattleInfo = battleInfo;

            StateManager.ChangeState(new ELNONEX.StateManagement.PreloadMainGameState(StateManager));
        }
        else {
            StateManager.ChangeState(new PreloadLobbyState(StateManager));
        }
        SoundManager.Instance.PlayRandomBgm(true, 0.5f, 1.0f, false);
        return null;
    }

    void UpdateCameraCanvas() {
        GameObject cameraCanvasObject = GameObject.Find("CameraCanvas");
        cameraCanvasObject.GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
    }

    void ResetGameData() {
        Services.Get<CareerModeService>().ResetCareerData();
    }

    /// <summary>
    /// Linear scan that returns the first stadium whose displayName is exactly "FTUE"; returns null
    /// when stadium data or its array is missing or nothing matches.
    /// </summary>
    StadiumResData GetFtueStadiumResData() {
        StadiumResDataRoot stadiumResDataRoot = Services.Get<StadiumDataService>().stadiumData;

        StadiumResData ret = null;
        if (stadiumResDataRoot != null && stadiumResDataRoot.stadiums != null) {
            for (int i = 0; i < stadiumResDataRoot.stadiums.Length; ++i) {
                if (stadiumResDataRoot.stadiums[i].displayName == "FTUE") {
                    ret = stadiumResDataRoot.stadiums[i];
                    break;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Pushes the chosen stadium into three services, by id and by object; the caller must pass a
    /// non-null value because id is read directly.
    /// </summary>
    void SetStadiumResData(StadiumResData stadiumResData) {
        Services.Get<StadiumDataService>().SelectStadium(stadiumResData.id);
        Services.Get<MainGameDataManager>().SetStadiumResData(stadiumResData);
        Services.Get<DebugDataManager>().SetStadiumResData(stadiumResData);
    }

    /// <summary>
    /// Clears data, UI, HTTP, realtime, ping, resources, preloading vehicles and timers, then
    /// installs a new InitLoadingState whose constructor reruns the network check and Setup. RTA
    /// and Ping are checked with Has first because they may not be registered.
    /// </summary>
    private GameEventResult OnEngineRestart(object eventData) {
        Services.Get<EventManager>().SendEvent(EGameEvents.Engine_ClearData, null, false);
        PopupManager.Instance.DestroyAllBasePage();
        PopupManager.Instance.DestroyAllPopups();
        PopupManager.Instance.DestroyAllWindows();
        Services.Get<HttpRequestManager>().Reset();
        if (Services.Has<RTAService>()) {
            Services.Get<RTAService>().Disconnect(true);
        }
        if (Services.Has<PingService>()) {
            Services.Get<PingService>().StopRepeatedPing();
        }
        MainUiManager.Instance.ClearPreloadUI();
        Services.Get<ResourceManager>().ClearLoading();
        Services.Get<ResourceManager>().Clear();
        Services.Get<GameVehicleManager>().StopPreloadCars();
        Services.Get<TimerManager>().RemoveAll();
        // Restart Game
        StateManager.ChangeState(new InitLoadingState(StateManager));
        return null;
    }



    /// <summary>
    /// Moves the task manager into the state created in Setup.
    /// </summary>
    public override void Init() {
        TaskManager.ChangeState(STATE_INIT_LOADING);
    }
}
