// The lobby's home and HUD (currencies, the car podium), settings and analytics jobs, reached from the lobby the way a
// player reaches them, against the game-server stand-in.
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Service;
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
            // Read is used here to write the account before the lobby starts. The lambda ends in
            // an assignment so that it still yields a value for Read.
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
                // The expected strings come from the same "N0" formatting under the current
                // culture, so a separator such as the one in 56,789 matches whatever the culture
                // uses.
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
                // Lobby_GetCurrentState answers with the lobby's current task in Response, so
                // SETTING shows that the HUD press opened the settings screen.
                Assert.Equal(LobbyState.ETask.SETTING, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);

                // The player drags the slider to step 4 (90) and leaves with the HUD's back button.
                events.SendEvent(EGameEvents.UI_SETTING_SliderSensitivityValueChanged, 4f);
                // The two pairs given, step 11 for 125 and step 4 for 90, differ by 35 over seven
                // steps, which is 5 per step.
                events.SendEvent(EGameEvents.UI_HUD_BackPressed, null);
                Assert.Equal(LobbyState.ETask.LobbyUI, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
                Assert.True(GameRun.StepUntil(() => Sensitivity("settings-guest") == 90, 300));

                // The next run shows the saved value on the settings screen.
                GameRun.StartInLobby("settings-guest");
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_HUD_SettingsPressed, null);
                // The slider holds the step (4), not the sensitivity (90), so the saved 90 has
                // been turned back into its step.
                Assert.Equal(4f, Object.FindObjectOfType<SettingScreenView>().GetSliderSensitivity());
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void QualityChosenOnTheSettingsScreenIsTheQualityOfTheNextRun()
        {
            try
            {
                Assert.NotNull(GameRun.StartInLobby("quality-guest"));
                EventManager events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_HUD_SettingsPressed, null);

                // The player drags the quality slider to a preset other than the one the device was given.
                QualityService.QualityType target = Services.Get<QualityService>().GameQualityType == QualityService.QualityType.Low ? QualityService.QualityType.Middle : QualityService.QualityType.Low;
                // The enum is sent as a float because the slider event carries the slider's float
                // value.
                events.SendEvent(EGameEvents.UI_SETTING_SliderQualityValueChanged, (float)target);
                Assert.Equal(target, Services.Get<QualityService>().GameQualityType);

                // The player quits; the next run starts with it, and the settings screen shows it.
                Application.Quit();
                GameRun.StartInLobby("quality-guest");
                Assert.Equal(target, Services.Get<QualityService>().GameQualityType);
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_HUD_SettingsPressed, null);
                Assert.Equal((float)target, Object.FindObjectOfType<SettingScreenView>().GetSliderQuality());
            }
            finally
            {
                GameRun.Reset();
                // Removes the quality key from PlayerPrefs and writes the removal out with Save,
                // so later runs do not start from the preset chosen here.
                PlayerPrefs.DeleteKey("QualityService_QualityType");
                PlayerPrefs.Save();
            }
        }

        [Fact]
        public void PvpServerRegionChosenOnTheSettingsScreenIsTheAccountsMatchmakingRegion()
        {
            // The stand-in offers a second matchmaking region beside the guest's "local".
            var east = new JsonObject { ["name"] = "east", ["label"] = "East", ["ping"] = StandInServer.Host };
            // The lambda returns the state itself only because Read needs a result.
            GameRun.Server.Read(s => { s.Locations.Add(east); return s; });
            try
            {
                Assert.NotNull(GameRun.StartInLobby("region-guest"));
                // The lobby's own profile read (which brings the settings saved on the profile) has landed.
                Assert.True(GameRun.StepUntil(() => !Services.Get<ELNONEX.HTTPRequests.HttpRequestManager>().IsProcessingRequests(), 300));
                EventManager events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_HUD_SettingsPressed, null);
                events.SendEvent(EGameEvents.UI_SETTING_ButtonServerPressed, null);

                // The player turns on the East toggle and confirms the change in the warning dialogue.
                SettingScreenView view = Object.FindObjectOfType<SettingScreenView>();
                // Two toggles: the guest's "local" region and the "east" region added above.
                Assert.Equal(2, view.GetPvpServerToggleLength());
                // Single throws unless exactly one of the two toggles is named "east", so a
                // missing or duplicated region fails here.
                SettingPvpToggleView toggle = Enumerable.Range(0, 2).Select(view.GetPvpToggleView).Single(t => t.GetPvpServerToggleName() == "east");
                toggle.SetPvpServerToggleIsOn(true);
                // The view's toggle state is set and the value-changed event is sent with true as
                // a separate step.
                events.SendEvent(EGameEvents.UI_SETTING_TogglePvpServerValueChanged, true);
                DialoguePopup warning = null;
                // Unity appends "(Clone)" to instantiated objects, so this picks the newest active
                // popup copy rather than a template kept in the scene.
                Assert.True(GameRun.StepUntil(() => (warning = Object.FindObjectsOfType<DialoguePopup>().LastOrDefault(p => p.gameObject.activeInHierarchy && p.name.EndsWith("(Clone)"))) != null, 60));
                warning.OnRightButtonClicked();

                // The region is checked on the server's account first, then in the client's
                // settings service, each with its own frame limit.
                Assert.True(GameRun.StepUntil(() => GameRun.Server.Read(s => s.FindByDevice("region-guest").MatchmakingRegion) == "east", 300));
                Assert.True(GameRun.StepUntil(() => ServiceLocator<GameSettingsService>.Instance.Data.PvpServer == "east", 60));
            }
            finally
            {
                GameRun.Reset();
                GameRun.Server.Read(s => s.Locations.Remove(east));
            }
        }

        [Fact]
        public void ConfirmedAccountResetGoesBackToLoadingAndTheNextLobbyShowsTheWipedAccount()
        {
            GameRun.Server.AddGuest("reset-guest", 2);
            GameRun.Server.Read(s => s.FindByDevice("reset-guest").Data["hard_currency"] = 1234);
            var exceptions = new System.Collections.Generic.List<string>();
            // Collects only messages logged as exceptions; the last assert requires this list to
            // stay empty.
            Application.LogCallback logged = (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); };
            try
            {
                LobbyState lobby = GameRun.StartInLobby("reset-guest");
                EventManager events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_HUD_SettingsPressed, null);
                events.SendEvent(EGameEvents.UI_SETTING_ResetAccountClicked, null);
                // The player confirms twice: the warning, then the last warning.
                for (int popup = 0; popup < 2; ++popup)
                {
                    DialoguePopup warning = null;
                    Assert.True(GameRun.StepUntil(() => (warning = Object.FindObjectsOfType<DialoguePopup>().LastOrDefault(p => p.gameObject.activeInHierarchy && p.name.EndsWith("(Clone)"))) != null, 60));
                    warning.OnRightButtonClicked();
                }
                // Attached only after both confirmations, so only exceptions raised during the
                // reset's restart are counted.
                Application.logMessageReceived += logged;

                // A lobby that is a different instance from the first one shows that the client
                // went back through loading; up to 1500 frames are allowed.
                Assert.True(GameRun.StepUntil(() => GameRun.ClientState != lobby && GameRun.ClientState is LobbyState, 1500));
                Assert.Equal(0, GameRun.Server.Read(s => (int)s.FindByDevice("reset-guest").Data["hard_currency"]));
                // The wiped balance shows as "0" on the new lobby's HUD, read from the freshly
                // found MainHudView.
                Assert.Equal("0", HudText(Object.FindObjectOfType<MainHudView>(), "m_hardCurrencyText"));
                // The restart raised from the reset's answer left the request queue whole.
                Assert.Empty(exceptions);
            }
            finally
            {
                // logMessageReceived is a static event, so the handler is removed even on failure;
                // otherwise it would keep filling this list during later tests.
                Application.logMessageReceived -= logged;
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
                // The call count before the back press lets the checks skip earlier JNI calls and
                // look only at those the press caused.
                int sent = AndroidJNI.Calls.Count;
                events.SendEvent(EGameEvents.UI_SETTING_ButtonBackPressed, null);

                Assert.Equal(LobbyState.ETask.LobbyUI, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
                var calls = AndroidJNI.Calls.Skip(sent).ToList();
                Assert.Contains(calls, call => call.Key == "ly.count.android.sdk.Countly.recordEvent" && (string)call.Value[0] == "select_settings");
                // The reported sensitivity is "125", the default ground sensitivity, because this
                // guest never moved the slider.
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
                // In System.Text.Json a node can belong to only one parent, so the inventory's
                // unitId is cloned before it is stored in Data.
                account.Data["client__selectedCarUnitId"] = account.Inventory[1][0]["unitId"].DeepClone();
                return account.Data["client__selectedBoostItemId"] = 2;
            });
            try
            {
                LobbyState lobby = GameRun.StartInLobby("podium-guest");
                var platform = lobby.TaskManager.GetTask<ELNONEX.Tasks.VehicleShowPlatformTask>();
                FieldInfo shown = typeof(ELNONEX.Tasks.VehicleShowPlatformTask).GetField("m_currentCar", BindingFlags.NonPublic | BindingFlags.Instance);
                // m_currentCar stays null until the platform has placed a car, so this waits for
                // the first car to appear.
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

        [Fact]
        public void NextMusicTappedOnTheLobbyShowsTheNextTracksTitle()
        {
            // Two lobby tracks, told apart by their titles' text ids.
            string tracks = GameRun.Server.Read(s => s.AppData["bgm_setting"]);
            // Two tracks with indexes 1 and 2 and title ids 151 and 152. The original setting is
            // restored in finally.
            GameRun.Server.Read(s => s.AppData["bgm_setting"] = """{"datas": [{"Index": 1, "AudioNameLocalization": 151, "Path": "Assets/Bundles/Music/SCC_BGM_01.ogg"}, {"Index": 2, "AudioNameLocalization": 152, "Path": "Assets/Bundles/Music/SCC_BGM_02.ogg"}]}""");
            try
            {
                Assert.NotNull(GameRun.StartInLobby("music-guest"));
                MusicWaveView wave = Object.FindObjectOfType<MusicWaveView>();
                Text title = (Text)typeof(MusicWaveView).GetField("m_textMusicName", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wave);
                Assert.Equal(LocalizationManager.Localize(SoundManager.Instance.BgmData.AudioNameLocalization), title.text);

                // The banner's next button: the other track plays and its title shows.
                int playing = SoundManager.Instance.BgmData.Index;
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_Lobby_OnNextMusic, null);
                // With indexes 1 and 2, 3 - playing selects the other track: 3 - 1 = 2 and 3 - 2 =
                // 1.
                Assert.Equal(3 - playing, SoundManager.Instance.BgmData.Index);
                // The expected title is the other track's id: 152 when track 1 was playing, 151
                // otherwise.
                Assert.Equal(LocalizationManager.Localize(playing == 1 ? 152 : 151), title.text);
            }
            finally
            {
                GameRun.Reset();
                GameRun.Server.Read(s => s.AppData["bgm_setting"] = tracks);
            }
        }

        [Fact]
        public void RankStripShowsTheRunningEventsTopPlayers()
        {
            long now = GameServer.GameServerState.Now();
            // The start is 60000 before now and the end 3600000 after, in the units of Now, so the
            // event is running when the lobby asks for its boards.
            var tournament = new JsonObject { ["id"] = 73, ["starttime"] = now - 60000, ["endtime"] = now + 3600000, ["translated"] = new JsonObject { ["name"] = "Strip Cup" } };
            GameRun.Server.Read(s => { s.Events.Add(tournament); return s; });
            try
            {
                // Entering the lobby asks the event's boards; the strip lays out a portrait (200 high) for each of the
                // first ten players and hides the slots left over.
                int served = GameRun.Server.RequestLog.Count;
                Assert.NotNull(GameRun.StartInLobby("strip-guest"));
                MainRankView strip = Object.FindObjectOfType<MainRankView>();
                var portraits = (ProfileImageView[])typeof(MainRankView).GetField("m_profileImageViews", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(strip);
                var grid = (RectTransform)typeof(MainRankView).GetField("m_gridLayoutTransform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(strip);
                // The strip holds at most ten players. With fewer accounts, only that many
                // portraits are filled.
                int players = System.Math.Min(10, GameRun.Server.Read(s => s.Accounts.Count));
                // The grid height is 200 per player but never below 1000. For example, 3 players
                // give max(1000, 600) = 1000, and 10 players give 2000.
                Assert.True(GameRun.StepUntil(() => grid.sizeDelta.y == System.Math.Max(1000, 200 * players), 300));
                // Id 73 is the tournament seeded above, so the lobby asked for that event's top
                // board.
                Assert.Contains(GameRun.Server.RequestLog.Skip(served), r => r.Path.EndsWith("leaderboards/top/events/73"));
                Assert.Equal(players, portraits.Count(p => p.gameObject.activeSelf));
                // Every slot past the players shown must be hidden.
                Assert.All(portraits.Skip(players), p => Assert.False(p.gameObject.activeSelf));
            }
            finally
            {
                GameRun.Reset();
                // Removes the seeded tournament so later lobbies do not see it.
                GameRun.Server.Read(s => s.Events.Remove(tournament));
            }
        }

        static string HudText(MainHudView hud, string field)
        {
            // Reads a private Text field of the HUD by name. A wrong name makes GetField return
            // null, and the call then throws.
            return ((Text)typeof(MainHudView).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hud)).text;
        }

        static double Sensitivity(string deviceId)
        {
            return GameRun.Server.Read(s =>
            {
                JsonNode settings = s.FindByDevice(deviceId).Data["client__gameSettings"];
                // Returns 0 while the account has no saved game settings, which lets callers poll
                // until the save lands. The stored value is read as a double.
                return settings == null ? 0 : (double)settings["JoystickSensitity"];
            });
        }
    }
}
