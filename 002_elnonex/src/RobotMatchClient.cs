/*
 * Drives one robot through a party matchmaking test under RobotMatchController: Init logs in, then
 * the controller has it either host and invite teammates or wait for an invitation, and finally
 * calls StartToMatch. Each phase reports back through an Action<RobotMatchClient> stored by the
 * public method that starts it, so the controller can count finished robots. After login a
 * RobotRTAService, polled in Update, delivers invitations, pending matches and ready matches to
 * private handlers. ReadyToMatch and IsStartToMatch are public flags the controller reads across
 * all robots.
 */
using LiteNetLib;
using LiteNetLib.Utils;
using ELNONEX;
using ELNONEX.HTTPRequests;
using ELNONEX.Networking;
using ELNONEX.Networking.Client;
using ELNONEX.Networking.Messages;
using ELNONEX.Networking.Realtime;
using ELNONEX.RB;
using static ELNONEX.Timer;
using ELNONEX.Utils;
using ri.Data;
using System.Collections.Generic;
using UnityEngine;

public class RobotMatchClient : MonoBehaviour
{
    /// <summary>
    /// Format strings filled with RobotId: id 4 gives ROBOT_MATCH_TEST_4 as device id and
    /// RobotMatch_4 as name.
    /// </summary>
    public const string ROBOT_DEVICE_ID = "ROBOT_MATCH_TEST_{0}";
    public const string ROBOT_NAME = "RobotMatch_{0}";
    private const int SELECT_CAR_ID = 62;

    public int RobotId;
    public long UserId;
    public string RobotName;
    public string RobotDeviceId;
    /// <summary>
    /// Filled by InvitePlayer and sent with the matchmaking start; robots that never host leave it
    /// empty.
    /// </summary>
    public List<long> TeammateIds = new List<long>();
    /// <summary>
    /// Set by the controller once this robot's team setup is done; IsStartToMatch is set here when
    /// a match is ready.
    /// </summary>
    public bool ReadyToMatch;
    public bool IsStartToMatch;
    public RobotMatchType Type;

    private HttpRequestManager m_requestMgr;
    private ELNONEX.Networking.Realtime.RobotRTAService m_rtaService;

    private System.Action<RobotMatchClient> m_initFinishCallback;
    private System.Action<RobotMatchClient> m_inviteFinishCallback;
    private System.Action<RobotMatchClient> m_onHostInviteFinishCallback;
    private System.Action<RobotMatchClient> m_onStartToMatchFinishCallback;
    private ELNONEX.Event.GameEventListener m_eventListener;
    private ri.Data.MatchmakingPending m_matchPendingData;
    private PvpServerData m_pvpServerData;

    /// <summary>
    /// Names the game object after the robot, creates its own request manager and listener, and
    /// logs in at once; initFinishCb runs only after a successful login.
    /// </summary>
    public void Init(int robotId, System.Action<RobotMatchClient> initFinishCb)
    {
        RobotId = robotId;
        RobotDeviceId = string.Format(ROBOT_DEVICE_ID, RobotId);
        m_initFinishCallback = initFinishCb;
        gameObject.name = RobotName = string.Format(ROBOT_NAME, RobotId);
        m_requestMgr = new HttpRequestManager();
        m_eventListener = new ELNONEX.Event.GameEventListener();
        Auth();
    }

    private void Update()
    {
        if (m_rtaService != null)
        {
            m_rtaService.OnUpdate();
        }
    }

