/*
 * Runs the client side of a LiteNetLib connection to the match server. Init tears down any earlier
 * session and connects, Update must be called regularly so PollEvents can deliver the listener
 * callbacks below, and Stop ends the session. Incoming packets are dispatched by their first byte
 * in OnNetworkReceive, either to a handle method that updates shared services or straight into an
 * EventManager event for other systems. The handshake runs as a chain: ClientConnected triggers
 * SendSetUpCustomMatch, then the server's SetUpCustomMatchDone triggers SendPlayerInfo and
 * EVT_NETWORK_READY. Every Send method serializes into one shared writer and does nothing until
 * OnPeerConnected has stored the server peer.
 */
using LiteNetLib;
using LiteNetLib.Utils;
using ELNONEX.Event;
using ELNONEX.Networking.Messages;
using ELNONEX.RB;
using ELNONEX.RB.Data;
using ELNONEX.Service;
using ELNONEX.Utils;
using ri;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using ELNONEX.Event;

namespace ELNONEX.Networking.Client
{
    /// <summary>
    /// Implements LiteNetLib's INetEventListener, so the On* methods are called by m_client from
    /// inside PollEvents. Match and player state lives in services fetched through Services.Get,
    /// not in this class.
    /// </summary>
    public class NetLayer : INetEventListener
    {
        /// <summary>
        /// Server peer stored by OnPeerConnected; null before connecting and after that peer
        /// disconnects, and each Send method checks it before writing anything.
        /// </summary>
        NetPeer m_server;
        /// <summary>
        /// Null until Init and after Stop. OnMatchVariableChange and Update check it, but
        /// SetPacketLossSimulate and OnNetworkReceiveUnconnected use it directly, so they need Init
        /// to have run.
        /// </summary>
        NetClient m_client;
        /// <summary>
        /// One writer reused by every Send method; each resets it first so a packet holds only its
        /// own message.
        /// </summary>
        NetDataWriter m_dataWriter;
        /// <summary>
        /// Last round-trip value reported through OnNetworkLatencyUpdate; 0 until the first report
        /// arrives.
        /// </summary>
        int m_latency;
        /// <summary>
        /// Subscription to EVT_MATCH_VARIABLE_CHANGE, created in Init and destroyed in Stop.
        /// </summary>
        GameEventListener m_eventListener;

        public NetLayer()
        {

        }

        /// <summary>
        /// Starts a new session. The writer is created before Stop runs, and Stop disposes any
        /// previous client and listener and clears NetworkDataManager, so calling Init again
        /// replaces the old session. ReliableResendTime is four update periods, e.g. updateTime 15
        /// gives 60. Connect only starts the attempt; m_server is set later in OnPeerConnected.
        /// </summary>
        public void Init(string connectionKey, string addr, int port, int updateTime)
        {
            m_dataWriter = new NetDataWriter();
            Stop();

            m_client = new NetClient(this, connectionKey);
            m_client.NatPunchEnabled = true;
            m_client.UpdateTime = updateTime;
            m_client.ReliableResendTime = updateTime * 4;
            m_client.Start();
            m_client.Connect(addr, port);

            m_eventListener = new GameEventListener();
            // Latency simulation settings are copied only when this event fires after Init; Init
            // itself does not apply them.
            m_eventListener.ListenForEvent((int)EGameEvents.EVT_MATCH_VARIABLE_CHANGE, OnMatchVariableChange, ELNONEX.Event.EventManager.PROCESS_TYPE.FROM_NOW_ON);

        }

        /// <summary>
        /// Copies the latency simulation switch and its min/max range from MatchVariablesDataObject
        /// onto the client, casting the times to int. Does nothing once the client has been
        /// stopped, and always returns null as the EventResult.
        /// </summary>
        EventResult OnMatchVariableChange(object eventObj)
        {
            if (this == null)
            {
                return null;
            }

            if (m_client == null)
            {
                return null;
            }

            m_client.SimulateLatency = Services.Get<MatchVariablesDataObject>().OpenSimulateLatency;
            m_client.SimulationMinLatency = (int)Services.Get<MatchVariablesDataObject>().LatencyMinTime;
            m_client.SimulationMaxLatency = (int)Services.Get<MatchVariablesDataObject>().LatencyMaxTime;

            return null;
        }

