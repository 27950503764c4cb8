/*
 * Boots the dedicated game server and ties it to the GameLift process lifecycle. Start registers
 * the game services, hooks the asset bundle finish callback, starts the catalog download and
 * brings up GameLift. Once bundles finish, a StateManager starts in DedicatedServerIdleState and
 * Update drives it. Each Unity tick is also rebroadcast as a server event. GameLift runs InitSDK,
 * then ProcessReady with callbacks. A started session is activated and a 180-second check is
 * scheduled. TerminateGameSession then either ends the process or readies it for another session.
 */
using UnityEngine;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;
using ri.Data;
using ELNONEX.Event;
using ELNONEX.StateManagement;
using System.Collections.Generic;
using ELNONEX.Networking.Server;
using ri.Networking.Server;
using ri.MainGame;
using ri;
using System;
using Aws.GameLift;
using Aws.GameLift.Server;
using Aws.GameLift.Server.Model;


namespace ELNONEX
{
	public class ServerStartup : MonoBehaviour
	{
        private StateManager m_stateMgr;
        private float m_deltaTime;
        /// <summary>
        /// Set in Start, so the last ServerStartup to start is the one stored here.
        /// </summary>
        public static ServerStartup Instance = null;        
        private EventManager m_eventMgr;        
        private const float PUSH_GAMELIFT_LOG_TIME = 5f;
        public static bool enableLogging = false;
        public static List<string> m_logs = new List<string>();
        private bool GameLiftRequestedTermination = false;
        /// <summary>
        /// Port reported to GameLift; ServerPortBench.ProcessReady replaces this default with the
        /// port it bound.
        /// </summary>
        static int m_gameLiftPort = 6966;

        public static int GameLiftPort { get { return m_gameLiftPort; } set { m_gameLiftPort = value; } }
        void Start()
		{
            RiDebug.LogWarning("ServerStartup");
            RiDebug.LogErrorFormat("[PVP server] version number: {0}", 60);
            // Deletes status marker files left by an earlier run before any new status is written.
            ServerStatus.Clear();
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			Application.runInBackground = true;
			Application.targetFrameRate = 60;
			Instance = this;            

            // Subscribed before DownloadCatalog, so a finish raised during the download call is
            // not missed.
            BuildScenes.Instance.OnAssetsBundleFinishCb += this.HandleOnAssetsBundleFinish;
            
            Services.Set <CameraService> (new CameraService()); 
            Services.Set<EventManager> (new EventManager());           

			Services.Set<IAPManager> (new IAPManager());
			Services.Set<PlayerManager> (new PlayerManager());
			Services.Set<ResourceManager> (new ResourceManager());
            Services.Set<StadiumDataService>(new StadiumDataService());
            Services.Set<HttpRequestManager> (new HttpRequestManager());
            Services.Set<TimerManager> (new TimerManager());
            Services.Set<MatchVariablesDataObject> (new MatchVariablesDataObject());  
            Services.Set<NetworkDataManager>(new NetworkDataManager());
            Services.Set<DebugDataManager>(new DebugDataManager()).LoadData();
            Services.Set<ELNONEX.AI.Parser.BehaviorParser>(new ELNONEX.AI.Parser.BehaviorParser());
            Services.Set<ELNONEX.RB.Data.CarResSettings>(new ELNONEX.RB.Data.CarResSettings());
            Services.Set<DoorManager>(new DoorManager());
            Services.Set<MainGameDataManager>(new MainGameDataManager());
            Services.Set<BoostTrailService>(new BoostTrailService());
            Services.Set<FlipTrailService>(new FlipTrailService());
            Services.Set<ELNONEX.RB.Data.CareerModeService>(new ELNONEX.RB.Data.CareerModeService());
            Services.Set<ELNONEX.RB.Data.RateMeService>(new ELNONEX.RB.Data.RateMeService());
            Services.Set<GarageService>(new GarageService());
            Services.Set<AchievementService>(new AchievementService());
            Services.Set<ELNONEX.RB.Data.SlotSettingService>(new ELNONEX.RB.Data.SlotSettingService());
            Services.Set<InviteRewardService>(new InviteRewardService());
            Services.Set<CubemapService>(new CubemapService());
            Services.Set<TournamentService>(new TournamentService());
            Services.Set<GameVehicleManager>(new GameVehicleManager());            
            Services.Set<ELNONEX.Service.CountlyService>(new ELNONEX.Service.CountlyService());
            Services.Set<MiniGameService>(new MiniGameService());
            Services.Set<SkillCardService>(new SkillCardService());
            Services.Set<ELNONEX.Chest.ChestService>(new ELNONEX.Chest.ChestService());            
            Services.Set<DailyDealService>(new DailyDealService());    
            // The match preload and the cars read the quality setting on the server too.
            Services.Set<ELNONEX.Service.QualityService>(new ELNONEX.Service.QualityService());
            BuildScenes.Instance.DownloadCatalog();
            

            // Update, FixedUpdate and LateUpdate use this without a null check, which holds
            // because Unity runs Start before any of them.
            m_eventMgr = Services.Get<EventManager> ();

            // Runs after TimerManager and EventManager are registered, since the GameLift
            // callbacks use both.
            StartGameLift();
        }