    private void OnDestroy()
    {
        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
        }
        m_eventListener = null;
    }

    private void Auth()
    {
        var robotAuth = new RobotAuth();
        robotAuth.Send(RobotDeviceId, m_requestMgr, OnAuth);
    }

    /// <summary>
    /// With a null session nothing is called back, so the controller's count of logged-in robots
    /// never reaches its total.
    /// </summary>
    private void OnAuth(RobotAuth.SessionData sessionData)
    {
        RiDebug.LogError("[RobotMatchClient] OnAuth start");
        if (sessionData != null)
        {
            RiDebug.LogError("[RobotMatchClient] get session sd = " + sessionData);
            m_requestMgr.SetUserId(sessionData.userId);
            m_requestMgr.SetSession(sessionData.sessionToken);
            UserId = long.Parse(sessionData.userId);
            m_rtaService = new RobotRTAService(sessionData.sessionToken);
            m_rtaService.OnMatchMakerTeamInvitationCb = OnGetHostInvite;
            m_rtaService.OnMatchmakingMatchReadyCb = OnMatchReady;
            m_rtaService.OnMatchmakingMatchPendingCb = OnMatchMakingPendingFinish;
            if (m_initFinishCallback != null)
            {
                m_initFinishCallback(this);
            }
        }
    }

    /// <summary> 主动邀请队友</summary>
    public void InvitePlayer( List<RobotMatchClient> teammates, int teamSize,System.Action<RobotMatchClient> onHostInviteFinishCallback)
    {
        // Replaces TeammateIds with the given robots' user ids and sends a QUICK team invitation
        // for teamSize; the callback runs when the request finishes, whatever isOK is.
        m_onHostInviteFinishCallback = onHostInviteFinishCallback; 
        TeammateIds.Clear();
        for( var i = 0; i < teammates.Count; ++i)
        {
            var teammate = teammates[i];
            TeammateIds.Add(teammate.UserId);
        }
        var robotInviteMatchMakerTeammates = new RobotSendMatchMakerTeammatesInvitation();
        robotInviteMatchMakerTeammates.Send(m_requestMgr, NetworkDataManager.MatchMakingType.QUICK,TeammateIds.ToArray(), new MatchPlayerData(), teamSize, 0, OnInviteRequestFinish);
    }

    private void OnInviteRequestFinish(bool isOK)
    {
        if (m_onHostInviteFinishCallback != null)
        {
            m_onHostInviteFinishCallback(this);
        }
    }

    // 等待host邀请
    private void OnGetHostInvite(MatchMakerTeamInvitation invitationData)
    {
        // Answers an incoming invitation with false for the inviter; the completion handler then
        // sends a second answer with true for the id it receives.
        var robotSendMatchMakingInviteResponse = new RobotSendMatchMakerRespondTeammateInvitation();
        robotSendMatchMakingInviteResponse.Send(m_requestMgr, false, invitationData.invitedBy, new MatchPlayerData(), OnTeamCancelInviteFinish);
    }

    /// <summary>
    /// Only stores the callback that OnTeamInviteFinish runs once this robot's accepting answer
    /// completes.
    /// </summary>
    public void OnHostInvitation( int inviteBy,System.Action<RobotMatchClient> inviteFinishCb)
    {
        RiDebug.LogErrorFormat( "[RobotMatchClient] name = {0} OnTeamInvitation ",RobotName);
        m_inviteFinishCallback = inviteFinishCb;
    }

    private void OnTeamCancelInviteFinish(long inviteId)
    {
        RiDebug.LogErrorFormat("[RobotMatchClient] OnTeamCancelInviteFinish name = {0}, inviteId = {1}",RobotName,inviteId);
        var robotSendMatchMakingInviteResponse = new RobotSendMatchMakerRespondTeammateInvitation();
        robotSendMatchMakingInviteResponse.Send(m_requestMgr, true, inviteId, new MatchPlayerData(), OnTeamInviteFinish);
    }

    private void OnTeamInviteFinish(long inviteId)
    {
        RiDebug.LogErrorFormat("[RobotMatchClient] OnTeamInviteFinish name = {0}, inviteId = {1}", RobotName, inviteId);
        if ( m_inviteFinishCallback != null)
        {
            m_inviteFinishCallback(this);
        }
    }

    #region start to match
    /// <summary>
    /// Same sequence as RobotClient: fetch matchmaking info, cancel any pending domain, then start.
    /// finishCb runs when a match-ready notice arrives, not when the start request returns.
    /// </summary>
    public void StartToMatch(System.Action<RobotMatchClient> finishCb)
    {
        m_onStartToMatchFinishCallback = finishCb;
        var robotGetMatchMakingInfo = new RobotGetMatchMakingInfo();
        robotGetMatchMakingInfo.Send(m_requestMgr, OnGetMatchInfoFinish);
    }

    private void OnGetMatchInfoFinish(PvpServerData serverData)
    {
        m_pvpServerData = serverData;
        RiDebug.LogError("[RobotClient] OnGetMatchInfoFinish serverData = " + m_pvpServerData);
        if (!string.IsNullOrEmpty(m_pvpServerData.data.pendingDomain))
        {
            var robotMatchMakingCancel = new RobotMatchMakingCancel();
            robotMatchMakingCancel.Send(m_requestMgr,m_pvpServerData.data.pendingDomain, OnCancelMatchFinish);
        }
        else
        {
            OnCancelMatchFinish();
        }
    }

    /// <summary>
    /// Starts QUICK matchmaking with the teammate ids and the controller's TEST_TEAM_SIZE, a fixed
    /// region and wager 0. No callback is given, so progress depends on the realtime callbacks.
    /// </summary>
    private void OnCancelMatchFinish()
    {
        var robotSendMatchMakingStart = new RobotSendMatchMakingStart();
        MatchPlayerData playerData = new MatchPlayerData();
        playerData.SelectCarId = SELECT_CAR_ID;
        playerData.PlayerName = RobotName;
        playerData.SelectedTopperSku = string.Empty;
        playerData.SelectedWheelSku = string.Empty;
        robotSendMatchMakingStart.Send(m_requestMgr,NetworkDataManager.MatchMakingType.QUICK, playerData, TeammateIds.ToArray(), "nam-1", RobotMatchController.TEST_TEAM_SIZE, 0, null);
    }

    /// <summary>
    /// Clears its own callback before confirming, so a repeated pending notice does not send a
    /// second ready request.
    /// </summary>
    private void OnMatchMakingPendingFinish(ri.Data.MatchmakingPending pendingData)
    {
        RiDebug.LogError("[ RobotClient] OnMatchMakingPendingFinish start");
        m_rtaService.OnMatchmakingMatchPendingCb = null;
        m_matchPendingData = pendingData;
        var robotSendMatchMakingReady =new RobotSendMatchMakingReady();
        robotSendMatchMakingReady.Send(m_requestMgr,m_matchPendingData.matchId, null);
    }

    /// <summary>
    /// IsStartToMatch is set before the callback so the controller's all-robots check counts this
    /// robot.
    /// </summary>
    private void OnMatchReady( MatchmakingMatchReady readyData)
    {
        RiDebug.LogErrorFormat("[RobotClient] OnMatchReady name = {0}", RobotName);
        m_rtaService.OnMatchmakingMatchReadyCb = null;
        IsStartToMatch = true;
        if (m_onStartToMatchFinishCallback != null)
        {
            m_onStartToMatchFinishCallback(this);
        }
    }
    #endregion
}
