/*
 * Runs one match as a game state. The constructor queues a series of loading steps, and the
 * per-frame Update advances them until they report ready. Those steps create task-state ids,
 * register event handlers, and add camera, ball, UI and mode-specific tasks, each with a mask of
 * task states. Once loading finishes, Update hands each frame to the game flow manager picked for
 * the current game mode. Event handlers then move the TaskManager between countdown, main play,
 * pause, pre-game-over, result and highlight states, sending analytics and sound events along the
 * way. Leaving goes to the lobby state, or to the initial loading state on engine restart.
 */
using UnityEngine;
using ELNONEX.Utils;
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.UI;

namespace ELNONEX.StateManagement
{
    /// <summary>
    /// Each task added during loading is registered with a mask of task states, and the handlers
    /// below switch TaskManager between those states.
    /// </summary>
    public class BulletPhysWorldState : GameState
    {
        private const float ON_GAME_OVER_SHOW_ANNOUCE_UI_TIME = 2.5f;
        /// <summary>
        /// Task-state ids returned by TaskManager.CreateState in the first loading step. They stay
        /// zero until that step runs, so every later step that builds a mask must run after it.
        /// </summary>
        private long TASK_INIT;
        private long TASK_BEGIN;
        private long TASK_MAIN;
        private long TASK_REPLAY;
        private long TASK_PRE_GAME_OVER;
        private long TASK_GAME_OVER;
        private long TASK_PAUSE;
        private long TASK_MATCHVARIABLE;
        private long TASK_VICTORY_RESULT;
        private long TASK_RECORD_MODE;
        private long TASK_RECORD_HIGHLIGHT;
        /// <summary>
        /// This id is not created through CreateState. OnPauseClick stores the task state that was
        /// current when pausing here, and continue or debug exit switch back to it. It is still
        /// zero while the loading steps build their masks.
        /// </summary>
        private long TASK_RECORD;
        private long TASK_FTUE_INTRO;
        private long TASK_FTUE_MAIN;


        /// <summary>
        /// Cleared after the first CountDownToStart step, so the crowd fade-in, start vibration and
        /// cubemap switch happen once for this state object, not on every later countdown.
        /// </summary>
        private bool m_isFirstPlaySFX = true;
        /// <summary>
        /// Removed from the TimerManager whenever ChangeTaskState enters TASK_BEGIN and this is
        /// set.
        /// </summary>
        private ELNONEX.Timer m_nextRoundTimer;

        /// <summary>
        /// Picked in the last loading steps for the current game mode. Update forwards frames to it
        /// only after loading finishes, and Destroy releases it.
        /// </summary>
        private IGameFlowManager m_flowMgr;
        private int m_touchCount;
        /// <summary>
        /// Queue of loading actions built in the constructor. Update sets it to null once IsReady
        /// reports true, and that null is what lets Update start driving the flow manager.
        /// </summary>
        private ELNONEX.Loading.LoadingSteps m_loadingSteps;

        /// <summary>
        /// True while the local player should be in the voice channel; SetVoice joins or leaves
        /// based on it.
        /// </summary>
        private bool m_isTalk;     
        /// <summary>
        /// Final scores saved by OnGameOverStep2. OnSendPostMatchComplete may run later, after an
        /// achievement event, and still needs them to fill the result message.
        /// </summary>
        private int m_forPassRedTeamScore;
        private int m_forPassBlueTeamScore;

        /// <summary>
        /// Set when a hit-ball practice countdown takes the joystick-instruction path and cleared
        /// at GameStep.GameOver, so that path is taken once between game-over steps.
        /// </summary>
        private bool m_joystickInstructionShown;

