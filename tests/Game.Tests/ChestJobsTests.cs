// The lobby's chest job: a chest in a slot is unlocked, claimed and opened from the lobby's chest panel, against the
// game-server stand-in.
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using ELNONEX;
using ELNONEX.Chest;
using ELNONEX.Event;
using ELNONEX.StateManagement;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ChestJobsTests
    {
        [Fact]
        public void LobbyChestUnlocksClaimsAndInstantlyUnlocksChestsInTheirSlots()
        {
            // The guest holds 100 gold and two gold chests (an hour and half a minute to unlock, 50 soft currency
            // inside): slot 0 locked, slot 1 with its unlock time passed.
            GameRun.Server.AddGuest("chest-guest", 2);
            GameRun.Server.Read(s =>
            {
                s.Catalogue.Add(new JsonObject { ["id"] = 9101, ["sku"] = "chest_gold_1", ["tags"] = new JsonArray(), ["data"] = new JsonObject { ["time_to_unlock_sec"] = 3630, ["content_soft_currency"] = 50 } });
                Account account = s.FindByDevice("chest-guest");
                account.Data["hard_currency"] = 100;
                GameApi.GiveChest(s, account, "chest_gold_1");
                GameApi.GiveChest(s, account, "chest_gold_1");
                JsonNode slot = GameApi.ChestSlots(s, account)["Chests"][1];
                slot["state"] = "unlocking";
                slot["unlock_time"] = GameServerState.Now() - 1000;
                return account;
            });
            try
            {
                Assert.NotNull(GameRun.StartInLobby("chest-guest"));
                Assert.True(Settle());
                EventManager events = Services.Get<EventManager>();
                LobbyChestView view = Object.FindObjectsOfType<LobbyChestView>().Single();
                Assert.True(Shows(view, 0, "m_normalParent"));
                Assert.True(Shows(view, 1, "m_openParent"));

                // Slot 0: the player taps the locked chest, then the unlock dialogue's unlock button.
                events.SendEvent(EGameEvents.UI_LobbyChest_UnlockChest, 0);
                events.SendEvent(EGameEvents.UI_UnlockChestUI_OnUnlockChestButtonClick, 0);
                Assert.True(GameRun.StepUntil(() => Shows(view, 0, "m_countdownParent"), 300));
                Assert.Equal("unlocking", Slot("chest-guest", 0)["state"].GetValue<string>());
                Assert.True(StandInJson.Long(Slot("chest-guest", 0)["unlock_time"]) > GameServerState.Now() + 3500 * 1000L);

                // Slot 1: the player claims the unlocked chest; the slot empties and its contents come as a gift.
                events.SendEvent(EGameEvents.UI_LobbyChest_ClaimChest, 1);
                Assert.True(GameRun.StepUntil(() => Shows(view, 1, "m_emptyParent"), 300));
                Assert.Equal("empty", Slot("chest-guest", 1)["state"].GetValue<string>());
                Assert.Contains(GameRun.Server.Read(s => s.FindByDevice("chest-guest").Gifts.ToList()), g => StandInJson.Str(g["category"]) == "chest_gacha");

                // Slot 0 again: the player unlocks the unlocking chest at once for the price shown (60 whole minutes at
                // 0.6 gold); the slot shows it open.
                events.SendEvent(EGameEvents.UI_LobbyChest_InstantUnlockChest, 0);
                IconWithText price = (IconWithText)typeof(UnlockChestView).GetField("m_instantOpenChestIconWithText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view.GetUnlockChestView());
                Assert.Equal("36", ((UnityEngine.UI.Text)typeof(IconWithText).GetField("_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(price)).text);
                events.SendEvent(EGameEvents.UI_UnlockChestUI_OnInstantUnlockChestButtonClick, 0);
                Assert.True(GameRun.StepUntil(() => Shows(view, 0, "m_openParent"), 300));
                Assert.True(StandInJson.Long(Slot("chest-guest", 0)["unlock_time"]) <= GameServerState.Now());
                Assert.Equal(64, GameRun.Server.Read(s => StandInJson.Int(s.FindByDevice("chest-guest").Data["hard_currency"])));
            }
            finally
            {
                GameRun.Reset();
                GameRun.Server.Read(s => s.Catalogue.Remove(s.FindItem("chest_gold_1")));
            }
        }

        [Fact]
        public void ClaimedChestPlaysItsOpeningThroughToTheRewardsShown()
        {
            // The guest's car stands on the lobby's podium; the guest's gold chest in slot 0 has unlocked; it holds 50
            // coins and a car (car_62, the stand-in's second car model).
            GameRun.Server.AddGuest("opening-guest", 2);
            GameRun.Server.Read(s =>
            {
                AddCar62(s);
                s.Catalogue.Add(new JsonObject { ["id"] = 9102, ["sku"] = "chest_gold_2", ["tags"] = new JsonArray(), ["data"] = new JsonObject { ["time_to_unlock_sec"] = 3600, ["content_soft_currency"] = 50, ["content_item"] = new JsonArray { new JsonObject { ["sku"] = "car_62" } } } });
                Account account = s.FindByDevice("opening-guest");
                PutCarOnPodium(account);
                GameApi.GiveChest(s, account, "chest_gold_2");
                JsonNode slot = GameApi.ChestSlots(s, account)["Chests"][0];
                slot["state"] = "unlocking";
                slot["unlock_time"] = GameServerState.Now() - 1000;
                return account;
            });
            try
            {
                Assert.NotNull(GameRun.StartInLobby("opening-guest"));
                Assert.True(Settle());
                EventManager events = Services.Get<EventManager>();
                Assert.True(GameRun.StepUntil(() => Services.Get<GarageService>().CurrentPreviewCarId == 1, 300));

                // The player claims the chest; its gift is claimed and the podium turns to the chest, whose opening
                // follows the turn.
                events.SendEvent(EGameEvents.UI_LobbyChest_ClaimChest, 0);
                Assert.True(GameRun.StepUntil(() => GameRun.Server.Read(s => s.FindByDevice("opening-guest").Gifts.Any(g => StandInJson.Bool(g["claimed"]))), 300));
                Assert.True(GameRun.StepUntil(() => LobbyState.ETask.CHEST_OPENING.Equals(events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response), 300));

                // The gold chest opens through its coins and car to the result screen.
                OpensThroughTheCarRisingToTheResult(events, new[] { false, true, false, false }, "+50");
                Assert.Equal(50, GameRun.Server.Read(s => StandInJson.Int(s.FindByDevice("opening-guest").Data["soft_currency"])));
                Assert.True(GameRun.StepUntil(() => Services.Get<GarageService>().GetCarInfoBySku("car_62").owner_data.Length == 1, 300));
            }
            finally
            {
                GameRun.Reset();
                GameRun.Server.Read(s => s.Catalogue.Remove(s.FindItem("chest_gold_2")) && s.Catalogue.Remove(s.FindItem("car_62")));
            }
        }

        [Fact]
        public void ShopCrateBoughtWithGoldOpensLikeAChest()
        {
            // The shop sells a silver crate for 10 gold holding 30 coins and a car (car_62); the guest holds 15 gold
            // and a car on the podium.
            GameRun.Server.AddGuest("crate-guest", 2);
            GameRun.Server.Read(s =>
            {
                AddCar62(s);
                s.Catalogue.Add(new JsonObject { ["id"] = 9103, ["sku"] = "chest_silver_9", ["tags"] = new JsonArray { new JsonObject { ["category"] = "Category", ["tag"] = "Chest" } }, ["data"] = new JsonObject { ["hard_currency"] = 10, ["content_soft_currency"] = 30, ["content_item"] = new JsonArray { new JsonObject { ["sku"] = "car_62" } }, ["card_amounts"] = new JsonArray(), ["content_cards"] = new JsonArray(), ["shop_display"] = 1, ["start_date"] = "2000-01-01", ["end_date"] = "2999-01-01" } });
                Account account = s.FindByDevice("crate-guest");
                PutCarOnPodium(account);
                return account.Data["hard_currency"] = 15;
            });
            var exceptions = new System.Collections.Generic.List<string>();
            Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text + stack); };
            try
            {
                Assert.NotNull(GameRun.StartInLobby("crate-guest"));
                Assert.True(Settle());
                Assert.True(GameRun.StepUntil(() => Services.Get<GarageService>().CurrentPreviewCarId == 1, 300));
                EventManager events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_HUD_ShopCratesPressed, null);
                Assert.Equal(LobbyState.ETask.STORE, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);

                // The player taps the crate's buy button and confirms; the crate's gift is claimed and the podium turns
                // to it, where the silver chest opens through its coins and car to the result screen, logging no
                // exception.
                Application.logMessageReceived += onLog;
                events.SendEvent(EGameEvents.UI_Garage_GachaBuyClick, "chest_silver_9");
                Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<DialoguePopup>().Any(p => p.gameObject.activeInHierarchy && p.GetTitleText() == LocalizationManager.Localize(143)), 60));
                Object.FindObjectsOfType<DialoguePopup>().Single(p => p.gameObject.activeInHierarchy && p.GetTitleText() == LocalizationManager.Localize(143)).OnRightButtonClicked();
                Assert.True(GameRun.StepUntil(() => GameRun.Server.Read(s => s.FindByDevice("crate-guest").Gifts.Any(g => StandInJson.Bool(g["claimed"]))), 300));
                OpensThroughTheCarRisingToTheResult(events, new[] { true, false, false, false }, "+30");
                Assert.Empty(exceptions);

                Account account = GameRun.Server.Read(s => s.FindByDevice("crate-guest"));
                Assert.Equal(5, GameRun.Server.Read(s => StandInJson.Int(account.Data["hard_currency"])));
                Assert.Equal(30, GameRun.Server.Read(s => StandInJson.Int(account.Data["soft_currency"])));
            }
            finally
            {
                Application.logMessageReceived -= onLog;
                GameRun.Reset();
                GameRun.Server.Read(s => s.Catalogue.Remove(s.FindItem("chest_silver_9")) && s.Catalogue.Remove(s.FindItem("car_62")));
            }
        }

        /// <summary>The stand-in's second car model, car_62, is sold.</summary>
        static void AddCar62(GameServerState s)
        {
            var car = (JsonObject)s.FindItem("car_1").DeepClone();
            car["id"] = 9062;
            car["sku"] = "car_62";
            car["data"]["car_id"] = 62;
            s.Catalogue.Add(car);
        }

        /// <summary>The chest of the given kind opens; at its clip's end the coins' card shows, which the player
        /// closes; car_62 rises on the podium, then the result screen lists the coins and the car; its confirm button
        /// ends the opening back in the lobby.</summary>
        static void OpensThroughTheCarRisingToTheResult(EventManager events, bool[] chestShown, string coins)
        {
            OpenChestAnimationView opening = null;
            Assert.True(GameRun.StepUntil(() => (opening = Object.FindObjectsOfType<OpenChestAnimationView>().SingleOrDefault()) != null, 300));
            GameObject[] chests = (GameObject[])typeof(OpenChestAnimationView).GetField("m_countdownChests", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(opening);
            Assert.Equal(chestShown, chests.Select(c => c.activeSelf));
            // (The shop, moved aside while the chest opens, holds cards of its own.)
            CardAnimationView card = null;
            Assert.True(GameRun.StepUntil(() => (card = Object.FindObjectsOfType<CardAnimationView>().SingleOrDefault(c => c.GetComponentInParent<ShoppingView>() == null)) != null, 300));
            UIEventListener.Get((GameObject)typeof(CardAnimationView).GetField("m_closeButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(card)).OnPointerClick(null);

            Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<BulletVehicle>().Any(v => v.CarID == 62 && v.gameObject.activeInHierarchy), 300));
            ChestResultView result = null;
            Assert.True(GameRun.StepUntil(() => (result = Object.FindObjectsOfType<ChestResultView>().SingleOrDefault()) != null, 300));
            Transform grid = (Transform)typeof(ChestResultView).GetField("m_grid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(result);
            FieldInfo amount = typeof(ResultCardView).GetField("m_awardAmountText", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.Equal(new[] { coins, string.Empty }, grid.GetComponentsInChildren<ResultCardView>().Select(c => ((UnityEngine.UI.Text)amount.GetValue(c)).text));
            result.OnPopupClosed();
            Assert.Equal(LobbyState.ETask.LobbyUI, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
        }

        /// <summary>The guest's first car stands on the lobby's podium.</summary>
        static void PutCarOnPodium(Account account)
        {
            account.Data["client__selectedCarUnitId"] = account.Inventory[1][0]["unitId"].DeepClone();
        }

        /// <summary>Whether the lobby's chest slot shows the part of the given state alone (one of the slot's parents).</summary>
        static bool Shows(LobbyChestView view, int index, string parent)
        {
            LobbyChestSlotView slot = view.GetLobbyChestSlotView(index);
            return new[] { "m_emptyParent", "m_normalParent", "m_countdownParent", "m_openParent" }.All(name =>
                ((GameObject)typeof(LobbyChestSlotView).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(slot)).activeSelf == (name == parent));
        }

        static JsonNode Slot(string deviceId, int index)
        {
            return GameRun.Server.Read(s => GameApi.ChestSlots(s, s.FindByDevice(deviceId))["Chests"][index].DeepClone());
        }

        /// <summary>Steps until the game has no request in flight, as a player waits for a screen to fill.</summary>
        static bool Settle()
        {
            return GameRun.StepUntil(() => !Services.Get<ELNONEX.HTTPRequests.HttpRequestManager>().IsProcessingRequests(), 300);
        }
    }
}
