// The lobby's jobs (garage, shop, daily bonus), reached from the lobby the way a player reaches them, against the
// game-server stand-in.
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.StateManagement;
using ELNONEX.UI;
using ELNONEX.Utils;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class LobbyJobsTests
    {
        [Fact]
        public void GarageActivatesAnotherCarAndTheProfileHoldsIt()
        {
            // The stand-in's account owns a second car (car id 2, a sports_A model with its resource setting).
            string settings = null, classifications = null;
            GameRun.Server.AddGuest("garage-guest", 2);
            int unitId = GameRun.Server.Read(s =>
            {
                settings = s.AppData["car_res_settings"];
                classifications = s.AppData["car_res_classification"];
                s.AppData["car_res_settings"] = """{"datas": [{"id": 2, "classification": "garage_test"}]}""";
                s.AppData["car_res_classification"] = """{"datas": [{"id": "garage_test"}]}""";
                var car = (JsonObject)s.FindItem("car_1").DeepClone();
                car["id"] = 9002;
                car["sku"] = "car_2";
                car["data"]["car_id"] = 2;
                ((JsonArray)car["tags"]).Add(new JsonObject { ["category"] = "car_model", ["tag"] = "sports_A" });
                s.Catalogue.Add(car);
                return (int)s.AddUnits(s.FindByDevice("garage-guest"), car, 1)["unitId"];
            });
            try
            {
                Assert.NotNull(GameRun.StartInLobby("garage-guest"));
                Assert.True(Settle());
                EventManager events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_HUD_GaragePressed, null);
                Assert.Equal(LobbyState.ETask.GARAGE, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);

                // The player opens the cars tab, taps the sports_A model's icon, then the second car's icon, then the
                // activate button.
                events.SendEvent(EGameEvents.UI_Garage_CarsPageTabClick, null);
                FieldInfo modelName = typeof(GarageCarModelIcon).GetField("m_modelName", BindingFlags.NonPublic | BindingFlags.Instance);
                GarageCarModelIcon model = Object.FindObjectsOfType<GarageCarModelIcon>().Single(i => (string)modelName.GetValue(i) == "sports_A");
                Tap(model.GetComponent<Toggle>(), model.OnClick);
                GarageCarIcon icon = Object.FindObjectsOfType<GarageCarIcon>().Single(i => i.CarUnitID == unitId);
                Tap(icon.GetComponent<Toggle>(), icon.OnClick);
                Assert.True(Settle());
                Assert.NotEqual(unitId, SelectedUnit("garage-guest"));
                events.SendEvent(EGameEvents.UI_Garage_ActivateCar, null);

                Assert.True(GameRun.StepUntil(() => SelectedUnit("garage-guest") == unitId, 300));
                Assert.Equal(2, Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedCarId());
            }
            finally
            {
                GameRun.Reset();
                GameRun.Server.Read(s =>
                {
                    s.AppData["car_res_settings"] = settings;
                    s.AppData["car_res_classification"] = classifications;
                    return s.Catalogue.Remove(s.FindItem("car_2"));
                });
            }
        }

        [Fact]
        public void ShopPurchaseIsRefusedAsUnpaidAndNothingIsCredited()
        {
            // The store sells one pack of 100 gold (hard currency) for real money.
            string products = null;
            GameRun.Server.AddGuest("shop-guest", 2);
            GameRun.Server.Read(s =>
            {
                products = s.AppData["iap_settings"];
                s.AppData["iap_settings"] = """{"datas": [{"id": 1, "type": "Purchase", "productId": "gold_100", "androidProductId": "gold_100", "iosProductId": "gold_100", "amount": 100, "price": 0.99, "purchaseType": "Bills", "costType": "Bills"}]}""";
                return s;
            });
            try
            {
                Assert.NotNull(GameRun.StartInLobby("shop-guest"));
                Assert.True(Settle());
                EventManager events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_HUD_CurrencyGoldPressed, null);
                Assert.Equal(LobbyState.ETask.STORE, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);

                // The player taps the pack and confirms it; the store stand-in answers unpaid.
                events.SendEvent(EGameEvents.UI_Shopping_ProductItemClick, 1);
                Assert.True(GameRun.StepUntil(() => OpenDialogue() != null, 60));
                DialoguePopup confirm = OpenDialogue();
                confirm.OnRightButtonClicked();
                Assert.True(GameRun.StepUntil(() => OpenDialogue() != null && OpenDialogue() != confirm && OpenDialogue().GetBodyText().EndsWith("PaymentDeclined"), 60));

                Assert.True(Settle());
                Assert.False(GameRun.Server.Read(s => s.Purchases.Any(p => StandInJson.Long(p["userId"]) == s.FindByDevice("shop-guest").UserId)));
                Assert.Equal(0, GameRun.Server.Read(s => StandInJson.Int(s.FindByDevice("shop-guest").Data["hard_currency"])));
                Assert.Equal(0, Services.Get<PlayerManager>().GetLocalPlayer().Gold);
            }
            finally
            {
                GameRun.Reset();
                GameRun.Server.Read(s => s.AppData["iap_settings"] = products);
            }
        }

        [Fact]
        public void DailyBonusClaimFromTheHudCreditsTheRewardOnce()
        {
            try
            {
                // A guest who never claimed: daily_reward_settings gives 5 hard currency a claim.
                Assert.NotNull(GameRun.StartInLobby("bonus-guest"));
                Assert.True(Settle());
                EventManager events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_HUD_DailyBonusPressed, null);
                Assert.True(GameRun.StepUntil(() => Services.Get<PlayerManager>().GetLocalPlayer().Gold == 5, 300));
                Assert.Equal(5, GameRun.Server.Read(s => StandInJson.Int(s.FindByDevice("bonus-guest").Data["hard_currency"])));

                // The next press comes before the cooldown has run: no claim is sent.
                int served = GameRun.Server.RequestLog.Count;
                events.SendEvent(EGameEvents.UI_HUD_DailyBonusPressed, null);
                Assert.True(Settle());
                Assert.DoesNotContain(GameRun.Server.RequestLog.Skip(served), r => r.Path.Contains("daily_reward"));
                Assert.Equal(5, GameRun.Server.Read(s => StandInJson.Int(s.FindByDevice("bonus-guest").Data["hard_currency"])));
            }
            finally
            {
                GameRun.Reset();
            }
        }

        /// <summary>The newest dialogue popup the popup manager has opened.</summary>
        static DialoguePopup OpenDialogue()
        {
            return Object.FindObjectsOfType<DialoguePopup>().LastOrDefault(p => p.gameObject.activeInHierarchy && p.name.EndsWith("(Clone)"));
        }

        /// <summary>Steps until the game has no request in flight, as a player waits for a screen to fill.</summary>
        static bool Settle()
        {
            return GameRun.StepUntil(() => !Services.Get<ELNONEX.HTTPRequests.HttpRequestManager>().IsProcessingRequests(), 300);
        }

        static int SelectedUnit(string deviceId)
        {
            return GameRun.Server.Read(s => StandInJson.Int(s.FindByDevice(deviceId).Data["client__selectedCarUnitId"]));
        }

        /// <summary>A toggle the prefab binds to the item's OnClick(Toggle), switched on.</summary>
        static void Tap(Toggle toggle, System.Action<Toggle> onClick)
        {
            toggle.isOn = true;
            onClick(toggle);
        }
    }
}
