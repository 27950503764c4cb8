/*
 * Queues news-center requests (challenges, friend requests, room invitations and match-room
 * challenges) that arrive as game events, and shows them one at a time in the lobby's
 * NewsCenterUI. HandleRequest stamps each request with a reject time, drops duplicates and appends
 * it to m_requests. CheckAndShowRequest moves the head into m_currentRequest, and RequestStartAnim
 * displays it once the lobby state allows. Accepting, dismissing, auto-closing, or a cancelled or
 * started challenge all remove the request through HandleRemoveRequest and then call
 * CheckAndShowRequest, so the next item appears. m_showingRequest gates these steps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ELNONEX.Utils;
using ELNONEX.Networking.Realtime;
using ELNONEX.Challenge;
using ELNONEX.HTTPRequests;
using ELNONEX.Event;
using ELNONEX.StateManagement;

namespace ELNONEX
{
    /// <summary>
    /// All work happens in the event handlers subscribed in the constructor, and RequestStartAnim
    /// reaches the instance through Services.Get&lt;NewsCenterServices&gt;().
    /// </summary>
    public class NewsCenterServices
    {
        /// <summary>
        /// Each request's type field selects its reject time, its display panel and its accept or
        /// dismiss action. The two room types are read for a matchKey.
        /// </summary>
        public enum RequestType
        {
            CHANLLENGE = 0,
            FRIEND,
            INVITE_JOIN_ROOM,
            MATCH_ROOM_CHALLENGE,
        }

        /// <summary>
        /// FIFO queue of waiting requests. Only index 0 is ever moved to m_currentRequest, and the
        /// request being shown is no longer in this list.
        /// </summary>
        private List<GameEventTypes.NewsCenterRequestBase> m_requests = new List<GameEventTypes.NewsCenterRequestBase>();
        /// <summary>
        /// Set to true when RequestStartAnim actually displays m_currentRequest, and back to false
        /// only in HideRequest. While it is true, CheckAndShowRequest moves nothing out of the
        /// queue.
        /// </summary>
        private bool m_showingRequest;
        private ELNONEX.Event.GameEventListener m_eventListener;
        private NewsCenterUI m_newsCenterUI;
        /// <summary>
        /// Can be set while m_showingRequest is false when RequestStartAnim was blocked.
        /// OnLobbyInit or a switch to GARAGE then retries showing it.
        /// </summary>
        private GameEventTypes.NewsCenterRequestBase m_currentRequest;
        /// <summary>
        /// Lobby tasks during which the news center is hidden and no request may start showing. The
        /// list is filled in the constructor.
        /// </summary>
        private List<LobbyState.ETask> m_ignoreTaskState = new List<LobbyState.ETask>();
        /// <summary>
        /// Set when a match-room challenge is accepted outside LobbyState, so the join can happen
        /// later. RequestStartAnim clears it when showing is blocked.
        /// </summary>
        private bool m_isNeedJoinRoom;

        // In seconds
        private const int IGNORE_CHALLENGE_TIME = 30;

        /// <summary>
        /// The field has no initializer, so the listener is always created here before the handlers
        /// are subscribed.
        /// </summary>
        public NewsCenterServices()
        {
            if (null == m_eventListener)
            {
                m_eventListener = new GameEventListener();
            }

            m_eventListener.ListenForEvent(EGameEvents.Lobby_OnInit, OnLobbyInit);
            m_eventListener.ListenForEvent(EGameEvents.Lobby_OnChangeTask, OnLobbyTaskChange);

            m_eventListener.ListenForEvent(EGameEvents.NewsCenter_AddRequest, HandleRequest);
            m_eventListener.ListenForEvent(EGameEvents.NewsCenter_RequestOK, OnRequestOK);
            m_eventListener.ListenForEvent(EGameEvents.NewsCenter_RequestDismiss, OnRequestDismiss);
            m_eventListener.ListenForEvent(EGameEvents.Network_RespondedToFriendRequestDone, OnRespondedToFriendRequestDone);

            m_eventListener.ListenForEvent(EGameEvents.CreateMatch_ChallengeCanceled, OnChallengeCanceled);
            m_eventListener.ListenForEvent(EGameEvents.CreateMatch_ChallengeStarted, OnChallengeStarted);

            m_ignoreTaskState.Add(LobbyState.ETask.GACHA_PLATFORM);
            m_ignoreTaskState.Add(LobbyState.ETask.MATCH_LOADING);
        }

        public NewsCenterUI m_NewsCenterUI
        {
            get { return m_newsCenterUI; }
        }

        public bool IsNeedJoinRoom
        {
            get { return m_isNeedJoinRoom; }
            set { m_isNeedJoinRoom = value; }
        }

        /// <summary>
        /// Uses the same server epoch unit that HandleRequest used for rejectTime. A rejectTime
        /// equal to the current time does not count as timed out yet.
        /// </summary>
        private bool IsRequestTimeout(GameEventTypes.NewsCenterRequestBase p_request)
        {
            if(p_request.rejectTime < Services.Get<RTAService>().GetServerEpocTime())
            {
                return true;
            }

            return false;
        }

        private void OnDisable()
        {
            if( null == MainUiManager.Instance)
            {
                return;
            }
            MainUiManager.Instance.HideNewsCenterUI();
        }

        private EventResult OnUpdate()
        {
            TestRequest();
            return null;
        }

        private void TestRequest()
        {
            if(UnityEngine.Input.GetKeyDown(KeyCode.Z))
            {
                GameEventTypes.FriendRequest newMsg = new GameEventTypes.FriendRequest()
                {
                    show = true,
                    text = string.Format(LocalizationManager.Localize("FRIENDS_DIALOG_INVITE_FROM_X_TO_BE_FRIENDS"), "test"),
                    userID = 0
                };

                Services.Get<EventManager>().SendEvent(EGameEvents.NewsCenter_AddRequest, newMsg);
            }
        }

        /// <summary>
        /// Checks the gates in order and returns false at the first one that blocks: a loading
        /// window or matchmaking loading UI, a current timeline task in m_ignoreTaskState, the
        /// store or leaderboard flows, a physics-world state, or no bound NewsCenterUI. An event
        /// with no response or a null Response counts as not blocking.
        /// </summary>
        private bool CheckRequestStartAnim()
        {
            if (PopupManager.Instance.IsCurrentWindowLoadingUI() || MainUiManager.Instance.IsMatchMakingLoadingUIActive())
            {
                return false;
            }

            ELNONEX.Event.EventResult response = Services.Get<EventManager>().SendEvent(EGameEvents.Timeline_GetCurrentTask);
            if (null != response)
            {
                object retVal = response.Response;
                if (null != retVal)
                {
                    LobbyState.ETask currentTask = (LobbyState.ETask)retVal;
                    if (IsInIgnoreTaskState(currentTask))
                    {
                        return false;
                    }
                }
            }

            response = Services.Get<EventManager>().SendEvent(EGameEvents.System_IsEnterStoreProcess);
            if (null != response)
            {
                object retVal = response.Response;
                if (null != retVal)
                {
                    if ((bool)retVal)
                    {
                        return false;
                    }
                }
            }

            response = Services.Get<EventManager>().SendEvent(EGameEvents.System_IsEnterLeaderboardProcess);
            if (null != response)
            {
                object retVal = response.Response;
                if (null != retVal)
                {
                    if ((bool)retVal)
                    {
                        return false;
                    }
                }
            }

            // Inside BulletPhysWorldState, requests may appear only in Practice_FreePlay or
            // Practice_FreePlayWithAI.
            if (RiEngine.Instance.StateMgr.CurrentState is BulletPhysWorldState)
            {
                if (Services.Get<NetworkDataManager>().GameMode != GameMode.Practice_FreePlay
                    && Services.Get<NetworkDataManager>().GameMode != GameMode.Practice_FreePlayWithAI)
                {
                    return false;
                }
            }

            if (null == m_newsCenterUI)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// When blocked, it sends NewsCenter_ChallengeRequestDone and clears IsNeedJoinRoom. It
        /// leaves m_currentRequest set and m_showingRequest false, so the request waits for the
        /// next OnLobbyInit or GARAGE switch instead of being dropped.
        /// </summary>
        private void RequestStartAnim()
        {
            if (null == m_currentRequest)
            {
                return;
            }

            if (!CheckRequestStartAnim())
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.NewsCenter_ChallengeRequestDone);
                Services.Get<NewsCenterServices>().IsNeedJoinRoom = false;
                return;
            }

            m_showingRequest = true;

            m_newsCenterUI.SetVisible(true);

            // Room-type requests subscribe to their match and look it up by matchKey before their
            // panel is shown.
            switch (m_currentRequest.type)
            {
                case RequestType.CHANLLENGE:
                    break;
                case RequestType.INVITE_JOIN_ROOM:
                case RequestType.MATCH_ROOM_CHALLENGE:
                    // CHANLLENGE requests are not room invitations, so they skip this cast.
                    GameEventTypes.MatchRoomInvitationUI info = (GameEventTypes.MatchRoomInvitationUI)m_currentRequest;
                    ChallengeSubscribe.Send(info.matchKey);
                    FindChallenge.Send(info.matchKey);
                    break;
                default:
                    break;
            }

            // Room-type requests get the challenge panel, which starts in its loading state. Every
            // other type uses the friend-request panel.
            switch (m_currentRequest.type)
            {
                case RequestType.INVITE_JOIN_ROOM:
                case RequestType.MATCH_ROOM_CHALLENGE:
                    StartChallengeRequestAnim();
                    break;
                default:
                    StartNormalRequestAnim();
                    break;
            }            
        }

        private void StartNormalRequestAnim(){
            m_newsCenterUI.ShowFriendRequest(true);
            ShowRequest();
        }

        private void StartChallengeRequestAnim(){
            m_newsCenterUI.m_ChallengeUI.Setup(m_currentRequest);
            m_newsCenterUI.m_ChallengeUI.ShowLoadingUI(true);
            m_newsCenterUI.ShowChallengeRequest(true);
        }

        /// <summary>
        /// Only the normal path arms the auto-close timer, so requests shown through
        /// StartChallengeRequestAnim are never closed by OnAutoClose.
        /// </summary>
        private void ShowRequest()
        {
            m_newsCenterUI.ShowRequest(m_currentRequest);

            // The timer carries this specific request. If it fires after a different request has
            // become current, IsSameRequest fails and nothing is hidden.
            Services.Get<TimerManager>().Schedule(IGNORE_CHALLENGE_TIME, OnAutoClose, m_currentRequest);
        }

        /// <summary>
        /// Removes the timed request, then tries the next queued one. CheckAndShowRequest does
        /// nothing if another request is still showing.
        /// </summary>
        private void OnAutoClose(Timer timer)
        {
            GameEventTypes.NewsCenterRequestBase request = (GameEventTypes.NewsCenterRequestBase)timer.Data;

            HandleRemoveRequest(request);

            CheckAndShowRequest();
        }

        /// <summary>
        /// Binds m_newsCenterUI, which CheckRequestStartAnim requires, and retries any current
        /// request that was blocked before the lobby was ready.
        /// </summary>
        private EventResult OnLobbyInit(object eventData)
        {
            MainUiManager.Instance.ShowNewsCenterUI();

            m_newsCenterUI = MainUiManager.Instance.NewsCenterUI;

            m_newsCenterUI.ShowFriendRequest(false);

            RequestStartAnim();

            return null;
        }

        /// <summary>
        /// Ignored tasks hide the news center. Only GARAGE rebinds the UI and retries the current
        /// request; other tasks leave the UI unchanged.
        /// </summary>
        private EventResult OnLobbyTaskChange(object eventData)
        {
            LobbyState.ETask task = (LobbyState.ETask)eventData;
            if (IsInIgnoreTaskState(task))
            {
                MainUiManager.Instance.HideNewsCenterUI();
                return null;
            }

            if (task == LobbyState.ETask.GARAGE)
            {
                MainUiManager.Instance.ShowNewsCenterUI();

                m_newsCenterUI = MainUiManager.Instance.NewsCenterUI;

                m_newsCenterUI.ShowFriendRequest(false);

                RequestStartAnim();
            }

            return null;
        }

        private bool IsInIgnoreTaskState(LobbyState.ETask task)
        {
            for (int i = 0; i < m_ignoreTaskState.Count; ++i)
            {
                if (task == m_ignoreTaskState[i])
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A request with show false is a withdrawal and is removed instead of queued. Otherwise it
        /// gets a rejectTime: at server time 1,000,000, a CHANLLENGE gets 1,000,000 + 30 * 1000 =
        /// 1,030,000, and the other types get 1,010,000. It is appended only if IsSameRequest
        /// matches neither the shown request nor any queued one.
        /// </summary>
        private EventResult HandleRequest(object eventData)
        {
            GameEventTypes.NewsCenterRequestBase request = eventData as GameEventTypes.NewsCenterRequestBase;

            if (!request.show)
            {
                HandleRemoveRequest(request);
                return null;
            }

            long serverTime = Services.Get<RTAService>().GetServerEpocTime();

            switch (request.type)
            {
                case RequestType.CHANLLENGE:
                    RiDebug.Log("made challenge news item");
                    request.rejectTime = serverTime + IGNORE_CHALLENGE_TIME * 1000L;
                    break;
                case RequestType.FRIEND:
                    RiDebug.Log("made friend news item");
                    GameEventTypes.FriendRequest friendData = (GameEventTypes.FriendRequest)request;

                    // A friend request from a muted user is never queued. A rejection is sent from
                    // a timer scheduled after 1, in the same unit as IGNORE_CHALLENGE_TIME.
                    if (Services.Get<ChatManager>().IsMutedUser(friendData.userID))
                    {
                        Services.Get<TimerManager>().Schedule(1, (timer) =>
                        {
                            RespondToFriendRequest.Send(friendData.userID, false);
                            RiDebug.Log("[Friend] Auto reject the friend request from muted players");
                        });
                        return null;
                    }
                    else
                    {
                        // For a sender who is not muted, the list of received friend requests is
                        // refreshed.
                        GetRecievedFriendRequests.Send();
                    }
                    
                    request.rejectTime = serverTime + 10000L;
                    break;
                case RequestType.MATCH_ROOM_CHALLENGE:
                    request.rejectTime = serverTime + 10000L;
                    break;
                case RequestType.INVITE_JOIN_ROOM:
                    request.rejectTime = serverTime + 10000L;
                    break;
            }

            if (m_currentRequest == null || !m_currentRequest.IsSameRequest(request))
            {
                bool requestExists = false;
                for (int i = 0; i < m_requests.Count; ++i)
                {
                    if (m_requests[i].IsSameRequest(request))
                    {
                        requestExists = true;
                        break;
                    }
                }

                // CheckAndShowRequest runs only for a new entry, so a duplicate never triggers a
                // show.
                if (!requestExists)
                {
                    m_requests.Add(request);
                    CheckAndShowRequest();
                }
            }

            return null;
        }

        /// <summary>
        /// Promotes the queue head only when the FTUE is done and nothing is showing. Timed-out
        /// heads and finished challenges are removed and the method calls itself again, so one call
        /// skips a whole run of stale entries. For example, a queue of [timed-out friend, live
        /// invite] shows the invite.
        /// </summary>
        private void CheckAndShowRequest()
        {
            if (FtueStatus.ShouldStart())
            {
                RiDebug.Log("User is a newb, not passed the FTUE, should not show challenge request");
                return;
            }

            if (!m_showingRequest)
            {
                RiDebug.Log("not showing a request, will add one");

                if (m_requests.Count <= 0)
                {
                    return;
                }

                if (IsRequestTimeout(m_requests[0]))
                {
                    RiDebug.Log(string.Format("Request is timeout, msg : {0}", m_requests[0].text));
                    m_requests.RemoveAt(0);
                    CheckAndShowRequest();
                }
                else
                {
                    switch (m_requests[0].type)
                    {
                        case RequestType.CHANLLENGE:
                            // A challenge that ChallengeManager has no data for is still shown.
                            // Only a known, finished challenge is skipped.
                            GameEventTypes.ChallengeSetupInvitationUI invitationData = m_requests[0] as GameEventTypes.ChallengeSetupInvitationUI;
                            Data challenge = Services.Get<ChallengeManager>().GetChallengeData(invitationData.challengeId);
                            if (challenge != null && challenge.IsFinished())
                            {
                                RiDebug.Log(string.Format("Challenge is finished, id : {0}, msg : {1}", invitationData.challengeId, invitationData.text));
                                m_requests.RemoveAt(0);
                                CheckAndShowRequest();
                            }
                            else
                            {
                                m_currentRequest = new GameEventTypes.NewsCenterRequestBase();
                                m_currentRequest = m_requests[0];

                                m_requests.RemoveAt(0);

                                RequestStartAnim();
                            }
                            break;
                        case RequestType.FRIEND:
                            m_currentRequest = m_requests[0];
                            m_requests.RemoveAt(0);
                            RequestStartAnim();
                            break;
                        case RequestType.MATCH_ROOM_CHALLENGE:
                            m_currentRequest = m_requests[0];
                            m_requests.RemoveAt(0);
                            RequestStartAnim();
                            break;
                        case RequestType.INVITE_JOIN_ROOM:
                            m_currentRequest = m_requests[0];
                            m_requests.RemoveAt(0);
                            RequestStartAnim();
                            break;
                    }
                }
            }
            else
            {
                RiDebug.Log("There's already a request showing");
            }
        }

        // Remove the request in request list, and also see if we have to hide away the current request in showing
        private void HandleRemoveRequest(GameEventTypes.NewsCenterRequestBase requestData)
        {
            if (requestData == null)
            {
                return;
            }

            for (int i = 0, imax = m_requests.Count; i < imax; ++i)
            {
                if (m_requests[i].IsSameRequest(requestData))
                {
                    RemoveRequest(requestData, i);
                    break;
                }
            }
            // Runs even when nothing matched in the queue, because the request may be the one
            // already taken off the queue and currently shown.
            HandleRemoveCurrentRequest(requestData);
        }

        private void HandleRemoveCurrentRequest(GameEventTypes.NewsCenterRequestBase requestData)
        {
            if (m_currentRequest != null && m_currentRequest.IsSameRequest(requestData))
            {
                HideRequest();
            }
        }

        /// <summary>
        /// Removal by index with a bounds check. The requestData argument is not consulted.
        /// </summary>
        private void RemoveRequest(GameEventTypes.NewsCenterRequestBase requestData, int requestIdx)
        {
            if (requestIdx < 0 || requestIdx >= m_requests.Count)
            {
                return;
            }
            m_requests.RemoveAt(requestIdx);
        }

        /// <summary>
        /// Performs the accept action, then removes the request and shows the next one. Accepting a
        /// CHANLLENGE also dismisses every queued request. MATCH_ROOM_CHALLENGE outside LobbyState
        /// only sets m_isNeedJoinRoom. INVITE_JOIN_ROOM has no action here and is simply removed.
        /// </summary>
        private EventResult OnRequestOK(object eventData)
        {
            GameEventTypes.NewsCenterRequestBase request = (GameEventTypes.NewsCenterRequestBase)eventData;

            switch (request.type)
            {
                case RequestType.CHANLLENGE:
                    GameEventTypes.ChallengeSetupInvitationUI challengeInvitationData = (GameEventTypes.ChallengeSetupInvitationUI)request;

                    Services.Get<EventManager>().SendEvent(EGameEvents.Network_AcceptChallengeStarted, challengeInvitationData.challengeId);

                    if (null != m_requests && m_requests.Count > 0)
                    {
                        List<GameEventTypes.NewsCenterRequestBase> pendingRequests = new List<GameEventTypes.NewsCenterRequestBase>(m_requests);
                        for (int i = 0; i < pendingRequests.Count; ++i)
                        {
                            // Each dismiss event removes from m_requests, so this loop walks a
                            // copy of the queue.
                            Services.Get<EventManager>().SendEvent(EGameEvents.NewsCenter_RequestDismiss, pendingRequests[i]);
                        }
                    }

                    break;
                case RequestType.FRIEND:
                    GameEventTypes.FriendRequest friendData = (GameEventTypes.FriendRequest)request;

                    RespondToFriendRequest.Send(friendData.userID, true);

                    Services.Get<Service.CountlyService>().SendFriendAccepted();
                    Services.Get<EventManager>().SendEvent(EGameEvents.Network_AcceptedFriendInvite, friendData.userID);
                    break;
                case RequestType.MATCH_ROOM_CHALLENGE:

                    GameEventTypes.MatchRoomChallengeUI matchInvitationData = (GameEventTypes.MatchRoomChallengeUI)request;

                    // Exact type comparison, so a state derived from LobbyState also counts as
                    // outside the lobby.
                    if (RiEngine.Instance.StateMgr.CurrentState.GetType() != typeof(LobbyState))
                    {
                        m_isNeedJoinRoom = true;
                    }
                    else
                    {
                        Services.Get<CreateMatchService>().ChallengeAcceptClicked(matchInvitationData);
                    }
                    break;
            }

            // Removal must come first: HideRequest is what resets m_showingRequest and lets
            // CheckAndShowRequest bring up the next request.
            HandleRemoveRequest(request);

            CheckAndShowRequest();

            return null;
        }

        /// <summary>
        /// Sends the rejection for the request's type, then removes it and advances the queue as
        /// OnRequestOK does. INVITE_JOIN_ROOM has no rejection to send.
        /// </summary>
        private EventResult OnRequestDismiss(object eventData)
        {
            GameEventTypes.NewsCenterRequestBase request = (GameEventTypes.NewsCenterRequestBase)eventData;
            if (null != request)
            {
                switch (request.type)
                {
                    case RequestType.CHANLLENGE:
                        GameEventTypes.ChallengeSetupInvitationUI challengeInvitationData = (GameEventTypes.ChallengeSetupInvitationUI)request;
                        Services.Get<EventManager>().SendEvent(EGameEvents.Network_DismissChallenge, challengeInvitationData.challengeId);
                        break;
                    case RequestType.FRIEND:
                        GameEventTypes.FriendRequest friendData = (GameEventTypes.FriendRequest)request;
                        RespondToFriendRequest.Send(friendData.userID, false);
                        break;
                    case RequestType.MATCH_ROOM_CHALLENGE:
                        GameEventTypes.MatchRoomChallengeUI matchInvitationData = (GameEventTypes.MatchRoomChallengeUI)request;
                        Services.Get<CreateMatchService>().ChallengeDismissClicked(matchInvitationData);
                        break;
                }
            }
            else
            {
                RiDebug.LogWarning("Dismiss data is null!");
            }

            // Also reached when request is null: HandleRemoveRequest returns early on null, and
            // CheckAndShowRequest still runs.
            HandleRemoveRequest(request);

            CheckAndShowRequest();

            return null;
        }

        /// <summary>
        /// The only place m_showingRequest goes false. Clearing m_currentRequest keeps a later
        /// RequestStartAnim from showing the hidden request again.
        /// </summary>
        private void HideRequest()
        {
            m_showingRequest = false;

            m_newsCenterUI.HideRequest();

            m_currentRequest = null;
        }

        /// <summary>
        /// Returns empty for null and for CHANLLENGE and FRIEND requests, so those never match a
        /// non-empty key.
        /// </summary>
        private string GetChallengeMatchKey(GameEventTypes.NewsCenterRequestBase requestBase)
        {
            if (null != requestBase)
            {
                switch (requestBase.type)
                {
                    case RequestType.MATCH_ROOM_CHALLENGE:
                        return ((GameEventTypes.MatchRoomChallengeUI)requestBase).matchKey;
                    case RequestType.INVITE_JOIN_ROOM:
                        return ((GameEventTypes.MatchRoomInvitationUI)requestBase).matchKey;
                }
            }

            return string.Empty;
        }
        
        /// <summary>
        /// Collects matches first and removes them afterwards, because HandleRemoveRequest changes
        /// m_requests, which this loop scans.
        /// </summary>
        private void RemoveRequestByChallengeMatchKey(string matchKey)
        {
            List<GameEventTypes.NewsCenterRequestBase> removeRequestList = new List<GameEventTypes.NewsCenterRequestBase>();
            string requestMatchKey = string.Empty;
            if (m_currentRequest != null)
            {
                requestMatchKey = GetChallengeMatchKey(m_currentRequest);
                if (requestMatchKey.Equals(matchKey))
                {
                    removeRequestList.Add(m_currentRequest);
                }
            }

            for (int i = 0; i < m_requests.Count; ++i)
            {
                requestMatchKey = GetChallengeMatchKey(m_requests[i]);
                if (!string.IsNullOrEmpty(requestMatchKey) && requestMatchKey.Equals(matchKey))
                {
                    removeRequestList.Add(m_requests[i]);
                }
            }

            for (int i = 0; i < removeRequestList.Count; ++i)
            {
                HandleRemoveRequest(removeRequestList[i]);
            }
        }

        /// <summary>
        /// Hides the shown request without touching the queue and without calling
        /// CheckAndShowRequest, so the next request waits until another event advances the queue.
        /// </summary>
        private EventResult OnRespondedToFriendRequestDone(object data)
        {
            HideRequest();
            return null;
        }

        /// <summary>
        /// A cancelled challenge and a started one both lead to the same clean-up by match key.
        /// </summary>
        private EventResult OnChallengeCanceled(object eventData)
        {
            string matchKey = (string)eventData;
            RemoveRequestByChallengeMatchKey(matchKey);
            return null;
        }

        private EventResult OnChallengeStarted(object eventData)
        {
            GameEventTypes.ChallengeStartedData data = (GameEventTypes.ChallengeStartedData)eventData;
            RemoveRequestByChallengeMatchKey(data.matchKey);
            return null;
        }

        /// <summary>
        /// Dismissal goes through events, which change m_requests, so the loop indexes a copy.
        /// </summary>
        public void DismissCertainRequestType(RequestType type)
        {
            if (null != m_currentRequest && m_currentRequest.type == type)
            {
                // Goes through NewsCenter_RequestDismiss so each request also gets its type's
                // rejection, not only local removal.
                Services.Get<EventManager>().SendEvent(EGameEvents.NewsCenter_RequestDismiss, m_currentRequest);
            }

            List<GameEventTypes.NewsCenterRequestBase> queuedRequests = new List<GameEventTypes.NewsCenterRequestBase>(m_requests);
            for (int i = 0; i < queuedRequests.Count; ++i)
            {
                if (queuedRequests[i].type == type)
                {
                    Services.Get<EventManager>().SendEvent(EGameEvents.NewsCenter_RequestDismiss, queuedRequests[i]);
                }
            }
        }

        /// <summary>
        /// Removes matching room requests locally, both queued and shown, with no dismiss event, so
        /// no rejection is sent. Both room types are read through MatchRoomInvitationUI for
        /// matchKey. The shown request is appended last, so it is hidden after the queue entries
        /// are gone.
        /// </summary>
        public void ClearInviteJoinChallengeRequests(string matchKey)
        {
            List<GameEventTypes.NewsCenterRequestBase> requests = new List<GameEventTypes.NewsCenterRequestBase>(m_requests);
            if (null != m_currentRequest)
            {
                requests.Add(m_currentRequest);
            }

            for(int i = 0; i < requests.Count; ++i)
            {
                switch (requests[i].type)
                {
                    case RequestType.MATCH_ROOM_CHALLENGE:
                    case RequestType.INVITE_JOIN_ROOM:
                        GameEventTypes.MatchRoomInvitationUI invitationUI = (GameEventTypes.MatchRoomInvitationUI)requests[i];
                        if(invitationUI.matchKey.Equals(matchKey))
                        {
                            HandleRemoveRequest(requests[i]);
                        }
                        break;
                }
            }
        }
    }
}
