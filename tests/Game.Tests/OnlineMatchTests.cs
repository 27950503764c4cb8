// The online match on loopback, one end at a time. The client game and the dedicated server cannot run in one process
// (both register their own EventManager, NetworkDataManager and MainGameDataManager in the one static Services), so
// each test runs one end as the launcher starts it and plays the other end's part of the handshake with the game's own
// network layer and messages: the client matched to a game server, and the server accepting a matched player.
using System.IO;
using System.Linq;
using System.Reflection;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Networking.Messages;
using ELNONEX.StateManagement;
using ELNONEX.Utils;
using LiteNetLib;
using LiteNetLib.Utils;
using ri.Networking.Server;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class OnlineMatchTests
    {
        class LoopbackClient : ELNONEX.Networking.Client.NetLayer
        {
            public override void OnNetworkReceive(NetPeer peer, NetDataReader reader)
            {
                byte type = reader.GetByte();
                if (type == Types.ClientConnected)
                {
                    SetUpCustomMatch.Data setup = new SetUpCustomMatch.Data();
                    setup.stadiumId = 1;
                    setup.stadiumResId = 1;
                    setup.teamSize = 1;
                    setup.players = new SetUpCustomMatch.PlayerData[0];
                    setup.gameMode = GameMode.Normal;
                    SendSetUpCustomMatch(setup);
                }
                else if (type == Types.SetUpCustomMatch)
                {
                    SendPlayerInfo("online-test", 7001, 1, 1, 0, 0, 0, "trail", "topper", "wheel", ri.MainGame.TeamType.Red, null, "psess-online-test");
                }
            }
        }

        /// <summary>Plays the game server's side of the handshake with the game's own messages.</summary>
        class LoopbackServer : INetEventListener
        {
            public NetServer Net;
            public PlayerInfo.Data Player;
            public bool Answered;

            public void OnPeerConnected(NetPeer peer)
            {
                NetDataWriter writer = new NetDataWriter();
                ClientConnected.Write(writer, new ClientConnected.Data { playerId = 1, version = ri.Networking.MessageVersion.Version });
                peer.Send(writer, SendOptions.ReliableOrdered);
            }

            public void OnNetworkReceive(NetPeer peer, NetDataReader reader)
            {
                byte type = reader.GetByte();
                NetDataWriter writer = new NetDataWriter();
                if (type == Types.SetUpCustomMatch)
                {
                    SetUpCustomMatch.Write(writer, SetUpCustomMatch.Read(reader));
                    peer.Send(writer, SendOptions.ReliableOrdered);
                }
                else if (type == Types.PlayerInfo)
                {
                    Player = PlayerInfo.Read(reader);
                    StartBattle.Data battle = new StartBattle.Data();
                    battle.stadiumId = 1;
                    battle.stadiumResId = 1;
                    battle.roundTimeInSec = 180;
                    battle.countdownTimeInSec = 3;
                    battle.players = new[]
                    {
                        new StartBattle.PlayerData { id = 1, teamType = ri.MainGame.TeamType.Red, name = Player.playerName, userId = Player.userId, selectedCarId = Player.selectedCarId },
                        new StartBattle.PlayerData { id = 2, teamType = ri.MainGame.TeamType.Blue, name = "AI", userId = 0, selectedCarId = Player.selectedCarId },
                    };
                    StartBattle.Write(writer, battle);
                    peer.Send(writer, SendOptions.ReliableOrdered);
                    Answered = true;
                }
            }

            public void OnPeerDisconnected(NetPeer peer, DisconnectReason reason, int socketErrorCode) { }
            public void OnNetworkError(NetEndPoint endPoint, int socketErrorCode) { }
            public void OnNetworkReceiveUnconnected(NetEndPoint endPoint, NetDataReader reader, UnconnectedMessageType msgType) { }
            public void OnNetworkLatencyUpdate(NetPeer peer, int latency) { }
        }

        [Fact]
        public void QuickPlayMatchConnectsTheClientWithItsPlayerSessionAndLoadsTheMatchOnBattleStart()
        {
            LoopbackServer gameServer = new LoopbackServer();
            int port = 0;
            try
            {
                GameRun.StartInLobby("online-client");
                gameServer.Net = new NetServer(gameServer, 10, "fakeConnectionKey");
                for (port = 5600; !gameServer.Net.Start(port); ++port)
                {
                }

                // Matchmaking placed the player in a 1v1 on the game server: matchmaking_match with its address and the
                // player's GameLift session, as the matchmaker sends it.
                long me = GameRun.Server.Read(st => st.FindByDevice("online-client").UserId);
                System.Text.Json.Nodes.JsonNode side = System.Text.Json.Nodes.JsonNode.Parse("{\"userId\": " + me + ", \"data\": {\"SelectCarId\": 1, \"PlayerName\": \"me\", \"SelectedTopperSku\": \"\", \"SelectedWheelSku\": \"\"}}");
                System.Text.Json.Nodes.JsonNode other = System.Text.Json.Nodes.JsonNode.Parse("{\"userId\": 99, \"data\": {\"SelectCarId\": 1, \"PlayerName\": \"other\", \"SelectedTopperSku\": \"\", \"SelectedWheelSku\": \"\"}}");
                GameRun.Server.Push(me, "me", "matchmaking_match", new System.Text.Json.Nodes.JsonObject
                {
                    ["matchId"] = "match-online",
                    ["host"] = "127.0.0.1",
                    ["port"] = port,
                    ["sides"] = new System.Text.Json.Nodes.JsonArray(new System.Text.Json.Nodes.JsonArray(side), new System.Text.Json.Nodes.JsonArray(other)),
                    ["gameData"] = new System.Text.Json.Nodes.JsonObject { ["gameSessionId"] = "gamesession-online" },
                    ["playerData"] = new System.Text.Json.Nodes.JsonObject { ["playerSessionId"] = "psess-online-client" },
                });
                Assert.True(GameRun.StepUntil(() => { gameServer.Net.PollEvents(); System.Threading.Thread.Sleep(1); return gameServer.Answered; }, 3000));
                Assert.Equal("psess-online-client", gameServer.Player.gameliftsessionkey);

                // The battle start shows the players' loading screen behind the wipe; the art is not in the tree, so the
                // test plays the wipe clip's call and the screen animation's end, which move the client on to the match.
                FieldInfo playing = typeof(wipeScreen).GetField("m_isPlaying", BindingFlags.NonPublic | BindingFlags.Instance);
                System.Func<wipeScreen> wiping = () => System.Array.Find(Object.FindObjectsOfType<wipeScreen>(), w => (bool)playing.GetValue(w));
                Assert.True(GameRun.StepUntil(() => wiping() != null, 300));
                wiping().OnPlayWipeInTransition();
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_MatchMaking_AllShowFinish);
                Assert.True(GameRun.StepUntil(() => GameRun.ClientState is PreloadMainGameState, 300));
                Assert.Equal(2, Services.Get<NetworkDataManager>().BattleInfo.players.Length);
            }
            finally
            {
                if (gameServer.Net != null)
                {
                    gameServer.Net.Stop();
                }
                GameRun.Reset();
            }
        }

        [Fact]
        public void MatchWithAnEmptyTeamReachesTheLobbyWithOneEmptySide()
        {
            try
            {
                GameRun.StartInLobby("online-one-player");
                ri.Data.MatchmakingMatchReady ready = null;
                ELNONEX.Event.EventListener listener = new ELNONEX.Event.EventListener();
                listener.ListenForEvent(EGameEvents.QUICK_PLAY_MATCHMAKING_MATCH_READY, data => { ready = (ri.Data.MatchmakingMatchReady)data; return null; }, 100);

                // A one-player match: the matchmaker sends the other team as an empty list.
                long me = GameRun.Server.Read(st => st.FindByDevice("online-one-player").UserId);
                System.Text.Json.Nodes.JsonNode side = System.Text.Json.Nodes.JsonNode.Parse("{\"userId\": " + me + ", \"data\": {\"SelectCarId\": 1, \"PlayerName\": \"me\", \"SelectedTopperSku\": \"\", \"SelectedWheelSku\": \"\"}}");
                GameRun.Server.Push(me, "me", "matchmaking_match", new System.Text.Json.Nodes.JsonObject
                {
                    ["host"] = "127.0.0.1",
                    ["port"] = 1,
                    ["sides"] = new System.Text.Json.Nodes.JsonArray(new System.Text.Json.Nodes.JsonArray(side), new System.Text.Json.Nodes.JsonArray()),
                });
                Assert.True(GameRun.StepUntil(() => ready != null, 300));
                Assert.Equal((int)me, ready.sides[0].Single().userId);
                Assert.Empty(ready.sides[1]);
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void ServerAcceptsTheMatchedPlayerSessionBeginsTheMatchAndLoadsIt()
        {
            string markers = Path.Combine(Path.GetTempPath(), "online-match-test-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(markers);
            string prefix = ServerStatus.m_location_prefix;
            LoopbackClient client = new LoopbackClient();
            string matchTimes = GameRun.Server.Read(s => s.AppData["all_match_times"]);
            try
            {
                GameRun.Reset();
                GameServer.StandInServer server = GameRun.Server;
                // The quick-play arena's match and matchmaking times, which the server reads when the match is set up.
                server.Read(s => s.AppData["all_match_times"] = "{\"play\": [{\"id\": 1, \"gameTime\": 180, \"matchMakingTime\": 8}], \"tournament\": [], \"free_practice\": []}");
                ServerStatus.m_location_prefix = Path.Combine(markers, "RBS_");
                Launcher.Scenes.Register();
                Host.LoadScene("ServerPortBench");
                Assert.True(GameRun.StepUntil(() => File.Exists(ServerStatus.m_location_prefix + "Ready"), 3000));
                var states = (StateManager)typeof(ServerStartup).GetField("m_stateMgr", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ServerStartup.Instance);

                Assert.True(Aws.GameLift.Server.GameLiftServerAPI.StartGameSession("psess-online-test").Success);
                int served = server.RequestLog.Count;
                client.Init("fakeConnectionKey", "127.0.0.1", ServerStartup.GameLiftPort, 15);
                Assert.True(GameRun.StepUntil(() => { client.Update(); System.Threading.Thread.Sleep(1); return states.CurrentState is PreloadMainGameState; }, 3000));

                // The player session was accepted, the empty seat went to an AI, and the match was begun with the game
                // server on this server's port before the match's arena and cars were loaded.
                Assert.Equal(NetworkDataManager.RoleType.Server, Services.Get<NetworkDataManager>().roleType);
                GameServer.ServedRequest begin = server.RequestLog.Skip(served).Single(r => r.Path.EndsWith("/server/matches/start"));
                Assert.Contains("\"port\":" + ServerStartup.GameLiftPort, begin.Body);
                Assert.Contains("\"userId\":7001", begin.Body);
                Assert.Contains("\"botsCount\":1", begin.Body);
            }
            finally
            {
                if (Services.Has<NetworkDataManager>())
                {
                    client.Stop();
                }
                if (Services.Has<ELNONEX.Networking.Server.DedicatedServer>())
                {
                    Services.Get<ELNONEX.Networking.Server.DedicatedServer>().Destroy();
                }
                Aws.GameLift.Server.GameLiftServerAPI.TerminateGameSession();
                GameRun.Server.Read(s => s.AppData["all_match_times"] = matchTimes);
                ServerStatus.m_location_prefix = prefix;
                Directory.Delete(markers, true);
                GameRun.Reset();
            }
        }
    }
}
