// The developers' tools as the code starts them: the loopback test server and client, the debug panel opened from
// the client start, and a robot client added from that panel.
using System.Collections.Generic;
using System.Linq;
using ELNONEX;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class DebugToolsTests
    {
        [Fact]
        public void ClientServerTestConnectsTestClientToTestServerOnLoopback()
        {
            Host.Reset();
            var log = new List<string>();
            Application.LogCallback onLog = (condition, stackTrace, type) => { lock (log) log.Add(condition); };
            Application.logMessageReceived += onLog;
            try
            {
                // As a scene holds it: ClientServerTest on an object; its Start starts TestClient and TestServer.
                new GameObject("ClientServerTest").AddComponent<ClientServerTest>();
                for (int frame = 0; frame < 200 && !log.Contains("[Client] got GameTime 1050"); ++frame)
                {
                    Host.Step();
                    System.Threading.Thread.Sleep(5);
                }

                Assert.Contains(log, line => line.StartsWith("[Server] peer connected: "));
                Assert.Contains(log, line => line.StartsWith("[Client] connected to "));
                // The client got the server's sample messages, in the order sent, the last one whole.
                Assert.Contains("[Client] got empty message", log);
                int goal = log.FindIndex(line => line.StartsWith("[Client] got SyncGoal"));
                int time = log.IndexOf("[Client] got GameTime 1050");
                Assert.True(goal >= 0 && time > goal);
            }
            finally
            {
                Application.logMessageReceived -= onLog;
                Host.Reset();
            }
        }

        [Fact]
        public void DebugPanelFromTheClientStartListsAndRunsUnlockAllCar()
        {
            try
            {
                SCDebugUI panel = StartClientAndOpenPanel("debug-panel");
                var sent = new List<object>();
                var listener = new ELNONEX.Event.EventListener();
                listener.ListenForEvent(EGameEvents.DEBUG_UNLOCK_ALL_CAR, eventData => { sent.Add(eventData); return null; });
                Host.Step();

                // Its Start listed the marked method as a toggle, starting off without calling it; switching it on
                // sends the debug unlock event with the toggle's value.
                Assert.True(MainUiManager.Instance.GetScDebugUIVisible());
                Transform control = panel.transform.Find("UnitTest_UnlockAllCar/UnlockAllCar");
                Assert.Equal("UnlockAllCar", control.Find("Label").GetComponent<Text>().text);
                Toggle toggle = control.GetComponent<Toggle>();
                Assert.False(toggle.isOn);
                Assert.Empty(sent);
                toggle.isOn = true;
                Assert.Equal(new object[] { true }, sent);
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void RobotAddedFromTheDebugPanelSignsInAndJoinsTheMatchOnTheDedicatedServer()
        {
            GameServer.StandInServer server = GameRun.Server;
            ServerWorld dedicatedServer = null;
            try
            {
                // The robot plays alongside the signed-in player: matchmaking puts the two in one match.
                server.PlayersPerMatch = 2;
                GameRun.StartInLobby("debug-robot");
                long player = server.Read(st => st.FindByDevice("debug-robot").UserId);
                dedicatedServer = ServerWorld.StartFor(server);
                RobotClient robot = AddRobotForAQuickMatch(dedicatedServer);
                int served = server.RequestLog.Count;
                Services.Get<CreateMatchService>().StartQuickMatch();
                Assert.True(dedicatedServer.StepUntil(() => server.RequestLog.Skip(served).Any(r => r.Path == "/v1/server/matches/start"), 900));

                // The robot signed up by its own device id, queued for a quick match, confirmed the match found and
                // connected: the server began the match with the robot on Red (team1) and the player on Blue (team2), no bots.
                Assert.False(MainUiManager.Instance.GetScDebugUIVisible());
                Assert.Equal(RobotClient.Step.ConnectToServer, robot.curStep);
                long robotUser = server.Read(st => st.Accounts.Values.Last(a => a.DeviceId != null && a.DeviceId.StartsWith("RobotTest_")).UserId);
                string begin = server.RequestLog.Skip(served).Single(r => r.Path == "/v1/server/matches/start").Body;
                System.Text.Json.Nodes.JsonNode teams = System.Text.Json.Nodes.JsonNode.Parse(begin);
                Assert.Equal(new[] { robotUser }, ((System.Text.Json.Nodes.JsonArray)teams["team1"]["players"]).Select(p => (long)p["userId"]));
                Assert.Equal(new[] { player }, ((System.Text.Json.Nodes.JsonArray)teams["team2"]["players"]).Select(p => (long)p["userId"]));
                Assert.DoesNotContain("\"botsCount\":1", begin);
            }
            finally
            {
                server.PlayersPerMatch = 1;
                if (dedicatedServer != null)
                {
                    dedicatedServer.Dispose();
                }
                GameRun.Reset();
            }
        }

        /// <summary>
        /// A robot added from the debug panel for a quick match: it signs in and is about to queue for one.
        /// </summary>
        internal static RobotClient AddRobotForAQuickMatch(ServerWorld dedicatedServer)
        {
            MainUiManager.Instance.ShowScDebugUI();
            SCDebugUI panel = MainUiManager.Instance.ScDebugUI;
            Host.Step();

            // The match type list opens on "quick"; choosing it again is picking another option and then "quick".
            Dropdown matchType = panel.transform.Find("UnitTest_AddRobot/ChangeMatchType").GetComponent<Dropdown>();
            matchType.value = 1;
            matchType.value = 0;
            panel.transform.Find("UnitTest_AddRobot/AddRobot").GetComponent<Button>().onClick.Invoke();
            RobotClient robot = Object.FindObjectOfType<RobotClient>();
            Assert.True(dedicatedServer.StepUntil(() => robot.curStep == RobotClient.Step.StartMatch, 300));
            return robot;
        }

        [Fact]
        public void MatchmakingQuickStatsFromTheDebugPanelAskForTheQuickQueue()
        {
            GameServer.StandInServer server = GameRun.Server;
            try
            {
                GameRun.StartInLobby("debug-mm-stats");
                MainUiManager.Instance.ShowScDebugUI();
                SCDebugUI panel = MainUiManager.Instance.ScDebugUI;
                Host.Step();

                int served = server.RequestLog.Count;
                panel.transform.Find("UnitTest_MatchmakingStats/GetMatchMakingQuickStats").GetComponent<Button>().onClick.Invoke();
                Assert.True(GameRun.StepUntil(() => { System.Threading.Thread.Sleep(5); return server.RequestLog.Skip(served).Any(r => r.Path == "/v1/mm/quick/stats" && r.Status == 200); }, 300));
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void TeamSizeFromTheDebugPanelInTheLobbyChangesTheRoomsTeamSizeBeforeTheRoomScreenShows()
        {
            var logged = new List<LogType>();
            Application.LogCallback onLog = (condition, stackTrace, type) => logged.Add(type);
            try
            {
                GameRun.StartInLobby("debug-team-size");
                MainUiManager.Instance.ShowScDebugUI();
                Host.Step();
                Application.logMessageReceived += onLog;
                MainUiManager.Instance.ScDebugUI.transform.Find("UnitTest_CreateMatchTeamSize/CreateMatchTeamSize").GetComponent<Slider>().value = 3;
                Host.Step();
                Assert.Equal(3, Services.Get<CreateMatchService>().GetTeamSize());
                Assert.DoesNotContain(LogType.Exception, logged);
            }
            finally
            {
                Application.logMessageReceived -= onLog;
                GameRun.Reset();
                // The panel's data outlives a start (the robot tests read its team size).
                Services.Reset<ScDebugDataManager>();
            }
        }

        // Plays the client start until MainUiManager is up, then opens the debug panel as MainUiManager does.
        static SCDebugUI StartClientAndOpenPanel(string deviceId)
        {
            GameRun.StartClient(deviceId);
            GameRun.StepUntil(() => GameRun.ClientState != null && MainUiManager.Instance != null, 120);
            MainUiManager.Instance.ShowScDebugUI();
            return MainUiManager.Instance.ScDebugUI;
        }

        [Fact]
        public void SceneDebugScreenStopsFollowingUpdatesOnceDestroyed()
        {
            try
            {
                GameRun.StartInLobby("debug-tools-scene-ui");
                var events = Services.Get<ELNONEX.Event.EventManager>();
                var screen = new ELNONEX.UI.BulletVehicleSceneDebugUI();
                var shown = new GameEventTypes.BulletSetDebugInfo { key = "FPS", value = "60" };
                events.SendEvent(EGameEvents.Bullet_DebugUI_ShowFPS, shown);
                Assert.Equal("60", screen.m_fpsTxt.text);

                // Once destroyed, the screen no longer takes the debug and update events.
                screen.Destroy();
                events.SendEvent(EGameEvents.Bullet_DebugUI_ShowFPS, new GameEventTypes.BulletSetDebugInfo { key = "FPS", value = "30" });
                Assert.Equal("60", screen.m_fpsTxt.text);
            }
            finally
            {
                GameRun.Reset();
            }
        }
    }
}
