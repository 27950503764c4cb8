// The gacha job as this version holds it, against the game-server stand-in: the prize platform the lobby turns to from
// the crates shop; the garage's lucky crate button. (A crate bought in the crates shop opens like a chest:
// ChestJobsTests.ShopCrateBoughtWithGoldOpensLikeAChest.)
using System.Linq;
using System.Reflection;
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
    }
}
