/*
 * Runs one match on a game server. It takes the match settings from the first client request that
 * arrives while none are stored, waits for players, fills empty seats with AI, starts the battle,
 * relays game messages, and shuts the session down on timeout or game over. Init must run first:
 * it resets state, creates the network layer and registers the event handlers, after which Update
 * is called every frame to drive the setup checks, the network layer and the status timeouts.
 * State is shared through NetworkDataManager (custom match data, player count, game mode) and
 * through fields here that InitVariables resets together. Player sessions are validated with
 * Amazon GameLift, and CloseGame ends the hosting session shortly after kicking everyone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LiteNetLib.Utils;
using LiteNetLib;
using UnityEngine;
using Random = UnityEngine.Random;
using ri;
using ri.MainGame;
using ELNONEX.HTTPRequests;
using ELNONEX.RB.Data;
using Object = UnityEngine.Object;
using ELNONEX.Event;
using ELNONEX.Utils;
using static ELNONEX.Networking.Messages.SetUpCustomMatch;
using static ELNONEX.Networking.Messages.StartBattle;
using Aws.GameLift;
using Aws.GameLift.Server;
using Aws.GameLift.Server.Model;

namespace ELNONEX.Networking.Server
{
    /// <summary>
    /// Keeps AI seats in its own list, next to the humans held by NetLayer. Most player queries
    /// append AI after the inited humans, so list order is humans first, then AI.
    /// </summary>
    public class DedicatedServer : IDestroyable
    {
        /// <summary>
        /// Seat count that GetRoomNumer reports while no stadium data has been parsed yet.
        /// </summary>
        private const int MAX_PLAYER_NUM = 6;
        /// <summary>
        /// Seconds after the settings arrive before clients that have not finished initialising are
        /// kicked and their seats filled.
        /// </summary>
        private const int WAIT_CLIENT_MATCH_MAKING_TIME = 8;

        /// <summary>
        /// Built when the battle starts, and resent to clients that ask for settings afterwards.
        /// </summary>
        private ELNONEX.Networking.Messages.StartBattle.Data m_startBattleData;

        private ELNONEX.Event.GameEventListener eventListener;

        /// <summary>
        /// Set by StartBattle and cleared by InitVariables. While it is true, the setup checks
        /// stop, cancels are ignored and client inputs are applied.
        /// </summary>
        private bool m_battleCompleted;
        /// <summary>
        /// Set only once the server main game exists and the start message has gone out.
        /// </summary>
        private bool m_gameStart;
        /// <summary>
        /// -1 means no client has supplied match settings yet; OnGetMatchSetting uses it to tell
        /// the first request from repeats.
        /// </summary>
        private int  m_selectedStadiumId = -1;
        /// <summary>
        /// Stadium resource sent in the start data: taken from the custom match in private rooms,
        /// otherwise random.
        /// </summary>
        private ushort m_selectedStadiumResId;

        // use for private room
        private string PRIVATE_ROOM_CATEGORY = "private";
        /// <summary>
        /// Null until settings are parsed; IsServerSetupFinish and IsPrivateRoom both depend on it.
        /// </summary>
        private StadiumData m_selectStadiumData;

        private NetLayer          m_netLayer;
        /// <summary>
        /// AI seats. Each entry is created already inited, so it counts toward the room at once.
        /// </summary>
        private IList<ClientInfo> m_aiPlayers = new List<ClientInfo>();
        /// <summary>
        /// Text asset holding comma-separated names for AI players.
        /// </summary>
        private TextAsset         m_randomNamesTable;

        /// <summary>
        /// Guards AddCustomMatchAI so private-room AI seats are added only once per match.
        /// </summary>
        private bool  m_hasAddCustomMatchAI;
        /// <summary>
        /// Number of private-room slots with userID 0; GetRoomNumer subtracts them from the seat
        /// count.
        /// </summary>
        private int   m_customMatchEmptyPlayerCount;
        /// <summary>
        /// Seconds spent in Waiting status, or -1 while not counting; see OnServerStatusChanged and
        /// CheckServerStatusTimeout.
        /// </summary>
        private float m_waitingStatusTime = -1;
        /// <summary>
        /// Seconds allowed in Waiting status before the game closes.
        /// </summary>
        private float WAITING_STATUS_TIME_OUT = 300;

        /// <summary>
        /// Matchmaking clock in seconds, started at 0 by ParseAreanData; -1 means stopped.
        /// </summary>
        private float m_waitingMatchMakingTime = -1;

        /// <summary>
        /// Match id returned by the begin-match request; 0 until that request answers.
        /// </summary>
        private long  m_matchId;
        /// <summary>
        /// Seconds (30 minutes) a match may stay InProgress.
        /// </summary>
        private float INPROGRESS_STATUS_TIME_OUT = 1800;
        /// <summary>
        /// Epoch second after which an InProgress match is closed, or -1 when no deadline is set.
        /// </summary>
        private long  m_inprogroessStatusEndTime = -1;

        private GameVehicleManager m_vehicleMgr;

        /// <summary>
        /// Maps the player index passed to AWSConnectPlayer to its GameLift player session id, so
        /// the session can be removed on disconnect.
        /// </summary>
        private Dictionary<long, string> GameLiftPlayerSessions = new Dictionary<long, string>();

        /// <summary>
        /// Achievement events recorded per in-game player id, later summarised by
        /// GetPlayersAchievementsData.
        /// </summary>
        private Dictionary<byte, List<AchievementStatsData>> m_playerAchievementMap = new Dictionary<byte, List<AchievementStatsData>>();
        
        //configurable item
        private ELNONEX.RB.Data.PvpServerSetting m_serverSetting = new ELNONEX.RB.Data.PvpServerSetting();
        public ELNONEX.RB.Data.PvpServerSetting ServerSetting { get { return m_serverSetting; } set { m_serverSetting = value; } }

        /// <summary>
        /// Creating a layer here lets the properties and ClientCount work before Init, which
        /// replaces it with a configured layer.
        /// </summary>
        public DedicatedServer()
        {
            m_netLayer = new NetLayer();
        }

        public bool GameHasStarted { get { return m_gameStart; } }
        public int  SelectedStadium { get { return m_selectedStadiumId; } }
        public NetLayer NetLayerObj { get { return m_netLayer;  } }
        public long MatchId { get { return m_matchId; } }
        /// <summary>
        /// Forwards to the network layer; StartBattle closes connections and OnCancelMatch may
        /// reopen them.
        /// </summary>
        public bool AcceptConnections { 
            get { return m_netLayer.AcceptConnections;} 
            set { m_netLayer.AcceptConnections = value; }
            }
        public ELNONEX.Networking.Messages.StartBattle.Data StartBattleData{ get { return m_startBattleData; } }
        /// <summary>
        /// Tears down event handling first, so no handler runs against the stopped network layer,
        /// then drops the AI seats and stops networking.
        /// </summary>
        public void Destroy()
        {
            if (eventListener != null)
            {
                eventListener.Destroy();
                eventListener = null;
            }

            m_aiPlayers.Clear();

            m_netLayer.Stop();
        }

        /// <summary>
        /// Must run before Update. It resets match state, marks this process as the server role,
        /// builds a fresh network layer on the port with the given key, and subscribes the handlers
        /// below; calling it again replaces both the layer and the listener.
        /// </summary>
        public void Init(int port, string connectionKey)
        {
            InitVariables();

            Services.Get<NetworkDataManager>().roleType = NetworkDataManager.RoleType.Server;
            m_netLayer = new NetLayer();
            m_netLayer.Init(connectionKey, 10, port, 15, false);
            // PickRandomNames needs this table whenever an AI seat is created.
            m_randomNamesTable = Services.Get<ResourceManager>().Load("Data/RandomNames") as TextAsset;

            // ----------- signal init   ----------------------
            eventListener = new ELNONEX.Event.GameEventListener();

            eventListener.ListenForEvent(EGameEvents.NetworkServer_ServerMainGameCreated
                , HandleServerMainGameCreated, 0);
            eventListener.ListenForEvent(EGameEvents.MainGame_GameOver
                , HandleGameOver, 100);
            eventListener.ListenForEvent(EGameEvents.MainGame_FixedUpdate
                , HandleFixedUpdate, 100);

            eventListener.ListenForEvent(EGameEvents.NetworkServer_ClientInited
                , OnClientReady, 0);
            
            eventListener.ListenForEvent(EGameEvents.NetworkServer_ClientCancelMatch
                , OnCancelMatch, 0);

            eventListener.ListenForEvent(EGameEvents.NetworkServer_ClientAddAiMatch
                , OnAddAiForMatch, 0);

            eventListener.ListenForEvent(EGameEvents.NetworkServer_OnGetMatchSetting
                , OnGetMatchSetting, 0);

            eventListener.ListenForEvent(EGameEvents.Network_GetScoringPointData
                , OnGetScoringPointData, 0);

            eventListener.ListenForEvent(EGameEvents.Server_Status_Changed
                , OnServerStatusChanged, 0);

            eventListener.ListenForEvent(EGameEvents.NetworkServer_CheckGameLiftServerStarted
                , OnCheckGameLiftServerStarted, 0);

            // Cached for HandleFixedUpdate, which routes client input to vehicles.
            m_vehicleMgr = Services.Get<GameVehicleManager>();
        }
       
        /// <summary>
        /// Answers a client's request for match settings. The first request from a known peer sets
        /// the custom match, game mode and stadium, parses the stadium data and moves the server to
        /// Waiting. Later requests get the stored settings back, plus the start message once the
        /// battle is locked, so a late client catches up.
        /// </summary>
        private EventResult OnGetMatchSetting(object eventData)
        {
            var evtData = (GameEventTypes.MatchInfoEventData)eventData;

            var client = m_netLayer.GetClientForPeer(evtData.peer);
            // Unknown peers get no reply, and their data is not stored.
            if (client == null)
            {
                RiDebug.LogError(string.Format("Couldn't find client, peer = {0}", evtData.peer));
                return null;
            }

            NetworkDataManager networkDataManager = Services.Get<NetworkDataManager>();

            // already have setting , send again
            if (m_selectedStadiumId != -1)
            {
                m_netLayer.SendInitClient(client, networkDataManager.CustomMatch);

                // Start data exists only after StartBattle has run, so it is resent only in that
                // case.
                if (m_battleCompleted)
                {
                    m_netLayer.SendBattleStart(m_startBattleData);
                }

                return null;
            }

            // first get setting from client , save it
            networkDataManager.CustomMatch = evtData.data;
            networkDataManager.GameMode = evtData.data.gameMode;
            m_selectedStadiumId = evtData.data.stadiumId;
            StadiumResData stadiumData = Services.Get<ri.StadiumDataService>().GetStadiumResData(m_selectedStadiumId);
            ParseAreanData(stadiumData.m_serverData);

            // Entering Waiting starts the waiting-timeout clock in OnServerStatusChanged.
            ri.Networking.Server.ServerStatus.ChangeStatus(ri.Networking.Server.ServerStatus.Status.Waiting);

            m_netLayer.SendInitClient(client, networkDataManager.CustomMatch);
            return null;
        }

        /// <summary>
        /// Applies stadium settings: records the stadium, starts the matchmaking clock, derives the
        /// player count and, for private rooms, the number of empty slots, then reads the
        /// matchmaking time. On null data it logs and leaves everything unset, so Update keeps
        /// skipping the setup checks.
        /// </summary>
        private void ParseAreanData(StadiumData data)
        {
            if (data == null)
            {
                RiDebug.LogErrorFormat("Failed to find stadium {0}", m_selectedStadiumId);
                return;
            }

            m_selectStadiumData = data;
            // Starting at 0 lets CheckMatchMakingWaitingTime begin counting.
            m_waitingMatchMakingTime = 0;

            NetworkDataManager networkDataManager = Services.Get<NetworkDataManager>();
            var customMatchData = networkDataManager.CustomMatch;

            networkDataManager.HUMANS_ONLY = m_selectStadiumData.data.humans_only;
            // There are two teams, so teamSize 3 gives 6 players.
            networkDataManager.PLAYER_NUM = customMatchData.teamSize * 2;

            // coin game is 1v1
            if( networkDataManager.GameMode == GameMode.CoinGame_1 ||
                networkDataManager.GameMode == GameMode.CoinGame_2 ||
                networkDataManager.GameMode == GameMode.CoinGame_3 )
            {
                networkDataManager.PLAYER_NUM = 2;
            }

            // IsPrivateRoom gives a real answer here because m_selectStadiumData was just set.
            if (IsPrivateRoom())
            {
                m_customMatchEmptyPlayerCount = 0;
                m_selectedStadiumResId = customMatchData.stadiumResId;
                if (customMatchData.players != null)
                {
                    for (int i = 0; i < customMatchData.players.Length; i++)
                    {
                        // userID 0 marks an empty slot. With teamSize 3 and two such slots,
                        // GetRoomNumer later returns 6 - 2 = 4.
                        if (customMatchData.players[i].userID == 0)
                        {
                            m_customMatchEmptyPlayerCount++;
                        }
                    }
                }
            }
            else
            {
                // Integer Random.Range excludes the upper bound, so this yields 1 or 2.
                m_selectedStadiumResId = (ushort)Random.Range(1, 3);
            }
            {
                // With min 2 and max equal to the value itself, a count below 2 is raised to 2
                // (teamSize 0 gives 0, then 2) and anything larger is unchanged.
                networkDataManager.PLAYER_NUM = Mathf.Clamp(networkDataManager.PLAYER_NUM, 2, networkDataManager.PLAYER_NUM);
            }

            // A non-zero event id selects event timing; otherwise the stadium's quick-play timing
            // is used. MakeStartBattleInfo makes the same choice for game time.
            AllMatchsTimesData matchTime = null;
            if (Services.Get<NetworkDataManager>().CustomMatch.eventId != 0)
            {
                matchTime = Services.Get<ri.StadiumDataService>().GetEventsTimeData(Services.Get<NetworkDataManager>().CustomMatch.eventId);
            }
            else
            {
                matchTime = Services.Get<ri.StadiumDataService>().GetQuickPlayMatchTimeData(m_selectedStadiumId);
            }
            networkDataManager.MatchMakingTime = matchTime.matchMakingTime;
        }

        /// <summary>
        /// True once ParseAreanData has accepted stadium data; Update gates the matchmaking checks
        /// on it.
        /// </summary>
        public bool IsServerSetupFinish()
        {
            return m_selectStadiumData != null;
        }

        /// <summary>
        /// Only checks the payload type, logging when the argument is not a ClientInfo.
        /// </summary>
        private EventResult OnClientReady(object eventData)
        {
            ClientInfo client = eventData as ClientInfo;
            if (client == null)
            {
                RiDebug.LogError("no client info can get");
                return null;
            }

            return null;
        }

        // find the player data from customMatchData
        private ELNONEX.Networking.Messages.SetUpCustomMatch.PlayerData? GetCustomPlayerData(long userId)
        {
            var networkDataManager = Services.Get<NetworkDataManager>();

            if ( !IsPrivateRoom() )
            {
                return null;
            }

            if (networkDataManager.CustomMatch.players != null)
            {
                for (int i = 0; i < networkDataManager.CustomMatch.players.Length; i++)
                {
                    if (networkDataManager.CustomMatch.players[i].userID == userId)
                    {
                        return networkDataManager.CustomMatch.players[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Counts connected humans only; AI seats are not included.
        /// </summary>
        public int ClientCount()
        {
            return m_netLayer == null ? 0 : m_netLayer.ConnectedPlayers.Count;
        }

        /// <summary>
        /// Returns all per-match fields to their pre-settings values and replaces the shared custom
        /// match with an empty one, so the next settings request is treated as the first.
        /// </summary>
        private void InitVariables()
        {
            m_battleCompleted = false;
            m_gameStart = false;

            m_selectedStadiumId = -1;
            m_selectedStadiumResId = 0;
            m_selectStadiumData = null;

            Services.Get<NetworkDataManager>().CustomMatch = new Messages.SetUpCustomMatch.Data();

            m_hasAddCustomMatchAI = false;
            m_customMatchEmptyPlayerCount = 0;

            m_matchId = 0;
            m_waitingStatusTime = -1;

            m_waitingMatchMakingTime = -1;
            m_inprogroessStatusEndTime = -1;
        }

        /// <summary>
        /// Per-frame driver. Setup checks run only between the arrival of settings and the battle
        /// start; the network layer and the status timeouts are serviced every frame.
        /// </summary>
        public void Update()
        {
            if (IsServerSetupFinish() && !m_battleCompleted)
            {
                // Private-room AI are added before the room-full check, so they count toward
                // starting the battle in the same frame.
                AddCustomMatchAI();
                CheckMatchMakingWaitingTime();
                CheckFullOfRoom();
            }

            if (m_netLayer != null)
            {
                m_netLayer.Update();
            }

            CheckServerStatusTimeout();
        }

        //matchmaking wait time check
        private void CheckMatchMakingWaitingTime()
        {
            if (m_waitingMatchMakingTime == -1)
            {
                return;
            }

            m_waitingMatchMakingTime += Time.deltaTime;
            if (m_waitingMatchMakingTime >= WAIT_CLIENT_MATCH_MAKING_TIME)
            {
                // Resetting to -1 makes this a one-shot check per match.
                m_waitingMatchMakingTime = -1;
                m_netLayer.KickUnInitedPlayer();
                if (m_netLayer.GetInitedPlayers().Count == 0)
                {
                    CloseGame();
                }
                else
                {
                    AddAiForDisappearPlayer();
                }
            }
        }

        /// <summary>
        /// Applies two independent limits. Waiting time is summed from frame deltas only while the
        /// status is Waiting, and the game closes after 300 seconds. InProgress uses a wall-clock
        /// deadline in epoch seconds, set once by OnServerStatusChanged.
        /// </summary>
        private void CheckServerStatusTimeout()
        {
            if (ri.Networking.Server.ServerStatus.CurrentStatus == ri.Networking.Server.ServerStatus.Status.Waiting
                && m_waitingStatusTime != -1)
            {
                m_waitingStatusTime += Time.deltaTime;
            }

            if (m_waitingStatusTime > WAITING_STATUS_TIME_OUT)
            {
                CloseGame();
                // CloseGame already reset this through InitVariables; setting it again keeps the
                // timer stopped.
                m_waitingStatusTime = -1;
            }

            // Example: entering InProgress at epoch 1000 sets the deadline to 2800, so the game
            // closes on the first frame after second 2800.
            if (ri.Networking.Server.ServerStatus.CurrentStatus == ri.Networking.Server.ServerStatus.Status.InProgress
                && m_inprogroessStatusEndTime != -1
                && Timer.EpocTimeSeconds() - m_inprogroessStatusEndTime > 0)
            {
                RiDebug.LogWarning("[Server] Close game when it started more than 30 mins");
                CloseGame();
                m_inprogroessStatusEndTime = -1;
            }
        }

        // when finish to get all settings from web server, we can join AI to the custom match depend on the settings
        private void AddCustomMatchAI()
        {
            if (m_hasAddCustomMatchAI)
            {
                return;
            }

            if (!IsPrivateRoom())
            {
                return;
            }

            NetworkDataManager networkDataManager = Services.Get<NetworkDataManager>();

            int connectedCount = 0;
            Queue<int> needAddAIIds = new Queue<int>();
            if (networkDataManager.CustomMatch.players != null)
            {
                for (int i = 0; i < networkDataManager.CustomMatch.players.Length; i++)
                {
                    // Negative ids are AI slots; every other id, including 0, counts as taken
                    // here.
                    if (networkDataManager.CustomMatch.players[i].userID < 0L)
                    {
                        needAddAIIds.Enqueue(i);
                    }
                    else
                    {
                        connectedCount++;
                    }
                }
            }

            if (needAddAIIds.Count > 0)
            {
                for (int i = 0; i < (networkDataManager.CustomMatch.teamSize*2 - connectedCount); ++i)
                {
                    if (needAddAIIds.Count <= 0)
                    {
                        break;
                    }

                    int id = needAddAIIds.Dequeue();
                    AddConnectedAI(0, (TeamType)networkDataManager.CustomMatch.players[id].team);
                }
            }

            m_hasAddCustomMatchAI = true;
        }

        // check if current players number equals to maximum players number
        private void CheckFullOfRoom()
        {
            if (m_battleCompleted)
            {
                return;
            }
            int readyConnectPlayersCount = m_netLayer.HasInitedPlayers();
            var totalPlayerCount = readyConnectPlayersCount + m_aiPlayers.Count;
            if (totalPlayerCount >= GetRoomNumer())
            {
                StartBattle();
            }
        }

        /// <summary>
        /// Seat target that decides when the battle starts: 6 before setup, PLAYER_NUM for public
        /// rooms and empty rosters, otherwise PLAYER_NUM minus the empty slots.
        /// </summary>
        public int GetRoomNumer()
        {
            NetworkDataManager networkManager = Services.Get<NetworkDataManager>();

            // check to make sure we got the match data
            if (m_selectStadiumData == null)
            {
                return MAX_PLAYER_NUM;
            }

            if (!IsPrivateRoom())
            {
                return networkManager.PLAYER_NUM;
            }

            if (networkManager.CustomMatch.players == null || networkManager.CustomMatch.players.Length == 0)
            {
                return networkManager.PLAYER_NUM;
            }

            return networkManager.PLAYER_NUM - m_customMatchEmptyPlayerCount;
        }

        
        private void CancelPrivateRoom()
        {
            RiDebug.Log("private room match making timed out!!!!");
            CloseGame();
        }

        /// <summary>
        /// Adds one AI for each seat short of PLAYER_NUM, each on the next free team according to
        /// the players inited at that moment.
        /// </summary>
        private void AddRemainAIByConnectPlayerCount(int readyConnectPlayersCount)
        {
            if (readyConnectPlayersCount < Services.Get<NetworkDataManager>().PLAYER_NUM)
            {
                // connect error? add more ai;
                for (int i = 0; i < Services.Get<NetworkDataManager>().PLAYER_NUM - readyConnectPlayersCount; i++)
                {
                    AddConnectedAI(0, Utils.GetNextAvailableTeam(GetAllInitedPlayers()));
                }
            }
        }

        /// <summary>
        /// Locks the match: status InProgress, no new connections, setup checks off. It then builds
        /// the start data and asks the web service to begin the match; the response handler raises
        /// the server-success event.
        /// </summary>
        private void StartBattle()
        {
            ri.Networking.Server.ServerStatus.ChangeStatus(ri.Networking.Server.ServerStatus.Status.InProgress);
            
            AcceptConnections = false;
            m_battleCompleted = true;

            // Holds inited humans followed by AI.
            var initedPlayers = GetAllInitedPlayers();

            // create team change order
            List<int> carIds = new List<int>();
            for (int i = 0; i < initedPlayers.Count;++i)
            {
                carIds.Add(initedPlayers[i].selectedCarId);
            }

            StartToMakeBattleInfo();

            SendBeginMatchRequest(OnBeginMatchRequestFinish);
        }

        /// <summary>
        /// Connected humans, inited or not, followed by the AI seats.
        /// </summary>
        public IList<ClientInfo> GetAllPlayers()
        {
            List<ClientInfo> joinedPlayers = new List<ClientInfo>(m_netLayer.ConnectedPlayers.Count + m_aiPlayers.Count);
            joinedPlayers.AddRange(m_netLayer.ConnectedPlayers);
            joinedPlayers.AddRange(m_aiPlayers);

            return joinedPlayers;
        }

        /// <summary>
        /// Inited humans only, followed by AI; the list capacity is sized from the same inited
        /// count.
        /// </summary>
        public IList<ClientInfo> GetAllInitedPlayers()
        {
            List<ClientInfo> initedPlayers = new List<ClientInfo>(m_netLayer.HasInitedPlayers() + m_aiPlayers.Count);
            initedPlayers.AddRange(m_netLayer.GetInitedPlayers());
            initedPlayers.AddRange(m_aiPlayers);

            return initedPlayers;
        }

        public IList<ClientInfo> GetDisconnectedPlayers()
        {
            return m_netLayer.DisconnectedPlayers;
        }

        /// <summary>
        /// Returns false only when creation yields null.
        /// </summary>
        private bool AddConnectedAI(int aiLevel, TeamType teamType)
        {
            ClientInfo clientInfo = CreateConnectedAI(aiLevel, teamType);
            if (clientInfo != null)
            {
                m_aiPlayers.Add(clientInfo);
                return true;
            }

            return false;
        }

        /// <summary>
        /// AI player ids start at 10 and rise with the AI count. The id is the first byte of the
        /// int's BitConverter encoding, which on a little-endian machine is the low byte, so the
        /// first AI gets 10 and the second 11. The car comes from a random setting, with level 0 to
        /// 9 and damage 0 to 19, since integer Random.Range excludes its maximum.
        /// </summary>
        private ClientInfo CreateConnectedAI(int aiLevel, TeamType teamType)
        {
            int aiId = 10 + m_aiPlayers.Count;
            CarResSettings.Setting setting = Services.Get<CarResSettings>().GetRandomSetting();
            string[] aiNames = PickRandomNames(1);

            ClientInfo clientInfo = new ClientInfo() { playerId = BitConverter.GetBytes(aiId)[0],
                                                       teamType = teamType,
                                                       playerName = aiNames[0],
                                                       selectedCarId = setting.id,
                                                       selectedCarLevel = Random.Range(0, 10),
                                                       selectedCarDamage = Random.Range(0, 20),
                                                       inited = true};
            return clientInfo;
        }

        /// <summary>
        /// Searches connected humans only and returns 0 when none matches;
        /// GetPlayersAchievementsData treats 0 as not found.
        /// </summary>
        public byte UserIdToPlayerId(long userId)
        {
            byte playerId = 0;
            var lClientInfo = m_netLayer.ConnectedPlayers;
            for (int i = 0; i < lClientInfo.Count; ++i)
            {
                if (lClientInfo[i].apiUserId == userId)
                {
                    playerId = lClientInfo[i].playerId;
                    break;
                }
            }
            return playerId;
        }

        /// <summary>
        /// Returns -1 when no connected human has the id, which includes AI ids.
        /// </summary>
        public long PlayerIdToUserId(byte playerId)
        {
            long userId = -1;
            var lClientInfo = m_netLayer.ConnectedPlayers;
            for (int i = 0; i < lClientInfo.Count; ++i)
            {
                if (lClientInfo[i].playerId == playerId)
                {
                    userId = lClientInfo[i].apiUserId;
                    break;
                }
            }
            return userId;
        }

        /// <summary>
        /// Picks p_num names independently from the comma-separated table, so duplicates are
        /// possible. Each name has surrounding newlines, spaces, tabs and carriage returns removed.
        /// </summary>
        private string[] PickRandomNames(int p_num)
        {
            // Create names list
            string[] t_names = m_randomNamesTable.text.Split(',');
            string[] t_pickedNames = new string[p_num];

            // Pick names from list for specified num of players
            for(int i=0; i<p_num; i++)
            {
                t_pickedNames[i] = t_names[Random.Range(0, t_names.Length)].Trim('\n', ' ', '\t', '\r');
            }

            return t_pickedNames;
        }

        private void OnApplicationQuit()
        {
            m_netLayer.Stop();
        }

        #region Send Action

        /// <summary>
        /// Fills m_startBattleData from current state: stadium and resource ids, round length,
        /// countdown, and one entry per inited player in GetAllInitedPlayers order (humans, then
        /// AI). Round length is the custom match time in private rooms, otherwise the event or
        /// quick-play game time, chosen by the event id.
        /// </summary>
        public void MakeStartBattleInfo()
        {
            m_startBattleData = new ELNONEX.Networking.Messages.StartBattle.Data();
            m_startBattleData.stadiumId = m_selectedStadiumId;
            m_startBattleData.stadiumResId = m_selectedStadiumResId;
            if( IsPrivateRoom() )
            {
                m_startBattleData.roundTimeInSec = Services.Get<NetworkDataManager>().CustomMatch.matchTimeInSec;
            }
            else
            {
                AllMatchsTimesData matchTime = null;
                if (Services.Get<NetworkDataManager>().CustomMatch.eventId != 0)
                {
                    matchTime = Services.Get<ri.StadiumDataService>().GetEventsTimeData(Services.Get<NetworkDataManager>().CustomMatch.eventId);
                }
                else
                {
                    matchTime = Services.Get<ri.StadiumDataService>().GetQuickPlayMatchTimeData(m_selectedStadiumId);
                }
                m_startBattleData.roundTimeInSec = matchTime.gameTime;
            }

            m_startBattleData.countdownTimeInSec = Services.Get<MainGameDataManager>().CountdownTimeInSec;

            var lInitPlayer = GetAllInitedPlayers();
            ClientInfo c = null;
            m_startBattleData.players = new ELNONEX.Networking.Messages.StartBattle.PlayerData[lInitPlayer.Count];

            for (int i = 0; i < lInitPlayer.Count; ++i)
            {
                c = lInitPlayer[i];

                ELNONEX.Networking.Messages.StartBattle.PlayerData data = new ELNONEX.Networking.Messages.StartBattle.PlayerData();
                data.id = c.playerId;
                data.teamType = c.teamType;
                data.name = c.playerName;
                data.selectedCarId = c.selectedCarId;
                data.selectedBoostId = c.selectedBoost;
                data.selectedCarLevel = c.selectedCarLevel;
                data.selectedTrailSku = c.selectedTrailSku;
                data.selectedTopperSku = c.selectedTopperSku;
                data.selectedWheelSku = c.selectedWheelSku;
                data.userId = c.apiUserId;
                data.skillCards = c.skillCards;
                m_startBattleData.players[i] = data;
            }
        }

        public IList<ClientInfo> GetConnectedPlayers()
        {
            return m_netLayer.ConnectedPlayers;
        }

        /// <summary>
        /// Collects the connected and then the disconnected humans of one team; AI seats are not
        /// included.
        /// </summary>
        public List<ClientInfo> GetClientInfoByTeam(TeamType teamType)
        {
            IList<ClientInfo> allPlayer = m_netLayer.ConnectedPlayers;
            IList<ClientInfo> disconnectedPlayer = m_netLayer.DisconnectedPlayers;

            List<ClientInfo> result = new List<ClientInfo>();
            for (int i = 0; i < allPlayer.Count; ++i)
            {
                if (allPlayer[i].teamType == teamType)
                {
                    result.Add(allPlayer[i]);
                }
            }
            for (int i = 0; i < disconnectedPlayer.Count; ++i)
            {
                if (disconnectedPlayer[i].teamType == teamType)
                {
                    result.Add(disconnectedPlayer[i]);
                }
            }
            return result;
        }

        public ClientInfo GetClientInfoForPlayer(byte playerId)
        {
            return m_netLayer.GetClientForId(playerId);
        }

        public void SendTimeRemainingChanged(int time)
        {
            m_netLayer.SendGameTime(time);
        }

        public void SendSyncGoal(ELNONEX.Networking.Messages.SyncGoal.Data data)
        {
            m_netLayer.SendSyncGoal(data);
        }

        public void SendTimeFrameState(ELNONEX.Networking.Messages.TimeFrameState.Data data)
        {
            m_netLayer.SendTimeFrameState(data);
        }

        /// <summary>
        /// Each value is narrowed to a byte. In an unchecked context 300 becomes 44, so callers
        /// must keep values within 0 to 255.
        /// </summary>
        public void SendUpdateBoostNode(int nodeId, int boostValue,int carID,int originValue)
        {
            Messages.UpdateBoostNode.Data data = new ELNONEX.Networking.Messages.UpdateBoostNode.Data();
            data.id = (byte)nodeId;
            data.value = (byte)boostValue;
            data.carID = (byte)carID;
            data.originValue = (byte)originValue;
            m_netLayer.SendUpdateBoostNode(data);
        }

        /// <summary>
        /// Records the achievement under the vehicle's player id, creating the list on first use,
        /// then notifies clients with the player id and the achievement type number.
        /// </summary>
        public void SendPlayerAchievement(AchievementStatsData data)
        {
            if ( m_playerAchievementMap.ContainsKey( data.vehicle.playerId ) )
            {
                m_playerAchievementMap[data.vehicle.playerId].Add(data);
            }
            else
            {
                List<AchievementStatsData> tempM_List = new List<AchievementStatsData>();
                tempM_List.Add(data);
                m_playerAchievementMap.Add(data.vehicle.playerId, tempM_List);
            }
            m_netLayer.SendAchievementInfo(data.vehicle.playerId, (int)data.type);

        }

        public void SendGameStartCountDown(int remainTime)
        {
            m_netLayer.SendCountdown(remainTime);
        }

        public void SendSFX(int index)
        {
            m_netLayer.SendSFXIndex(index);
        }
        #endregion send action

        /// <summary>
        /// Rejects start data with no player array or an empty one; StartToMakeBattleInfo closes
        /// the game when this check fails.
        /// </summary>
        private bool CheckStartBattleInfo()
        {
            if (m_startBattleData.players == null)
            {
                RiDebug.LogError(string.Format("player data = {0} is null" , m_startBattleData.players));
                return false;
            }

            if (m_startBattleData.players.Length == 0)
            {
                RiDebug.LogError("player shouldn't be empty!!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Publishes the start data to NetworkDataManager only after it has passed the check.
        /// </summary>
        private void StartToMakeBattleInfo()
        {
            MakeStartBattleInfo();

            if (!CheckStartBattleInfo())
            {
                CloseGame();
                return;
            }

            Services.Get<NetworkDataManager>().BattleInfo = m_startBattleData;
        }

        /// <summary>
        /// Splits inited players into per-team human lists and per-team AI counts for the
        /// begin-match request. Red goes to team 0 and every other team type to team 1. The request
        /// also carries the stadium, host user id and event id, and the callback receives the match
        /// id.
        /// </summary>
        private void SendBeginMatchRequest(BeginMatch.OnRequestBeginMatchCb callback)
        {
            List<BeginMatchPlayerData> team0Players = new List<BeginMatchPlayerData>();
            List<BeginMatchPlayerData> team1Players = new List<BeginMatchPlayerData>();

            int team0AiCount = 0, team1AiCount = 0;

            var lInitPlayers = GetAllInitedPlayers();

            ClientInfo c = null;
            for (int i = 0; i < lInitPlayers.Count; ++i)
            {
                c = lInitPlayers[i];
                // apiUserId 0 is treated as an AI seat, which is sent as a count rather than as a
                // player entry.
                if (c.apiUserId == 0L)
                {
                    if (c.teamType == TeamType.Red)
                    {
                        team0AiCount++;
                    }
                    else
                    {
                        team1AiCount++;
                    }
                }
                else
                {
                    BeginMatchPlayerData playerData = new BeginMatchPlayerData();
                    playerData.userId = c.apiUserId;
                    playerData.carUnitId = c.selectedUnitId;

                    if (c.teamType == TeamType.Red)
                    {
                        team0Players.Add(playerData);
                    }
                    else
                    {
                        team1Players.Add(playerData);
                    }
                }
            }

            long hostId = Services.Get<NetworkDataManager>().CustomMatch.hostUserId;
            var request = new BeginMatch();
            request.Send(m_startBattleData.stadiumId, team0Players, team0AiCount, team1Players, team1AiCount, hostId, Services.Get<NetworkDataManager>().CustomMatch.eventId, callback);
        }

        /// <summary>
        /// Runs when the server main game exists: sends the prepared start data to clients, then
        /// marks the game as started.
        /// </summary>
        private EventResult HandleServerMainGameCreated(object eventData)
        {
            m_netLayer.SendBattleStart(m_startBattleData);
            m_gameStart = true;

            return null;
        }

        /// <summary>
        /// Ends the match. Unsubscribing first means no further events reach this instance;
        /// networking then stops and state resets. Init must run again before hosting another
        /// match.
        /// </summary>
        private EventResult HandleGameOver(object eventData)
        {
            if (eventListener != null)
            {
                eventListener.Destroy();
                eventListener = null;
            }

            m_netLayer.Stop();

            InitVariables();
            return null;
        }

        /// <summary>
        /// Kicks everyone, stops networking, resets state and reports Shutdown. It then schedules
        /// OnCloseGame half a second later, which ends the game session through ServerStartup.
        /// </summary>
        private void CloseGame()
        {
            m_netLayer.KickAllPlayers();
            m_netLayer.Stop();
            InitVariables();
            ri.Networking.Server.ServerStatus.ChangeStatus(ri.Networking.Server.ServerStatus.Status.Shutdown);

            Services.Get<TimerManager>().Schedule(0.5f, OnCloseGame);
        }

        private void OnCloseGame(Timer timer)
        {
            if(this == null)
            {
                return;
            }
            ServerStartup.Instance.TerminateGameSession(true);
        }

        /// <summary>
        /// Stores the match id from the begin-match response and announces server readiness with
        /// the start data.
        /// </summary>
        private void OnBeginMatchRequestFinish(long matchId)
        {
            m_matchId = matchId;
            Services.Get<EventManager>().SendEvent((int)EGameEvents.Network_ConnectAsServerSuccess, m_startBattleData, false);
        }

        /// <summary>
        /// True only when stadium data is loaded and its category equals "private"; before setup,
        /// every room reads as public.
        /// </summary>
        public Boolean IsPrivateRoom()
        {
            if( m_selectStadiumData == null)
            {
                return false;
            }

            if( m_selectStadiumData.category != PRIVATE_ROOM_CATEGORY )
            {
                return false;
            }

            return true;
        }

        // client cannot find IP while in battle room clear it.
        private EventResult OnAddAiForMatch(object eventData)
        {
            if (IsPrivateRoom())
            {
                m_netLayer.KickUnInitedPlayer();
                AddAiForDisappearPlayer();
            }
            CheckFullOfRoom();
           
            return null;
        }

        /// <summary>
        /// Starts each team at teamSize, subtracts the inited players (AI included), then adds an
        /// AI for each remaining seat. Example: teamSize 3 with 2 Red and 1 Blue inited adds 1 Red
        /// and 2 Blue AI. Any team other than Red counts as Blue, and a team already over teamSize
        /// gives a negative count, which adds nothing.
        /// </summary>
        private void AddAiForDisappearPlayer()
        {
            var networkDataManager = Services.Get<NetworkDataManager>();

            int teamARemainPlayerCount = networkDataManager.CustomMatch.teamSize;
            int teamBRemainPlayerCount = networkDataManager.CustomMatch.teamSize;
            var connectedClient = GetAllInitedPlayers();
            for (int i = 0; i < connectedClient.Count; ++i)
            {
                if (connectedClient[i].inited)
                {
                    if (connectedClient[i].teamType == TeamType.Red)
                    {
                        teamARemainPlayerCount--;
                    }
                    else
                    {
                        teamBRemainPlayerCount--;
                    }
                }
            }

            for (int i = 0; i < teamARemainPlayerCount; ++i)
            {
                AddConnectedAI(0, TeamType.Red);
            }
            for (int i = 0; i < teamBRemainPlayerCount; ++i)
            {
                AddConnectedAI(0, TeamType.Blue);
            }
        }

        /// <summary>
        /// Real user ids from the private-room roster. Only ids above 0 are kept, so negative AI
        /// slots and empty 0 slots are left out; the list is empty outside private rooms.
        /// </summary>
        private List<long> GetAllPlayerIdsFromCustomMatch()
        {
            List<long> result = new List<long>();
            if ( !IsPrivateRoom() )
            {
                return result;
            }            
           
            NetworkDataManager networkDataManager = Services.Get<NetworkDataManager>();
            if (networkDataManager.CustomMatch.players == null)
            {
                return result;
            }
           
            for (int i = 0; i < networkDataManager.CustomMatch.players.Length; i++)
            {
                if (networkDataManager.CustomMatch.players[i].userID > 0L)
                {
                    result.Add(networkDataManager.CustomMatch.players[i].userID);
                }
            }
            
            return result;
        }

        /// <summary>
        /// Roster team for a user id in private rooms. Returns TeamType.NONE outside private rooms,
        /// without a roster, or when the id is absent.
        /// </summary>
        private TeamType GetCustomMatchPlayerTeam(long userId)
        {
            if (!IsPrivateRoom())
            {
                return TeamType.NONE;
            }           

            NetworkDataManager networkDataManager = Services.Get<NetworkDataManager>();
            if (networkDataManager.CustomMatch.players == null)
            {
                return TeamType.NONE;
            }

            for (int i = 0; i < networkDataManager.CustomMatch.players.Length; i++)
            {
                if (networkDataManager.CustomMatch.players[i].userID == userId)
                {
                    return (TeamType)networkDataManager.CustomMatch.players[i].team;
                }
            }
            return TeamType.NONE;
        }

        /// <summary>
        /// The payload is the in-game player id. Cancels are refused once the battle is locked.
        /// Otherwise the client is kicked and, if connections were closed and GetRoomNumer is below
        /// the inited count, connections open again.
        /// </summary>
        private EventResult OnCancelMatch(object eventData)
        {
            int playerId = (int)eventData;

            if (m_battleCompleted)
            {
                RiDebug.LogFormat("Server] match has started, can leave!! id = {0}", playerId);
                return null;
            }

            ClientInfo client = m_netLayer.GetClientForId((byte)playerId);

            if (client == null)
            {
                RiDebug.LogErrorFormat("[Server] can't get the client info , id = {0}", playerId);
                return null;
            }

            m_netLayer.KickPlayer(client.playerId);

            if (!AcceptConnections && GetRoomNumer() < m_netLayer.GetInitedPlayers().Count)
            {
                AcceptConnections = true;
            }

            return null;
        }

        /// <summary>
        /// Applies client input only after the battle is locked, taking at most one queued input
        /// per connected client each fixed step, so a backlog drains one command per step.
        /// </summary>
        private EventResult HandleFixedUpdate(object eventData)
        {
            if (!m_battleCompleted)
            {
                return null;
            }

            IList<ClientInfo> lClientInfos = m_netLayer.ConnectedPlayers;

            ClientInfo client;
            for (int i = 0; i < lClientInfos.Count; ++i)
            {
                client = lClientInfos[i];
                if (client.lastInputs.Count <= 0)
                    continue;

                Messages.InputCommand.Data inputs = client.lastInputs.Dequeue();
                GameVehicle pGameVehicle = m_vehicleMgr.GetGameVehicle(client.playerId);
                if (pGameVehicle != null)
                {
                    // On a vehicle's first input, its controller is swapped for a puppet
                    // controller so it is driven by the network commands applied below.
                    if (pGameVehicle.bulletVehicle.CtrlType != ControllerType.Puppet)
                    {
                        VehicleCtrlPuppet pVehCtrl = new VehicleCtrlPuppet(pGameVehicle.bulletVehicle.VehicleData);
                        pGameVehicle.bulletVehicle.CtrlType = ControllerType.Puppet;
                        pGameVehicle.bulletVehicle.CtrlObj = pVehCtrl;
                    }
                    pGameVehicle.vehicleCtrl.HandleApplyInput(inputs);
                }
                // The serial is recorded even when no vehicle exists for the player.
                client.lastSerial = inputs.serialNumber;
            }
            return null;
        }

        /// <summary>
        /// Merges scoring points from the web service into the achievement settings. Each
        /// achievement type with a non-zero point value takes that value, a zero keeps the current
        /// value, and the settings are stored back.
        /// </summary>
        private EventResult OnGetScoringPointData(object eventData)
        {
            ELNONEX.HTTPRequests.GetScoringPointData.ScoringPointSettings settings = eventData as ELNONEX.HTTPRequests.GetScoringPointData.ScoringPointSettings;
            if (settings != null)
            {
                ELNONEX.RB.Data.AchievementSettings achievementSettings = ELNONEX.Utils.Services.Get<MainGameDataManager>().GetAchievementSettings();
                if (achievementSettings.GetAchievementData() != null)
                {
                    int score = 0; 
                    for (int i = 0; i < achievementSettings.GetAchievementData().datas.Length; i++)
                    {
                        score = settings.GetScoringPoint(achievementSettings.GetAchievementData().datas[i].type);
                        if (score != 0)
                        {
                            achievementSettings.GetAchievementData().datas[i].achievementPoint = score;
                        }
                    }
                }
                ELNONEX.Utils.Services.Get<MainGameDataManager>().SetAchievementSettings(achievementSettings);
            }

            return null;
        }

        /// <summary>
        /// Status event handler. Waiting starts the waiting clock at 0 unless it is already
        /// running. InProgress sets the 30-minute epoch deadline once per match; later changes are
        /// ignored until InitVariables resets it to -1.
        /// </summary>
        private EventResult OnServerStatusChanged(object args)
        {
            ri.Networking.Server.ServerStatus.Status status = (ri.Networking.Server.ServerStatus.Status)args;
            if (status == ri.Networking.Server.ServerStatus.Status.Waiting)
            {
                if (m_waitingStatusTime == -1)
                {
                    m_waitingStatusTime = 0;
                }
            }
            else if (status == ri.Networking.Server.ServerStatus.Status.InProgress
                && m_inprogroessStatusEndTime == -1)
            {
                m_inprogroessStatusEndTime = Timer.EpocTimeSeconds() + (long)INPROGRESS_STATUS_TIME_OUT;
            }

            return null;
        }


        #region AchievementRelated
        public void ClearAchievementMap()
        {
            m_playerAchievementMap.Clear();
        }

        /// <summary>
        /// Returns null when the user is not a connected human or has no recorded achievements;
        /// otherwise returns a table mapping achievement names to counts.
        /// </summary>
        public Hashtable GetPlayersAchievementsData(long userId)
        {
            Hashtable temp = null;
            byte playerId = UserIdToPlayerId(userId);
            if (playerId == 0 )
            {
                return temp;
            }
            
            if (m_playerAchievementMap.ContainsKey(playerId))
            {
                temp = GenerateAchievementStatistics(m_playerAchievementMap[playerId]);
            }

            return temp;
        }

        /// <summary>
        /// Counts achievements by their enum value in an array one longer than the enum's name
        /// count, and bumps index 15 once more for each of the five listed goal types. Example: one
        /// AERIAL_GOAL and one LONG_GOAL give 1 under each of their names and 2 in slot 15. Only
        /// non-zero counters are returned, keyed by the enum's ToString, which gives the digits for
        /// a value without a named member.
        /// </summary>
        private Hashtable GenerateAchievementStatistics(List<AchievementStatsData> p_data)
        {
            int achievementNum = Enum.GetNames(typeof(AchievementSettings.AchievementType)).Length + 1;  // The 1 is for aeral.
            int[] counters = new int[achievementNum];

            for (int i = 0; i < achievementNum; i++)
            {
                // Initailize all counters to 0.
                counters[i] = 0;
            }

            for (int i = 0; i < p_data.Count; i++)
            {
                counters[(int)p_data[i].type]++;

                if ( p_data[i].type == AchievementSettings.AchievementType.AERIAL_GOAL    ||
                     p_data[i].type == AchievementSettings.AchievementType.OVERTIME_GOAL  || 
                     p_data[i].type == AchievementSettings.AchievementType.LONG_GOAL      ||
                     p_data[i].type == AchievementSettings.AchievementType.BICYCLE_GOAL   || 
                     p_data[i].type == AchievementSettings.AchievementType.BACKWARDS_GOAL )
                {
                    // Increment the aerial goal.
                    counters[15]++;
                }
            }

            Hashtable resultHashTable = new Hashtable();
            for (int i = 0; i < achievementNum; i++)
            {
                if (counters[i] > 0)
                {
                    string key = ((AchievementSettings.AchievementType)i).ToString();
                    resultHashTable.Add(key, counters[i]);
                }
            }

            return resultHashTable;
        }
        #endregion

        #region AWSGameLift

        /// <summary>
        /// Validates a connecting player's GameLift session. The literal bot session id passes
        /// without contacting GameLift; otherwise AcceptPlayerSession decides. On success the
        /// session is stored by player index, keeping the first one if the index repeats, and any
        /// exception is logged and treated as a rejection.
        /// </summary>
        public bool AWSConnectPlayer(long playerIdx, string playerSessionId)
        {
            try
            {
                // I am bot. Pass it
                if (playerSessionId.Equals("botsessionsid"))
                {
                    RiDebug.LogWarningFormat("[Server] I am bot : {0}. Passed AWS session checker.", playerIdx);
                    return true;
                }

                RiDebug.LogWarning($"[Server] PlayerId : {playerIdx}, PlayerSessionId : {playerSessionId} ");
                GenericOutcome playerSesssion = GameLiftServerAPI.AcceptPlayerSession(playerSessionId);
                if (playerSesssion.Success)
                {
                    RiDebug.Log("[AWS] PLAYER SESSION VALIDATED");

                    // Create Player Session Map for removement when player disconnect
                    if (!GameLiftPlayerSessions.ContainsKey(playerIdx))
                    {
                        GameLiftPlayerSessions.Add(playerIdx, playerSessionId);
                    }
                }
                else
                {
                    RiDebug.LogError($"[AWS] PLAYER SESSION REJECTED. AcceptPlayerSession() returned {playerSesssion.Error.ToString()}");
                }

                return playerSesssion.Success;
            }
            catch (Exception acceptPlayerSession)
            {
                RiDebug.LogError($"[AWS] REJECTED PLAYER SESSION. AcceptPlayerSession() exception {Environment.NewLine}{acceptPlayerSession.Message}");
                return false;
            }
        }

        /// <summary>
        /// Removes a player's GameLift session. Unknown indexes are logged and ignored. A failed
        /// outcome is logged but the map entry is still dropped, while an exception from the
        /// removal call is logged and rethrown, leaving the entry in place.
        /// </summary>
        public void AWSDisconnectPlayer(long playerIdx)
        {
            if (!GameLiftPlayerSessions.ContainsKey(playerIdx))
            {
                RiDebug.LogError($"[Server] Can't find player {playerIdx} when disconnect. ");
                return;
            }

            try
            {
                var playerSessionId = GameLiftPlayerSessions[playerIdx];
                try
                {
                    GenericOutcome playerSessionRemoved = GameLiftServerAPI.RemovePlayerSession(playerSessionId);

                    if (playerSessionRemoved.Success)
                        RiDebug.Log("[AWS] PLAYER SESSION REMOVED");
                    else
                        RiDebug.LogError("[AWS] PLAYER SESSION REMOVE FAILED. RemovePlayerSession() returned " + playerSessionRemoved.Error.ToString());
                }
                catch (Exception removePlayerSession)
                {
                    RiDebug.LogError($"[AWS] PLAYER SESSION REMOVE FAILED. RemovePlayerSession() exception {Environment.NewLine}{removePlayerSession.Message}");
                    throw;
                }

                GameLiftPlayerSessions.Remove(playerIdx);
            }
            catch (KeyNotFoundException ex)
            {
                RiDebug.LogError($"[AWS] INVALID PLAYER SESSION. Exception {Environment.NewLine}{ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// If no player session has been accepted when this check runs, it schedules termination
        /// half a second later; otherwise it only logs.
        /// </summary>
        private EventResult OnCheckGameLiftServerStarted(object eventData)
        {
            if (GameLiftPlayerSessions != null && GameLiftPlayerSessions.Count > 0)
            {
                RiDebug.LogWarning("[Server] GOOD!! Game server session actived and match started.");
            }
            else
            {
                RiDebug.LogError("[Server] BAD!! Game server session actived but no player join. ");
                Services.Get<TimerManager>().Schedule(0.5f, OnCloseGame);
            }

            return null;
        }

        #endregion //AWSGameLift
    }
}
