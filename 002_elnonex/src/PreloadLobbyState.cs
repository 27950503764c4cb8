/// <summary>
/// Loading-screen state that runs a PreloadLobbyTask and, when preloading reports finished, plays a
/// wipe transition and then switches to LobbyState. Update counts down from TIME_OUT and asks once
/// for an engine restart if preloading has not finished by then. A preload-restart or
/// engine-restart event tears down popups, network and timer services and loaded resources, then
/// returns to InitLoadingState.
/// </summary>
public class PreloadLobbyState : ELNONEX.StateManagement.GameState
{
    //--------------------------------る ･ω･) る--------------------------------
    #region constants
    private long STATE_PRELOAD;
    private long STATE_FINISH;
    private const float TIME_OUT = 60.0f;
    /// <summary>
    /// Remaining time before a restart is requested; it starts at TIME_OUT and is reduced by each
    /// frame's deltaTime.
    /// </summary>
    private float m_currentTime;
    /// <summary>
    /// Set once the restart request has been sent, so the request is never repeated even though the
    /// countdown keeps running below zero.
    /// </summary>
    private bool m_isRestart;
    #endregion

    //--------------------------------る ･ω･) る--------------------------------
    #region game state
    public PreloadLobbyState(ELNONEX.StateManagement.StateManager stateManager) : base(stateManager)
    {
        m_currentTime = TIME_OUT;
    }

    public override void Init()
    {
        STATE_PRELOAD = TaskManager.CreateState();
        STATE_FINISH = TaskManager.CreateState();

        TaskManager.AddTask(new PreloadLobbyTask(), STATE_PRELOAD);

        ListenForEvent(EGameEvents.Preload_Lobby_Finished, OnPreloadFinished);
        ListenForEvent(EGameEvents.Preload_Lobby_Restarted, OnPreloadRestarted);
        ListenForEvent(EGameEvents.Engine_Restart, OnEngineRestart);

        // Entering STATE_PRELOAD activates the PreloadLobbyTask added to that state above.
        TaskManager.ChangeState(STATE_PRELOAD);

        CreateScreen();

        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.GameLoadLobby, null);
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);

        m_currentTime -= deltaTime;

        // For example, at a steady 0.02 per frame the countdown reaches zero after 3000 frames.
        if (m_currentTime <= 0)
        {
            if (!m_isRestart)
            {
                ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.GameRequestEngineRestart, null);
                m_isRestart = true;
            }
        }
    }

    #endregion

    //--------------------------------る ･ω･) る--------------------------------
    #region helper
    private void CreateScreen()
    {
        ELNONEX.MainUiManager.Instance.ShowInitLoadingScreen(true);
    }

    private void DestroyScreen()
    {
        ELNONEX.MainUiManager.Instance.ShowInitLoadingScreen(false);
    }
    #endregion

    //--------------------------------る ･ω･) る--------------------------------
    #region Event

    private ELNONEX.Event.EventResult OnPreloadFinished(object eventData)
    {
        // The lobby switch waits for the wipe transition to end, through the OnTrasitionFinish
        // callback.
        ELNONEX.MainUiManager.Instance.PlayWipeTransition(OnTrasitionFinish);
        return null;
    }

    private void OnTrasitionFinish()
    {
        // Order: the task state moves to STATE_FINISH, the loading screen is hidden, the lobby
        // state is entered, and only then is GameRequestLobby sent.
        TaskManager.ChangeState(STATE_FINISH);
        DestroyScreen();
        StateManager.ChangeState(new ELNONEX.StateManagement.LobbyState(StateManager));

        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.GameRequestLobby, null);
    }

    private ELNONEX.Event.EventResult OnPreloadRestarted(object eventData)
    {
        Restart();
        return null;
    }

    private ELNONEX.Event.EventResult OnEngineRestart(object eventData)
    {
        Restart();
        return null;
    }

    private void Restart()
    {
        // Sent first, so listeners can clear their data before the services below are reset.
        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.ClearDataForEngineRestart, null);

        PopupManager.Instance.DestroyAllBasePage();
        PopupManager.Instance.DestroyAllPopups();
        PopupManager.Instance.DestroyAllWindows();

        ELNONEX.Utils.Services.Get<ELNONEX.HTTPRequests.HttpRequestManager>().Reset();

        // The realtime and ping services are guarded with Has, so the restart also works when they
        // are not registered.
        if (ELNONEX.Utils.Services.Has<ELNONEX.Networking.Realtime.RTAService>())
        {
            ELNONEX.Utils.Services.Get<ELNONEX.Networking.Realtime.RTAService>().Disconnect(true);
        }

        if (ELNONEX.Utils.Services.Has<ELNONEX.PingService>())
        {
            ELNONEX.Utils.Services.Get<ELNONEX.PingService>().StopRepeatedPing();
        }

        ELNONEX.MainUiManager.Instance.ClearPreloadUI();
        ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().ClearLoading();
        ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().Clear();

        ELNONEX.Utils.Services.Get<ELNONEX.GameVehicleManager>().StopPreloadCars();

        ELNONEX.Utils.Services.Get<ELNONEX.TimerManager>().RemoveAll();
    
        // Runs last, after all teardown above, so loading starts again from a cleared state.
        StateManager.ChangeState(new InitLoadingState(StateManager));
    }
    #endregion
}
