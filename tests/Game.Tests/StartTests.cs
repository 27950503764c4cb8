// The starts, as the launcher plays them, against the game-server stand-in.
using System.IO;
using System.Linq;
using System.Reflection;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.StateManagement;
using ELNONEX.Utils;
using ri.Networking.Server;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void ClientStartLoadsMainGameAndEntersInitLoadingState()
        {
            try
            {
                // Counting the log first lets the wait skip requests from earlier runs, so only a
                // catalogue request made by this start ends it.
                int served = GameRun.Server.RequestLog.Count;
                GameRun.StartClient("start-test");
                GameRun.StepUntil(() => GameRun.Server.RequestLog.Skip(served).Any(r => r.Path.EndsWith("/catalog.txt")), 120);

                // RiEngine.Start registered the services and loaded the language file, whose callback entered
                // InitLoadingState; its first start-up task asked the stand-in for the bundle catalogue.
                Assert.IsType<InitLoadingState>(GameRun.ClientState);
                // A registered HttpRequestManager shows that the start filled Services, not just
                // switched state.
                Assert.True(Services.Has<ELNONEX.HTTPRequests.HttpRequestManager>());
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void NewGuestIsSentToTheTutorialMatchAndItsAccountIsReadBackByTheNextRun()
        {
            try
            {
                GameRun.StartClient("new-guest");
                Assert.True(GameRun.StepUntil(() => GameRun.ClientState is PreloadMainGameState, 900));
                long userId = GameRun.Server.Read(s => s.FindByDevice("new-guest").UserId);
                // The new account's ftue_progress is stored as 0.
                Assert.Equal(0, GameRun.Server.Read(s => (int)s.FindByDevice("new-guest").Data["ftue_progress"]));

                // The second start reuses the device id; only /profiles/me requests logged after
                // this count show that it read the existing profile.
                int served = GameRun.Server.RequestLog.Count;
                GameRun.StartClient("new-guest");
                Assert.True(GameRun.StepUntil(() => GameRun.Server.RequestLog.Skip(served).Any(r => r.Path.Contains("/profiles/me")), 900));
                Assert.Equal(userId, GameRun.Server.Read(s => s.FindByDevice("new-guest").UserId));
                // Exactly one account carries the device id, so the second run did not create
                // another.
                Assert.Equal(1, GameRun.Server.Read(s => s.Accounts.Values.Count(a => a.DeviceId == "new-guest")));
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void NewGuestGoesToTheLobbyWhenNoStadiumIsTheTutorials()
        {
            // Saved before the try so finally can restore the app data that other tests rely on.
            string stadiums = GameRun.Server.Read(s => s.AppData["stadium_res_settings"]);
            try
            {
                // The app data names no stadium "FTUE": a new guest's start has no tutorial match to play.
                GameRun.Server.Read(s => s.AppData["stadium_res_settings"] = stadiums.Replace("\"FTUE\"", "\"Arena1\""));
                GameRun.StartClient("no-tutorial-guest");
                Assert.True(GameRun.StepUntil(() => GameRun.ClientState is LobbyState, 900));
            }
            finally
            {
                GameRun.Reset();
                // Restored after Reset so the changed settings do not leak into the next test.
                GameRun.Server.Read(s => s.AppData["stadium_res_settings"] = stadiums);
            }
        }

        [Fact]
        public void GuestWhoFinishedTheTutorialReachesTheLobbyWithItsTasks()
        {
            try
            {
                int served = GameRun.Server.RequestLog.Count;
                // Cleared so the reflection wait below passes only once this run sets a cubemap.
                RenderSettings.customReflection = null;
                GameRun.StartInLobby("lobby-guest");

                var lobby = Assert.IsType<LobbyState>(GameRun.ClientState);
                Assert.NotNull(lobby.TaskManager.GetTask<ELNONEX.Tasks.LobbyUITask>());
                Assert.NotNull(lobby.TaskManager.GetTask<ELNONEX.UI.Tasks.MainHudTask>());
                // The response to Lobby_GetCurrentState is the lobby's current task, which should
                // be LobbyUI.
                EventResult current = Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_GetCurrentState);
                Assert.Equal(LobbyState.ETask.LobbyUI, current.Response);
                // The lobby's reflections are the garage cubemap, from its bundle.
                Assert.True(GameRun.StepUntil(() => RenderSettings.customReflection != null, 120));
                Assert.Equal("SimpleCubeMap", RenderSettings.customReflection.name);
                // The garage's cars page shows the car's icon from the icon atlas.
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_HUD_GaragePressed, null);
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_Garage_CarsPageTabClick, null);
                // m_carIcon and m_modelName are non-public instance fields, so they are read
                // through reflection.
                const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
                FieldInfo carIcon = typeof(ELNONEX.UI.GarageCarIcon).GetField("m_carIcon", hidden);
                // Takes the first active model icon whose m_modelName is "sports_A".
                var model = Object.FindObjectsOfType<ELNONEX.UI.GarageCarModelIcon>().First(m => m.gameObject.activeInHierarchy && (string)typeof(ELNONEX.UI.GarageCarModelIcon).GetField("m_modelName", hidden).GetValue(m) == "sports_A");
                // The toggle is set on before OnClick is called with it, as a real click would
                // leave it.
                model.GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                model.OnClick(model.GetComponent<UnityEngine.UI.Toggle>());
                // Passes once any GarageCarIcon's image shows the "car_icon_1" sprite; the
                // null-conditionals skip icons with no image or sprite yet.
                Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<ELNONEX.UI.GarageCarIcon>().Any(i => ((UnityEngine.UI.Image)carIcon.GetValue(i))?.sprite?.name == "car_icon_1"), 120));
                // Every bundle asked of the bucket on the way was there.
                Assert.DoesNotContain(GameRun.Server.RequestLog.Skip(served), r => r.Path.StartsWith("/cdn/") && r.Status == 404);
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void ServerStartRegistersWithGameLiftAndWaitsIdleAndReady()
        {
            // A fresh temp directory per run, so a Ready marker left by an earlier run cannot end
            // the wait early.
            string markers = Path.Combine(Path.GetTempPath(), "server-start-test-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(markers);
            // The prefix is static, so it is saved here and restored in finally.
            string prefix = ServerStatus.m_location_prefix;
            try
            {
                // Reset first so no client run from another test is live when the server scene
                // loads.
                GameRun.Reset();
                GameServer.StandInServer server = GameRun.Server;
                // The wait below looks for a marker file named by this prefix plus "Ready".
                ServerStatus.m_location_prefix = Path.Combine(markers, "RBS_");
                Launcher.Scenes.Register();
                Host.LoadScene("ServerPortBench");
                var clock = System.Diagnostics.Stopwatch.StartNew();
                // Bounded by 30 seconds of wall-clock time; if the marker never appears, the loop
                // ends and the asserts below fail.
                while (!File.Exists(ServerStatus.m_location_prefix + "Ready") && clock.Elapsed.TotalSeconds < 30)
                {
                    Host.Step();
                }

                Assert.Equal(ServerStatus.Status.Ready, ServerStatus.CurrentStatus);
                // m_stateMgr is a private field of the ServerStartup instance, read through
                // reflection.
                var states = (StateManager)typeof(ServerStartup).GetField("m_stateMgr", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ServerStartup.Instance);
                Assert.IsType<DedicatedServerIdleState>(states.CurrentState);
                // InRange is inclusive, so ports 3000 and 5000 both pass.
                Assert.InRange(ServerStartup.GameLiftPort, 3000, 5000);
                Assert.True(Services.Has<ELNONEX.Networking.Server.DedicatedServer>());
            }
            finally
            {
                // Destroyed only if registered, since the start may have stopped before creating
                // it.
                if (Services.Has<ELNONEX.Networking.Server.DedicatedServer>())
                {
                    Services.Get<ELNONEX.Networking.Server.DedicatedServer>().Destroy();
                }
                ServerStatus.m_location_prefix = prefix;
                // Recursive, so any marker files written under the directory are removed with it.
                Directory.Delete(markers, true);
                GameRun.Reset();
            }
        }

        [Fact]
        public void GuestWhoseAppDataLacksThePvpServerSettingIsToldTheAppDataFailedToLoad()
        {
            // Saved so finally can put the section back.
            string setting = GameRun.Server.Read(s => s.AppData["pvp_server_setting"]);
            try
            {
                // Only the pvp_server_setting section is removed; the rest of the app data stays
                // in place.
                GameRun.Server.Read(s => s.AppData.Remove("pvp_server_setting"));
                GameRun.Server.AddGuest("no-pvp-setting", 2);
                GameRun.StartClient("no-pvp-setting");
                // Every other section is there: the start shows its app data error and goes no further.
                string failed = LocalizationManager.Localize("POPUP_ERROR_NETWORK_APPDATA");
                Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<DialoguePopup>().Any(p => p.gameObject.activeInHierarchy && p.GetBodyText() == failed), 900));
                // The start stays in InitLoadingState after showing the error.
                Assert.IsType<InitLoadingState>(GameRun.ClientState);
            }
            finally
            {
                // Restored before Reset so the next run sees complete app data.
                GameRun.Server.Read(s => s.AppData["pvp_server_setting"] = setting);
                GameRun.Reset();
            }
        }
    }
}
