/*
 * Runs one match on the dedicated server, from client loading to session termination. The
 * constructor builds four task-manager states (init, begin, main, game over) and adds physics,
 * ball, server and status tasks. It stops early if the physics world fails to load, leaving
 * IsLoaded false. Two per-player readiness maps gate the start: when every client reports its main
 * game created, a loading-transition timeout starts and the step becomes Preparing. When every
 * client finishes the transition, the step becomes CountDownToStart. Timeouts force the flow
 * forward anyway. Step and game events then drive the task state to begin, main and game over.
 * End-of-match results are sent first, and the session is terminated only after HTTP requests
 * drain.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using GameEventResult = ELNONEX.Event.EventResult;
using EventListener = ELNONEX.Event.EventListener;

using Mathf = UnityEngine.Mathf;
using ELNONEX.Tasks;
using ELNONEX.Networking.Server;
using static ELNONEX.RB.Enums;
using ELNONEX.Utils;
using ELNONEX.Event;
using System;
using ri.Networking.Server;
using ri.MainGame;

namespace ELNONEX.StateManagement
{
    public class DedicatedServerGameState : GameState
    {
        /// <summary>
        /// Task-manager state ids; a task meant for several of them gets the ids combined with |,
        /// as the node server task does with begin and main.
        /// </summary>
        long TASK_INIT;
        long TASK_BEGIN;
        long TASK_MAIN;
        long TASK_GAME_OVER;

        /// <summary>
        /// Delays handed to TimerManager.Schedule for the wait on client main-game creation and the
        /// wait on client loading transitions.
        /// </summary>
        int CLIENT_MAIN_GAME_CREATED_TIMEOUT = 60;
        int CLIENT_LOADING_TRANSITION_TIMEOUT = 15;
        Timer m_nextRoundTimer;
        IGameFlowManager m_flowMgr;

        private bool m_loaded;

        private Timer m_clientGameReadyTimer;
        private Timer m_clientLoadingTransitionTimer;

        /// <summary>
        /// apiUserId to play duration: filled with 0 in Init, then set to the flow manager's
        /// elapsed time in OnPreGameOver and sent by EndMatch.
        /// </summary>
        private Dictionary<long, int> m_userPlayDurations = new Dictionary<long, int>();
        /// <summary>
        /// Keyed by playerId and false until that client reports the stage done;
        /// OnPlayerDisconnected also sets true so a departed player does not hold up the others.
        /// </summary>
        private Dictionary<byte, bool> m_userMainGameCreated = new Dictionary<byte, bool>();
        private Dictionary<byte, bool> m_userLoadingTransitionFinished = new Dictionary<byte, bool>();

        DedicatedServer m_dedicatedServer;
        BoostNodeServerTask m_nodeServerTask;

        /// <summary>
        /// For each team, the position indices not yet handed out; refilled by InitTeamPos and
        /// drained by GetTeamPosIdx.
        /// </summary>
        private Dictionary<int, List<int>> m_teamPos = new Dictionary<int, List<int>>();
        /// <summary>
        /// Last step seen in OnGameStepChanged; resent to any client whose playerId is not part of
        /// this match.
        /// </summary>
        private GameStep m_gameStep = GameStep.Init;
        public DedicatedServerGameState(StateManager stateMgr)
            : base(stateMgr)
        {
            InitEvent();
            m_dedicatedServer = Services.Get<DedicatedServer>();

            TASK_INIT = TaskManager.CreateState();
            TASK_BEGIN = TaskManager.CreateState();
            TASK_MAIN = TaskManager.CreateState();
            TASK_GAME_OVER = TaskManager.CreateState();

            BulletPhysWorldMainTask physWorldTask = new BulletPhysWorldMainTask();
            TaskManager.AddTask(physWorldTask, TaskManager.AllStates());

            // On a failed physics load the constructor ends here: no further tasks, no flow
            // manager, no readiness timer, and m_loaded stays false for IsLoaded callers.
            if (!physWorldTask.Loaded())
            {
                return;
            }

            TaskManager.AddTask(new BulletGameBallTask(), TaskManager.AllStates());
            TaskManager.AddTask(new DedicatedServerTask(), TaskManager.AllStates());

            m_nodeServerTask = new BoostNodeServerTask();
            // Runs only in the begin and main states; OnGetNodeTask hands this same instance to
            // whoever asks.
            TaskManager.AddTask(m_nodeServerTask, TASK_BEGIN | TASK_MAIN);

            TaskManager.AddTask(new MainGameBeginingTask(), TASK_BEGIN);

            RiDebug.LogFormat("game mode = {0}", Services.Get<NetworkDataManager>().GameMode);
            // The flow manager is chosen by the current game mode and is ticked from Update.
            m_flowMgr = Services.Get<MainGameDataManager>().GetGameFlowManager(Services.Get<NetworkDataManager>().GameMode);

            TaskManager.AddTask(new StatusMessageServerTask(), TaskManager.AllStates());

            if (m_dedicatedServer.ServerSetting.DebugMode)
            {
                TaskManager.AddTask(new PvpServerDebugTask(), TaskManager.AllStates());
            }

            // Every connected player starts as not created and not transitioned; the two client
            // events and disconnects flip them to true.
            m_userMainGameCreated.Clear();
            m_userLoadingTransitionFinished.Clear();
            IList<ClientInfo> players = m_dedicatedServer.GetConnectedPlayers();
            for (int i=0;i<players.Count;++i)
            {
                m_userMainGameCreated[players[i].playerId] = false;
                m_userLoadingTransitionFinished[players[i].playerId] = false;
            }

            // If any client has not reported creation when this fires,
            // OnClientMainGameCreatedTimeout kicks it and pushes the flow forward.
            m_clientGameReadyTimer = Services.Get<TimerManager>().Schedule(CLIENT_MAIN_GAME_CREATED_TIMEOUT, OnClientMainGameCreatedTimeout, null, false);

            TaskManager.ChangeState(TASK_INIT);
            m_loaded = true;
        }

        public bool IsLoaded()
        {
            return m_loaded;
        }

        private void InitEvent()
        {
            ListenForEvent(EGameEvents.MainGame_CountDownOver   , OnGameBeginOver   ,99);
            ListenForEvent(EGameEvents.MainGame_PreGameOver     , OnPreGameOver     ,100);
            ListenForEvent(EGameEvents.MainGame_GameOver, OnGameOver, 0);
            ListenForEvent(EGameEvents.MainGame_GameStepChanged, OnGameStepChanged, 100);

            ListenForEvent(EGameEvents.Network_PlayerDisconnected, OnPlayerDisconnected, 0);

            ListenForEvent(EGameEvents.NetworkServer_ClientMainGameCreated, OnClientMainGameCreated, 0);
            ListenForEvent(EGameEvents.NetworkServer_ClientLoadingTransitionFinish, OnClientLoadingTransitionFinish, 0);

            ListenForEvent(EGameEvents.MainGame_ServerChangeGameStep, ChangeGameStep, 0);
            ListenForEvent(EGameEvents.NetworkServer_GetNodeTask, OnGetNodeTask, 0);
        }

        /// <summary>
        /// Runs after the constructor; every client connected at this point gets a 0 duration, so
        /// OnPreGameOver only updates users known at match start.
        /// </summary>
        public override void Init() {
            Services.Get<MainGameDataManager>().ResetData();
            m_userPlayDurations = new Dictionary<long, int>();
            IList<ClientInfo> clientInfoList = m_dedicatedServer.GetConnectedPlayers();
            for (int i = 0; i < clientInfoList.Count; i++)
            {
                m_userPlayDurations[clientInfoList[i].apiUserId] = 0;
            }
            // The server's match is built: its clients are sent the battle start.
            Services.Get<EventManager>().SendEvent(EGameEvents.NetworkServer_ServerMainGameCreated, null, false);
        }

        /// <summary>
        /// The flow manager ticks every frame, even after game over; the empty-server check is
        /// skipped once TASK_GAME_OVER is reached, so PreGameOver is not raised again each frame.
        /// </summary>
        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            if (m_flowMgr != null)
            {
                m_flowMgr.Update(deltaTime);
            }
            if (TaskManager.CurrentState == TASK_GAME_OVER)
            {
                return;
            }
            CheckPlayerDisconnectForGameOver();
        }

        /// <summary>
        /// Removes any of the three timers still pending, so none of them fires into a destroyed
        /// state.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            m_flowMgr.Destroy();
            TimerManager mgrTimer = Services.Get<TimerManager>();
            if (m_nextRoundTimer != null)
            {
                mgrTimer.Remove(m_nextRoundTimer);
                m_nextRoundTimer = null;
            }
            if (m_clientGameReadyTimer != null)
            {
                mgrTimer.Remove(m_clientGameReadyTimer);
                m_clientGameReadyTimer = null;
            }
            if (m_clientLoadingTransitionTimer != null)
            {
                mgrTimer.Remove(m_clientLoadingTransitionTimer);
                m_clientLoadingTransitionTimer = null;
            }
            Services.Reset<AccoladeManager>();
            Services.Get<ResourceManager>().Clear();
        }

        /// <summary>
        /// Entering TASK_BEGIN also raises MainGame_GameStart and drops the next-round timer; any
        /// other target state is switched without side effects.
        /// </summary>
        private void ChangeTaskState(long newTaskState)
        {
            if(newTaskState == TASK_BEGIN)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_GameStart, null, false);
                if (m_nextRoundTimer != null)
                {
                    Services.Get<TimerManager>().Remove(m_nextRoundTimer);
                    m_nextRoundTimer = null;
                }
            }
            TaskManager.ChangeState(newTaskState);
        }

        /// <summary>
        /// Raised when the countdown ends: announces MainGame_Start and moves from the begin tasks
        /// to the main tasks.
        /// </summary>
        private GameEventResult OnGameBeginOver(object data)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_Start, null, false);
            ChangeTaskState(TASK_MAIN);
            return null;
        }


        /// <summary>
        /// Fires when creation reports are still missing: laggards are kicked and handed to AI,
        /// then the flow is forced on as in ProcessPlayerTimeoutOnInit.
        /// </summary>
        void OnClientMainGameCreatedTimeout(Timer data)
        {
            if(this == null)
            {
                return;
            }
            KickCreateTimeoutPlayer();
            ProcessPlayerTimeoutOnInit();
            m_clientGameReadyTimer = null;
        }

        /// <summary>
        /// Every player still false in m_userMainGameCreated is kicked through the net layer and
        /// its vehicle is put under AI control in WorldSimulator.
        /// </summary>
        void KickCreateTimeoutPlayer()
        {
            foreach (var kvp in m_userMainGameCreated)
            {
                if (!kvp.Value)
                {
                    m_dedicatedServer.NetLayerObj.KickPlayer(kvp.Key, true);
                    Services.Get<WorldSimulator>().ControlByAI(kvp.Key);
                }
            }
        }

        /// <summary>
        /// Fires when not every client finished its loading transition in time; the flow is forced
        /// to countdown without kicking anyone.
        /// </summary>
        void OnClientLoadingTransitionTimeout(Timer data)
        {
            if (this == null)
            {
                return;
            }

            ProcessPlayerTimeoutOnInit();
            m_clientLoadingTransitionTimer = null;
        }

        /// <summary>
        /// Forces the flow forward from where it waits. From Init it places vehicles, then steps
        /// through Preparing to CountDownToStart; from Preparing it goes straight to countdown. Any
        /// later step returns false and leaves the flow unchanged.
        /// </summary>
        bool ProcessPlayerTimeoutOnInit()
        {
            switch (m_flowMgr.GetCurrentStep())
            {
                case GameStep.Init:
                    InitVechilePos();
                    m_flowMgr.SetCurStep( GameStep.Preparing);
                    m_flowMgr.SetCurStep( GameStep.CountDownToStart);
                    return true;
                case GameStep.Preparing:
                    m_flowMgr.SetCurStep(GameStep.CountDownToStart);
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A second PreGameOver after game over is only logged. Otherwise every known client gets
        /// the same duration, e.g. TimePassed 300 sets 300 for each; clients with no entry from
        /// Init, or null entries, are skipped.
        /// </summary>
        private GameEventResult OnPreGameOver(object eventData)
        {
            if (TaskManager.CurrentState == TASK_GAME_OVER)
            {
                RiDebug.LogWarning("Game is over, can not over again");
                return null;
            }
            IList<ClientInfo> clients = m_dedicatedServer.GetConnectedPlayers();
            int playDuration = 0;
            if (m_flowMgr != null)
            {
                playDuration = m_flowMgr.TimePassed();
            }

            // DisconnectGame calls OnGameOver after this delay even if no MainGame_GameOver event
            // arrives; OnGameOver returns early once status is Shutdown, so the later of the two
            // calls does nothing.
            Services.Get<TimerManager>().Schedule(5f, DisconnectGame, null, false);

            for (int i = 0; i < clients.Count; i++)
            {
                ClientInfo c = clients[i];
                if (c == null)
                {
                    continue;
                }
                if (!m_userPlayDurations.ContainsKey(c.apiUserId))
                {
                    continue;
                }
                m_userPlayDurations[c.apiUserId] = playDuration;
            }

            // Switching to TASK_GAME_OVER before sending results makes later PreGameOver events
            // hit the guard above and stops Update's empty-server check.
            ChangeTaskState(TASK_GAME_OVER);
            SendMatchResults();
            return null;
        }
        
        private GameEventResult OnClientLoadingTransitionFinish(object eventData)
        {
            // eventData must be a boxed byte player id; any other type throws on the unboxing
            // cast.
            byte playerId = (byte)eventData;
            if (!m_userLoadingTransitionFinished.ContainsKey(playerId))
            {
                RiDebug.LogWarning(string.Format("no playerId = {0} in this match!!", playerId));
                m_dedicatedServer.NetLayerObj.SendGameStepChangedToSpecificClient(m_gameStep, playerId);
                return null;
            }
            m_userLoadingTransitionFinished[playerId] = true;
            // Countdown is set only when every entry is true; players marked true by a disconnect
            // count as finished.
            foreach (var kvp in m_userLoadingTransitionFinished)
            {
                if (!kvp.Value)
                {
                    return null;
                }
            }

            if (m_clientLoadingTransitionTimer != null) {
                Services.Get<TimerManager>().Remove(m_clientLoadingTransitionTimer);
                m_clientLoadingTransitionTimer = null;
            }
            
            m_flowMgr.SetCurStep(GameStep.CountDownToStart);
            return null;
        }

        private GameEventResult OnClientMainGameCreated(object eventData)
        {
            byte playerId = (byte)eventData;
            if (!m_userMainGameCreated.ContainsKey(playerId))
            {
                RiDebug.LogWarning(string.Format("no playerId = {0} in this match!!", playerId));
                m_dedicatedServer.NetLayerObj.SendGameStepChangedToSpecificClient(m_gameStep, playerId);
                return null;
            }
            m_userMainGameCreated[playerId] = true;
            // Only the report that completes the set goes past this point: it cancels the creation
            // timeout, starts the loading-transition timeout and sets Preparing.
            if (!IsAllPlayerCreatedReady())
            {
                return null;
            }
            if (m_clientGameReadyTimer != null)
            {
                Services.Get<TimerManager>().Remove(m_clientGameReadyTimer);
                m_clientGameReadyTimer = null;
            }
            m_clientLoadingTransitionTimer = Services.Get<TimerManager>().Schedule(CLIENT_LOADING_TRANSITION_TIMEOUT, OnClientLoadingTransitionTimeout, null, false);

            m_flowMgr.SetCurStep(GameStep.Preparing);
            return null;
        }

        /// <summary>
        /// Places the match: draws position indices, sets the ball's start point and a random
        /// upward force, writes each vehicle's start position and rotation, then sends all
        /// locations to clients and raises VehicleReady.
        /// </summary>
        void InitVechilePos()
        {
            NetworkDataManager networkData = Services.Get<NetworkDataManager>();
            int numVehicle = 0;
            if (Services.Get<WorldSimulator>() != null && Services.Get<GameVehicleManager>() != null)
            {
                numVehicle = Services.Get<GameVehicleManager>().GetNumGameVehicles();
            }

            BulletVehicle temp;
            List<BulletVehicle> vehicleList = new List<global::BulletVehicle>();
            InitTeamPos();
            int[] blueTeamPosIdx = new int[Mathf.CeilToInt(numVehicle/2f)];
            // Fills every slot, e.g. 5 vehicles gives an array of 3 with slots 0 to 2 filled; the
            // same index list is shared by both teams, so Red and Blue vehicles with the same
            // count get the same position index.
            for (int i = 0; i < blueTeamPosIdx.Length; i++)
            {
                blueTeamPosIdx[i] = GetTeamPosIdx((int)TeamType.Red);
            }
            Vector3 start = new Vector3(0, 0.5f, 0);
            // Upward force drawn between startForceMin and startForceMax from the ball physics
            // settings; the same start and force are sent to clients below.
            float force = UnityEngine.Random.Range(networkData.GetBallPhysic().startForceMin, networkData.GetBallPhysic().startForceMax);
            Vector3 startForce = new Vector3(0, force, 0);
            if (Services.Get<MainGameDataManager>().Ball != null)
            {
                Services.Get<MainGameDataManager>().Ball.StartPos = start;
                Services.Get<MainGameDataManager>().Ball.StartForce = startForce;
            }

            int a_count = 0;
            int b_count = 0;
            // Vehicles are fetched by index up to the count read above; a null entry is skipped
            // and gets no start data.
            for (int i = 0; i < numVehicle; i++)
            {
                temp = Services.Get<GameVehicleManager>().GetBulletVehicleByIdx(i);
                if (temp != null)
                {
                    int posIdx = 0;
                    // Red and Blue keep separate counters into the same index array; a vehicle of
                    // any other team keeps posIdx 0.
                    if (temp.TeamType == ri.MainGame.TeamType.Red)
                    {
                        posIdx = blueTeamPosIdx[a_count];
                        a_count++;
                    }                    
                    if (temp.TeamType == ri.MainGame.TeamType.Blue)
                    {
                        posIdx = blueTeamPosIdx[b_count];
                        b_count++;
                    }
                    Vector3 pos = Services.Get<MainGameDataManager>().GetTeamPos(temp.TeamType, posIdx);
                    // Height is pinned to 0.04 whatever GetTeamPos returns.
                    pos.y = 0.04f;
                    temp.VehicleData.startPos = pos;			// save the original position to be restored if player reconnected
                    temp.VehicleData.startRotate = GetInitRotate(temp.TeamType);
                    vehicleList.Add(temp);
                    temp.BashInVehicle = null;
                }
            }
            m_dedicatedServer.NetLayerObj.SendInitialLocations(vehicleList, start, startForce );
            Services.Get<EventManager>().SendEvent(EGameEvents.VehicleReady, null, false);
        }

        /// <summary>
        /// Red faces along the zero rotation; every other team is turned 180 degrees about Y.
        /// </summary>
        Quaternion GetInitRotate(TeamType team)
        {
            if (team == TeamType.Red)
            {
                return Quaternion.Euler(Vector3.zero);
            }
            else
            {
                return Quaternion.Euler(new Vector3(0, 180, 0));
            }
        }
                
        /// <summary>
        /// Each team from 0 up to TeamType.Num gets the full list 0 to TEAM_POS_NUM minus 1, e.g.
        /// TEAM_POS_NUM 3 gives [0, 1, 2] per team.
        /// </summary>
        void InitTeamPos()
        {
            m_teamPos.Clear();
            NetworkDataManager networkData = Services.Get<NetworkDataManager>();
            for (int i = 0; i < (int)TeamType.Num; i++)
            {
                m_teamPos[i] = new List<int>();
                for (int j = 0; j < networkData.TEAM_POS_NUM; j++)
                {
                    m_teamPos[i].Add(j);
                }
            }
        }

        /// <summary>
        /// Takes a random entry from the team's free list and removes it, so an index is not handed
        /// out twice until InitTeamPos refills; an unknown team or empty list logs an error and
        /// returns -1.
        /// </summary>
        int GetTeamPosIdx(int teamType)
        {
            if (!m_teamPos.ContainsKey(teamType))
            {
                RiDebug.LogError(string.Format("no this teamType = {0} can get", teamType));
                return -1;
            }
            if (m_teamPos[teamType].Count == 0)
            {
                RiDebug.LogError(string.Format("teamType = {0} pos is empty!", teamType));
                return -1;
            }
            int idx = UnityEngine.Random.Range(0, m_teamPos[teamType].Count - 1);
            int posIdx = m_teamPos[teamType][idx];
            m_teamPos[teamType].RemoveAt(idx);
            return posIdx;
        }

        /// <summary>
        /// Ignored once the server is shutting down. The leaver is marked done on both readiness
        /// maps; if no clients remain, PreGameOver is raised. Otherwise, when one side has no
        /// players and every remaining client has been created, the flow is pushed on from Init or
        /// Preparing.
        /// </summary>
        private GameEventResult OnPlayerDisconnected(object eventData)
        {
            if (global::ri.Networking.Server.ServerStatus.CurrentStatus == global::ri.Networking.Server.ServerStatus.Status.Shutdown)
            {
                return null;
            }

            GameEventTypes.EventPlayerDisconnectData d = (GameEventTypes.EventPlayerDisconnectData)eventData;
            // The indexer adds the key when the player was never registered in this match.
            m_userMainGameCreated[d.playerId] = true;
            m_userLoadingTransitionFinished[d.playerId] = true;

            bool isGameOver = CheckPlayerDisconnectForGameOver();
            if (isGameOver)
            {
                return null;
            }
            if (IsNoPlayerInOneTeam() && IsAllPlayerCreatedReady())
            {
                if(ProcessPlayerTimeoutOnInit())
                {
                    return null;
                }
            }
            return null;
        }


        /// <summary>
        /// Raises PreGameOver on every call made while the client count is zero; the return value
        /// tells the caller to stop.
        /// </summary>
        private bool CheckPlayerDisconnectForGameOver()
        {
            if (m_dedicatedServer.ClientCount() == 0)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_PreGameOver, null, false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any team other than Blue is counted as Red, e.g. 2 Blue clients and none else gives
        /// true.
        /// </summary>
        private bool IsNoPlayerInOneTeam()
        {
            int numBlueTeam = 0;
            int numRedTeam = 0;
            IList<ClientInfo> clientInfos = m_dedicatedServer.GetConnectedPlayers();
            for (int i = 0; i < clientInfos.Count; i++)
            {
                ClientInfo c = clientInfos[i];
                if (c.teamType == ri.MainGame.TeamType.Blue)
                {
                    numBlueTeam++;
                }
                else
                {
                    numRedTeam++;
                }
            }
            return numBlueTeam == 0 || numRedTeam == 0;
        }

        /// <summary>
        /// Also true when the map is empty.
        /// </summary>
        private bool IsAllPlayerCreatedReady()
        {
            foreach (var kvp in m_userMainGameCreated)
            {
                if (!kvp.Value)
                {
                    return false;
                }
            }
            return true;
        }

        // If we get here then someone already signaled PreGameOver.
        private void DisconnectGame(Timer timer)
        {
            if(this != null)
            {
                OnGameOver(null);
            }
        }

        /// <summary>
        /// Sets IsGameOver and flips the server status to Shutdown, which turns later OnGameOver
        /// and OnPlayerDisconnected calls into no-ops.
        /// </summary>
        private GameEventResult OnGameOver(object data)
        {
            if (global::ri.Networking.Server.ServerStatus.CurrentStatus == global::ri.Networking.Server.ServerStatus.Status.Shutdown)
            {
                return null;
            }

            RiDebug.LogWarning("On Game Over. Change to Shutdown State");
            Services.Get<MainGameDataManager>().IsGameOver = true;

            // Cannot terminate yet. Terminate will disconnect all clients, and clients cannot get end-match screen without getting the end-match data from server.
            // We need to change to a state where we do no simulation.
            global::ri.Networking.Server.ServerStatus.ChangeStatus(ri.Networking.Server.ServerStatus.Status.Shutdown);
            Services.Get<TimerManager>().Schedule(0.5f, CheckWebRequestsDone, null, false);
            return null;
        }

        /// <summary>
        /// While HttpRequestManager still has requests in flight, such as the EndMatch results, the
        /// same timer is reset and re-added so the check runs again; once none remain the game
        /// session is terminated.
        /// </summary>
        private void CheckWebRequestsDone(Timer timer)
        {
            if (Services.Get<HTTPRequests.HttpRequestManager>().IsProcessingRequests())
            {
                timer.Reset();
                Services.Get<TimerManager>().Add(timer);
                return;
            }

            ServerStartup.Instance.TerminateGameSession(true);
        }

        /// <summary>
        /// Null data is ignored. CountDownToStart enters the begin tasks and restores timeScale to
        /// 1, Preparing places the vehicles, and any other step is only recorded.
        /// </summary>
        private GameEventResult OnGameStepChanged(object eventData)
        {
            if (eventData == null)
            {
                return null;
            }
            m_gameStep = (GameStep)eventData;
            switch (m_gameStep)
            {
                case GameStep.CountDownToStart:
                    ChangeTaskState(TASK_BEGIN);

                    if (Time.timeScale != 1)
                    {
                        Time.timeScale = 1;
                    }
                    break;
                case GameStep.Preparing:
                    InitVechilePos();
                    break;
            }
            return null;
        }

        /// <summary>
        /// Sends every user's duration, the total elapsed time and the custom match event id;
        /// skipped when there is no flow manager.
        /// </summary>
        private void SendMatchResults()
        {
            if (m_flowMgr == null)
            {
                return;
            }
            HTTPRequests.EndMatch.Send(m_userPlayDurations, m_flowMgr.TimePassed(), Services.Get<NetworkDataManager>().CustomMatch.eventId);
        }

        /// <summary>
        /// data must be a boxed GameStep; without a flow manager the request is dropped.
        /// </summary>
        private GameEventResult ChangeGameStep(object data)
        {
            GameStep step = (GameStep)data;
            if (m_flowMgr != null)
            {
                m_flowMgr.SetCurStep(step);
            }
            return null;
        }

        /// <summary>
        /// Returns the node server task as the event's result; it is null when the constructor
        /// stopped after a failed physics load.
        /// </summary>
        private GameEventResult OnGetNodeTask(object data)
        {
            return new GameEventResult(true, m_nodeServerTask);
        }
    }
}
