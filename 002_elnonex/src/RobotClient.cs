/*
 * Drives one scripted test player through a fixed chain of steps: HTTP login, reading matchmaking
 * info, clearing any earlier queue entry, starting matchmaking, confirming the pending match, then
 * opening a game-server connection. SetCurStep is the single entry for each step. OnStepEntered
 * fires that step's request, and the request's callback or a realtime notice calls SetCurStep for
 * the next one. Pending and ready notices can come from both the polled RobotRTAService and the
 * game event listener, so each handler unsubscribes from both. Once connected, RobotClientNetLayer
 * routes server packets back into OnClientInit and OnMatchDataSetup.
 */
using ELNONEX;
using ELNONEX.Utils;
using ELNONEX.Networking.Client;
using ELNONEX.Networking.Sockets;
using ELNONEX.HTTPRequests;
using ELNONEX.Event;
using System.Collections.Generic;
using ELNONEX.Networking.Messages;
using ELNONEX.Networking.Realtime;
using ELNONEX.Networking.Realtime.Messages;
using ELNONEX.Networking;
using UnityEngine;
using ri;
using ri.Data;
using ri.MainGame;
using LiteNetLib.Utils;
using static ELNONEX.RB.Enums;

public class RobotClient : MonoBehaviour
{
    /// <summary>
    /// Steps are entered in declared order from Login to ConnectToServer; None is the state before
    /// Init and has no action when entered.
    /// </summary>
    public enum Step
    {
        None,
        Login,
        GetMatchInfo,
        StartMatch,
        ReadyMatch,
        ConnectToServer,
    }

    private RobotClientNetLayer m_netlayer;
    private RobotRTAService m_rtaService;

    /// <summary>
    /// The same car id goes into both the matchmaking start request and the player info packet, so
    /// the two agree.
    /// </summary>
    private const int SELECT_CAR_ID = 62;
    private GameEventListener m_eventListener;
    private HttpRequestManager m_requestMgr;

    private string m_deviceId;
    private string m_session;
    /// <summary>
    /// Caller-supplied id that builds the device id and is handed to the net layer for its logs and
    /// connect events; the controller can give several robots the same id, and they then log in
    /// with the same device id.
    /// </summary>
    private int m_id = 0;
    /// <summary>
    /// Assigned by the game server in the ClientConnected packet and used only to build this
    /// robot's name in SendPlayerInfo.
    /// </summary>
    private byte m_playerId;
    /// <summary>
    /// Parsed from the login session; the team-type lookups in OnMatchReady and OnMatchDataSetup
    /// use it.
    /// </summary>
    private long m_userId;
    private int m_wagerId;
    private string m_location;

    /// <summary>
    /// Set by OnMatchReady before ConnectToServer is entered, which reads host and port from it.
    /// </summary>
    private MatchmakingMatchReady m_matchReadyData;
    /// <summary>
    /// Set by OnMatchPending before ReadyMatch is entered, which sends its matchId.
    /// </summary>
    private MatchmakingPending m_matchPendingData;
    private PvpServerData m_pvpServerData; // for debuging

    private Step m_curStep = Step.None;
    public Step curStep { get { return m_curStep; } }

    /// <summary>
    /// LobbyInitialized makes the component remove itself; the request manager is per robot, so
    /// each robot keeps its own user id and session.
    /// </summary>
    void Awake()
    {
        m_eventListener = new GameEventListener();
        m_eventListener.ListenForEvent(EGameEvents.LobbyInitialized, OnLobbyInit);
        m_requestMgr = new HttpRequestManager();
    }

    void Start()
    {

    }

