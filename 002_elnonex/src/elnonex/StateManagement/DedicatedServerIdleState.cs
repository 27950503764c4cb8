/*
 * Keeps the dedicated server waiting for a match. The constructor destroys and replaces any
 * previous DedicatedServer and MainGameDataManager, initialises the server on the GameLift port
 * and runs ServerInitLoadingTask. On StartupInitFinished it switches to the idle server task and
 * marks the status Ready. If every client drops after at least one joined, the state replaces
 * itself with a fresh one. ConnectAsServerSuccess resets match services and moves to
 * PreloadMainGameState.
 */
using UnityEngine;

using GameEventResult = ELNONEX.Event.EventResult;
using EventListener = ELNONEX.Event.EventListener;

using Mathf = UnityEngine.Mathf;
using ELNONEX.Utils;
using ELNONEX.Tasks;
using ELNONEX.Networking.Server;
using ri.Networking.Server;

namespace ELNONEX.StateManagement {
    public class DedicatedServerIdleState : GameState {
        long INIT_LOADING;
        long IDLE_STATE;

        /// <summary>
        /// Set on the first client connection; before that an empty server is normal and causes no
        /// rebuild.
        /// </summary>
        bool m_gotAClient = false;

        public DedicatedServerIdleState(StateManager stateMgr) : base(stateMgr) {
            // The old server is destroyed before its service slot is reset, so each idle state
            // works on a newly built server.
            if (Services.Has<DedicatedServer>()) {
                Services.Get<DedicatedServer>().Destroy();
                Services.Reset<DedicatedServer>();
            }
            if (Services.Has<MainGameDataManager>()) {
                Services.Reset<MainGameDataManager>();
            }
            Services.Set<MainGameDataManager>(new MainGameDataManager());

            DedicatedServer dedicatedServer = Services.Set<DedicatedServer>(new DedicatedServer());

            RiDebug.Log("Server linten port : " + ServerStartup.GameLiftPort);
            dedicatedServer.Init(
                ServerStartup.GameLiftPort, "fakeConnectionKey");
            ListenForEvent(EGameEvents.NetworkServer_ClientConnect, OnClientConnected, 0);
            ListenForEvent(EGameEvents.Network_ConnectAsServerSuccess, OnStartBattle, 0);
            ListenForEvent(EGameEvents.StartupInitFinished, OnInitFinished, 0);

            INIT_LOADING = TaskManager.CreateState();
            IDLE_STATE = TaskManager.CreateState();


            // Each task runs only in its own state: loading first, then the server task once
            // OnInitFinished switches to IDLE_STATE.
            TaskManager.AddTask(new ServerInitLoadingTask(), INIT_LOADING);
            TaskManager.AddTask(new DedicatedServerTask(), IDLE_STATE);

            TaskManager.ChangeState(INIT_LOADING);
        }


        public override void Init() {
        }


        public override void Update(float deltaTime) {
            base.Update(deltaTime);

            // After a client has joined, an empty server rebuilds the whole idle state, services
            // included, through the constructor above.
            if (m_gotAClient && Services.Get<DedicatedServer>().ClientCount() == 0) {
                StateManager.ChangeState(new DedicatedServerIdleState(StateManager));
            }
        }

        GameEventResult OnClientConnected(object data) {
            m_gotAClient = true;
            return null;
        }

        GameEventResult OnInitFinished(object data) {
            TaskManager.ChangeState(IDLE_STATE);
            RiDebug.Log("Server is waiting for clients");

            global::ri.Networking.Server.ServerStatus.ChangeStatus(ri.Networking.Server.ServerStatus.Status.Ready);

            return null;
        }

        GameEventResult OnStartBattle(object data) {
            InitVariables();
            StateManager.ChangeState(new PreloadMainGameState(StateManager));
            return null;
        }

        /// <summary>
        /// A new AccoladeManager is set for the match. The match setting takes AI level, arena and
        /// skybox from MainGameDataManager, falling back to the Arena2 bundle when no arena name is
        /// set. WorldSimulator and the vehicle list are then cleared before preloading.
        /// </summary>
        void InitVariables() {
            if (Services.Has<AccoladeManager>()) {
                Services.Reset<AccoladeManager>();
            }

            Services.Set<AccoladeManager>(new AccoladeManager());

            StadiumResData cachedResData = new StadiumResData();
            cachedResData.aiLevel = Services.Get<MainGameDataManager>().AiLevel;
            cachedResData.arenaName = Services.Get<MainGameDataManager>().ArenaName;
            cachedResData.skybox = Services.Get<MainGameDataManager>().SkyboxName;

            if (string.IsNullOrEmpty(cachedResData.arenaName)) {
                cachedResData.arenaName = "Assets/Bundles/Arena/Arena2";
                cachedResData.arenaShortName = "arena2";
            }

            Services.Get<MainGameDataManager>().m_MatchSetting = cachedResData;
            Services.Get<MainGameDataManager>().StadiumId = Services.Get<DedicatedServer>().SelectedStadium;

            Services.Reset<WorldSimulator>();
            Services.Get<GameVehicleManager>().Clear();

        }
    }
}
