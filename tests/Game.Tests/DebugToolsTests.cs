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
                SCDebugUI panel = StartClientAndOpenPanelWith<UnitTest_UnlockAllCar>("debug-panel");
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
        public void RobotAddedFromTheDebugPanelSignsInAgainstTheGameServer()
        {
            GameServer.StandInServer server = GameRun.Server;
            try
            {
                SCDebugUI panel = StartClientAndOpenPanelWith<UnitTest_AddRobot>("debug-robot");
                Host.Step();

                panel.transform.Find("UnitTest_AddRobot/AddRobot").GetComponent<Button>().onClick.Invoke();
                RobotClient robot = Object.FindObjectOfType<RobotClient>();
                for (int frame = 0; frame < 300 && robot.curStep < RobotClient.Step.StartMatch; ++frame)
                {
                    Host.Step();
                    System.Threading.Thread.Sleep(5);
                }

                // The robot signed up by its own device id, then asked for the matchmaking info in that session.
                Assert.False(MainUiManager.Instance.GetScDebugUIVisible());
                Assert.Equal(RobotClient.Step.StartMatch, robot.curStep);
                GameServer.Account account = null;
                foreach (GameServer.Account each in server.State.Accounts.Values)
                {
                    if (each.DeviceId != null && each.DeviceId.StartsWith("RobotTest_"))
                        account = each;
                }
                Assert.NotNull(account);
                Assert.Contains(server.RequestLog, r => r.Path == "/v1/mm/info" && r.Status == 200 && r.UserId == account.UserId);
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void RobotSetToQuickFromTheDebugPanelAsksForAQuickMatch()
        {
            GameServer.StandInServer server = GameRun.Server;
            try
            {
                // The robot's start request reads the match location from the signed-in player's settings.
                GameRun.StartInLobby("debug-robot-quick");
                MainUiManager.Instance.ShowScDebugUI();
                SCDebugUI panel = MainUiManager.Instance.ScDebugUI;
                new GameObject(typeof(UnitTest_AddRobot).Name).AddComponent<UnitTest_AddRobot>().transform.SetParent(panel.transform, false);
                Host.Step();

                // The list opens on "quick"; choosing it again is picking another option and then "quick".
                Dropdown matchType = panel.transform.Find("UnitTest_AddRobot/ChangeMatchType").GetComponent<Dropdown>();
                matchType.value = 1;
                matchType.value = 0;
                int served = server.RequestLog.Count;
                panel.transform.Find("UnitTest_AddRobot/AddRobot").GetComponent<Button>().onClick.Invoke();
                Assert.True(GameRun.StepUntil(() => { System.Threading.Thread.Sleep(5); return server.RequestLog.Skip(served).Any(r => r.Path == "/v1/mm/quick"); }, 300));
            }
            finally
            {
                GameRun.Reset();
            }
        }

        // Plays the client start until MainUiManager is up, then opens the debug panel as MainUiManager does, holding
        // one test component as its prefab would (before the panel's Start lists it).
        static SCDebugUI StartClientAndOpenPanelWith<T>(string deviceId) where T : Component
        {
            GameRun.StartClient(deviceId);
            GameRun.StepUntil(() => GameRun.ClientState != null && MainUiManager.Instance != null, 120);
            MainUiManager.Instance.ShowScDebugUI();
            SCDebugUI panel = MainUiManager.Instance.ScDebugUI;
            new GameObject(typeof(T).Name).AddComponent<T>().transform.SetParent(panel.transform, false);
            return panel;
        }
    }
}