        private void HandleOnAssetsBundleFinish()
        {
            // The state machine is created only here, so until bundles finish Update skips it and
            // only raises events.
            m_stateMgr = new StateManager ();	
            m_stateMgr.ChangeState (new DedicatedServerIdleState(m_stateMgr));
        }
		
		void Update()
		{
            m_deltaTime = Time.deltaTime;
			if(m_stateMgr != null)  
			{
				m_stateMgr.Update(m_deltaTime);
			}            
            m_eventMgr.SendEvent(EGameEvents.SERVER_UPDATE, Time.deltaTime, false);
        }

		void FixedUpdate()
		{            
            // Inside FixedUpdate, Unity's Time.deltaTime returns the fixed timestep.
            m_eventMgr.SendEvent(EGameEvents.SERVER_FIXED_UPDATE, Time.deltaTime, false);
        }

		void LateUpdate()
		{            
            m_eventMgr.SendEvent(EGameEvents.SERVER_LATE_UPDATE, Time.deltaTime, false);
        }

        #region Handling GameLift Event
        public void StartGameLift()
        {
            RiDebug.LogWarning("[AWS] StartGameLift");
            try
            {
                // When InitSDK fails the server keeps running without GameLift: there is no
                // ProcessReady and no session callback.
                GenericOutcome initStatus = Aws.GameLift.Server.GameLiftServerAPI.InitSDK();
                if (initStatus.Success)
                {
                    RiDebug.LogWarning("[AWS] SERVER IS IN A GAMELIFT FLEET");
                    ProcessReady();
                }
                else
                {
                    RiDebug.LogError("[AWS] SERVER NOT IN A FLEET. GameLiftServerAPI.InitSDK() returned " + Environment.NewLine + initStatus.Error.ErrorMessage);
                }                
            }
            catch(Exception ex)
            {
                RiDebug.LogError("[AWS] SERVER NOT IN A FLEET. GameLiftServerAPI.InitSDK() exception " + Environment.NewLine + ex.Message);
            }            
        }

        private void ProcessReady()
        {                        
            try
            {
                // Registers the three callbacks with an empty list of log paths, so GameLift is
                // given no log files to collect. The session object passed to the start callback
                // is ignored, and the port is whatever GameLiftPort holds at this moment.
                ProcessParameters processParameters = new ProcessParameters(
                    (gameSession) => { this.OnStartGameSession(); }, // OnStartGameSession
                    () => { this.OnProcessTerminate(); },            // OnProcessTerminate
                    () => { return this.OnHealthCheck(); },          // OnHealthCheck
                    GameLiftPort,                                   // port
                    new LogParameters(new List<string>()));          // log paths

                GenericOutcome outcome = GameLiftServerAPI.ProcessReady(processParameters);
                if (outcome.Success)
                {
                    RiDebug.LogWarning("[AWS] PROCESSREADY SUCCESS.");
                }
                else
                {
                    RiDebug.LogError("[AWS] PROCESSREADY FAILED. ProcessReady() returned " + outcome.Error);
                }
            }
            catch(Exception ex)
            {
                RiDebug.LogError("[AWS] PROCESSREADY FAILED. ProcessReady() exception " + Environment.NewLine + ex.Message);
            }            
        }