        /// <summary>
        /// Reports only that a client object exists, from Init until Stop, even while the
        /// connection is pending or after the server dropped it. The Send methods instead check
        /// m_server, which is set once the server accepts.
        /// </summary>
        public bool IsConnect()
        {
            return (m_client != null);
        }

        /// <summary>
        /// Any value above 0 turns loss simulation on and also becomes the loss chance, e.g. 10
        /// sets chance 10. A value of 0 or less turns it off but is still stored as the chance.
        /// </summary>
        public void SetPacketLossSimulate(int lossValue)
        {
            m_client.SimulatePacketLoss = lossValue > 0 ? true : false;
            m_client.SimulationPacketLossChance = lossValue;
        }

        /// <summary>
        /// The network callbacks in this class are delivered from PollEvents, so nothing is
        /// received or handled unless this is called regularly.
        /// </summary>
        public void Update()
        {
            if (m_client != null)
            {
                m_client.PollEvents();
            }
        }

        /// <summary>
        /// Stops and drops the client first, then the event subscription, then clears
        /// NetworkDataManager. The first two steps are skipped when already done, so calling Stop
        /// twice does not touch a released object.
        /// </summary>
        public void Stop()
        {
            if (m_client != null)
            {
                m_client.Stop();
                m_client = null;
            }

            if (m_eventListener != null)
            {
                m_eventListener.Destroy();
                m_eventListener = null;
            }

            Services.Get<NetworkDataManager>().Clear();
        }

        /// <summary>
        /// Storing the peer enables every Send method; EVT_CLIENT_CONNECTED is then raised with no
        /// payload.
        /// </summary>
        public virtual void OnPeerConnected(NetPeer peer)
        {
            m_server = peer;
            RiDebug.Log("[Client] connected to " + peer.EndPoint.ToString());
            Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_CLIENT_CONNECTED, null);
        }