        /// <summary>
        /// Builds the loading pipeline without running it: each AddStep lambda is queued and
        /// executed later from Update. The steps depend on their order, because the first one
        /// creates the task-state ids that every later mask reads. The game mode is read here,
        /// once, to decide whether the boost step is queued at all.
        /// </summary>
        public BulletPhysWorldState(StateManager stateMgr)
            : base(stateMgr)
        {
            // Refreshes analytics base data before any match setup.
            ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>().UpdateBaseCustomData();

            // Safely unlock the gate of BaseBtn UI event actions.
            // The gate might be closed (=> true) in MainMenuUI task when play game,
            // then getting opened (=> false) in the destroy function of the task.
            // However, the task is cleared when download resource during Loading state initializatino
            // which causes the gate will never be opened.
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().UnlockGateForButtonAction();

            m_loadingSteps = new ELNONEX.Loading.LoadingSteps();

            // Loading step 1: Generic task (always do)
            m_loadingSteps.AddStep(() =>
            {
                // A fresh accolade manager and cleared team data exist before any task is added.
                // Handlers are registered before the state ids are assigned, but they only read
                // those ids later, when their events fire.
                InitVariables();
                InitEvent();
                // Each later AddTask mask is built from these values, so they must be assigned
                // here before any other step runs.
                TASK_INIT = TaskManager.CreateState();
                TASK_BEGIN = TaskManager.CreateState();
                TASK_MAIN = TaskManager.CreateState();
                TASK_REPLAY = TaskManager.CreateState();
                TASK_PRE_GAME_OVER = TaskManager.CreateState();
                TASK_GAME_OVER = TaskManager.CreateState();
                TASK_PAUSE = TaskManager.CreateState();
                TASK_MATCHVARIABLE = TaskManager.CreateState();
                TASK_VICTORY_RESULT = TaskManager.CreateState();
                TASK_RECORD_MODE = TaskManager.CreateState();
                TASK_RECORD_HIGHLIGHT = TaskManager.CreateState();
                TASK_FTUE_INTRO = TaskManager.CreateState();
                TASK_FTUE_MAIN = TaskManager.CreateState();

                // ReplayTask is active in every state. Its UI is kept out of the game-over and
                // victory-result states by XORing those ids out of AllStates().
                TaskManager.AddTask(new ReplayTask(), TaskManager.AllStates());
                TaskManager.AddTask(new ReplayUITask(), TaskManager.AllStates() ^ TASK_GAME_OVER ^ TASK_VICTORY_RESULT);
            });

            // Loading step 2: Camera
            m_loadingSteps.AddStep(() =>
            {
                TaskManager.AddTask(new ELNONEX.Tasks.BulletGameCameraTask(), TaskManager.AllStates());
            });

            // Loading step 3: Normal game & hit ball
            m_loadingSteps.AddStep(() =>
            {
                // The main world task and the ball task are registered for every state.
                TaskManager.AddTask(new BulletPhysWorldMainTask(), TaskManager.AllStates());
                TaskManager.AddTask(new ELNONEX.Tasks.BulletGameBallTask(), TaskManager.AllStates());
            });

            // Loading step 4 (omitted in hit ball)
            if (ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode != GameMode.Practice_HitBall)
            {
                // Loading step 4: Boost Node
                m_loadingSteps.AddStep(() =>
                {
                    // Single-player modes get local boost handling. Multiplayer gets the client
                    // boost task in the begin, main and FTUE-main states.
                    if (ELNONEX.Utils.Services.Get<NetworkDataManager>().IsSinglePlayer())
                    {
                        // Coin modes skip practice boost nodes. For them, the FTUE message task is
                        // added to the intro state only when MiniGameService says the message bar
                        // must show.
                        if (ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode != GameMode.CoinGame_1
                            && ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode != GameMode.CoinGame_2
                            && ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode != GameMode.CoinGame_3)
                        { // unless coin collecting
                            TaskManager.AddTask(new ELNONEX.Tasks.BoostNodePracticeModeTask(), TASK_MAIN ^ TASK_FTUE_MAIN);
                        }
                        else if (Services.Get<MiniGameService>().IsNeedToShowFtueMsgBar())
                        {
                            TaskManager.AddTask(new ELNONEX.Tasks.FtueMessageTask(), TASK_FTUE_INTRO);
                        }

                        // In FTUE mode the message and controller-intro tasks run in
                        // TASK_FTUE_MAIN, which is the state OnGameBeginOver switches to for FTUE.
                        if (ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode == GameMode.FTUE)  // start ftue in initial task
                        {
                            TaskManager.AddTask(new ELNONEX.Tasks.FtueMessageTask(), TASK_FTUE_MAIN);
                            TaskManager.AddTask(new ELNONEX.Tasks.FtueControllerIntroTask(), TASK_FTUE_MAIN);
                        }
                    }
                    else
                    {
                        // OR is used here to put the task in all three listed states.
                        TaskManager.AddTask(new ELNONEX.Tasks.BoostNodeClientTask(), TASK_BEGIN | TASK_MAIN | TASK_FTUE_MAIN);
                    }
                });
            }

            // Loading step 5: Game start countdown
            m_loadingSteps.AddStep(() =>
            {
                // The countdown task lives only in TASK_BEGIN, which OnGameStepChanged enters at
                // CountDownToStart.
                TaskManager.AddTask(new MainGameBeginingTask(), TASK_BEGIN);

            });

            // Loading step 6: Score Board Task
            m_loadingSteps.AddStep(() =>
            {
                // The scoreboard mask is the XOR of these ids. TASK_RECORD is still zero when this
                // step runs, so it leaves the mask unchanged.
                TaskManager.AddTask(new ELNONEX.UI.Tasks.ScoreboardTask(), TASK_MAIN ^ TASK_PAUSE ^ TASK_RECORD ^ TASK_REPLAY ^ TASK_GAME_OVER ^ TASK_RECORD_MODE ^ TASK_MATCHVARIABLE ^ TASK_PRE_GAME_OVER ^ TASK_VICTORY_RESULT ^ TASK_RECORD_HIGHLIGHT);
            });

            // Loading step 7: Bottom Task
            m_loadingSteps.AddStep(() =>
            {                
                // Result, highlight and winner-announcement UI each belong to the single state
                // that shows them: victory result, record highlight and pre-game-over.
                TaskManager.AddTask(new ELNONEX.UI.Tasks.GameResultTask(), TASK_VICTORY_RESULT);
                TaskManager.AddTask(new ELNONEX.UI.Tasks.RecordHighlightUiTask(), TASK_RECORD_HIGHLIGHT);
                TaskManager.AddTask(new UITask<AnnounceWinnerUI>(), TASK_PRE_GAME_OVER);
               
            });

            // Loading step 8: Paused Task
            m_loadingSteps.AddStep(() =>
            {
                TaskManager.AddTask(new PauseTask(), TASK_PAUSE);
            });

            // Loading step 9: StatusMessageTask
            m_loadingSteps.AddStep(() =>
            {
                // Status messages are shown in every state except the result and record states.
                TaskManager.AddTask(new StatusMessageTask(), TaskManager.AllStates() ^ TASK_VICTORY_RESULT ^ TASK_RECORD_MODE ^ TASK_RECORD_HIGHLIGHT);
            });

            // Loading step 10: VirtualJoystickTask
            m_loadingSteps.AddStep(() =>
            {
                // Spectators get no joystick. Players get it in every state except game-over,
                // result, record and FTUE-intro.
                if(!ELNONEX.Utils.Services.Get<NetworkDataManager>().IsSpectator)
                    TaskManager.AddTask(new VirtualJoystickTask(), TaskManager.AllStates() ^ TASK_GAME_OVER ^ TASK_VICTORY_RESULT ^ TASK_RECORD_MODE ^ TASK_RECORD_HIGHLIGHT ^ TASK_FTUE_INTRO);
            });

            // Loading step 11: Main Ui Task & lock game state
            m_loadingSteps.AddStep(() =>
            {
                TaskManager.AddTask(new UITask<ELNONEX.UI.MainGameScreen>(), TaskManager.AllStates() ^ TASK_GAME_OVER ^ TASK_VICTORY_RESULT ^ TASK_RECORD_MODE ^ TASK_RECORD_HIGHLIGHT ^ TASK_FTUE_INTRO);
                // The button screen mask also drops TASK_PRE_GAME_OVER, so buttons disappear
                // during the winner announcement while MainGameScreen stays.
                TaskManager.AddTask(new UITask<ELNONEX.UI.MainGameButtonScreen>(), TaskManager.AllStates() ^ TASK_PRE_GAME_OVER ^ TASK_GAME_OVER ^ TASK_VICTORY_RESULT ^ TASK_RECORD_MODE ^ TASK_RECORD_HIGHLIGHT ^ TASK_FTUE_INTRO);


                // This is the first task-state switch of the match; every earlier step only
                // registered tasks.
                TaskManager.ChangeState(TASK_INIT);
            });

            // Loading step 12: lock game state
            m_loadingSteps.AddStep(() =>
            {
                // The fake server for the mode is created before the flow manager is fetched.
                // Destroy calls DestroyFakeServer as its counterpart.
                Services.Get<MiniGameService>().CreateFakeServer(Services.Get<NetworkDataManager>().GameMode);
                m_flowMgr = Services.Get<MainGameDataManager>().GetGameFlowManager(Services.Get<NetworkDataManager>().GameMode);
                // Mode-specific start. FTUE skips the countdown event and reaches the FTUE main
                // state through OnGameBeginOver. Normal adds the forfeit countdown unless debug
                // mode is on. Free play with AI adds the server status task, and brake practice
                // turns on the arena brake circle. Other modes need nothing extra.
                switch (Services.Get<NetworkDataManager>().GameMode)
                {
                    case GameMode.FTUE:
                        OnGameBeginOver(null);
                        break;
                    case GameMode.Normal:
                        if (!ServiceLocator<GameSettingsService>.Instance.Data.IsDebugMode)
                        {
                            TaskManager.AddTask(new ForfeitCountDownTask(), TASK_MAIN);
                        }
                        break;
                    case GameMode.Practice_FreePlayWithAI:
                        TaskManager.AddTask(new StatusMessageServerTask(), TaskManager.AllStates());
                        break;
                    case GameMode.Practice_HitBallWithBrake:
                        Services.Get<MainGameDataManager>().Arena.GetComponent<ArenaController>().SetBrakeCircleActive(true);
                        break;
                }
                // Game Starts
                Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_GameStart, null);
            });
            m_loadingSteps.AddStep(() =>
            {
                // The goal celebration task is added in the last queued step, after the game-start
                // event.
                TaskManager.AddTask(new ArenaGoalCelebrateTask(), TaskManager.AllStates());
            });
            
