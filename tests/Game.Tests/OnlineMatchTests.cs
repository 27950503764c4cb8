// The online match on loopback: the dedicated server runs as a second game instance in this process (ServerWorld),
// started as `launcher -- server` starts it, and the client as `launcher -- client` does; the game-server stand-in
// matches the two.
using System.Linq;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.StateManagement;
using ELNONEX.Utils;
using static ELNONEX.RB.Enums;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class OnlineMatchTests
    {
        [Fact]
        public void QuickMatchOnTheDedicatedServerInThisProcessIsPlayedToItsResult()
        {
            // A server in debug mode, which it reads when it starts.
            PlayQuickMatch("online-match", "pvp_server_setting", "{\"DebugMode\": true, \"RetryCount\": 3}", (server, me) =>
            {
                object serverGame = server.Service("MainGameDataManager");

                // The player's gas reaches the server as input commands for its car.
                Services.Get<EventManager>().SendEvent(EGameEvents.VirtualJoystick_Forward, true);
                object serverClient = ((System.Collections.IList)server.GameType("ELNONEX.Networking.Server.DedicatedServer").GetMethod("GetConnectedPlayers").Invoke(server.Service("ELNONEX.Networking.Server.DedicatedServer"), null))[0];
                Assert.True(server.StepUntil(() => (int)serverClient.GetType().GetField("lastSerial").GetValue(serverClient) > 0, 60));

                // The server's state frames place the client's ball where the server's is.
                MoveBall(server, 6f, 3f, 9f);
                Assert.True(server.StepUntil(() => { Vector3 ball = Services.Get<MainGameDataManager>().Ball.GetPosition(); return Mathf.Abs(ball.x - 6f) < 0.5f && Mathf.Abs(ball.z - 9f) < 0.5f; }, 30));

                // The player opens the emoji picker and taps the like: the server sends it back to the match's players,
                // and the feed shows it with the player's name in Blue's colour.
                foreach (string button in new[] { "Button_EmojiOff", "ButtonLike" })
                {
                    System.Array.Find(Object.FindObjectsOfType<UIEventListener>(), b => b.name == button && b.gameObject.activeInHierarchy).OnPointerClick(null);
                }
                EmojiView shown = null;
                Assert.True(server.StepUntil(() => (shown = System.Array.Find(Object.FindObjectsOfType<EmojiView>(), e => e.gameObject.activeInHierarchy)) != null, 60));
                Assert.Equal("<color=#4FA4FEFF>" + Services.Get<PlayerManager>().GetLocalPlayerName() + ":</color>  <quad name=503 />", shown.GetComponentInChildren<UnityEngine.UI.Text>().text);

                WinAsBlueFromTheDebugPanel(server);

                // Both sides record Blue 99, Red 0; the client shows the end of the match with the player's stats,
                // and the server ends its game session.
                Assert.Equal(new[] { 99, 0 }, Scores(server));
                Assert.Equal(new[] { 99, 0 }, new[] { Services.Get<MainGameDataManager>().GetTeamScore(ri.MainGame.TeamType.Blue), Services.Get<MainGameDataManager>().GetTeamScore(ri.MainGame.TeamType.Red) });
                Assert.Equal(me, Services.Get<MainGameDataManager>().PlayerStatsResult.blueStats.Single().userID);
                Assert.True(Services.Get<MainGameDataManager>().IsGameOver);
                Assert.True(server.StepUntil(() => server.HasStatus("Shutdown"), 600));

                ContinueToTheHighlights(server);
            });
        }

        [Fact]
        public void FriendRequestFromTheResultScreenAfterAMatchWithTheRobotIsHeldForTheRobot()
        {
            PlayQuickMatch("online-robot-friend", "pvp_server_setting", "{\"DebugMode\": true, \"RetryCount\": 3}", (server, me) =>
            {
                WinAsBlueFromTheDebugPanel(server);
                BulletPhysWorldState world = ContinueToTheHighlights(server);
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_RecordMode_RecordModeBackButtonClicked, null);
                Assert.True(server.StepUntil(() => world.TaskManager.CurrentState == ResultJobsTests.TaskState(world, "TASK_VICTORY_RESULT"), 300));
                var view = Object.FindObjectOfType<QuickPlayStreakView>();

                // The robot, the other real player (on the other team), has a row with the friend request button; the player's own has none.
                var robot = Services.Get<MainGameDataManager>().PlayerStatsResult.redStats.Single();
                Assert.StartsWith("RobotTest_", GameRun.Server.Read(st => st.Get(robot.userID).DeviceId));
                Assert.Empty(view.GetBlueStatsRoot().GetComponentsInChildren<RIButtonAction>());
                RIButtonAction friendRequest = view.GetRedStatsRoot().GetComponentsInChildren<RIButtonAction>().Single();
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_QuickPlayStreak_FriendRequestClicked, friendRequest.EventData);
                Assert.True(server.StepUntil(() => !friendRequest.GetComponent<UnityEngine.UI.Button>().interactable, 10));

                // The stand-in holds the request for the robot, and the screen tells the player it was sent.
                Assert.True(server.StepUntil(() => Object.FindObjectsOfType<DialoguePopup>().Any(p => p.gameObject.activeInHierarchy && p.GetTitleText() == LocalizationManager.Localize(184) && p.GetBodyText() == string.Format(LocalizationManager.Localize(185), robot.name)), 300));
                Assert.True(GameRun.Server.Read(st => st.FriendRequests.Any(r => (long)r["sender"] == me && (long)r["recipient"] == robot.userID)));
            }, true);
        }

        /// <summary>Quick matches of 3 seconds.</summary>
        const string ThreeSecondMatches = "{\"play\": [{\"id\": 1, \"gameTime\": 3, \"matchMakingTime\": 8}, {\"id\": 2, \"gameTime\": 3, \"matchMakingTime\": 8}], \"tournament\": [], \"free_practice\": []}";

        [Fact]
        public void QuickMatchEndsByItsClockOnceTheBallLandsAndTheServerWaitsIdleAgain()
        {
            // A quick match of 3 seconds.
            PlayQuickMatch("online-clock", "all_match_times", ThreeSecondMatches, (server, me) =>
            {
                // Once the clock runs (its first second synced to the client), the server's ball into the net of Red's
                // target goal (at +z): a goal for Red; after the replay play goes on until the clock runs out.
                Assert.True(server.StepUntil(() => Services.Get<MainGameDataManager>().GetGameTime() == 2, 60));
                MoveBall(server, 0f, 1f, 22.5f);
                Assert.True(server.StepUntil(() => Services.Get<MainGameDataManager>().GetTeamScore(ri.MainGame.TeamType.Red) == 1, 60));
                var world = (BulletPhysWorldState)GameRun.ClientState;
                Assert.True(server.StepUntil(() => world.GetFlowManager().GetCurrentStep() == GameStep.Replay, 300));
                Assert.True(server.StepUntil(() => world.GetFlowManager().GetCurrentStep() == GameStep.Playing, 900));
                // The ball high in the air as the time runs out with the score not level: the match ends as it lands.
                Assert.True(server.StepUntil(() => Services.Get<MainGameDataManager>().GetGameTime() <= 1, 300));
                MoveBall(server, 0f, 30f, 0f);
                Assert.True(server.StepUntil(() => Services.Get<MainGameDataManager>().PlayerStatsResult.blueStats != null, 300));
                Assert.Equal(new[] { 0, 1 }, Scores(server));
                Assert.Equal(new[] { 0, 1 }, new[] { Services.Get<MainGameDataManager>().GetTeamScore(ri.MainGame.TeamType.Blue), Services.Get<MainGameDataManager>().GetTeamScore(ri.MainGame.TeamType.Red) });
                Assert.True(Services.Get<MainGameDataManager>().IsGameOver);
                // The server ends its game session and process, and, started anew by its host, waits idle.
                Assert.True(server.StepUntil(() => server.HasStatus("Shutdown"), 600));
                // The server reported the match's end to the game server, where the player's account counts the loss.
                Assert.True(server.StepUntil(() => GameRun.Server.Read(st => GameServer.StandInJson.Int(st.Get(me).Data["lost"])) == 1, 600));
                Assert.Equal(0, GameRun.Server.Read(st => GameServer.StandInJson.Int(st.Get(me).Data["won"])));
                Assert.True(server.StepUntil(() => server.HasStatus("Ready"), 3000));
            });
        }

        [Fact]
        public void TiedQuickMatchGoesOnInSuddenDeathUntilTheAIScoresAndTheServerWaitsIdleAgain()
        {
            // As the two-shell run plays it, untouched: nobody scores in 3 seconds, so the clock runs out level.
            PlayQuickMatch("online-sudden", "all_match_times", ThreeSecondMatches, (server, me) =>
            {
                Assert.True(server.StepUntil(() => Services.Get<MainGameDataManager>().GetGameTime() <= 0, 300));
                Assert.Equal(new[] { 0, 0 }, Scores(server));
                // Sudden death: play goes on until the server's AI car (Red) scores, which ends the match.
                Assert.True(server.StepUntil(() => Services.Get<MainGameDataManager>().PlayerStatsResult.blueStats != null, 9000));
                Assert.Equal(new[] { 0, 1 }, Scores(server));
                Assert.True(Services.Get<MainGameDataManager>().IsGameOver);
                Assert.True(server.StepUntil(() => server.HasStatus("Ready"), 3000));
            });
        }

        [Fact]
        public void WagerMatchFromThePlayMenuTakesItsFeeAsItBegins()
        {
            // A named guest with the coins for the first wager match (100) starts it from the play menu.
            GameRun.Server.AddGuest("online-wager", 2);
            GameRun.Server.Read(st => st.FindByDevice("online-wager").Data["soft_currency"] = 100);
            GameRun.Server.Read(st => st.FindByDevice("online-wager").Profile["appDisplayName"] = "Wager");
            System.Action fromThePlayMenu = () =>
            {
                EventManager events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_Lobby_PlayClicked);
                events.SendEvent(EGameEvents.UI_Lobby_QuickPlayClicked);
                events.SendEvent(EGameEvents.UI_WAGER_OnMatchT1ButtonClick);
                events.SendEvent(EGameEvents.UI_CreateMatch_OnStartClicked);
            };
            PlayQuickMatch("online-wager", "pvp_server_setting", "{\"DebugMode\": true, \"RetryCount\": 3}", (server, me) =>
            {
                Assert.Equal(0, GameRun.Server.Read(st => GameServer.StandInJson.Int(st.Get(me).Data["soft_currency"])));
                // The client reads it with the player's profile after the match.
                Assert.Equal(100, Services.Get<PlayerManager>().GetLocalPlayer().Coin);
                WinAsBlueFromTheDebugPanel(server);
                ContinueToTheHighlights(server);
                Assert.Equal(0, Services.Get<PlayerManager>().GetLocalPlayer().Coin);
            }, start: fromThePlayMenu);
        }

        [Fact]
        public void RobotsOfTheLoadTestSignInAndJoinOneMatchOnTheDedicatedServer()
        {
            GameServer.StandInServer gameServer = GameRun.Server;
            ServerWorld server = null;
            try
            {
                GameRun.Reset();
                gameServer.PlayersPerMatch = 2;
                server = ServerWorld.StartFor(gameServer);
                int served = gameServer.RequestLog.Count;
                // The load test's scene, as `launcher -- robots 2` plays it: two robots started from its panel.
                Launcher.Scenes.Register();
                Host.LoadScene("Robots");
                Assert.True(server.StepUntil(() => Launcher.Program.StartRobots(2), 30));
                Assert.True(server.StepUntil(() => gameServer.RequestLog.Skip(served).Any(r => r.Path == "/v1/server/matches/start"), 900));
                string begin = gameServer.RequestLog.Skip(served).Single(r => r.Path == "/v1/server/matches/start").Body;
                // One robot on each team: team1 (Red) and team2 (Blue) hold one player each, the two robots.
                System.Text.Json.Nodes.JsonNode teams = System.Text.Json.Nodes.JsonNode.Parse(begin);
                long[] robots = new[] { "RobotTest_1", "RobotTest_2" }.Select(robot => gameServer.Read(st => st.FindByDevice(robot).UserId)).ToArray();
                long[] seated = new[] { "team1", "team2" }.Select(team => Assert.Single(((System.Text.Json.Nodes.JsonArray)teams[team]["players"]).Select(p => (long)p["userId"]))).ToArray();
                Assert.Equal(robots.OrderBy(u => u), seated.OrderBy(u => u));
            }
            finally
            {
                gameServer.PlayersPerMatch = 1;
                if (server != null)
                {
                    server.Dispose();
                }
                GameRun.Reset();
            }
        }

        /// <summary>
        /// The player's quick match placed on the dedicated server started in this process (with one app data section
        /// of the game-server stand-in changed before it starts, as the server reads it then), played to its kick-off;
        /// with a robot from the debug panel as the second real player, if asked; started as given (else quick play).
        /// </summary>
        static void PlayQuickMatch(string deviceId, string appDataSection, string appData, System.Action<ServerWorld, long> play, bool withRobot = false, System.Action start = null)
        {
            GameServer.StandInServer gameServer = GameRun.Server;
            ServerWorld server = null;
            string kept = gameServer.Read(s => s.AppData[appDataSection]);
            try
            {
                gameServer.Read(s => s.AppData[appDataSection] = appData);
                gameServer.PlayersPerMatch = withRobot ? 2 : 1;
                GameRun.StartInLobby(deviceId);
                long me = gameServer.Read(st => st.FindByDevice(deviceId).UserId);
                server = ServerWorld.StartFor(gameServer);
                if (withRobot)
                {
                    DebugToolsTests.AddRobotForAQuickMatch(server);
                }

                // Matchmaking places the match on the server (the fleet opens a game session with the players'
                // sessions) and sends the player there.
                int served = gameServer.RequestLog.Count;
                (start ?? Services.Get<CreateMatchService>().StartQuickMatch)();
                // The players' loading screen shows on the battle start; once it has shown them all the client moves on.
                Assert.True(server.StepUntil(() => GameRun.ClientState is BulletPhysWorldState, 3000));
                // The server accepted the player's session, gave an empty seat to an AI and began the match with the
                // game server on its own port.
                GameServer.ServedRequest begin = gameServer.RequestLog.Skip(served).Single(r => r.Path == "/v1/server/matches/start");
                Assert.Contains("\"port\":" + server.Port, begin.Body);
                Assert.Contains("\"hostname\":\"" + System.Net.Dns.GetHostName() + "\"", begin.Body);
                Assert.Contains("\"userId\":" + me, begin.Body);
                Assert.Contains("\"botsCount\":" + (withRobot ? 0 : 1), begin.Body);
                // Kick-off: the server's flow counts down and starts play, and the client follows its steps.
                var world = (BulletPhysWorldState)GameRun.ClientState;
                Assert.True(server.StepUntil(() => world.GetFlowManager() != null && world.GetFlowManager().GetCurrentStep() == GameStep.Playing, 900));
                // The loading screen closed as the match was made and faded out with the count-down.
                Assert.False(MainUiManager.Instance.IsMatchMakingLoadingUIActive());
                play(server, me);
            }
            finally
            {
                gameServer.Read(s => s.AppData[appDataSection] = kept);
                gameServer.PlayersPerMatch = 1;
                if (server != null)
                {
                    server.Dispose();
                }
                GameRun.Reset();
            }
        }

        /// <summary>
        /// The in-match debug panel (its prefab holds the PvP test component) on the popup canvas, a root canvas of the
        /// scene: Blue Win sends the debug win, which the server, in debug mode, plays as the match's end.
        /// </summary>
        static void WinAsBlueFromTheDebugPanel(ServerWorld server)
        {
            MainUiManager.Instance.UiPopupCanvas.SetParent(null, false);
            PopupManager.Instance.ShowPvpDebugUI();
            PvpDebugUI panel = null;
            Assert.True(server.StepUntil(() => (panel = Object.FindObjectOfType<PvpDebugUI>()) != null, 100));
            new GameObject(typeof(UnitTest_PvpWin).Name).AddComponent<UnitTest_PvpWin>().transform.SetParent(panel.transform, false);
            Host.Step();
            panel.transform.Find("UnitTest_PvpWin/BlueWin").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(server.StepUntil(() => Services.Get<MainGameDataManager>().PlayerStatsResult.blueStats != null, 300));
        }

        /// <summary>
        /// The winner screen's Continue leads on, once the player's profile is read again, to the match's highlights
        /// (their back button to the result screen).
        /// </summary>
        static BulletPhysWorldState ContinueToTheHighlights(ServerWorld server)
        {
            var world = (BulletPhysWorldState)GameRun.ClientState;
            long highlights = ResultJobsTests.TaskState(world, "TASK_RECORD_HIGHLIGHT");
            UIEventListener continueButton = null;
            Assert.True(server.StepUntil(() => (continueButton = System.Array.Find(Object.FindObjectsOfType<UIEventListener>(), b => b.name == "ContinueButton" && b.onClick != null && b.gameObject.activeInHierarchy)) != null, 300));
            Assert.NotEqual(highlights, world.TaskManager.CurrentState);
            continueButton.OnPointerClick(null);
            Assert.True(server.StepUntil(() => world.TaskManager.CurrentState == highlights, 300));
            return world;
        }

        static void MoveBall(ServerWorld server, float x, float y, float z)
        {
            object serverBall = server.Service("MainGameDataManager").GetType().GetField("Ball").GetValue(server.Service("MainGameDataManager"));
            serverBall.GetType().GetMethod("SetPosition").Invoke(serverBall, new[] { server.Vector(x, y, z) });
        }

        /// <summary>Blue's and Red's score on the server.</summary>
        static int[] Scores(ServerWorld server)
        {
            object game = server.Service("MainGameDataManager");
            System.Func<string, int> score = team => (int)game.GetType().GetMethod("GetTeamScore").Invoke(game, new[] { System.Enum.Parse(server.GameType("ri.MainGame.TeamType"), team) });
            return new[] { score("Blue"), score("Red") };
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
                // The matchmaker's message reaches the player on his realtime line, once it is up.
                Assert.True(GameRun.StepUntil(() => GameRun.Server.Realtime.IsConnected(me), 300));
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
        public void ScoreboardButtonInAQuickMatchOpensTheDetailedScoreboard()
        {
            PlayQuickMatch("online-scoreboard", "pvp_server_setting", "{\"DebugMode\": true, \"RetryCount\": 3}", (server, me) =>
            {
                // The scoreboard shows its button in a match with other players; the player taps it and the detailed
                // scoreboard opens.
                ELNONEX.UI.Views.ScoreboardView scoreboard = null;
                Assert.True(server.StepUntil(() => (scoreboard = Object.FindObjectOfType<ELNONEX.UI.Views.ScoreboardView>()) != null, 300));
                GameObject button = scoreboard.transform.Find("m_scoreboardButton").gameObject;
                Assert.True(button.activeInHierarchy);
                button.GetComponent<UIEventListener>().OnPointerClick(null);
                Assert.True(server.StepUntil(() => Object.FindObjectsOfType<ri.MainGame.MatchScoreboardUI>().Any(s => s.gameObject.activeInHierarchy), 100));
            });
        }

        [Fact]
        public void ChatArrivingAfterItsPlayerLeftTheWaitingRoomIsDroppedAndTheServerGoesOn()
        {
            GameServer.StandInServer gameServer = GameRun.Server;
            ServerWorld server = null;
            try
            {
                GameRun.StartInLobby("online-left-chat");
                server = ServerWorld.StartFor(gameServer);
                // The server's log.
                var logged = new System.Collections.Generic.List<string>();
                System.Reflection.EventInfo onLog = server.GameType("ELNONEX.ServerStartup").BaseType.Assembly.GetType("UnityEngine.Application").GetEvent("logMessageReceived");
                var args = onLog.EventHandlerType.GetMethod("Invoke").GetParameters().Select(p => System.Linq.Expressions.Expression.Parameter(p.ParameterType)).ToArray();
                onLog.AddEventHandler(null, System.Linq.Expressions.Expression.Lambda(onLog.EventHandlerType, System.Linq.Expressions.Expression.Call(System.Linq.Expressions.Expression.Constant(logged), "Add", null, args[0]), args).Compile());

                // The player waits on the server for the match's second player.
                Services.Get<CreateMatchService>().StartQuickMatch();
                object dedicated = server.Service("ELNONEX.Networking.Server.DedicatedServer");
                System.Func<System.Collections.IList> players = () => (System.Collections.IList)dedicated.GetType().GetMethod("GetConnectedPlayers").Invoke(dedicated, null);
                Assert.True(server.StepUntil(() => players().Count == 1 && (bool)players()[0].GetType().GetField("inited").GetValue(players()[0]), 3000));

                // He leaves; a chat line of his, sent unordered, lands after his leaving in the same poll: the server
                // lets him go, drops the line and goes on (with no one left it waits for the next match).
                var client = Services.Get<ELNONEX.Networking.Client.DedicatedClient>();
                client.SendCancelQuickMatch();
                ((ELNONEX.Networking.Client.NetLayer)client.GetType().GetField("m_netLayer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(client)).SendChatMessage("bye");
                System.Threading.Thread.Sleep(200);
                Assert.True(server.StepUntil(() => server.Service("ELNONEX.Networking.Server.DedicatedServer") != dedicated, 60));
                int left = logged.FindIndex(l => l.StartsWith("[Server] KickPlayer"));
                Assert.True(left >= 0 && logged.IndexOf("[Server] got chat message") > left);
                Assert.DoesNotContain(logged, l => l.Contains("Exception"));
            }
            finally
            {
                if (server != null)
                {
                    server.Dispose();
                }
                GameRun.Reset();
            }
        }
    }
}