        private void OnStartGameSession()
        {            
            RiDebug.LogWarning("[AWS] GAMELIFT SESSION REQUESTED");
            try
            {
                GenericOutcome outcome = GameLiftServerAPI.ActivateGameSession();
                if (outcome.Success)
                {                    
                    RiDebug.LogWarning("[AWS] GAME SESSION ACTIVATED");
                    RiDebug.LogWarning("[Server] Start timer 180 secs for check server actived by players");
                    // Raises SERVER_CHECK_ACTIVED 180 seconds after activation; what happens to a
                    // session with no active players is left to that event's handlers.
                    Services.Get<TimerManager>().Schedule(180f, new Timer.OnTimerUp(OnCheckServerActived));
                }
                else
                {
                    RiDebug.LogWarning("[AWS] GAME SESSION ACTIVATION FAILED. ActivateGameSession() returned " + outcome.Error);
                }
            }
            catch(Exception ex)
            {
                RiDebug.LogWarning("[AWS] GAME SESSION ACTIVATION FAILED. ActivateGameSession() exception " + Environment.NewLine + ex.Message);
            }            
        }

        private void OnProcessTerminate()
        {
            RiDebug.LogWarning("[AWS] GAMELIFT PROCESS TERMINATION REQUESTED (OK BYE)");
            // Makes any later TerminateGameSession call quit right away.
            GameLiftRequestedTermination = true;
            PushAllLogs();            
            // GameLift will give you 5 seconds to shut before terminating you, timer ensures quit 
            Services.Get<TimerManager>().Schedule(1.5f, new Timer.OnTimerUp(OnAppQuit));
        }

        private bool OnHealthCheck()
        {
            // Always reports healthy; nothing is checked.
            RiDebug.Log("[ASW] GAMELIFT HEALTH CHECK REQUESTED (HEALTHY)");
            return true;
        }

        public void TerminateGameSession(bool processEnding)
        {
            // Application.Quit does not end this method, so after a requested termination the
            // session is still terminated below.
            if (GameLiftRequestedTermination)
            {
                RiDebug.LogWarning("[Server] GameLiftRequestedTermination");
                PushAllLogs();
                Application.Quit();
            }

            try
            {
                GenericOutcome outcome = GameLiftServerAPI.TerminateGameSession();
                if (outcome.Success)
                {
                    RiDebug.LogWarning("[AWS] GAME SESSION TERMINATED");
                    // With processEnding set, the process leaves the fleet and the TimerManager's
                    // timers are cleared; otherwise ProcessReady offers the process for another
                    // session.
                    if (processEnding)
                    {
                        ProcessEnding();
                        if (Services.Has<TimerManager>())
                        {
                            Services.Get<TimerManager>().RemoveAll();
                        }
                    }
                    else
                    {
                        ProcessReady();
                    }                    
                }
                else
                {
                    RiDebug.LogError("[AWS] GAME SESSION TERMINATION FAILED. TerminateGameSession() returned " + outcome.Error);
                }
            }
            catch(Exception ex)
            {
                RiDebug.LogError("[AWS] GAME SESSION TERMINATION FAILED. TerminateGameSession() exception " + Environment.NewLine + ex.Message);
            }            
        }

        public void ProcessEnding()
        {
            try
            {
                GenericOutcome outcome = GameLiftServerAPI.ProcessEnding();
                if (outcome.Success)
                {
                    RiDebug.LogWarning("[AWS] PROCESSENDING");
                }
                else
                {
                    RiDebug.LogError("[AWS] PROCESSENDING FAILED. ProcessEnding() returned " + outcome.Error);
                }
            }
            catch(Exception ex)
            {
                RiDebug.LogError("[AWS] PROCESSENDING FAILED. ProcessEnding() exception " + Environment.NewLine + ex.Message);
            }            
        }

        public void PushAllLogs()
        {
        }

        #endregion

        private void OnAppQuit(Timer timer)
        {
            Application.Quit();
        }

        /// <summary>
        /// Called by the timer scheduled in OnStartGameSession; the event it raises carries no
        /// data.
        /// </summary>
        private void OnCheckServerActived(Timer timer)
        {
            if (m_eventMgr != null)
            {                
                m_eventMgr.SendEvent(EGameEvents.SERVER_CHECK_ACTIVED);
            }
        }
	}
}
