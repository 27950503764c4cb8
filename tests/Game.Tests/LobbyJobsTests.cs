// The lobby's jobs (garage, card upgrade, shop, daily bonus, level-up), reached from the lobby the way a player reaches
// them, against the game-server stand-in.
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.StateManagement;
using ELNONEX.UI;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class LobbyJobsTests
    {
        /// <summary>The store's one product: 500 coins for 5 gold.</summary>
        const string Exchange = """{"datas": [{"id": 2, "type": "Exchange", "productId": "coins_500", "amount": 500, "price": 5, "purchaseType": "Coins", "costType": "Bills"}]}""";

        [Fact]
        public void GarageActivatesAnotherCarAndTheProfileHoldsIt()
        {
            string[] appData = SetSecondCarAppData();
            int unitId = AddSecondCar("garage-guest", 0);
            try
            {
                EventManager events = TapSecondCarInTheGarage("garage-guest", unitId);
                Assert.NotEqual(unitId, SelectedUnit("garage-guest"));
                events.SendEvent(EGameEvents.UI_Garage_ActivateCar, null);

                Assert.True(GameRun.StepUntil(() => SelectedUnit("garage-guest") == unitId, 300));
                Assert.Equal(2, Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedCarId());
                AssertBackToLobbyHome(events);
            }
            finally
            {
                RemoveSecondCar(appData);
            }
        }

        [Fact]
        public void CarSoldInTheGarageLeavesTheInventoryAndPaysItsParts()
        {
            // The second car sells for 15 parts.
            string[] appData = SetSecondCarAppData();
            int unitId = AddSecondCar("sell-guest", 15);
            try
            {
                // The player taps the second car, then the sell button, and confirms the sale.
                EventManager events = TapSecondCarInTheGarage("sell-guest", unitId);
                events.SendEvent(EGameEvents.UI_Garage_SellCar, null);
                Assert.True(GameRun.StepUntil(() => OpenDialogue() != null, 120));
                OpenDialogue().OnRightButtonClicked();

                Account account = GameRun.Server.Read(s => s.FindByDevice("sell-guest"));
                Assert.True(GameRun.StepUntil(() => !GameRun.Server.Read(s => account.Inventory.ContainsKey(9002)), 300));
                Assert.Equal(15, GameRun.Server.Read(s => StandInJson.Int(account.Data["parts_currency"])));
                Assert.True(GameRun.StepUntil(() => Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.parts_currency == 15, 120));
            }
            finally
            {
                RemoveSecondCar(appData);
            }
        }

        [Fact]
        public void RepairedCarOffersItsActivation()
        {
            // The second car's repair has run its time on the stand-in.
            string[] appData = SetSecondCarAppData();
            int unitId = AddSecondCar("repair-guest", 0);
            GameRun.Server.Read(s => s.FindByDevice("repair-guest").Inventory[9002][0]["data"]["repair_done"] = GameServerState.Now() - 1000);
            try
            {
                // The player taps the car's repair button; the repaired-car dialogue offers to activate it, and he does.
                TapSecondCarInTheGarage("repair-guest", unitId);
                Object.FindObjectsOfType<GarageCarIcon>().Single(i => i.CarUnitID == unitId).OnRepairBtnClick_Coin();
                Assert.True(GameRun.StepUntil(() => OpenDialogue() != null && OpenDialogue().GetTitleText() == LocalizationManager.Localize(800), 300));
                OpenDialogue().OnRightButtonClicked();
                Assert.True(GameRun.StepUntil(() => SelectedUnit("repair-guest") == unitId, 300));
            }
            finally
            {
                RemoveSecondCar(appData);
            }
        }

        /// <summary>Once the garage's bar has slid, the back button leaves the garage for the lobby home, which shows again.</summary>
        static void AssertBackToLobbyHome(EventManager events)
        {
            Assert.True(GameRun.StepUntil(() => !Object.FindObjectsOfType<GarageBottomBarView>().Single().IsBarMoving(), 60));
            events.SendEvent(EGameEvents.UI_HUD_BackPressed, null);
            Assert.Equal(LobbyState.ETask.LobbyUI, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
            Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<LobbyView>().Single().gameObject.activeInHierarchy, 60));
        }

        /// <summary>Gives car id 2 (a sports_A model) its resource setting; returns what the sections were.</summary>
        static string[] SetSecondCarAppData()
        {
            return new[]
            {
                SetAppData("car_res_settings", """{"datas": [{"id": 2, "classification": "garage_test"}]}"""),
                SetAppData("car_res_classification", """{"datas": [{"id": "garage_test"}]}"""),
            };
        }

        /// <summary>The stand-in's guest owns a second car (car_2, car id 2, sports_A) selling for the parts given.</summary>
        static int AddSecondCar(string deviceId, int sellParts)
        {
            GameRun.Server.AddGuest(deviceId, 2);
            return GameRun.Server.Read(s =>
            {
                var car = (JsonObject)s.FindItem("car_1").DeepClone();
                car["id"] = 9002;
                car["sku"] = "car_2";
                car["data"]["car_id"] = 2;
                car["data"]["sell_parts_currency"] = sellParts;
                ((JsonArray)car["tags"]).Add(new JsonObject { ["category"] = "car_model", ["tag"] = "sports_A" });
                s.Catalogue.Add(car);
                return (int)s.AddUnits(s.FindByDevice(deviceId), car, 1)["unitId"];
            });
        }

        static void RemoveSecondCar(string[] appData)
        {
            GameRun.Reset();
            SetAppData("car_res_settings", appData[0]);
            SetAppData("car_res_classification", appData[1]);
            GameRun.Server.Read(s => s.Catalogue.Remove(s.FindItem("car_2")));
        }

        /// <summary>In the lobby, the player opens the garage's cars tab, taps the sports_A model's icon, then the second
        /// car's icon.</summary>
        static EventManager TapSecondCarInTheGarage(string deviceId, int unitId)
        {
            Assert.NotNull(GameRun.StartInLobby(deviceId));
            Assert.True(Settle());
            EventManager events = Services.Get<EventManager>();
            events.SendEvent(EGameEvents.UI_HUD_GaragePressed, null);
            Assert.Equal(LobbyState.ETask.GARAGE, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
            events.SendEvent(EGameEvents.UI_Garage_CarsPageTabClick, null);
            FieldInfo modelName = typeof(GarageCarModelIcon).GetField("m_modelName", BindingFlags.NonPublic | BindingFlags.Instance);
            GarageCarModelIcon model = Object.FindObjectsOfType<GarageCarModelIcon>().Single(i => (string)modelName.GetValue(i) == "sports_A");
            Tap(model.GetComponent<Toggle>(), model.OnClick);
            GarageCarIcon icon = Object.FindObjectsOfType<GarageCarIcon>().Single(i => i.CarUnitID == unitId);
            Tap(icon.GetComponent<Toggle>(), icon.OnClick);
            Assert.True(Settle());
            return events;
        }

        [Fact]
        public void WheelBoughtOnTheGaragesWheelsPageIsOwnedAndActivatedOnTheProfile()
        {
            // The garage sells a gold wheel for 30 coins; the guest holds 50.
            string wheels = OfferGoldWheel("wheel-guest");
            try
            {
                Assert.NotNull(GameRun.StartInLobby("wheel-guest"));
                Assert.True(Settle());
                EventManager events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_HUD_GaragePressed, null);

                // The player opens the wheels tab, taps the gold wheel, buys it, then activates it.
                events.SendEvent(EGameEvents.UI_Garage_WheelsPageTabClick, null);
                FieldInfo sku = typeof(GarageLeftSideItem).GetField("m_sku", BindingFlags.NonPublic | BindingFlags.Instance);
                GarageLeftSideItem item = Object.FindObjectsOfType<GarageLeftSideItem>().Single(i => (string)sku.GetValue(i) == "wheel_gold");
                Tap(item.GetComponent<Toggle>(), item.OnClick_Wheel);
                events.SendEvent(EGameEvents.UI_Garage_LeftSideBuyClick, null);
                Assert.True(Settle());
                Account account = AssertPaidForGoldWheel("wheel-guest");
                events.SendEvent(EGameEvents.UI_Garage_LeftSideActivateClick, null);

                Assert.True(Settle());
                Assert.Equal("wheel_gold", GameRun.Server.Read(s => StandInJson.Str(account.Data["client__selectedWheelSku"], null)));

                // The player closes the side bar, then leaves the garage by the back button.
                events.SendEvent(EGameEvents.UI_Garage_LeftSidebarClose, null);
                AssertBackToLobbyHome(events);
            }
            finally
            {
                GameRun.Reset();
                WithdrawGoldWheel(wheels);
            }
        }

        [Fact]
        public void GuestWithTheDefaultNameNamesThemselfBeforeTheirRoomIsMade()
        {
            GameRun.Server.AddGuest("unnamed-guest", 2);
            try
            {
                Assert.NotNull(GameRun.StartInLobby("unnamed-guest"));
                Assert.True(Settle());
                EventManager events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_Lobby_CreateMatchClicked);

                // The name editor comes first; the player types a name and taps OK.
                EditPlayerNameUI editor = null;
                Assert.True(GameRun.StepUntil(() => (editor = Object.FindObjectsOfType<EditPlayerNameUI>().SingleOrDefault()) != null, 120));
                Assert.Equal(LobbyState.ETask.LobbyUI, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
                var name = (InputField)typeof(EditPlayerNameUI).GetField("m_inputField", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
                Assert.True(GameRun.StepUntil(() => name.text != string.Empty, 10));
                name.text = "Racer";
                editor.OnOkClicked();

                // The name is the account's; the room is then made and its screen shows.
                Assert.True(GameRun.StepUntil(() => LobbyState.ETask.CREATE_MATCH.Equals(events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response), 300));
                Assert.Equal("Racer", GameRun.Server.Read(s => s.FindByDevice("unnamed-guest").DisplayName));
                string key = Services.Get<CreateMatchService>().GetMatchKey();
                Assert.Equal(GameRun.Server.Read(s => s.FindByDevice("unnamed-guest").UserId), GameRun.Server.Read(s => StandInJson.Long(s.Challenges[key]["creator"]["userId"])));
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void DailyDealBoughtInTheShopIsInTheInventoryAndItsSlotSoldOut()
        {
            // The first daily deal slot offers the gold wheel for 30 coins; the guest holds 50.
            string offers = SetAppData("shop_item_offer", """{"data": [{"slot": 1, "data": [{"sku": "wheel_gold", "weight": 1}]}]}""");
            string wheels = OfferGoldWheel("deal-guest");
            try
            {
                Assert.NotNull(GameRun.StartInLobby("deal-guest"));
                Assert.True(Settle());
                EventManager events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_HUD_CurrencyCoinPressed, null);
                events.SendEvent(EGameEvents.UI_Shopping_DailyDealsTabPressed, null);

                // The player taps the first offer's buy button and confirms; the shop tells the purchase succeeded.
                events.SendEvent(EGameEvents.UI_Shopping_DailyOfferItemBuyClick, 1);
                Assert.True(GameRun.StepUntil(() => OpenDialogue() != null, 60));
                DialoguePopup confirm = OpenDialogue();
                confirm.OnRightButtonClicked();
                DialoguePopup done = null;
                Assert.True(GameRun.StepUntil(() => (done = OpenDialogue()) != null && done != confirm && done.GetTitleText() == LocalizationManager.Localize(786), 300));

                AssertPaidForGoldWheel("deal-guest");
                // Closing the dialogue shows the offer sold out: its buy button no longer takes a tap.
                done.OnRightButtonClicked();
                DailyDealOfferItemView offer = Object.FindObjectsOfType<DailyDealOfferItemView>().Single(v => v.InventoryData != null && v.InventoryData.Sku == "wheel_gold");
                Assert.False(((Button)typeof(DailyDealOfferItemView).GetField("m_buyButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(offer)).interactable);
            }
            finally
            {
                GameRun.Reset();
                // The shop keeps the offers it drew on the device.
                for (int slot = 1; slot <= 9; ++slot)
                {
                    PlayerPrefs.DeleteKey("DAILYDEAL_OFFERITEM_SLOT_" + slot);
                    PlayerPrefs.DeleteKey("DAILYDEAL_OFFERITEM_SOLDOUT_SLOT_" + slot);
                }
                PlayerPrefs.Save();
                SetAppData("shop_item_offer", offers);
                WithdrawGoldWheel(wheels);
            }
        }

        /// <summary>
        /// The game sells a gold wheel for 30 coins to a guest holding 50; returns the wheel
        /// resources it replaced.
        /// </summary>
        static string OfferGoldWheel(string deviceId)
        {
            string wheels = SetAppData("car_wheel_items", GoldWheelItems);
            GameRun.Server.AddGuest(deviceId, 2);
            GameRun.Server.Read(s =>
            {
                s.Catalogue.Add(GoldWheel(s));
                return s.FindByDevice(deviceId).Data["soft_currency"] = 50;
            });
            return wheels;
        }

        static void WithdrawGoldWheel(string wheels)
        {
            SetAppData("car_wheel_items", wheels);
            GameRun.Server.Read(s => s.Catalogue.Remove(s.FindItem("wheel_gold")));
        }

        /// <summary>The stand-in holds the guest's 20 coins left and the gold wheel (catalogue id 9301).</summary>
        static Account AssertPaidForGoldWheel(string deviceId)
        {
            Account account = GameRun.Server.Read(s => s.FindByDevice(deviceId));
            Assert.Equal(20, GameRun.Server.Read(s => StandInJson.Int(account.Data["soft_currency"])));
            Assert.True(GameRun.Server.Read(s => account.Inventory.ContainsKey(9301)));
            return account;
        }

        /// <summary>The gold wheel's resource entry.</summary>
        const string GoldWheelItems = """{"data": [{"sku": "wheel_gold", "wheelType": "Sedan", "imageName": "wheel_gold", "imageAtlas": "wheels"}]}""";

        /// <summary>A gold wheel for 30 coins (catalogue id 9301).</summary>
        static JsonObject GoldWheel(GameServerState s)
        {
            var wheel = (JsonObject)s.FindItem("Default").DeepClone();
            wheel["id"] = 9301;
            wheel["sku"] = "wheel_gold";
            wheel["data"]["soft_currency"] = 30;
            return wheel;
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
        public void ShopExchangeTurnsGoldIntoCoinsInTheProfile()
        {
            // The store exchanges 5 gold for 500 coins; the guest holds 12 gold.
            string products = SetAppData("iap_settings", Exchange);
            GameRun.Server.AddGuest("exchange-guest", 2);
            GameRun.Server.Read(s => s.FindByDevice("exchange-guest").Data["hard_currency"] = 12);
            try
            {
                Assert.NotNull(GameRun.StartInLobby("exchange-guest"));
                Assert.True(Settle());
                EventManager events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_HUD_CurrencyCoinPressed, null);
                Assert.Equal(LobbyState.ETask.STORE, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);

                // The player taps the exchange and confirms it; the shop tells the purchase succeeded.
                events.SendEvent(EGameEvents.UI_Shopping_ProductItemClick, 2);
                Assert.True(GameRun.StepUntil(() => OpenDialogue() != null, 60));
                DialoguePopup confirm = OpenDialogue();
                confirm.OnRightButtonClicked();
                Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<DialoguePopup>().Any(p => p.gameObject.activeInHierarchy && p.GetTitleText() == LocalizationManager.Localize(1127)), 300));

                Account account = GameRun.Server.Read(s => s.FindByDevice("exchange-guest"));
                Assert.Equal(500, GameRun.Server.Read(s => StandInJson.Int(account.Data["soft_currency"])));
                Assert.Equal(7, GameRun.Server.Read(s => StandInJson.Int(account.Data["hard_currency"])));
                Assert.Equal(500, Services.Get<PlayerManager>().GetLocalPlayer().Coin);
            }
            finally
            {
                GameRun.Reset();
                SetAppData("iap_settings", products);
            }
        }

        [Fact]
        public void ShopRefusesAnExchangeOrCrateThePlayerCannotPay()
        {
            // The guest holds 4 gold; the exchange costs 5 and the crate 10.
            string products = SetAppData("iap_settings", Exchange);
            GameRun.Server.AddGuest("poor-guest", 2);
            GameRun.Server.Read(s =>
            {
                s.Catalogue.Add(new JsonObject { ["id"] = 9104, ["sku"] = "chest_silver_8", ["tags"] = new JsonArray { new JsonObject { ["category"] = "Category", ["tag"] = "Chest" } }, ["data"] = new JsonObject { ["hard_currency"] = 10 } });
                return s.FindByDevice("poor-guest").Data["hard_currency"] = 4;
            });
            try
            {
                Assert.NotNull(GameRun.StartInLobby("poor-guest"));
                Assert.True(Settle());
                EventManager events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_HUD_CurrencyCoinPressed, null);
                Assert.True(Settle());
                int served = GameRun.Server.RequestLog.Count;
                string notEnoughGold = string.Format(LocalizationManager.Localize((int)TextID.Window_notenoughCurrency_title), LocalizationManager.Localize((int)TextID.Amount_HardCurrency));

                // Each tap brings the not-enough-currency dialogue instead of the confirmation; nothing is bought.
                foreach (System.Action tap in new System.Action[] { () => events.SendEvent(EGameEvents.UI_Shopping_ProductItemClick, 2), () => events.SendEvent(EGameEvents.UI_Garage_GachaBuyClick, "chest_silver_8") })
                {
                    tap();
                    Assert.True(GameRun.StepUntil(() => OpenDialogue() != null && OpenDialogue().GetTitleText() == notEnoughGold, 60));
                    OpenDialogue().OnLeftButtonClicked();
                    Assert.True(Settle());
                }
                Assert.DoesNotContain(GameRun.Server.RequestLog.Skip(served), r => r.Path.Contains("economy/"));
                Assert.Equal(4, GameRun.Server.Read(s => StandInJson.Int(s.FindByDevice("poor-guest").Data["hard_currency"])));
            }
            finally
            {
                GameRun.Reset();
                SetAppData("iap_settings", products);
                GameRun.Server.Read(s => s.Catalogue.Remove(s.FindItem("chest_silver_8")));
            }
        }

        [Fact]
        public void GiftWaitingAtStartIsClaimedIntoTheBalance()
        {
            // A gift of 25 coins waits for the guest on the stand-in before the game starts.
            GameRun.Server.AddGuest("gift-guest", 2);
            JsonObject gift = GameRun.Server.Read(s => GeneralApi.GiveGift(GameRun.Server, s.FindByDevice("gift-guest"), "reward", new JsonArray { new JsonObject { ["kind"] = "profile_inc", ["target"] = "soft_currency", ["data"] = "25" } }));
            try
            {
                Assert.NotNull(GameRun.StartInLobby("gift-guest"));
                Assert.True(GameRun.StepUntil(() => GameRun.Server.Read(s => StandInJson.Bool(gift["claimed"])), 300));
                Assert.True(GameRun.StepUntil(() => Services.Get<PlayerManager>().GetLocalPlayer().Coin == 25, 300));
            }
            finally
            {
                GameRun.Reset();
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

                // A day later (the claim moved a day and a minute back, the profile read again) it is claimed again.
                GameRun.Server.Read(s => s.FindByDevice("bonus-guest").Data["last_reward_claimed"] = StandInJson.Long(s.FindByDevice("bonus-guest").Data["last_reward_claimed"]) - 86460);
                ELNONEX.HTTPRequests.GetProfile.Send();
                Assert.True(Settle());
                events.SendEvent(EGameEvents.UI_HUD_DailyBonusPressed, null);
                Assert.True(GameRun.StepUntil(() => Services.Get<PlayerManager>().GetLocalPlayer().Gold == 10, 300));
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void CardUpgradeSpendsCurrencyAndRaisesTheCardLevel()
        {
            // The guest's car is a sports_A model; the guest holds three turn-in cards for it; a level 1 card takes
            // two cards and 50 coins to reach level 2.
            string cards = SetAppData("cards_all_data", """{"card_turn_in": {"data": [{"level": 1, "cards_to_upgrade": 2}, {"level": 2, "cards_to_upgrade": 4, "upgrade_cost": 50, "upgrade_cost_type": "soft_currency"}]}}""");
            GameRun.Server.AddGuest("card-guest", 2);
            int unitId = GameRun.Server.Read(s =>
            {
                ((JsonArray)s.FindItem("car_1")["tags"]).Add(new JsonObject { ["category"] = "car_model", ["tag"] = "sports_A" });
                var card = new JsonObject { ["id"] = 9201, ["sku"] = "card_turn_in_sports_A", ["tags"] = new JsonArray { new JsonObject { ["category"] = "Category", ["tag"] = "SkillCard" } }, ["data"] = new JsonObject { ["upgrade_type"] = "card_turn_in", ["target_model"] = "sports_A" } };
                s.Catalogue.Add(card);
                Account account = s.FindByDevice("card-guest");
                account.Data["soft_currency"] = 80;
                s.AddUnits(account, card, 3);
                return StandInJson.Int(account.Inventory[1][0]["unitId"]);
            });
            try
            {
                Assert.NotNull(GameRun.StartInLobby("card-guest"));
                Assert.True(Settle());
                EventManager events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_HUD_GaragePressed, null);

                // The player picks the car in the garage's cars tab, then its upgrade button.
                events.SendEvent(EGameEvents.UI_Garage_CarsPageTabClick, null);
                FieldInfo modelName = typeof(GarageCarModelIcon).GetField("m_modelName", BindingFlags.NonPublic | BindingFlags.Instance);
                GarageCarModelIcon model = Object.FindObjectsOfType<GarageCarModelIcon>().Single(i => (string)modelName.GetValue(i) == "sports_A");
                Tap(model.GetComponent<Toggle>(), model.OnClick);
                GarageCarIcon icon = Object.FindObjectsOfType<GarageCarIcon>().Single(i => i.CarUnitID == unitId);
                Tap(icon.GetComponent<Toggle>(), icon.OnClick);
                events.SendEvent(EGameEvents.UI_Garage_OnCarUpgradeButtonClicked, null);
                Assert.Equal(LobbyState.ETask.CAR_UPGRADE_UI, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);

                // The player taps the card in the collection, then its upgrade button.
                events.SendEvent(EGameEvents.UI_CarUpgrade_OnCardClicked, SkillCardService.SkillCardsType.Card_Turn_In);
                CarUpgradeUIView view = Object.FindObjectsOfType<CarUpgradeUIView>().Single();
                RIButtonAction upgrade = (RIButtonAction)typeof(CarUpgradeUIView).GetField("m_UpgradeButtonAction", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
                Assert.Equal("50", ((Text)typeof(CarUpgradeUIView).GetField("m_upgradeCostText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view)).text);
                events.SendEvent(EGameEvents.UI_CarUpgrade_OnUpgradeButtonClicked, upgrade.EventData);

                Assert.True(GameRun.StepUntil(() => CardUnit("card-guest")["data"]["level"].GetValue<int>() == 2, 300));
                Assert.True(Settle());
                Assert.Equal(30, GameRun.Server.Read(s => StandInJson.Int(s.FindByDevice("card-guest").Data["soft_currency"])));
                Assert.Equal(1, CardUnit("card-guest")["amount"].GetValue<int>());
                FieldInfo levelText = typeof(SkillCard).GetField("m_cardLevelText", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<SkillCard>().Any(c => c.CardData != null && c.CardData.Sku == "card_turn_in_sports_A" && ((Text)levelText.GetValue(c)).text.EndsWith(" 2")), 60));
            }
            finally
            {
                GameRun.Reset();
                SetAppData("cards_all_data", cards);
                GameRun.Server.Read(s =>
                {
                    var tags = (JsonArray)s.FindItem("car_1")["tags"];
                    tags.Remove(tags.Last());
                    return s.Catalogue.Remove(s.FindItem("card_turn_in_sports_A"));
                });
            }
        }

        static JsonNode CardUnit(string deviceId)
        {
            return GameRun.Server.Read(s => s.FindByDevice(deviceId).Inventory[9201][0].DeepClone());
        }

        [Fact]
        public void LevelUpShowsTheNewLevelAndItsRewards()
        {
            // Reaching level 2 pays 3 gold and 20 coins.
            string rewards = SetAppData("xp_levels_reward_new", """{"levels": [{"level": 2, "coins": 20, "bills": 3}]}""");
            try
            {
                EventManager events = LevelUpInLobby("levelup-guest");
                LevelUpUIView levelUp = Object.FindObjectsOfType<LevelUpUIView>().Single();
                Assert.Equal("2", ((Text)typeof(LevelUpUIView).GetField("m_textLevelNow", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(levelUp)).text);

                // The screen's clip opens it and shows its OK, the player taps it, its closing clip ends: the rewards
                // show one by one, each clip showing the OK the player taps.
                TapOk(events, (GameObject)typeof(LevelUpUIView).GetField("m_okButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(levelUp));
                RewardUI reward = null;
                Assert.True(GameRun.StepUntil(() => (reward = Object.FindObjectsOfType<RewardUI>().SingleOrDefault()) != null, 60));
                FieldInfo card = typeof(RewardUI).GetField("m_reward_Currency_Card", BindingFlags.NonPublic | BindingFlags.Instance);
                FieldInfo number = typeof(SkillCard).GetField("m_currencyNumberText", BindingFlags.NonPublic | BindingFlags.Instance);
                var ok = (GameObject)typeof(RewardUI).GetField("m_okButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(reward);
                var shown = new System.Collections.Generic.List<string>();
                var hudShown = new System.Collections.Generic.List<(string, string)>();
                for (int i = 0; i < 2; ++i)
                {
                    shown.Add(((Text)number.GetValue(card.GetValue(reward))).text);
                    hudShown.Add(HudBalance());
                    TapOk(events, ok);
                }
                Assert.Equal(new[] { "3", "20" }, shown);
                // The HUD shows the balance less the rewards still to come, each reward adding to it as it is handed out.
                hudShown.Add(HudBalance());
                Assert.Equal(new[] { ("0", "0"), ("3", "0"), ("3", "20") }, hudShown);
                Assert.False(Services.Get<PlayerManager>().GetLocalPlayer().IsShowLevelReward());

                // The lobby comes back, the rewards in the balance of a guest who held none, on the server as in the game.
                Assert.True(GameRun.StepUntil(() => LobbyState.ETask.LobbyUI.Equals(events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response), 60));
                Assert.Equal(3, Services.Get<PlayerManager>().GetLocalPlayer().Gold);
                Assert.Equal(20, Services.Get<PlayerManager>().GetLocalPlayer().Coin);
                Assert.Equal((3, 20), GameRun.Server.Read(s => (StandInJson.Int(s.FindByDevice("levelup-guest").Data["hard_currency"]), StandInJson.Int(s.FindByDevice("levelup-guest").Data["soft_currency"]))));
            }
            finally
            {
                GameRun.Reset();
                SetAppData("xp_levels_reward_new", rewards);
            }
        }

        [Fact]
        public void LevelUpWithoutARewardClosesBackToTheLobby()
        {
            string rewards = SetAppData("xp_levels_reward_new", """{"levels": [{"level": 2, "coins": 0, "bills": 0}]}""");
            try
            {
                // OK on the level-up screen closes it; no reward screen comes, and the lobby's queue goes on.
                EventManager events = LevelUpInLobby("plain-levelup-guest");
                TapOk(events, (GameObject)typeof(LevelUpUIView).GetField("m_okButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Object.FindObjectsOfType<LevelUpUIView>().Single()));
                Assert.True(GameRun.StepUntil(() => LobbyState.ETask.LobbyUI.Equals(events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response), 60));
                Assert.Empty(Object.FindObjectsOfType<RewardUI>());
                Assert.False(Services.Get<PlayerManager>().GetLocalPlayer().IsShowLevelReward());
            }
            finally
            {
                GameRun.Reset();
                SetAppData("xp_levels_reward_new", rewards);
            }
        }

        [Fact]
        public void BackTwiceOverThreeOpenPopupsLeavesTheFirstOpen()
        {
            try
            {
                // Three popups opened one over another; back closes the top one, then the one under it.
                Assert.NotNull(GameRun.StartInLobby("popup-guest"));
                PopupManager popups = PopupManager.Instance;
                GameObject first = popups.LoadFromResThenShowPopup<SettingScreenElements>("Assets/Bundles/UIPrefabs/Popup/SettingScreen.prefab", null);
                GameObject second = popups.LoadFromResThenShowPopup<QRCodeUI>("Assets/Bundles/UIPrefabs/Popup/QRCodeUI.prefab", null, "ui_qrcode");
                GameObject third = popups.LoadFromResThenShowPopup<PlayerInfoUi>("Assets/Bundles/UIPrefabs/Popup/SettingsUi.prefab", null);
                Assert.True(first != null && second != null && third != null);
                popups.CloseCurrentPopup();
                popups.CloseCurrentPopup();
                GameRun.StepUntil(() => false, 2);
                Assert.True(third == null && second == null);
                Assert.True(first != null);
            }
            finally
            {
                GameRun.Reset();
            }
        }

        /// <summary>The gold and coins the HUD shows.</summary>
        static (string, string) HudBalance()
        {
            MainHudView hud = Object.FindObjectsOfType<MainHudView>().Single();
            return (((Text)typeof(MainHudView).GetField("m_hardCurrencyText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hud)).text, ((Text)typeof(MainHudView).GetField("m_softCurrencyText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hud)).text);
        }

        /// <summary>Steps until the screen's open clip has shown its OK, then taps it (its button's event).</summary>
        static void TapOk(EventManager events, GameObject ok)
        {
            Assert.True(GameRun.StepUntil(() => ok.activeSelf, 120));
            events.SendEvent(EGameEvents.UI_LevelUpReward_OnNextStep, null);
        }

        /// <summary>Sets a section of the stand-in's app data; returns what it was.</summary>
        static string SetAppData(string name, string value)
        {
            return GameRun.Server.Read(s =>
            {
                string was = s.AppData[name];
                s.AppData[name] = value;
                return was;
            });
        }

        /// <summary>
        /// A guest in the lobby whom a match's award of 100 xp takes to level 2 on the stand-in: the game reads the
        /// profile again, and the home button takes the player back to the lobby, where the level-up screen comes first.
        /// </summary>
        static EventManager LevelUpInLobby(string deviceId)
        {
            GameRun.Server.AddGuest(deviceId, 2);
            Assert.NotNull(GameRun.StartInLobby(deviceId));
            Assert.True(Settle());
            GameRun.Server.Read(s => StandInJson.ApplyChange(s, s.FindByDevice(deviceId), new JsonObject { ["kind"] = "add", ["target"] = "xp", ["data"] = "100" }));
            Assert.Equal(2, GameRun.Server.Read(s => StandInJson.Int(s.FindByDevice(deviceId).Data["level"])));
            ELNONEX.HTTPRequests.GetProfile.Send();
            Assert.True(Settle());
            EventManager events = Services.Get<EventManager>();
            events.SendEvent(EGameEvents.Lobby_DirectBackToLobby, null);
            Assert.Equal(LobbyState.ETask.LEVELUP, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
            return events;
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

        [Fact]
        public void PodiumViewPreloadedOnAColdCacheShowsItsPodiumFromThePreloadCallback()
        {
            try
            {
                GameRun.StartInLobby("lobby-podium-preload");
                // With the podium out of the cache, its bundle loads over the next frames.
                Services.Get<ResourceManager>().Clear();
                var view = new GameObject("VehicleShowPlatform").AddComponent<VehicleShowPlatformView>();
                bool shown = false;
                view.Preload(() => { view.TransitionIn(); shown = true; });
                Assert.True(GameRun.StepUntil(() => shown, 120));
                Assert.True(view.gameObject.activeSelf);
            }
            finally
            {
                GameRun.Reset();
            }
        }
    }
}
