// The lobby's home and HUD (currencies, the car podium), settings and analytics jobs, reached from the lobby the way a
// player reaches them, against the game-server stand-in.
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using ELNONEX.Event;
using ELNONEX.StateManagement;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SettingsJobsTests
    {
        [Fact]
        public void HudShowsTheProfilesCurrencies()
        {
            GameRun.Server.AddGuest("hud-guest", 2);
            GameRun.Server.Read(s =>
            {
                JsonObject data = s.FindByDevice("hud-guest").Data;
                data["hard_currency"] = 1234;
                data["soft_currency"] = 56789;
                return data["parts_currency"] = 7;
            });
            try
            {
                Assert.NotNull(GameRun.StartInLobby("hud-guest"));

                MainHudView hud = Object.FindObjectOfType<MainHudView>();
                Assert.Equal(1234.ToString("N0"), HudText(hud, "m_hardCurrencyText"));
                Assert.Equal(56789.ToString("N0"), HudText(hud, "m_softCurrencyText"));
                Assert.Equal("7", HudText(hud, "m_partCurrencyText"));
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void SensitivityChangedOnTheSettingsScreenIsSavedAndReadBackByTheNextRun()
        {
            try
            {
                // The guest starts at the default ground sensitivity 125 (slider step 11).
                Assert.NotNull(GameRun.StartInLobby("settings-guest"));
                EventManager events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_HUD_SettingsPressed, null);
                Assert.Equal(LobbyState.ETask.SETTING, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);

                // The player drags the slider to step 4 (90) and leaves with the HUD's back button.
                events.SendEvent(EGameEvents.UI_SETTING_SliderSensitivityValueChanged, 4f);
                events.SendEvent(EGameEvents.UI_HUD_BackPressed, null);
                Assert.Equal(LobbyState.ETask.LobbyUI, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
                Assert.True(GameRun.StepUntil(() => Sensitivity("settings-guest") == 90, 300));

                // The next run shows the saved value on the settings screen.
                GameRun.StartInLobby("settings-guest");
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_HUD_SettingsPressed, null);
                Assert.Equal(4f, Object.FindObjectOfType<SettingScreenView>().GetSliderSensitivity());
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void SettingsClosedOnTheirScreenAreReportedToTheAnalyticsSdk()
        {
            // The server's analytics whitelist lets the settings event through.
            string whitelist = GameRun.Server.Read(s => s.AppData["analytics_event_whitelist"]);
            GameRun.Server.Read(s => s.AppData["analytics_event_whitelist"] = """{"events": ["select_settings"]}""");
            try
            {
                Assert.NotNull(GameRun.StartInLobby("analytics-guest"));
                EventManager events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_HUD_SettingsPressed, null);
                int sent = AndroidJNI.Calls.Count;
                events.SendEvent(EGameEvents.UI_SETTING_ButtonBackPressed, null);

                Assert.Equal(LobbyState.ETask.LobbyUI, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
                var calls = AndroidJNI.Calls.Skip(sent).ToList();
                Assert.Contains(calls, call => call.Key == "ly.count.android.sdk.Countly.recordEvent" && (string)call.Value[0] == "select_settings");
                Assert.Contains(calls, call => call.Key == "java.util.HashMap.put" && (string)call.Value[0] == "sensitivity_g" && (string)call.Value[1] == "125");
            }
            finally
            {
                GameRun.Reset();
                GameRun.Server.Read(s => s.AppData["analytics_event_whitelist"] = whitelist);
            }
        }

        [Fact]
        public void PodiumShowsTheSelectedCarOnceItsShowEffectHasPlayed()
        {
            // The guest has chosen its starter car (and the default trail) in the garage before.
            GameRun.Server.AddGuest("podium-guest", 2);
            GameRun.Server.Read(s =>
            {
                Account account = s.FindByDevice("podium-guest");
                account.Data["client__selectedCarUnitId"] = account.Inventory[1][0]["unitId"].DeepClone();
                return account.Data["client__selectedBoostItemId"] = 2;
            });
            try
            {
                LobbyState lobby = GameRun.StartInLobby("podium-guest");
                var platform = lobby.TaskManager.GetTask<ELNONEX.Tasks.VehicleShowPlatformTask>();
                FieldInfo shown = typeof(ELNONEX.Tasks.VehicleShowPlatformTask).GetField("m_currentCar", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.True(GameRun.StepUntil(() => shown.GetValue(platform) != null, 300));
                BulletVehicle car = (BulletVehicle)shown.GetValue(platform);
                // The show effect hides the car while its copy fades in; the fade's end (an iTween oncomplete) brings the
                // car back.
                Assert.True(GameRun.StepUntil(() => !car.gameObject.activeSelf, 30));
                Assert.True(GameRun.StepUntil(() => car.gameObject.activeSelf, 60));
            }
            finally
            {
                GameRun.Reset();
            }
        }

        static string HudText(MainHudView hud, string field)
        {
            return ((Text)typeof(MainHudView).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hud)).text;
        }

        static double Sensitivity(string deviceId)
        {
            return GameRun.Server.Read(s =>
            {
                JsonNode settings = s.FindByDevice(deviceId).Data["client__gameSettings"];
                return settings == null ? 0 : (double)settings["JoystickSensitity"];
            });
        }
    }
}
