// The lobby's chest job: a chest in a slot is unlocked or claimed from the lobby's chest panel, against the
// game-server stand-in.
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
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
            // The guest holds two gold chests (one hour to unlock, 50 soft currency inside): slot 0 locked, slot 1
            // with its unlock time passed.
            GameRun.Server.AddGuest("chest-guest", 2);
            GameRun.Server.Read(s =>
            {
                s.Catalogue.Add(new JsonObject { ["id"] = 9101, ["sku"] = "chest_gold_1", ["tags"] = new JsonArray(), ["data"] = new JsonObject { ["time_to_unlock_sec"] = 3600, ["content_soft_currency"] = 50 } });
                Account account = s.FindByDevice("chest-guest");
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

                // The chest panel's prefab holds its four slots and its unlock dialogue; here the test wires them, and
                // the player comes back to the lobby from the garage so the panel reads the slots again.
                LobbyChestView view = Object.FindObjectsOfType<LobbyChestView>().Single();
                typeof(LobbyChestView).GetField("m_chestSlotViews", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(view, Enumerable.Range(0, 4).Select(i => new GameObject("Slot" + i).AddComponent<LobbyChestSlotView>()).ToArray());
                typeof(LobbyChestView).GetField("m_unlockChestView", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(view, new GameObject("UnlockChest").AddComponent<UnlockChestView>());
                events.SendEvent(EGameEvents.UI_HUD_GaragePressed, null);
                events.SendEvent(EGameEvents.UI_HUD_BackPressed, null);
                Assert.True(Settle());
                Assert.Equal(LobbyState.ETask.LobbyUI, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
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
                Assert.Contains(GameRun.Server.Read(s => s.FindByDevice("chest-guest").Gifts.ToList()), g => StandInJson.Str(g["category"]) == "chest");

                // Slot 0 again: the player unlocks the unlocking chest at once (the stand-in's default settings price it
                // at nothing); the slot shows it open.
                events.SendEvent(EGameEvents.UI_LobbyChest_InstantUnlockChest, 0);
                events.SendEvent(EGameEvents.UI_UnlockChestUI_OnInstantUnlockChestButtonClick, 0);
                Assert.True(GameRun.StepUntil(() => Shows(view, 0, "m_openParent"), 300));
                Assert.True(StandInJson.Long(Slot("chest-guest", 0)["unlock_time"]) <= GameServerState.Now());
            }
            finally
            {
                GameRun.Reset();
                GameRun.Server.Read(s => s.Catalogue.Remove(s.FindItem("chest_gold_1")));
            }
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