            // These calls run immediately at construction, before any loading step. Destroy sends
            // the same env/music event with false.
            Services.Get<EventManager>().SendEvent(EGameEvents.Engine_StartLoadEnvAndMusic, true);
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_MainGameScreen_PendingPanel_Request, false);
            // Resets the per-match analytics counters and start time. RecordMatchTimeEnd is called
            // on exit or at game over.
            Services.Get<ELNONEX.Service.CountlyService>().InitBallHit();
            Services.Get<ELNONEX.Service.CountlyService>().InitGoalsScored();
            Services.Get<ELNONEX.Service.CountlyService>().InitOwnGoalsScored();
            Services.Get<ELNONEX.Service.CountlyService>().RecordMatchTimeStart();
        }

        /// <summary>
        /// Returns null until the flow manager loading step runs, and again after Destroy.
        /// </summary>
        public IGameFlowManager GetFlowManager()
        {
            return m_flowMgr;
        }

        /// <summary>
        /// Registers every standing match handler during the first loading step. The profile,
        /// achievement and FTUE-click listeners are added and removed elsewhere, only while waiting
        /// for those one-off events.
        /// </summary>
        private void InitEvent()
        {
            ListenForEvent(EGameEvents.MainGame_CountDownOver, OnGameBeginOver, 99);
            ListenForEvent(EGameEvents.MainGame_Goal, OnGoal, 0);
            ListenForEvent(EGameEvents.NetworkClient_OnGameOver, OnClientReceiveGameOver, 101);
            ListenForEvent(EGameEvents.MainGame_GameOver, OnGameOver, 0);
            ListenForEvent(EGameEvents.MainGame_GameStepChanged, OnGameStepChanged, 0);
            ListenForEvent(EGameEvents.MainGame_BackToLobby, OnBackToLobby, 0);
            ListenForEvent(EGameEvents.MainGame_PauseClick, OnPauseClick, 0);
            ListenForEvent(EGameEvents.MainGame_ContinueClick, OnContinueClick, 0);
            ListenForEvent(EGameEvents.MainGame_ExitClick, OnExitClick, 0);
            ListenForEvent(EGameEvents.MainGame_DebugExit, OnDebugExit, 0);
            ListenForEvent(EGameEvents.MainGame_TalkOnClick, OnTalkOnClick, 0);
            ListenForEvent(EGameEvents.MainGame_TalkOffClick, OnTalkOffClick, 0);

            ListenForEvent(EGameEvents.Network_PlayerDisconnected, OnClientDisconnect, 0);
            ListenForEvent(EGameEvents.ConnectionFailed, OnConnectFailed, 0);

            ListenForEvent(EGameEvents.Engine_Restart, OnEngineRestart, 0);

            ListenForEvent(EGameEvents.UI_QuickPlayStreak_SwitchRecordMode, OnRecordModeClicked, 0);
            ListenForEvent(EGameEvents.UI_RecordMode_RecordModeBackButtonClicked, OnRecordBackClicked, 0);

            // Collect RTA connected signal
            ListenForEvent(EGameEvents.RTAPI_Connected, OnRTAConnected, 0);

            // Answers a query instead of acting: the result payload tells callers whether the
            // current task state is the victory result state.
            ListenForEvent(EGameEvents.Task_IsResult, (object data) =>
            {
                bool result = TaskManager.CurrentState == TASK_VICTORY_RESULT;
                return new ELNONEX.Event.EventResult(true, result);
            }, 99);
        }

        /// <summary>
        /// Base teardown runs first. The flow manager is then destroyed and nulled, so a second
        /// Destroy skips it. The accolade manager from InitVariables is reset, resources and the
        /// fake server from the last loading step are released, and env/music loading is switched
        /// off.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            if (m_flowMgr != null)
            {
                m_flowMgr.Destroy();
                m_flowMgr = null;
            }

            ELNONEX.Utils.Services.Reset<AccoladeManager>();
            ELNONEX.Utils.Services.Get<ResourceManager>().ClearLoading();
            ELNONEX.Utils.Services.Get<ResourceManager>().Clear();
            ELNONEX.Utils.Services.Get<MiniGameService>().DestroyFakeServer();

            Services.Get<EventManager>().SendEvent(EGameEvents.Engine_StartLoadEnvAndMusic, false);
        }

        /// <summary>
        /// Replaces any accolade manager left from a previous match with a new one; Reset is called
        /// first when one is already registered. PlayerStatsResult starts empty until
        /// OnClientReceiveGameOver stores the server's stats.
        /// </summary>
        private void InitVariables()
        {
            if (ELNONEX.Utils.Services.Has<AccoladeManager>())
            {
                ELNONEX.Utils.Services.Reset<AccoladeManager>();
            }
            ELNONEX.Utils.Services.Set<AccoladeManager>(new AccoladeManager());

            BulletUtils.IsLocalCarSync = false;
            ELNONEX.Utils.Services.Get<MainGameDataManager>().TeamPosMap.Clear();

            ELNONEX.Utils.Services.Get<MainGameDataManager>().PlayerStatsResult = new ELNONEX.Networking.Messages.GamePlayerStats.Data();

            // Delete the background of the menu (e.g. car behind it)
            MainUiManager.Instance.ShowMainBg(false);
        }


        /// <summary>
        /// The switch to PreloadLobbyState is requested first, and the payload then decides what
        /// follows. A GroupMatchPlayerData with isRematchCareerMode resends the selected career
        /// data as a rematch request. Any other GroupMatchPlayerData only logs, and a non-null
        /// payload of another type logs an error. A null payload in career mode restarts career
        /// music and resets the practice UI.
        /// </summary>
        private ELNONEX.Event.EventResult OnBackToLobby(System.Object data)
        {
            SoundManager.Instance.PlayRandomBgm(true, 0.5f, 1.0f, false);
            ChangeStateToLobbyState();
            bool isCareerMode = ELNONEX.Utils.Services.Get<ELNONEX.RB.Data.CareerModeService>().IsCareerMode();
            // Clears the match skybox before leaving.
            RenderSettings.skybox = null;

            if (data != null)
            {
                GameEventTypes.GroupMatchPlayerData groupData = data as GameEventTypes.GroupMatchPlayerData;
                if (groupData != null)
                {
                    if (groupData.isRematchCareerMode)
                    {
                        GameEventTypes.StartCareerModeData careerData = new GameEventTypes.StartCareerModeData();
                        careerData = ELNONEX.Utils.Services.Get<ELNONEX.RB.Data.CareerModeService>().SelectedCareerData;
                        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UI_QuickPlayOverlay_RematchCareerMode, careerData, false);
                    }
                    else
                    {
                        RiDebug.Log("Ready to do re-group match");
                    }
                }
                else
                {
                    RiDebug.LogError("Unable to convert data to \"GroupMatchPlayerData\"");
                }
            }
            else if (isCareerMode)
            {
                ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Engine_PlayCareerModeSong, true);
                ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UI_Practice_CareerModeReset, null, false);
            }

            return null;
        }

        /// <summary>
        /// Freezes Unity time and saves the current task state in TASK_RECORD so OnContinueClick
        /// can return to it. Example: pausing during TASK_MAIN stores TASK_MAIN, and continue
        /// restores it with timeScale back at 1.
        /// </summary>
        private ELNONEX.Event.EventResult OnPauseClick(System.Object data)
        {
            UnityEngine.Time.timeScale = 0;
            TASK_RECORD = TaskManager.CurrentState;
            ChangeTaskState(TASK_PAUSE);
            return null;
        }
        private ELNONEX.Event.EventResult OnContinueClick(System.Object data)
        {
            UnityEngine.Time.timeScale = 1;
            ChangeTaskState(TASK_RECORD);
            return null;
        }
        /// <summary>
        /// Input is switched off first so a second click cannot trigger exit again while the state
        /// changes. Own-goal stats and the match end time are sent, training analytics only outside
        /// career mode, and then the lobby teardown runs.
        /// </summary>
        private ELNONEX.Event.EventResult OnExitClick(System.Object data)
        {
            // Destroy all UI / Task immediately to prevent duplicated clik event
            ELNONEX.MainUiManager.Instance.DeactiveEventSystem();
            SoundManager.Instance.StopAllSfx();
            Services.Get<CountlyService>().SendOwnGoalsScored();
            Services.Get<CountlyService>().RecordMatchTimeEnd();
            if(!Services.Get<ELNONEX.RB.Data.CareerModeService>().IsCareerMode())
            {
                SendTrainingAnalytics();
            }
            ChangeStateToLobbyState();
            return null;
        }

        /// <summary>
        /// Shared teardown for exit, back-to-lobby and the connection-failed popup button. It
        /// clears the game-over flag, disconnects the dedicated client only when that service is
        /// registered, and drops team names and head icons. It then restores time scale after a
        /// possible pause, zeroes the entry fee and swaps to PreloadLobbyState.
        /// </summary>
        private void ChangeStateToLobbyState()
        {
            SoundManager.Instance.PlayRandomBgm(true, 0.5f, 1.0f, false);
            ELNONEX.Utils.Services.Get<MainGameDataManager>().IsGameOver = false;

            if (Services.Has<ELNONEX.Networking.Client.DedicatedClient>())
            {
                Services.Get<ELNONEX.Networking.Client.DedicatedClient>().Disconnect();
            }

            ELNONEX.Utils.Services.Get<MainGameDataManager>().m_teamRedNames = null;
            ELNONEX.Utils.Services.Get<MainGameDataManager>().m_teamBlueNames = null;
            ELNONEX.Utils.Services.Get<MainGameDataManager>().m_HeadIcons.Clear();

            Time.timeScale = 1;

            // Reset Entry Fee
            ELNONEX.Utils.Services.Get<MainGameDataManager>().EntryFee = 0;

            StateManager.ChangeState(new PreloadLobbyState(StateManager));
        }

        /// <summary>
        /// Another player leaving only shows an error popup and sets a flag in MainGameDataManager;
        /// the task state is not changed here.
        /// </summary>
        private ELNONEX.Event.EventResult OnClientDisconnect(object data)
        {
            PopupManager.Instance.LoadDialoguePopup(p_popup => {
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize("TID_SYSTEM_ERROR"));
                p_popup.SetBodyText(LocalizationManager.Localize("TID_PLAYER_DISCONNECTED"));
            });
            ELNONEX.Utils.Services.Get<MainGameDataManager>().IsPlayerDisconnect = true;
            return null;
        }

        private ELNONEX.Event.EventResult OnConnectFailed(object data)
        {
            // The payload must be a LiteNetLib DisconnectReason; the cast throws on anything else.
            var reason = (LiteNetLib.DisconnectReason)data;
            RiDebug.LogWarning("OnConnectFailed = " + reason.ToString());
            // A lost connection after the match has ended is ignored, so the result flow continues
            // undisturbed.
            if (TaskManager.CurrentState == TASK_PRE_GAME_OVER
                || TaskManager.CurrentState == TASK_GAME_OVER)
            {
                return null;
            }
            string errorMessage = LocalizationManager.Localize("TID_ERROR_MSG_DISCONNECT_SERVER"); ;
            // In debug mode the reason name is appended. The switch below replaces the whole text
            // for ConnectionFailed, RemoteConnectionClose and SocketSendError, so the suffix only
            // remains for other reasons.
            if (ServiceLocator<GameSettingsService>.Instance.Data.IsDebugMode)
            {
                errorMessage += reason.ToString();
            }

            switch (reason)
            {
                case LiteNetLib.DisconnectReason.ConnectionFailed:
                    errorMessage = LocalizationManager.Localize("TID_ERROR_MSG_DISCONNECT_SERVER");
                    break;
                case LiteNetLib.DisconnectReason.RemoteConnectionClose:
                    errorMessage = LocalizationManager.Localize("TID_ERROR_MSG_DISCONNECT_SERVER");
                    break;
                case LiteNetLib.DisconnectReason.SocketSendError:
                    errorMessage = LocalizationManager.Localize("TID_DIALOG_EXCEPTION_NETWORK_CONNECTION_FAILED");
                    break;
            }
            
            // The scoreboard and loading overlays are closed so the error popup is not covered.
            // The popup's right button runs the lobby teardown.
            PopupManager.Instance.ClosePopupByName("MatchScoreboardUI(Clone)");
            PopupManager.Instance.CloseLoadingUI();

            PopupManager.Instance.LoadDialoguePopup(p_popup => {
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize("TID_SYSTEM_ERROR"));
                p_popup.SetBodyText(errorMessage);
                p_popup.SetRightButtonCallback(ChangeStateToLobbyState);
            });
            // Flags the failure for other systems and leaves the voice channel.
            ELNONEX.Utils.Services.Get<MainGameDataManager>().IsConnectFailedInMatch = true;
            VoiceManager.Instance.LeaveChannel();

            return null;
        }

        /// <summary>
        /// Same restore as continue: time scale goes back to 1 and the state saved in TASK_RECORD
        /// becomes current.
        /// </summary>
        private ELNONEX.Event.EventResult OnDebugExit(System.Object data)
        {
            UnityEngine.Time.timeScale = 1;
            ChangeTaskState(TASK_RECORD);
            return null;
        }
        /// <summary>
        /// Tells the button screen that talk is off, clears m_isTalk and leaves the voice channel
        /// through SetVoice.
        /// </summary>
        private ELNONEX.Event.EventResult OnTalkOnClick(System.Object data)
        {
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UI_MainGameButtonScreen_SetTalkOn, false, false);
            m_isTalk = false;
            SetVoice();
            return null;
        }
        private ELNONEX.Event.EventResult OnTalkOffClick(System.Object data)
        {
            // OnTalkOff runs only from the first callback passed to the permission request; the
            // other two callbacks are null.
            AndroidPermissionManager.Instance.RequestVoiceSystemPremission(() => {
                OnTalkOff();
            }, null, null);
            return null;
        }
        /// <summary>
        /// Tells the button screen that talk is on, then joins the voice channel through SetVoice.
        /// </summary>
        private void OnTalkOff()
        {
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UI_MainGameButtonScreen_SetTalkOn, true, false);
            m_isTalk = true;
            SetVoice();
        }

        /// <summary>
        /// 設定語音 說話時就進入頻道，不說話就離開頻道
        /// </summary>
        private void SetVoice()
        {
            // The channel name is the first player data's string followed by the local team type's
            // name. SoundManager.LightVolume receives the same talk flag.
            string channelName = ELNONEX.Utils.Services.Get<NetworkDataManager>().GetFirstPlayerData() + ELNONEX.Utils.Services.Get<MainGameDataManager>().m_RealPlayerTeamType.ToString();            
            if (m_isTalk)
                VoiceManager.Instance.JoinChannel(channelName);
            else
                VoiceManager.Instance.LeaveChannel();

            SoundManager.Instance.LightVolume(m_isTalk);            
        }

        /// <summary>
        /// Resets MainGameDataManager data. The heavier setup stays in the loading steps that
        /// Update runs.
        /// </summary>
        public override void Init()
        {
            Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UI_CTManager_ReachLobby, null);
            SetupNewGame();
        }

        /// <summary>
        /// While loading steps remain, each frame advances them. The frame that finds them ready
        /// only drops the list, so the flow manager gets its first Update on the following frame.
        /// When no flow manager was set, nothing further is updated.
        /// </summary>
        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            if (m_loadingSteps != null)
            {
                if (!m_loadingSteps.IsReady())
                {
                    m_loadingSteps.Update(deltaTime);
                }
                else
                {
                    m_loadingSteps = null;
                }
            }
            else
            {
                if (m_flowMgr != null)
                {
                    m_flowMgr.Update(deltaTime);
                }
            }
        }

        /// <summary>
        /// Freezes time and shows the match-variable state without writing TASK_RECORD, so a debug
        /// exit returns to whatever state the last pause saved.
        /// </summary>
        private void OnDebugOpen()
        {
            UnityEngine.Time.timeScale = 0;
            ChangeTaskState(TASK_MATCHVARIABLE);
        }

        private void SetupNewGame()
        {
            ELNONEX.Utils.Services.Get<MainGameDataManager>().ResetData();
        }

        /// <summary>
        /// Entering TASK_BEGIN first clears queued sound-director events and cancels a pending
        /// next-round timer; other states switch directly. Direct TaskManager.ChangeState calls, as
        /// in OnGameStepChanged, skip this cleanup.
        /// </summary>
        private void ChangeTaskState(long newTaskState)
        {
            if (newTaskState == TASK_BEGIN)
            {
                ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.SoundDirector_ClearQueue, null); // Clear Sound Director Event
                if (m_nextRoundTimer != null)
                {
                    ELNONEX.Utils.Services.Get<TimerManager>().Remove(m_nextRoundTimer);
                }
            }
            TaskManager.ChangeState(newTaskState);
        }

        /// <summary>
        /// Runs when the countdown ends, or straight from the last loading step in FTUE mode. It
        /// announces the begin, re-enables car updates that OnGoal and game over switch off, and
        /// selects the FTUE main state or the normal main state.
        /// </summary>
        private ELNONEX.Event.EventResult OnGameBeginOver(System.Object data)
        {
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.MainGame_GameBeginStart, null);
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.BulletCar_UpdateSwitch, true);
            
            ELNONEX.Utils.Services.Get<MainGameDataManager>().MyBulletCar.StopUpdate = false;
            
            if (ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode == GameMode.FTUE)
                ChangeTaskState(TASK_FTUE_MAIN);
            else
                ChangeTaskState(TASK_MAIN);

            return null;
        }

        private ELNONEX.Event.EventResult OnGoal(System.Object data)
        {
            // Only switches car updates off; they come back when the next countdown ends in
            // OnGameBeginOver.
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.BulletCar_UpdateSwitch, false);
            return null;
        }

        /// <summary>
        /// Stores the server's player stats first, so they are kept even when the local car is
        /// missing. In that case the method returns early without changing state. Otherwise the car
        /// is stopped, game over is flagged, and the winner announcement state begins with the
        /// end-of-game sound.
        /// </summary>
        private ELNONEX.Event.EventResult OnClientReceiveGameOver(System.Object eventData)
        {
            var statsData = (ELNONEX.Networking.Messages.GamePlayerStats.Data)eventData;
            var data = ELNONEX.Utils.Services.Get<MainGameDataManager>();
            data.PlayerStatsResult = statsData;

            // Lock car
            if (data.MyBulletCar == null)
            {
                RiDebug.LogError("Missing bullet car, can't get team");
                return null;
            }
            ELNONEX.Utils.Services.Get<MainGameDataManager>().MyBulletCar.StopUpdate = true;
            ELNONEX.Utils.Services.Get<MainGameDataManager>().IsGameOver = true;

            ChangeTaskState(TASK_PRE_GAME_OVER);
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_GAME_EDN, false, false, 0.0f, 0.5f, 1.0f);
            return null;
        }
        /// <summary>
        /// Clients show a pending panel and request a fresh profile, continuing in OnGameOverStep2
        /// when Network_GotProfile arrives. Other roles continue at once.
        /// </summary>
        private ELNONEX.Event.EventResult OnGameOver(System.Object data)
        {
            if (ELNONEX.Utils.Services.Get<NetworkDataManager>().roleType == NetworkDataManager.RoleType.Client)
            {
                // Update profile before change to gameover page
                ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UI_MainGameScreen_PendingPanel_Request, true);
                ListenForEvent(EGameEvents.Network_GotProfile, OnGameOverStep2, 0);
                ELNONEX.HTTPRequests.GetProfile.Send();
            }
            else
            {
                OnGameOverStep2(null);
            }
            return null;
        }
        /// <summary>
        /// Hides the pending panel and removes the profile listener, so a later profile response
        /// does not rerun the result flow. The local team decides which score is the player's own;
        /// any team other than Red is treated as Blue.
        /// </summary>
        private ELNONEX.Event.EventResult OnGameOverStep2(System.Object eventData)
        {
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UI_MainGameScreen_PendingPanel_Request, false);
            StopListenForEvent(EGameEvents.Network_GotProfile);

            var data = ELNONEX.Utils.Services.Get<MainGameDataManager>();
            int RedScore = data.GetTeamScore(ri.MainGame.TeamType.Red);
            int BlueScore = data.GetTeamScore(ri.MainGame.TeamType.Blue);
            data.IsGameOver = true;

            int myScore = 0;
            int oppoScore = 0;
            if (data.m_RealPlayerTeamType == ri.MainGame.TeamType.Red)
            {
                myScore = RedScore;
                oppoScore = BlueScore;
            }
            else
            {
                myScore = BlueScore;
                oppoScore = RedScore;
            }

            ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>().RecordMatchTimeEnd();
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.StopSfx(SoundManager.SFX_DEFINE.SFX_GAS_2);
                SoundManager.Instance.PlaySfxVolumeFade(false, SoundManager.SFX_DEFINE.SFX_CROWD, 0.5f, 0.0f, true, 5f);
                SoundManager.Instance.PlaySfxVolumeFade(false, SoundManager.SFX_DEFINE.SCC_CROWD_INTENSIFYING, 0.5f, 0.0f, true, 5f);
            }
            
            bool hasSpecialCareerUnlocked = false;
            // The comparison is strict, so a draw is not a win. Example: a local Blue player with
            // Red 2 and Blue 3 gets myScore 3 and oppoScore 2, and OnWin plays cheering.
            if (myScore > oppoScore)
            {
                OnWin();
                // Career unlock and tournament-win tracking only apply to the client role.
                if (ELNONEX.Utils.Services.Get<NetworkDataManager>().roleType == NetworkDataManager.RoleType.Client)
                {
                    ELNONEX.RB.Data.CareerModeService careerService = Services.Get<ELNONEX.RB.Data.CareerModeService>();
                    if (careerService.SelectedCareerData != null)
                    {
                        // Career id 1 also updates the rate-me service's special career level for
                        // the selected country.
                        if (careerService.SelectedCareerData.careerId == 1)
                        {
                            Services.Get<ELNONEX.RB.Data.RateMeService>().SetSpecialCareerLevel(Services.Get<ELNONEX.RB.Data.RateMeService>().IsCareerLevel(careerService.SelectedCareerData.countryId));
                        }
                        // A true result makes the flow wait for Network_UnlockedAchievement before
                        // the post-match steps complete.
                        hasSpecialCareerUnlocked = careerService.CheckCareerUnlock(careerService.SelectedCareerData.careerId, careerService.SelectedCareerData.countryId);
                    }
                    if (ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode == GameMode.Normal
                        && ELNONEX.Utils.Services.Get<NetworkDataManager>().CurrentMatchMakingType == NetworkDataManager.MatchMakingType.EVENT)
                    {
                        ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>().SendTournamentWin();
                    }
                }
            }

            // Saved for OnSendPostMatchComplete, which may run after this method has returned.
            m_forPassRedTeamScore = RedScore;
            m_forPassBlueTeamScore = BlueScore;
            // The entry fee is cleared at game over as well as on leaving the match.
            ELNONEX.Utils.Services.Get<MainGameDataManager>().EntryFee = 0;

            // Count to client
            ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>().SendControllerUsed(myScore, oppoScore);
            ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>().SendOwnGoalsScored();
            if(ELNONEX.Utils.Services.Get<ELNONEX.RB.Data.CareerModeService>().IsCareerMode())
            {
                ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>().SendParcticeResult(myScore, oppoScore);
            }
            else
            {
                SendTrainingAnalytics();
            }

            // Without an unlock, completion runs now. With one, the pending panel stays up until
            // the achievement event calls the completion handler.
            if (hasSpecialCareerUnlocked)
            {
                ListenForEvent(EGameEvents.Network_UnlockedAchievement, OnSendPostMatchComplete, 0);
                ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UI_MainGameScreen_PendingPanel_Request, true);
            }
            else
            {
                OnSendPostMatchComplete(null);
            }

            return null;
        }

        /// <summary>
        /// Only the two free-play modes send a training-complete event; every other mode sends
        /// nothing.
        /// </summary>
        private void SendTrainingAnalytics()
        {
            switch (ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode)
            {
                case GameMode.Practice_FreePlay:
                    ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>().SendTrainingSoloComplete();
                    break;
                case GameMode.Practice_FreePlayWithAI:
                    ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>().SendTrainingFreePracticeComplete();
                    break;
            }
        }

        /// <summary>
        /// Ends the post-match wait by hiding the pending panel and removing the achievement
        /// listener. Both steps also run when OnGameOverStep2 calls this directly.
        /// </summary>
        private ELNONEX.Event.EventResult OnSendPostMatchComplete(System.Object date)
        {
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UI_MainGameScreen_PendingPanel_Request, false);
            StopListenForEvent(EGameEvents.Network_UnlockedAchievement);
            // A local player flagged as match owner counts one more started friend match. The flag
            // is cleared so the match counts once, then the achievement system is notified and the
            // stats are sent.
            if( ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(false) != null && ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(false).AchievementCreateMatchOwner)
            {
                ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(false).AchievementCreateMatchOwner = false;
                ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(false).FriendMatchesStartedTimes++;

                ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Achievement_UpdateFriendMatchesStarted);

                // Long live the achivement.
                ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(false).SendStats();
            }

            // Single-player goes straight to the result screen. Other matches first go to the
            // highlight recording state, whose back button later leads to the result screen.
            if (ELNONEX.Utils.Services.Get<NetworkDataManager>().IsSinglePlayer())
            {
                ChangeToGameResultTask();
            }
            else
            {
                OnRecordModeClicked(null);
            }

            // The result payload carries the scores saved in OnGameOverStep2.
            ELNONEX.UI.Tasks.GameResultTask.GameResultData gameOverMsg = new ELNONEX.UI.Tasks.GameResultTask.GameResultData();
            gameOverMsg.redScore = m_forPassRedTeamScore;
            gameOverMsg.blueScore = m_forPassBlueTeamScore;

            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UI_PlayerStatistic_Update, gameOverMsg);

            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Engine_PlayLobbyMusic);
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Engine_StartLoadEnvAndMusic, false);

            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Network_PostMatchSent);
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.MainGame_PostMatchResultShow);
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.MainGame_PostMatchComplete);

            // Marks the data as replay after all post-match events are sent.
            ELNONEX.Utils.Services.Get<MainGameDataManager>().IsReplay = true;
            
            return null;
        }

        /// <summary>
        /// Only GameOver and CountDownToStart are handled, and the payload must be a GameStep.
        /// </summary>
        private ELNONEX.Event.EventResult OnGameStepChanged(System.Object eventData)
        {
            switch ((ELNONEX.RB.Enums.GameStep)eventData)
            {
                case ELNONEX.RB.Enums.GameStep.GameOver:
                    m_joystickInstructionShown = false;
                    break;
                case ELNONEX.RB.Enums.GameStep.CountDownToStart:
                    // Restores normal time in case a countdown begins while the game is still
                    // paused.
                    if (UnityEngine.Time.timeScale != 1.0f)
                    {
                        UnityEngine.Time.timeScale = 1.0f;
                    }

                    PopupManager.Instance.CloseLoadingUI();
                    // Runs on the first countdown only, and not while FtueStatus says the FTUE
                    // should start.
                    if (m_isFirstPlaySFX && !FtueStatus.ShouldStart())
                    {
                        SoundManager.Instance.PlaySfxVolumeFade(true, SoundManager.SFX_DEFINE.SFX_CROWD, 0.0f, 0.5f, true, 5f);
                        SoundManager.Instance.PlaySfxVolumeFade(true, SoundManager.SFX_DEFINE.SCC_CROWD_INTENSIFYING, 0.0f, 0.5f, true, 5f);
                        ELNONEX.Utils.Services.Get<ELNONEX.Service.VibrationService>().PlayVibration(ELNONEX.Service.VibrationService.VibrationType.MATCH_START);

                        // Cubemap switch
                        ELNONEX.Utils.Services.Get<CubemapService>().SwitchToSceneCubemap();

                        m_isFirstPlaySFX = false;
                    }

                    // Practice: Hit Ball,   First time point to joystick area
                    var mode = ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode;
                    // Hit-ball practice modes reach TASK_BEGIN through the profile checks once per
                    // game-over cycle. Otherwise, a needed FTUE message bar holds the match in
                    // TASK_FTUE_INTRO until its button is clicked, and all other cases begin the
                    // countdown at once.
                    if (!m_joystickInstructionShown && 
                            (
                                mode == GameMode.Practice_HitBall || 
                                mode == GameMode.Practice_HitBallWithBoost ||
                                mode == GameMode.Practice_HitBallWithBrake ||
                                mode == GameMode.Practice_HitBallWithJump
                            )
                    )
                    {
                        ShowFtueJoystickInstructionThenBegin(mode);
                        // Set even when the helper returns early because the player or profile is
                        // missing, in which case the task state stays where it was.
                        m_joystickInstructionShown = true;
                    }
                    else if (Services.Get<MiniGameService>().IsNeedToShowFtueMsgBar())
                    {
                        TaskManager.ChangeState(TASK_FTUE_INTRO);
                        Services.Get<MiniGameService>().ShowFTUEMessage();
                        ListenForEvent(EGameEvents.UI_FTUE_MESSAGE_BUTTON_CLICK, OnFtueMessageClick, 0);
                    }
                    else
                    {
                        TaskManager.ChangeState(TASK_BEGIN);
                    }

                    break;
            }

            return null;
        }

        /// <summary>
        /// One-shot handler: the listener is removed first, then the message bar is marked finished
        /// and the countdown state starts.
        /// </summary>
        private ELNONEX.Event.EventResult OnFtueMessageClick(System.Object eventData)
        {
            StopListenForEvent(EGameEvents.UI_FTUE_MESSAGE_BUTTON_CLICK);
            Services.Get<MiniGameService>().SetMiniGameMsgBarFinish();
            TaskManager.ChangeState(TASK_BEGIN);
            return null;
        }

        /// <summary>
        /// Needs both a local player and that player's profile; if either is missing, it logs the
        /// problem and does not enter the countdown state.
        /// </summary>
        private void ShowFtueJoystickInstructionThenBegin(GameMode mode)
        {
            LocalPlayerCtrl player = Services.Get<PlayerManager>().GetLocalPlayer(false);
            if (player == null)
            {
                RiDebug.LogError("Unable to find local player data");
                return;
            }

            ELNONEX.HTTPRequests.GetProfile.ProfileDataRoot profile = player.GetProfile();
            if (profile == null)
            {
                RiDebug.LogError("Unable to find player profile data");
                return;
            }

            TaskManager.ChangeState(TASK_BEGIN);
        }
        private void OnWin()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_CHEERING, false, false, 0.0f, 0.5f, 1.0f);
        }

        /// <summary>
        /// A harder reset than the lobby path. The debug UI and every page, popup and window are
        /// destroyed, and BulletWorld_OnGameOver is sent. The dedicated client is disconnected when
        /// present, and the state machine restarts from InitLoadingState.
        /// </summary>
        private ELNONEX.Event.EventResult OnEngineRestart(System.Object data)
        {
            ELNONEX.MainUiManager.Instance.HideScDebugUI();

            ELNONEX.Utils.Services.Get<MainGameDataManager>().IsGameOver = false;

            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.BulletWorld_OnGameOver, null);

            PopupManager.Instance.DestroyAllBasePage();
            PopupManager.Instance.DestroyAllPopups();
            PopupManager.Instance.DestroyAllWindows();

            if (Services.Has<ELNONEX.Networking.Client.DedicatedClient>())
            {
                Services.Get<ELNONEX.Networking.Client.DedicatedClient>().Disconnect();
            }

            ELNONEX.Utils.Services.Get<MainGameDataManager>().m_teamRedNames = null;
            ELNONEX.Utils.Services.Get<MainGameDataManager>().m_teamBlueNames = null;
            ELNONEX.Utils.Services.Get<MainGameDataManager>().m_HeadIcons.Clear();

            Time.timeScale = 1;

            // Reset Entry Fee
            ELNONEX.Utils.Services.Get<MainGameDataManager>().EntryFee = 0;

            StateManager.ChangeState(new InitLoadingState(StateManager));
            return null;
        }
        /// <summary>
        /// Ignores its payload. It serves the record-mode button event and is also called directly
        /// after a multiplayer post-match.
        /// </summary>
        private ELNONEX.Event.EventResult OnRecordModeClicked(System.Object eventDate)
        {
            OnStartRecordMode();
            
            return null;
        }
        /// <summary>
        /// Withdraws the main UI popup request and shows the victory result state.
        /// </summary>
        private void ChangeToGameResultTask()
        {
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UI_MainUI_Popup_Request, false);
            TaskManager.ChangeState(TASK_VICTORY_RESULT);
        }
        /// <summary>
        /// Enters the highlight state, hides the menu background and requests the main UI popup.
        /// OnRecordBackClicked reverses the popup and background through ChangeToGameResultTask and
        /// ShowMainBg.
        /// </summary>
        private void OnStartRecordMode()
        {           
            TaskManager.ChangeState(TASK_RECORD_HIGHLIGHT);
            ELNONEX.MainUiManager.Instance.ShowMainBg(false);
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UI_MainUI_Popup_Request, true);
        }

        private ELNONEX.Event.EventResult OnRecordBackClicked(object eventData)
        {
            ChangeToGameResultTask();
            ELNONEX.MainUiManager.Instance.ShowMainBg(true);
            return null;
        }

        /// <summary>
        /// Sends an in-match status of true over HTTP once the RTA connection event arrives.
        /// </summary>
        private ELNONEX.Event.EventResult OnRTAConnected(System.Object evtData)
        {
            ELNONEX.HTTPRequests.SetInMatchStatus.Send(true);
            return null;
        }
    }
}
