// The lobby's match jobs (quick play and wager matchmaking, the create-match room, the room browser), played from the
// lobby against the game-server stand-in; each stops where the online match begins.
using System.Linq;
using System.Text.Json.Nodes;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.StateManagement;
using ELNONEX.Utils;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MatchmakingJobsTests
    {
        [Fact]
        public void QuickPlayFromThePlayMenuQueuesTheWagerMatchShowsTheSearchScreenAndTheMatchMovesItOnToLoading()
        {
            // A second player is needed for a match, so the first one waits in the queue.
            GameRun.Server.PlayersPerMatch = 2;
            try
            {
                JsonObject entry = QueueFromThePlayMenu("mm-quick");
                long me = UserId("mm-quick");
                Assert.Equal("wager", StandInJson.Str(entry["matchType"]));
                Assert.Equal(29, StandInJson.Int(entry["wager"]));

                // The matchmaker places the player on a game server: the client hands its address to the match loading.
                MatchLoaingEventStartData loading = null;
                EventListener listener = new EventListener();
                listener.ListenForEvent((int)EGameEvents.MATCH_LOADING_START, data => { loading = (MatchLoaingEventStartData)data; return null; }, 100);
                GameRun.Server.Push(me, "me", "matchmaking_match", new JsonObject
                {
                    ["host"] = "127.0.0.1",
                    ["port"] = 7777,
                    ["sides"] = new JsonArray(new JsonArray(new JsonObject { ["userId"] = me, ["data"] = entry["playerData"][me.ToString()].DeepClone() }), new JsonArray()),
                });
                Assert.True(GameRun.StepUntil(() => loading != null, 300));
                listener.Destroy();
                Assert.Equal("127.0.0.1", loading.ServerAddress);
                Assert.Equal(7777, loading.Port);
            }
            finally
            {
                GameRun.Server.PlayersPerMatch = 1;
                GameRun.Reset();
            }
        }

        [Fact]
        public void CancelOnTheSearchScreenTakesThePlayerOutOfTheQueue()
        {
            GameRun.Server.PlayersPerMatch = 2;
            try
            {
                QueueFromThePlayMenu("mm-cancel");
                long me = UserId("mm-cancel");
                MainUiManager.Instance.MatchSeatchUI.OnClickCancel();
                Assert.True(GameRun.StepUntil(() => GameRun.Server.Read(s => !s.MatchmakingQueue.Any(e => StandInJson.Longs(e["players"]).Contains(me))), 300));
                Assert.False(Services.Get<CreateMatchService>().IsInMatchmakingQueue);
            }
            finally
            {
                GameRun.Server.PlayersPerMatch = 1;
                GameRun.Reset();
            }
        }

        [Fact]
        public void WagerMatchThePlayerCannotPayForOpensNoRoom()
        {
            try
            {
                // A new guest has no coins for the stand-in's wagers.
                Assert.NotNull(GameRun.StartInLobby("mm-unpaid"));
                EventManager events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_Lobby_PlayClicked);
                events.SendEvent(EGameEvents.UI_Lobby_QuickPlayClicked);
                events.SendEvent(EGameEvents.UI_WAGER_OnMatchT1ButtonClick);
                GameRun.StepUntil(() => false, 30);
                Assert.Equal(LobbyState.ETask.WAGER_MATCH_SELECT_UI, CurrentTask());
                Assert.False(Services.Get<CreateMatchService>().IsMatchOwner());
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void CreateMatchFromTheLobbyMakesARoomTheStandInHoldsWithThePlayerAndAnAddedAI()
        {
            try
            {
                Assert.NotNull(StartNamedInLobby("room-host", "Host"));
                long me = UserId("room-host");
                EventManager events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_Lobby_CreateMatchClicked);
                Assert.True(GameRun.StepUntil(() => CurrentTask() == LobbyState.ETask.CREATE_MATCH, 300));
                string key = Services.Get<CreateMatchService>().GetMatchKey();
                Assert.Equal(me, GameRun.Server.Read(s => StandInJson.Long(s.Challenges[key]["creator"]["userId"])));
                Assert.Equal(key, MainUiManager.Instance.GetUi<ELNONEX.UI.CreateMatchUIElements>(ELNONEX.UI.Views.CreateMatchView.UI_PREFAB_PATH).TextRoomCode.text);

                events.SendEvent(EGameEvents.UI_CreateMatch_OnAddAIClicked, (int)ri.MainGame.TeamType.Red);
                Assert.True(GameRun.StepUntil(() => GameRun.Server.Read(s => StandInJson.Int(s.Challenges[key]["data"]["team1Bots"])) == 1, 300));
                Assert.Equal(1, Services.Get<CreateMatchService>().GetNumRedAIs());

                // A duration change keeps the room's AI seat.
                Services.Get<CreateMatchService>().SetOptionDurationIndex(0);
                Assert.True(GameRun.StepUntil(() => GameRun.Server.Read(s => StandInJson.Int(s.Challenges[key]["data"]["matchDuration"])) == 60, 300));
                Assert.Equal(1, GameRun.Server.Read(s => StandInJson.Int(s.Challenges[key]["data"]["team1Bots"])));
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void RoomMadeByOneGuestIsListedInTheRoomBrowserOfAnotherWhoJoinsIt()
        {
            var logged = new System.Collections.Generic.List<LogType>();
            Application.LogCallback onLog = (condition, stackTrace, type) => logged.Add(type);
            try
            {
                Assert.NotNull(StartNamedInLobby("room-owner", "Owner"));
                // The room is made in the region of the owner's settings, and the browser asks for the joiner's region as the
                // server holds it: a profile read that overtook the start's save of the region is put right by the lobby's own.
                Assert.True(GameRun.StepUntil(() => ServiceLocator<GameSettingsService>.Instance.Data.PvpServer == GameRun.Server.Read(s => s.FindByDevice("room-owner").MatchmakingRegion), 300));
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_Lobby_CreateMatchClicked);
                Assert.True(GameRun.StepUntil(() => CurrentTask() == LobbyState.ETask.CREATE_MATCH, 300));
                string key = Services.Get<CreateMatchService>().GetMatchKey();

                // A second room the owner left open (a crash) lists the owner twice.
                GameRun.Server.Read(s => s.Challenges[key + "b"] = (JsonObject)s.Challenges[key].DeepClone());

                Assert.NotNull(StartNamedInLobby("room-joiner", "Joiner"));
                long joiner = UserId("room-joiner");
                EventManager events = Services.Get<EventManager>();
                Application.logMessageReceived += onLog;
                Assert.True(GameRun.StepUntil(() => !Services.Get<ELNONEX.HTTPRequests.HttpRequestManager>().IsProcessingRequests(), 300));
                events.SendEvent(EGameEvents.UI_Lobby_JoinRoomClicked);
                Assert.Equal(LobbyState.ETask.JOINMATCH, CurrentTask());
                System.Func<JoinMatchItemView> listed = () => Object.FindObjectsOfType<JoinMatchItemView>().FirstOrDefault(i => i.gameObject.activeSelf && i.GetRoomCode() == key);
                Assert.True(GameRun.StepUntil(() => listed() != null, 300));
                // The owner sits in the room's first blue slot; the level follows once the profiles are read.
                JoinMatchPlayer ownerSlot = listed().transform.Find("Blue1").GetComponent<JoinMatchPlayer>();
                Assert.Equal("Owner", ownerSlot.PlayerNameText.text);
                Assert.True(GameRun.StepUntil(() => ownerSlot.LevelText.text != string.Empty, 300));
                Assert.DoesNotContain(LogType.Exception, logged);

                events.SendEvent(EGameEvents.UI_JOINMATCH_OnItemButtonGoClick, listed().GetRoomCode());
                Assert.True(GameRun.StepUntil(() => CurrentTask() == LobbyState.ETask.CREATE_MATCH, 300));
                Assert.Equal(key, Services.Get<CreateMatchService>().GetMatchKey());
                Assert.True(Services.Get<CreateMatchService>().IsPlayerInRoom(joiner));
                Assert.Contains(joiner, GameRun.Server.Read(s => ((JsonArray)s.Challenges[key]["invitees"]).Select(i => StandInJson.Long(i["userId"])).ToList()));
            }
            finally
            {
                Application.logMessageReceived -= onLog;
                GameRun.Reset();
            }
        }

        /// <summary>A guest who has set a name of his own (the room jobs ask for one first), started in the lobby.</summary>
        static LobbyState StartNamedInLobby(string deviceId, string name)
        {
            GameRun.Server.AddGuest(deviceId, 2);
            GameRun.Server.Read(s => s.FindByDevice(deviceId).Profile["appDisplayName"] = name);
            return GameRun.StartInLobby(deviceId);
        }

        /// <summary>
        /// Quick play from the play menu as a guest who has the coins for it presses it: the first of the wager matches
        /// listed, then the room's start; returns the stand-in's queue entry once the search screen shows.
        /// </summary>
        static JsonObject QueueFromThePlayMenu(string deviceId)
        {
            GameRun.Server.AddGuest(deviceId, 2);
            GameRun.Server.Read(s => s.FindByDevice(deviceId).Data["soft_currency"] = 100);
            Assert.NotNull(StartNamedInLobby(deviceId, "Quick"));
            long me = UserId(deviceId);
            EventManager events = Services.Get<EventManager>();
            events.SendEvent(EGameEvents.UI_Lobby_PlayClicked);
            events.SendEvent(EGameEvents.UI_Lobby_QuickPlayClicked);
            Assert.Equal(LobbyState.ETask.WAGER_MATCH_SELECT_UI, CurrentTask());
            Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<WagerMatchInfo>().Count(w => w.gameObject.activeSelf) == 3, 300));
            events.SendEvent(EGameEvents.UI_WAGER_OnMatchT1ButtonClick);
            Assert.Equal(LobbyState.ETask.CREATE_MATCH, CurrentTask());
            events.SendEvent(EGameEvents.UI_CreateMatch_OnStartClicked);
            Assert.True(GameRun.StepUntil(() => MainUiManager.Instance.MatchSeatchUI != null && Services.Get<CreateMatchService>().IsInMatchmakingQueue, 300));
            return GameRun.Server.Read(s => s.MatchmakingQueue.Single(e => StandInJson.Longs(e["players"]).Contains(me)));
        }

        static long UserId(string deviceId)
        {
            return GameRun.Server.Read(s => s.FindByDevice(deviceId).UserId);
        }

        static LobbyState.ETask CurrentTask()
        {
            return (LobbyState.ETask)Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_GetCurrentState).Response;
        }
    }
}
