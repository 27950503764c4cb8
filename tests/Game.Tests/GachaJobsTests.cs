// The gacha job as this version holds it, against the game-server stand-in: the practice's reward crate, drawn from
// the crates shop once its reward screen is closed; the prize platform the lobby turns to from the crates shop; the
// garage's lucky crate button. (A crate bought in the crates shop opens like a chest:
// ChestJobsTests.ShopCrateBoughtWithGoldOpensLikeAChest.)
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.StateManagement;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GachaJobsTests
    {
        [Fact]
        public void PracticeRewardShowsItsCrateThenDrawsItFromTheCratesShop()
        {
            // Achievement ach_1 (the practice's) gives one free roll of the silver crate, which holds 30 coins.
            string achievements = null;
            GameRun.Server.AddGuest("reward-guest", 2);
            Account account = GameRun.Server.Read(s =>
            {
                achievements = s.AppData["achievements"];
                s.AppData["achievements"] = """{"datas": [{"achievementname": "ach_1", "requirements": {}, "rewards": {}}], "achievementGroups": {}, "currentAchievementData": {}}""";
                s.Achievements.Add(new JsonObject { ["id"] = 901, ["name"] = "ach_1", ["changes"] = new JsonArray { new JsonObject { ["kind"] = "add", ["target"] = "free_gacha_silver_7", ["data"] = "1" } } });
                s.Catalogue.Add(new JsonObject { ["id"] = 9107, ["sku"] = "chest_silver_7", ["tags"] = new JsonArray { new JsonObject { ["category"] = "Category", ["tag"] = "Chest" } }, ["data"] = new JsonObject { ["content_soft_currency"] = 30, ["card_amounts"] = new JsonArray(), ["content_cards"] = new JsonArray() } });
                return s.FindByDevice("reward-guest");
            });
            try
            {
                Assert.NotNull(GameRun.StartInLobby("reward-guest"));
                Assert.True(Settle());
                EventManager events = Services.Get<EventManager>();

                // The practice ends: ach_1 is unlocked and its reward screen shows the crate.
                events.SendEvent(EGameEvents.UI_Lobby_OnPracticeModeComplete, null);
                RewardUI reward = null;
                Assert.True(GameRun.StepUntil(() => (reward = Object.FindObjectsOfType<RewardUI>().SingleOrDefault()) != null, 300));
                Assert.True(GameRun.Server.Read(s => account.UnlockedAchievements.ContainsKey(901)));
                Assert.True(((UnityEngine.UI.Image)Field(reward, "m_reward_GotchaImage")).gameObject.activeSelf);

                // Its open clip shows its OK, which the player taps: the crates shop opens and the crate is drawn; its
                // gift is claimed.
                GameObject ok = (GameObject)Field(reward, "m_okButton");
                Assert.True(GameRun.StepUntil(() => ok.activeSelf, 120));
                events.SendEvent(EGameEvents.UI_LevelUpReward_OnNextStep, null);
                Assert.Equal(LobbyState.ETask.STORE, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
                Assert.True(GameRun.StepUntil(() => GameRun.Server.Read(s => account.Gifts.Any(g => StandInJson.Bool(g["claimed"]))), 300));
                Assert.Contains(GameRun.Server.RequestLog, r => r.Method == "POST" && r.Path.EndsWith("economy/gacha/chest_silver_7"));
                Assert.Equal(30, GameRun.Server.Read(s => StandInJson.Int(account.Data["soft_currency"])));
            }
            finally
            {
                GameRun.Reset();
                GameRun.Server.Read(s =>
                {
                    s.AppData["achievements"] = achievements;
                    s.Achievements.RemoveAll(a => StandInJson.Int(a["id"]) == 901);
                    return s.Catalogue.Remove(s.FindItem("chest_silver_7"));
                });
            }
        }

        [Fact]
        public void CratesShopTurnsToThePrizePlatformShowingTheCarUnderTheGarageCamera()
        {
            // The guest's first car stands on the lobby's podium.
            GameRun.Server.AddGuest("gacha-guest", 2);
            GameRun.Server.Read(s =>
            {
                Account account = s.FindByDevice("gacha-guest");
                return account.Data["client__selectedCarUnitId"] = account.Inventory[1][0]["unitId"].DeepClone();
            });
            try
            {
                Assert.NotNull(GameRun.StartInLobby("gacha-guest"));
                Assert.True(GameRun.StepUntil(() => Services.Get<GarageService>().CurrentPreviewCarId == 1, 300));
                EventManager events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_HUD_ShopCratesPressed, null);
                Assert.Equal(LobbyState.ETask.STORE, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);

                // The crates shop turns to the prize platform: the car shows with its name, the camera goes straight to
                // the garage view.
                events.SendEvent(EGameEvents.UI_Gacha_ChangeToPlatform, null);
                Assert.Equal(LobbyState.ETask.GACHA_PLATFORM, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
                VehicleShowPlatformView platform = Object.FindObjectsOfType<VehicleShowPlatformView>().Single();
                LobbyPodium podium = (LobbyPodium)Field(platform, "m_lobbyPodium");
                Assert.True(GameRun.StepUntil(() => podium.CarCameraAnimator.GetCurrentAnimatorStateInfo(0).IsName("DirectToGarage"), 60));
                Assert.True(platform.gameObject.activeInHierarchy);
                Assert.True(((RectTransform)Field(platform, "m_carSubNameTrans")).gameObject.activeSelf);
                Assert.Contains(Object.FindObjectsOfType<BulletVehicle>(), car => car.CarID == 1 && car.gameObject.activeInHierarchy);

                // The back button leaves the player on the platform.
                events.SendEvent(EGameEvents.UI_HUD_BackPressed, null);
                Assert.Equal(LobbyState.ETask.GACHA_PLATFORM, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void GaragesLuckyCrateButtonOpensTheCratesShop()
        {
            try
            {
                Assert.NotNull(GameRun.StartInLobby("lucky-guest"));
                EventManager events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_HUD_GaragePressed, null);
                Assert.Equal(LobbyState.ETask.GARAGE, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
                events.SendEvent(EGameEvents.UI_Garage_BuyLuckyGacha, null);
                Assert.Equal(LobbyState.ETask.STORE, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
            }
            finally
            {
                GameRun.Reset();
            }
        }

        static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>Steps until the game has no request in flight, as a player waits for a screen to fill.</summary>
        static bool Settle()
        {
            return GameRun.StepUntil(() => !Services.Get<ELNONEX.HTTPRequests.HttpRequestManager>().IsProcessingRequests(), 300);
        }
    }
}