        /// <summary>
        /// Clears m_server only if the dropped peer is the stored server, which stops all sends;
        /// the reason becomes the EVT_DISCONNECTED payload.
        /// </summary>
        public virtual void OnPeerDisconnected(NetPeer peer, DisconnectReason reason, int socketErrorCode)
        {
            if (peer == m_server)
                m_server = null;
            // Uses an empty string in the log when the peer is null.
            string peerStr = peer == null ? string.Empty : peer.EndPoint.ToString();
            RiDebug.Log("[Client] disconnected from " + peerStr + " because " + reason.ToString());
            Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_DISCONNECTED, reason);
        }

        public void OnNetworkError(NetEndPoint endPoint, int socketErrorCode)
        {
            RiDebug.LogFormat("[Client] Network error from {0} because {1}", endPoint, socketErrorCode);
        }

        #region OnNetWorkReceive
        /// <summary>
        /// First handshake step: records the player id the server assigned, builds the
        /// SetUpCustomMatch request from local state and sends it back to the server.
        /// </summary>
        void handleClientConnected(NetDataReader reader)
        {
            ClientConnected.Data msg = new ClientConnected.Data();
            // If the payload cannot be parsed, msg keeps its defaults (player id 0), version is
            // set to 1 and the handshake continues anyway.
            try
            {
                msg = ClientConnected.Read(reader);

            }
            catch
            {
                msg.version = 1;
            }
            RiDebug.Log("[Client] Got ClientConnected : " + msg.ToString());

            NetworkDataManager networkDataMgr = Services.Get<NetworkDataManager>();
            SetUpCustomMatch.Data data = new SetUpCustomMatch.Data();
            networkDataMgr.PlayerId = msg.playerId;


            // A pending custom match is used once: the flag is cleared and the stored CustomMatch
            // data is sent as is, including its players.
            if (networkDataMgr.IsCustomMatch)
            {
                networkDataMgr.IsCustomMatch = false;

                data = networkDataMgr.CustomMatch;
            }
            else
            {
                // Otherwise the stadium id and resource id both come from WagerId for wager
                // matchmaking, or are both 1; e.g. WagerId 3 gives stadium 3 and resource 3.
                if (networkDataMgr.CurrentMatchMakingType == NetworkDataManager.MatchMakingType.WAGER)
                {
                    data.stadiumId = (ushort)Services.Get<CreateMatchService>().WagerId;
                    data.stadiumResId = (ushort)Services.Get<CreateMatchService>().WagerId;
                }
                else
                {
                    data.stadiumId = 1;
                    data.stadiumResId = 1;
                }

                // An empty array rather than null, because SendSetUpCustomMatch drops data whose
                // players is null.
                data.players = new SetUpCustomMatch.PlayerData[0];
                data.teamSize = (byte)Services.Get<CreateMatchService>().GetTeamSize();
            }

            // Event matchmaking overrides eventId and team size after either branch, even for a
            // stored custom match.
            if (networkDataMgr.CurrentMatchMakingType == NetworkDataManager.MatchMakingType.EVENT)
            {
                data.eventId = Services.Get<TournamentService>().GetCurrentId();
                data.teamSize = (byte)Services.Get<CreateMatchService>().GetTeamSize();
            }

            // The game mode always comes from NetworkDataManager, whichever branch built the rest.
            data.gameMode = networkDataMgr.GameMode;
            SendSetUpCustomMatch(data);
        }

        /// <summary>
        /// Second handshake step: stores the server-confirmed setup as CustomMatch, selects its
        /// stadium, replies with the local player's loadout, and raises EVT_NETWORK_READY whether
        /// or not a local player exists.
        /// </summary>
        void handleSetUpCustomMatch(NetDataReader reader)
        {
            SetUpCustomMatch.Data msg = SetUpCustomMatch.Read(reader);
            RiDebug.Log("[Client] Got SetUpCustomMatch : " + msg.ToString());

            NetworkDataManager networkDataMgr = Services.Get<NetworkDataManager>();
            LocalPlayerCtrl player = Services.Get<PlayerManager>().GetLocalPlayer();

            networkDataMgr.CustomMatch = msg;

            // For loading purposes.
            networkDataMgr.PLAYER_NUM = msg.teamSize * 2;

            Services.Get<ri.StadiumDataService>().SelectStadium(msg.stadiumId, msg.stadiumResId);

            // These calls read the local player before the null check further down; a missing
            // local player leaves both ids at zero and the error branch below reports it.
            int unitId = player != null ? player.GetSelectedCarUnitId() : 0;
            int vehicleId = player != null ? player.GetSelectedCarId() : 0;

            if (player != null)
            {
                MainGameDataManager dataMgr = Services.Get<MainGameDataManager>();
                dataMgr.StadiumId = msg.stadiumId;
                List<PlayerInfo.SkillCardData> currentSkillCards = dataMgr.GetPlayerCurrentSkillCards();

                // Car damage and level are sent as 0; the team comes from CreateMatchService for
                // this user id, and the current skill cards are copied into an array.
                SendPlayerInfo(player.Name, player.UserId, vehicleId, unitId, dataMgr.SelectedBoostItemId, 0, 0, dataMgr.SelectedTrailSku, dataMgr.SelectedTopperSku, dataMgr.SelectedWheelSku, Services.Get<CreateMatchService>().GetPlayerTeamType(player.UserId) , currentSkillCards.ToArray());
            }
            else
            {
                RiDebug.LogError("[Client] Local Player Not Exists!");
            }

            Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_NETWORK_READY, null);
        }

        /// <summary>
        /// Handles a player leaving. With exactly one matchmaking player it only raises
        /// EVT_GOT_DISCONNECT, and only when BattleInfo lists exactly two players; the list is left
        /// unchanged in that case.
        /// </summary>
        void handlePlayerDisconnect(NetDataReader reader)
        {
            byte id = PlayerDisconnected.Read(reader);
            RiDebug.Log("[Client] Got player disconnect : " + id.ToString());

            GameEventTypes.EventPlayerDisconnectData sendData;
            sendData = new GameEventTypes.EventPlayerDisconnectData();
            sendData.playerId = id;

            if (Services.Get<NetworkDataManager>().MatchMakingPlayers.Count == 1)
            {
                if (Services.Get<NetworkDataManager>().BattleInfo.players != null)
                {
                    if (Services.Get<NetworkDataManager>().BattleInfo.players.Length == 2)
                    {
                        Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_GOT_DISCONNECT, sendData);
                    }
                }
            }
            else
            {
                // Otherwise removes the first entry with that id and stops; an id not in the list,
                // or an empty list, changes nothing.
                for (int i = 0; i < Services.Get<NetworkDataManager>().MatchMakingPlayers.Count; ++i)
                {
                    if (Services.Get<NetworkDataManager>().MatchMakingPlayers[i].playerId == id)
                    {
                        Services.Get<NetworkDataManager>().MatchMakingPlayers.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The achievement arrives as a raw int; values not defined in AchievementType are dropped
        /// without any event.
        /// </summary>
        void HandlePlayerAchievement(NetDataReader reader)
        {
            int id = reader.GetInt();
            if (System.Enum.IsDefined(typeof(AchievementSettings.AchievementType), id))
            {
                AchievementSettings.AchievementType achievement = (AchievementSettings.AchievementType)id;
                RiDebug.Log("[Client] Got player achievement : " + achievement.ToString());

                Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_PLAY_ACHIEVEMENT_SOUND, achievement);
                // DESTRUCTION also raises the announce event and adds one destroyOthers to the
                // first vehicle marked isMyCar; no other vehicle's stats change.
                if (achievement == AchievementSettings.AchievementType.DESTRUCTION)
                {
                    Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_TURN_DESTORY_ANNOUNCE, null);

                    int vehicle_num = Services.Get<GameVehicleManager>().GetNumGameVehicles();

                    BulletVehicle myVehicle = null;
                    for (int i = 0; i < vehicle_num; i++)
                    {
                        myVehicle = Services.Get<GameVehicleManager>().GetBulletVehicleByIdx(i);
                        if (null != myVehicle && myVehicle.isMyCar)
                        {
                            myVehicle.m_StatsData.destroyOthers++;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the vehicle whose playerId equals crashPlayerId, scanning by index with the first
        /// match winning, starts its explosion and hides it until a CarRespawn message arrives.
        /// </summary>
        void handleCarCrash(NetDataReader reader)
        {
            CarCrash.Data msg = CarCrash.Read(reader);

            byte id = msg.crashPlayerId;

            int vehicle_num = Services.Get<GameVehicleManager>().GetNumGameVehicles();

            BulletVehicle myVehicle = null;

            // The crowd sound plays for every crash message, before the search, even if no vehicle
            // matches.
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SCC_CROWD_AWW, false, false, 0f, 1f, 1f);
            for (int i = 0; i < vehicle_num; i++)
            {
                myVehicle = Services.Get<GameVehicleManager>().GetBulletVehicleByIdx(i);
                if (null != myVehicle && myVehicle.playerId == id)
                {
                    // Own-car extras: camera shake, the HUD crash event, one more beDestroyed and
                    // a second crowd sound with 0.5 in place of 1.
                    if (myVehicle.isMyCar)
                    {
                        MatchVariablesDataObject matchVars = Services.Get<MatchVariablesDataObject>();

                        GameEvents.EventCameraShakeData eventData = new GameEvents.EventCameraShakeData();
                        // Scales all three axes equally, e.g. CameraShakeCarCrash 0.2 gives (0.2,
                        // 0.2, 0.2).
                        eventData.Amount = Vector3.one * matchVars.CameraShakeCarCrash;
                        eventData.Time = matchVars.CameraShakeCarCrashTime;
                        Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_CAMERA_SHAKE, eventData);

                        Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_PLAY_HUD_EVENT_CAR_CRASH, null);
                        myVehicle.m_StatsData.beDestroyed++;
                        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SCC_CROWD_AWW, false, false, 0f, 0.5f, 1f);
                    }

                    Services.Get<VibrationService>().PlayVibration(VibrationService.VibrationType.CAR_CRASH);

                    // The explosion is moved under the vehicle's parent before the vehicle is
                    // deactivated, because a child of an inactive GameObject is not shown. It is
                    // placed at the vehicle's current position, which is also kept in
                    // ExplosionObjPos.
                    myVehicle.ExplosionObj.transform.SetParent(myVehicle.transform.parent);
                    myVehicle.ExplosionObjPos = myVehicle.gameObject.transform.position;
                    myVehicle.ExplosionObj.transform.position = myVehicle.ExplosionObjPos;
                    myVehicle.ExplosionObj.SetActive(true);

                    // Respawn(CRASH) runs while the vehicle is still active; deactivation comes
                    // last.
                    myVehicle.Respawn(ERespawnType.CRASH);
                    myVehicle.gameObject.SetActive(false);
                    break;
                }
            }
        }

        /// <summary>
        /// Reverses handleCarCrash for the matching vehicle. Once the game is over the message is
        /// not even read.
        /// </summary>
        void handleCarRespawn(NetDataReader reader)
        {
            if (Services.Get<MainGameDataManager>().IsGameOver)
            {
                return;
            }
            CarRespawn.Data msg = CarRespawn.Read(reader);

            byte id = msg.respawnPlayerId;
            int vehicle_num = Services.Get<GameVehicleManager>().GetNumGameVehicles();

            BulletVehicle myVehicle = null;

            for (int i = 0; i < vehicle_num; i++)
            {
                myVehicle = Services.Get<GameVehicleManager>().GetBulletVehicleByIdx(i);
                if (myVehicle.playerId == id)
                {
                    if (myVehicle.isMyCar)
                    {
                        Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_PLAY_HUD_EVENT_RESPAWN, null);
                    }

                    // The explosion goes back under the vehicle at local origin and is hidden, so
                    // the next crash can detach it again.
                    myVehicle.ExplosionObj.transform.SetParent(myVehicle.transform);
                    myVehicle.ExplosionObj.transform.localPosition = Vector3.zero;
                    myVehicle.ExplosionObj.SetActive(false);


                    // The vehicle is reactivated before Respawn(RESPAWN), the reverse of the crash
                    // order.
                    myVehicle.gameObject.SetActive(true);

                    myVehicle.Respawn(ERespawnType.RESPAWN);
                    break;
                }
            }
        }

        /// <summary>
        /// Entry point for every connected packet: the first byte selects the MessageType, and each
        /// case's Read consumes the rest in the same field order the matching Write used. Most
        /// cases only log and forward the decoded data as an EventManager payload. A null reader is
        /// ignored.
        /// </summary>
        public virtual void OnNetworkReceive(NetPeer peer, NetDataReader reader)
        {
            if (reader == null)
                return;
            // Any byte not matched by a case below ends in the default branch with a warning, and
            // the packet is dropped.
            MessageType raw_message_type = (MessageType)reader.GetByte();

            switch (raw_message_type)
            {
                case MessageType.TimeFrameState:
                    {
                        TimeFrameState.Data msg = TimeFrameState.Read(reader);
                        Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_NET_TS, msg);
                    }
                    break;
                case MessageType.ClientConnected:
                    {
                        handleClientConnected(reader);
                    }
                    break;
                case MessageType.SetUpCustomMatchDone:
                    {
                        handleSetUpCustomMatch(reader);
                    }
                    break;
                case MessageType.CustomMatchStateChange:
                    {
                        RoomState.Data msg = RoomState.Read(reader);
                        RiDebug.Log("[Client] Got room state : " + msg.ToString());
                        Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_CUSTOM_MATCH_STATE_CHANGE, msg);
                    }
                    break;
                case MessageType.StartMatch:
                    {
                        StartBattle.Data msg = StartBattle.Read(reader);
                        RiDebug.Log("[Client] Got Start battle data = " + msg.ToString());

                        // BattleInfo is stored before the events fire so their handlers can read
                        // it. The stadium is selected again from this message, separately from the
                        // selection made at setup.
                        Services.Get<NetworkDataManager>().BattleInfo = msg;

                        // Generic version of launching a match with different stadium.
                        Services.Get<ri.StadiumDataService>().SelectStadium(msg.stadiumId, msg.stadiumResId);

                        Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_STATE_CHANGE_PLAY_WALK_CUT_SCENE, false);
                        Services.Get<EventManager>().SendEvent((int)EGameEvents.Network_StartBattle, null);
                    }
                    break;
                case MessageType.GameStepChange:
                    {
                        RB.Enums.GameStep gameStep = GameStepChange.Read(reader);
                        RiDebug.Log("[Client] Got gamestep change : " + gameStep.ToString());
                        Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_GAME_STEP_CHANGED, gameStep);
                    }
                    break;
                case MessageType.SyncGoal:
                    {
                        SyncGoal.Data msg = SyncGoal.Read(reader);
                        RiDebug.Log("[Client] Got sync goal : " + msg.ToString());
                        // The score changes before the goal events are raised, so their handlers
                        // see the new score.
                        Services.Get<MainGameDataManager>().ChangeTeamScore(msg.GoalTeam, msg.EarnScore);
                        Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_PLAY_GOAL_EFFECT, null);

                        GameEvents.EventGoalData ed = new GameEvents.EventGoalData(msg);
                        Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_GOAL_SCORED, ed);
                    }
                    break;
                case MessageType.InitialLocations:
                    {
                        InitialLocations.Data msg = InitialLocations.Read(reader);
                        RiDebug.Log("[Client] Got inital locations : " + msg.ToString());
                        Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_SYNC_INITIAL_LOCATIONS, msg);
                    }
                    break;
                case MessageType.GameTime:
                    {
                        int timeMilliseconds = GameTime.Read(reader);
                        Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_NET_GAME_TIME, timeMilliseconds);
                    }
                    break;
                case MessageType.PlayerJoined:
                    {
                        PlayerJoined.Data msg = PlayerJoined.Read(reader);
                        RiDebug.Log("[Client] New player joined: " + msg.ToString());
                        // Entries added here are the ones handlePlayerDisconnect later removes by
                        // player id.
                        Services.Get<NetworkDataManager>().MatchMakingPlayers.Add(msg);
                    }
                    break;
                // These types only go from client to server; here they are logged and their
                // payload is left unread.
                case MessageType.TryAgainMatch:
                case MessageType.PlayerInfo:
                case MessageType.MainGameFinished:
                case MessageType.MainGameCreated:
                    {
                        RiDebug.Log("[Client] Got message that is know but shouldn't have been sent to the client.");
                        break;
                    }
                case MessageType.BoostUpdateNode:
                    {
                        UpdateBoostNode.Data msg = UpdateBoostNode.Read(reader);
                        Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_NET_UPDATE_BOOST_NODE, msg);
                    }
                    break;
                case MessageType.ScoreboardInfo:
                    {
                        RiDebug.Log("[Client] Got Scoreboard Info");
                        GamePlayerStats.Data msg = GamePlayerStats.Read(reader);
                        Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_NET_SCOREBOARD_INFO, msg);
                    }
                    break;
                case MessageType.GameOverInfo:
                    {
                        GamePlayerStats.Data msg = GamePlayerStats.Read(reader);
                        RiDebug.Log("[Client] Got GameOverInfo");
                        Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_NET_GAME_OVER_INFO, msg);
                    }
                    break;
                case MessageType.PlayerDisconnect:
                    {
                        handlePlayerDisconnect(reader);
                    }
                    break;
                case MessageType.PlayerAchievement:
                    {
                        HandlePlayerAchievement(reader);
                    }
                    break;
                case MessageType.CarCrash:
                    {
                        handleCarCrash(reader);
                    }
                    break;
                case MessageType.CarRespawn:
                    {
                        handleCarRespawn(reader);
                    }
                    break;
                case MessageType.GameCountDown:
                    {
                        int count = reader.GetInt();
                        RiDebug.Log("[Client] Got game count down : " + count.ToString());
                        // The count is forwarded as a string, e.g. 3 becomes "3".
                        Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_NET_GAME_COUNT_DOWN, count.ToString());
                    }
                    break;
                case MessageType.RecieveChatMsg:
                    {
                        RiDebug.Log("[Client] Got game chat message");
                        Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_NET_CHAT_MSG, RecieveChatMsg.Read(reader));
                    }
                    break;
                case MessageType.PlaySFX:
                    {
                        RiDebug.Log("[Client] Got PlaySFX");
                        // The sound id travels as a single byte, so only SFX_DEFINE values 0 to
                        // 255 can be requested this way.
                        int soundDefine = reader.GetByte();
                        SoundManager.Instance.PlaySfx((SoundManager.SFX_DEFINE)soundDefine, false, false, 0f, 1f, 1f);
                    }
                    break;
                case MessageType.CaptureFlag:
                    {
                        RiDebug.Log("[Client] Got CaptureFlag");
                        Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_CAPTURE_FLAG_UI, CaptureFlagMessage.Read(reader));
                    }
                    break;
                case MessageType.EmojiResponse:
                {
                        RiDebug.Log("[Client] Got EmojiResponse");
                        Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_EMOJI_RESPONE, EmojiResponse.Read(reader));
                    }
                    break;
				case MessageType.ChangeBallMovingPos:
					{
						ChangeBallMovingPos.Data msg = ChangeBallMovingPos.Read(reader);
						RiDebug.LogFormat("[Client] Got ChangeBall startPos = {0}, EndPos = {1}", msg.StartPos, msg.EndPos);
						Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_NET_CHANGE_BALL, msg);
					}
					break;
				case MessageType.ChangeSocre:
					{
						ChangeSocre.Data msg = ChangeSocre.Read(reader);
						RiDebug.LogFormat("[Client] Got ChangeTeamSocre team = {0}, score = {1}", msg.team, msg.changeScore);
						Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_NET_CHANGE_TEAM_SCORE, msg);
					}
					break;
				case MessageType.PlayBallExplosion:
					{
						PlayBallExplosion.Data msg = PlayBallExplosion.Read(reader);
						RiDebug.LogFormat("[Client] Got PlayBallExplosion type = {0}, pos = {1}", msg.ExplosionType, msg.ExplosionPos);
						Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_NET_BALL_EXPLOSION, msg);
					}
					break;
				case MessageType.MiniGameResetBallTime:
					{
						MiniGameResetBallTime.Data msg = MiniGameResetBallTime.Read(reader);
						RiDebug.LogFormat("[Client] Got MiniGameResetBallTime resetTime = {0}", msg.ResetTime);
						Services.Get<EventManager>().SendEvent((int)EGameEvents.EVT_NET_MINIGAME_RESET_BALL_TIME, msg);
					}
					break;
				default:
                    RiDebug.LogWarning("[Client] Got message that is unknown.");
                    break;
            }
        }

        /// <summary>
        /// Only a discovery response is acted on, and only while the client has no peer yet, so
        /// later responses do not start a second connection.
        /// </summary>
        public void OnNetworkReceiveUnconnected(NetEndPoint endPoint, NetDataReader reader, UnconnectedMessageType msgType)
        {
            if (msgType == UnconnectedMessageType.DiscoveryResponse && m_client.Peer == null)
            {
                RiDebug.Log("[Client] recieved discovery response. connecting to:" + endPoint.ToString());
                m_client.Connect(endPoint);
            }
        }

        public void OnNetworkLatencyUpdate(NetPeer peer, int latency)
        {
            m_latency = latency;
        }

        public int GetLatency()
        {
            return m_latency;
        }
        #endregion

        #region sendnetwork
        /// <summary>
        /// Sends the local player's loadout; dropped without error before the server peer is known.
        /// The protocol version is fixed at 60. The session key comes from MainGameDataManager
        /// unless a non-empty playersessionId overrides it, and the log records only whether a key
        /// is set, not its value.
        /// </summary>
        public void SendPlayerInfo(string name, long userid, int selectedCar, int selectedUnitId, int selectedBoost, int carDamage, int level, string selectedTrail, string selectedTopper, string selectedWheel, ri.MainGame.TeamType team, PlayerInfo.SkillCardData[] cardDatas , string playersessionId = "")
        {
            if (m_server == null)
                return;

            m_dataWriter.Reset();
            PlayerInfo.Data pi = new PlayerInfo.Data();
            pi.playerName = name;
            pi.selectedCarId = selectedCar;
            pi.selectedUnitId = selectedUnitId;
            pi.selectedBoostTrail = selectedBoost;
            pi.version = 60;
            pi.userId = userid;
            pi.selectedCarDamage = carDamage;
            pi.selectedCarLevel = level;
            pi.team = team;
            pi.gameliftsessionkey = Services.Get<MainGameDataManager>().AWSGameLiftPlayerSessionId;
            if (!string.IsNullOrEmpty(playersessionId))
            {
                pi.gameliftsessionkey = playersessionId;
            }

            RiDebug.LogColor("[GAMELIFT INFO]","red", string.Format("user id = {0}, session id set = {1}", userid, !string.IsNullOrEmpty(pi.gameliftsessionkey)));
            pi.selectedTrailSku = selectedTrail;
            pi.selectedTopperSku = selectedTopper;
            pi.selectedWheelSku = selectedWheel;
            // skillCards keeps its default when cardDatas is null.
            if (cardDatas != null)
            {
                pi.skillCards = cardDatas;
            }
            PlayerInfo.Write(m_dataWriter, pi);
            m_server.Send(m_dataWriter, SendOptions.ReliableOrdered);
        }

        public void SendInputCommand(ELNONEX.Networking.Messages.InputCommand.Data data)
        {
            if (m_server == null)
                return;

            m_dataWriter.Reset();
            InputCommand.Write(m_dataWriter, data);
            m_server.Send(m_dataWriter, SendOptions.ReliableOrdered);
        }

        /// <summary>
        /// Skipping the replay is signalled with only the MainGameFinished type byte, a type this
        /// client logs as unexpected when it receives one.
        /// </summary>
        public void SendSkipReplay()
        {
            if (m_server == null)
                return;

            m_dataWriter.Reset();
            m_dataWriter.Put((byte)MessageType.MainGameFinished);
            m_server.Send(m_dataWriter, SendOptions.ReliableOrdered);
        }

        /// <summary>
        /// Chat is the only message here sent ReliableUnordered, so chat messages can be delivered
        /// in a different order than they were sent.
        /// </summary>
        public void SendChatMessage(string msg)
        {
            if (m_server == null)
                return;

            m_dataWriter.Reset();
            SendChatMsg.Write(m_dataWriter, msg);
            m_server.Send(m_dataWriter, SendOptions.ReliableUnordered);
        }

        /// <summary>
        /// Carries only the type byte, with no payload.
        /// </summary>
        public void SendLoadingTransitionFinish()
        {
            if (m_server == null)
                return;

            m_dataWriter.Reset();
            m_dataWriter.Put((byte)MessageType.LoadingTransitionFinish);
            m_server.Send(m_dataWriter, SendOptions.ReliableOrdered);
        }

        /// <summary>
        /// Carries only the type byte, with no payload.
        /// </summary>
        public void SendMainGameCreated()
        {
            if (m_server == null)
                return;

            m_dataWriter.Reset();
            m_dataWriter.Put((byte)MessageType.MainGameCreated);
            m_server.Send(m_dataWriter, SendOptions.ReliableOrdered);
        }

        public void SendCancelMatch()
        {
            if (m_server == null)
                return;

            m_dataWriter.Reset();
            CancelMatchMsg.Write(m_dataWriter);
            m_server.Send(m_dataWriter, SendOptions.ReliableOrdered);
        }

        public void SendTryAgainMatch()
        {
            if (m_server == null)
                return;

            m_dataWriter.Reset();
            TryAgainMatch.Write(m_dataWriter);
            m_server.Send(m_dataWriter, SendOptions.ReliableOrdered);
        }

        public void SendAddAIforMatch()
        {
            if (m_server == null)
                return;

            m_dataWriter.Reset();
            AddAiForMatch.Write(m_dataWriter);
            m_server.Send(m_dataWriter, SendOptions.ReliableOrdered);
        }

        /// <summary>
        /// Also drops the request when players is null; handleClientConnected supplies an empty
        /// array so that its default setup passes this check.
        /// </summary>
        public void SendSetUpCustomMatch(SetUpCustomMatch.Data data)
        {
            if (m_server == null)
                return;

            if (data.players == null)
                return;

            m_dataWriter.Reset();
            SetUpCustomMatch.Write(m_dataWriter, data);
            m_server.Send(m_dataWriter, SendOptions.ReliableOrdered);
        }

        public void SendScoreboardRequset()
        {
            if (m_server == null)
                return;

            m_dataWriter.Reset();
            ScoreboardRequset.Write(m_dataWriter);
            m_server.Send(m_dataWriter, SendOptions.ReliableOrdered);
        }

        public void SendDebugWin(ri.MainGame.TeamType team)
        {
            if (m_server == null)
                return;

            m_dataWriter.Reset();
            DebugWin.Write(m_dataWriter, team);
            m_server.Send(m_dataWriter, SendOptions.ReliableOrdered);
        }

        /// <summary>
        /// Name and team are read from local services at send time; only the emoji index comes from
        /// the caller.
        /// </summary>
        public void SendEmoji(ushort index)
        {
            if (m_server == null)
                return;

            m_dataWriter.Reset();
            EmojiRequset.Data data = new EmojiRequset.Data();
            data.playerName = Services.Get<PlayerManager>().GetLocalPlayerName();
            data.teamType = Services.Get<MainGameDataManager>().m_RealPlayerTeamType;
            data.index = index;
            EmojiRequset.Write(m_dataWriter, data);
            m_server.Send(m_dataWriter, SendOptions.ReliableOrdered);
        }
        #endregion
    }
}