    /// <summary>
    /// Releases every subscription on the listener, including the matchmaking ones added in the
    /// StartMatch step.
    /// </summary>
    private void OnDestroy()
    {
        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
        }
    }

    /// <summary>
    /// Both connections are polled here on the main thread; neither exists until its step has run,
    /// hence the null checks.
    /// </summary>
    private void Update()
    {
        if (m_netlayer != null)
        {
            m_netlayer.Update();
        }
        if (m_rtaService != null)
        {
            m_rtaService.OnUpdate();
        }
    }

    /// <summary>
    /// Stores identity and queue parameters, builds a device id such as RobotTest_3 for id 3, and
    /// starts the Login step at once; wagerId and location are used only by the StartMatch request.
    /// </summary>
    public void Init(int id, int wagerId = 0, string location = "")
    {
        m_id = id;
        m_wagerId = wagerId;
        m_location = location;
        m_deviceId = string.Format("RobotTest_{0}", id);
        Connect();
    }

    public void Connect()
    {
        SetCurStep(Step.Login);
    }

    /// <summary>
    /// Creates the game-server connection for the ConnectToServer step; the 15 is passed to
    /// NetLayer.Init unchanged.
    /// </summary>
    private void InitClient(string address, int port, string connectionKey)
    {
        RiDebug.LogFormat("[RobotClient] InitClient address = {0}, port = {1}", address, port);
        m_netlayer = new RobotClientNetLayer();
        m_netlayer.SetRobotClient(m_id, this);
        m_netlayer.Init(connectionKey, address, port, 15);
    }

    /// <summary>
    /// Receives game-step changes from the net layer; no step triggers any action here.
    /// </summary>
    public void OnServerGameStepChanged(object eventData)
    {
        GameStep step = (GameStep)eventData;
        switch (step)
        {
            case GameStep.Init:
                break;
        }
    }

    /// <summary>
    /// Runs after the server's ClientConnected packet: it records the player id and asks for a
    /// custom match with no preset players. Team size comes from the debug data manager, and the
    /// event id is the current tournament only for EVENT matchmaking, otherwise 0.
    /// </summary>
    public void OnClientInit(ClientConnected.Data clientConnectData)
    {
        m_playerId = clientConnectData.playerId;
        var data = new SetUpCustomMatch.Data();
        data.gameMode = GameMode.Normal;
        data.stadiumId = 1;
        data.teamSize = (byte)Services.Get<ScDebugDataManager>().PlayerTeamSize;
        data.players = new SetUpCustomMatch.PlayerData[0];
        if (Services.Get<ScDebugDataManager>().RobotMatchType == NetworkDataManager.MatchMakingType.EVENT)
        {
            data.eventId = Services.Get<TournamentService>().GetCurrentId();
        }
        else
        {
            data.eventId = 0;
        }

        m_netlayer.SendSetUpCustomMatch(data);
    }

    /// <summary>
    /// Answers the server's SetUpCustomMatch reply by sending this robot's player info; the team
    /// type comes from the same CreateMatchService lookup OnMatchReady used to decide whether to
    /// connect.
    /// </summary>
    public void OnMatchDataSetup()
    {
        m_netlayer.SendPlayerInfo(string.Format("RobotClient{0}", m_playerId), m_userId,SELECT_CAR_ID, 0, 7, 1, 0, string.Empty, string.Empty, string.Empty, Services.Get<CreateMatchService>().GetPlayerTeamType(m_userId), new List<PlayerInfo.SkillCardData>().ToArray(), "botsessionsid");
    }

    /// <summary>
    /// Every transition passes through here: the leaving hook sees the old step, then the entered
    /// hook starts the new step's request. Setting the same step again sends its request again.
    /// </summary>
    public void SetCurStep(Step newStep)
    {
        OnStepBefored(curStep);
        m_curStep = newStep;
        OnStepEntered(m_curStep);
    }

    private void OnStepEntered(Step step)
    {
        switch (step)
        {
            // OnAuth moves on to GetMatchInfo only when a session comes back; a null session
            // leaves the robot in Login.
            case Step.Login:
                {
                    var robotAuth = new RobotAuth();
                    robotAuth.Send(m_deviceId, m_requestMgr,OnAuth);
                }
                break;
            case Step.GetMatchInfo:
                {
                    var robotGetMatchMakingInfo = new RobotGetMatchMakingInfo();
                    robotGetMatchMakingInfo.Send(m_requestMgr,OnGetMatchInfoFinish);
                }
                break;
            // The start request's callback only logs. Progress comes from the Pending and Ready
            // events subscribed just below, after the request has been sent.
            case Step.StartMatch:
                {
                    var robotSendMatchMakingStart = new RobotSendMatchMakingStart();
                    MatchPlayerData playerData = new MatchPlayerData();
                    playerData.SelectCarId = SELECT_CAR_ID;
                    playerData.PlayerName = m_deviceId;
                    playerData.SelectedTopperSku = string.Empty;
                    playerData.SelectedWheelSku = string.Empty;
                    robotSendMatchMakingStart.Send(m_requestMgr,Services.Get<ScDebugDataManager>().RobotMatchType, playerData, new long[0], m_location, Services.Get<ScDebugDataManager>().PlayerTeamSize, m_wagerId, OnStartMatchFinish);
                    m_eventListener.ListenForEvent(EGameEvents.RTA_MatchMaking_MatchReady, OnMatchReady);
                    // The match found is confirmed for the robot too before it is placed.
                    m_eventListener.ListenForEvent(EGameEvents.RTA_MatchMaking_Pending, OnMatchPending);
                }
                break;
            case Step.ReadyMatch:
                {
                    var robotSendMatchMakingReady = new RobotSendMatchMakingReady();
                    robotSendMatchMakingReady.Send(m_requestMgr, m_matchPendingData.matchId, OnReadyFinish);
                }
                break;
            // Host and port come from the match-ready data, not from the address given to Init.
            case Step.ConnectToServer:
                {
                    InitClient(m_matchReadyData.host, m_matchReadyData.port, "fakeConnectionKey");
                }
                break;
        }
    }

    private void OnStepBefored(Step step)
    {
        switch (step)
        {
            case Step.Login:
                break;
        }
    }

    /// <summary>
    /// If the server reports a pending domain, that queue entry is cancelled first and StartMatch
    /// follows in the cancel callback; with none, StartMatch follows at once.
    /// </summary>
    private void OnGetMatchInfoFinish(PvpServerData serverData)
    {
        m_pvpServerData = serverData;
        RiDebug.LogError("[RobotClient] OnGetMatchInfoFinish serverData = " + m_pvpServerData);

        if (!string.IsNullOrEmpty(m_pvpServerData.data.pendingDomain))
        {
            var robotSendMatchMakingCancel = new RobotMatchMakingCancel();
            robotSendMatchMakingCancel.Send(m_requestMgr, m_pvpServerData.data.pendingDomain, OnCancelMatchFinish);
        }
        else
        {
            OnCancelMatchFinish();
        }
    }

    private void OnCancelMatchFinish()
    {
        SetCurStep(Step.StartMatch);
    }

    private EventResult OnLobbyInit(object eventData)
    {
        Destroy(this);
        return null;
    }

    /// <summary>
    /// Can arrive through either the realtime callback or the game event, so both are cleared
    /// before the data is stored, and later deliveries do not reach this handler.
    /// </summary>
    private EventResult OnMatchReady(object eventData)
    {
        RiDebug.LogError("[ RobotClient] OnMatchReady start");
        m_eventListener.StopListeningForEvent(EGameEvents.RTA_MatchMaking_MatchReady);
        m_rtaService.OnMatchmakingMatchReadyCb = null;
        m_matchReadyData = (MatchmakingMatchReady)eventData;
        // With no local player (the load test), the robot seats its match's sides; a player's process seats them on its own ready.
        if (Services.Get<PlayerManager>().GetLocalPlayer() == null)
        {
            Services.Get<CreateMatchService>().SeatMatchSides(m_matchReadyData);
        }
        // Team type is checked after a 3 second timer, not at once. NONE means this user has no
        // side in the match, so the component removes itself instead of connecting.
        Services.Get<TimerManager>().Schedule(3f, (timer) =>
        {
            var teamType = Services.Get<CreateMatchService>().GetPlayerTeamType(m_userId);
            if ((teamType == TeamType.NONE))
            {
                Destroy(this);
            }
            else
            {
                SetCurStep(Step.ConnectToServer);
            }
       }, null);
        return null; 
    }

    /// <summary>
    /// Same double unsubscribe as OnMatchReady, then the stored pending data feeds the ReadyMatch
    /// step.
    /// </summary>
    private EventResult OnMatchPending(object eventData)
    {
        m_eventListener.StopListeningForEvent(EGameEvents.RTA_MatchMaking_Pending);
        m_rtaService.OnMatchmakingMatchPendingCb = null;
        m_matchPendingData = (MatchmakingPending)eventData;
        SetCurStep(Step.ReadyMatch);
        return null;
    }

    private void OnReadyFinish( bool isOK)
    {
        RiDebug.LogError("[RobotClient] OnReadyFinish isOK = " + isOK);
    }

    private void OnStartMatchFinish()
    {
        RiDebug.LogError("[RobotClient] OnStartMatchFinish start");
    }

    /// <summary>
    /// On success it gives the robot's request manager the user id and token, stops auth listening,
    /// and creates the realtime service with the same token before moving to GetMatchInfo;
    /// long.Parse throws if userId is not numeric.
    /// </summary>
    private void OnAuth(RobotAuth.SessionData sessionData)
    {
        RiDebug.LogError("[RobotClient] OnAuth start");
        if (sessionData != null)
        {
            RiDebug.LogError("[RobotClient] get session sd = " + sessionData);
            m_requestMgr.SetUserId(sessionData.userId);
            m_requestMgr.SetSession(sessionData.sessionToken);
            m_requestMgr.StopListenAuth();
            // The robot's own realtime line brings the matchmaking messages addressed to it.
            m_rtaService = new RobotRTAService(sessionData.sessionToken);
            m_rtaService.OnMatchmakingMatchPendingCb = pending => OnMatchPending(pending);
            m_rtaService.OnMatchmakingMatchReadyCb = ready => OnMatchReady(ready);
            m_userId = long.Parse(sessionData.userId);
            SetCurStep(Step.GetMatchInfo);
        }
    }
}
