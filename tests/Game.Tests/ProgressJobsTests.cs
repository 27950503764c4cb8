// The lobby's progress jobs (rankings, tournament, calendar, achievements and gifts), reached from the lobby the way a player reaches them, against the game-server
// stand-in.
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.StateManagement;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Drives the lobby's rankings, tournament, calendar, achievement and gift flows through
    /// EventManager events, the way a player's taps would, and checks both the on-screen views and
    /// the profiles held by GameRun.Server. Each test seeds server state through
    /// GameRun.Server.Read and then starts a client with GameRun.StartInLobby under a device name.
    /// It then alternates sending events with Settle or GameRun.StepUntil, so that requests and
    /// popups finish before anything is asserted. Private view fields are read by reflection. Each
    /// test ends in a finally block that calls GameRun.Reset, and most also take out the events,
    /// app data or profile values they seeded.
    /// </summary>
    public class ProgressJobsTests
    {
        /// <summary>
        /// Seeds two mutual friends whose numbers split both ways. The rival is ahead on weekly
        /// score, match wins (41 vs 7) and event 73 wins, and behind on weekly coins (300 vs 500),
        /// so each tab's ordering shows which field it ranks by.
        /// </summary>
        [Fact]
        public void RankingsTabsShowThePlayersTheStandInRanks()
        {
            // A rival friend with more weekly points and event wins than the player, who won more coins this week.
            long rival = GameRun.Server.AddGuest("rank-rival", 2);
            long me = GameRun.Server.AddGuest("rank-guest", 2);
            // Event 73 began a minute ago (-60000 ms) and ends in an hour, so it is running when
            // the lobby loads; the rival's event_73_won of 5 is what the tournament tab is
            // expected to show.
            JsonObject tournament = AddEvent(73, "Rank Cup", -60000, 3600000);
            // Read runs the lambda against the server state and hands back its value; here it only
            // writes profile fields, and returning s gives the lambda a result.
            GameRun.Server.Read(s =>
            {
                s.Get(rival).Data["weekly_score"] = 900000;
                s.Get(rival).Data["won"] = 41;
                s.Get(rival).Data["event_73_won"] = 5;
                s.Get(rival).Data["weekly_won_coins"] = 300;
                s.Get(me).Data["weekly_score"] = 800000;
                s.Get(me).Data["won"] = 7;
                s.Get(me).Data["weekly_won_coins"] = 500;
                // Friendship is added on both sides, and the friends sub tab later expects exactly
                // these two rows.
                s.Get(rival).Friends.Add(me);
                s.Get(me).Friends.Add(rival);
                return s;
            });
            try
            {
                // The device name matches the one given to AddGuest, so the client logs in as the
                // seeded player; the calendar test shows an unknown device name gets a fresh
                // profile instead.
                Assert.NotNull(GameRun.StartInLobby("rank-guest"));
                Assert.True(Settle());
                // The view is looked up once by its prefab path and reused for every tab switch
                // below.
                RankingsView view = MainUiManager.Instance.GetView<RankingsView>(ELNONEX.UI.Tasks.RankingsUITask.UI_PREFAB_PATH);

                EventManager events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.Lobby_LeaderboardsClicked, null);
                // Lobby_GetCurrentState answers at once through Response, so the state switch is
                // checked before Settle lets the board requests finish.
                Assert.Equal(LobbyState.ETask.RANKINGS, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
                Assert.True(Settle());

                // The screen opens on the tournament tab: the event's players in order, with their event wins, first as 1.
                Assert.True(view.GetRankingPlayerIndex(rival) < view.GetRankingPlayerIndex(me));
                // m_starText holds the event win count and m_rankText the 1-based place, so the
                // rival's row must show 5 and 1.
                Assert.Equal("5", ViewText(view.GetRankerPlayerById(rival), "m_starText"));
                Assert.Equal("1", ViewText(view.GetRankerPlayerById(rival), "m_rankText"));

                // The coins tab ranks by coins.
                events.SendEvent(EGameEvents.UI_RANKINGS_SLIVERS_TAB_CLICK, null);
                Assert.True(Settle());
                Assert.True(view.GetRankingPlayerIndex(me) < view.GetRankingPlayerIndex(rival));
                Assert.Equal("500", view.GetRankerPlayerById(me).GetUserValue());
                // Its friends sub tab lists the player and the friend once each.
                events.SendEvent(EGameEvents.UI_RANKINGS_SubTabsPressed, (int)ELNONEX.UI.Tasks.RankingsUITask.SubRankMode.SliverWinFriendsSubRank);
                Assert.True(Settle());
                Assert.Equal(2, view.GetRankingSinglePlayerCount());
                Assert.True(view.GetRankingPlayerIndex(me) < view.GetRankingPlayerIndex(rival));

                // The player opens the wins tab: the board is asked of the stand-in and its rows are shown.
                int served = GameRun.Server.RequestLog.Count;
                events.SendEvent(EGameEvents.UI_RANKINGS_WINS_TAB_CLICK, null);
                Assert.True(Settle());
                // The wins board is served from the leaderboards/top-winners path; the rival's won
                // of 41 puts it above the player's 7.
                Assert.Contains(GameRun.Server.RequestLog.Skip(served), r => r.Path.Contains("leaderboards/top-winners"));
                RankerPlayerView first = view.GetRankerPlayerById(rival), second = view.GetRankerPlayerById(me);
                Assert.NotNull(first);
                Assert.NotNull(second);
                Assert.True(view.GetRankingPlayerIndex(rival) < view.GetRankingPlayerIndex(me));
                Assert.Equal("41", first.GetUserValue());
                // The row's name comes from the server profile, so it is compared with the
                // DisplayName read from there rather than with a fixed string.
                Assert.Equal(GameRun.Server.Read(s => s.Get(rival).DisplayName), first.GetUserName());
            }
            finally
            {
                // The client is reset first, then the seeded score, win and coin values go back to
                // zero and both friend lists are emptied.
                GameRun.Reset();
                GameRun.Server.Read(s =>
                {
                    foreach (long userId in new[] { rival, me })
                    {
                        s.Get(userId).Data["weekly_score"] = 0;
                        s.Get(userId).Data["won"] = 0;
                        s.Get(userId).Data["weekly_won_coins"] = 0;
                        s.Get(userId).Friends.Clear();
                    }
                    return s;
                });
                // Taking the event out keeps later tests from finding event 73 running; the
                // upcoming-event test expects no current tournament at all.
                RemoveEvent(tournament);
            }
        }

        /// <summary>A tournament event as the stand-in serves it, running from startOffset to endOffset (ms from now).</summary>
        static JsonObject AddEvent(int id, string name, long startOffset, long endOffset)
        {
            // Times are absolute ms built from GameServerState.Now, so offsets of -60000 and
            // 3600000 give an event that began a minute ago and ends an hour from now.
            long now = GameServer.GameServerState.Now();
            // translated.name is what the tournament screen shows as the season name, as the
            // Spring Cup test checks.
            var tournament = new JsonObject
            {
                ["id"] = id, ["starttime"] = now + startOffset, ["endtime"] = now + endOffset, ["translated"] = new JsonObject { ["name"] = name },
                ["data"] = new JsonObject { ["tiers"] = new JsonArray { new JsonObject { ["tier"] = 10, ["wins_2_level"] = 5 } } },
            };
            // The object itself is added, so the returned reference is the one RemoveEvent later
            // hands back to s.Events.Remove.
            GameRun.Server.Read(s => { s.Events.Add(tournament); return s; });
            return tournament;
        }

        /// <summary>
        /// Expects the same JsonObject that AddEvent returned and added to s.Events.
        /// </summary>
        static void RemoveEvent(JsonObject tournament)
        {
            GameRun.Server.Read(s => s.Events.Remove(tournament));
        }

        /// <summary>
        /// Event 71 runs now and the player has 3 event wins. The test checks the star count loaded
        /// at login, the two leaderboard requests the screen makes, the names shown, and the back
        /// routes out of the rankings and the tournament.
        /// </summary>
        [Fact]
        public void TournamentScreenShowsTheStandInsRunningEventAndReadsItsLeaderboards()
        {
            // The player has won 3 matches in the event: the lobby is reached with no tier-up shown.
            JsonObject tournament = AddEvent(71, "Spring Cup", -60000, 3600000);
            long me = GameRun.Server.AddGuest("tour-guest", 2);
            // The win count is keyed by event id as event_71_won, which is what TournamentService
            // reports as StarNum 3 right after login.
            GameRun.Server.Read(s => s.Get(me).Data["event_71_won"] = 3);
            try
            {
                Assert.NotNull(GameRun.StartInLobby("tour-guest"));
                Assert.Equal(3, Services.Get<TournamentService>().PlayerTournamenInfo.StarNum);
                Assert.True(Settle());
                EventManager events = Services.Get<EventManager>();
                int served = GameRun.Server.RequestLog.Count;
                events.SendEvent(EGameEvents.UI_Lobby_TournamentClicked, null);
                Assert.Equal(LobbyState.ETask.TOURNAMENT, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
                Assert.True(Settle());

                // EndsWith pins both paths to event 71: one request for the top board and one for
                // the friends board.
                Assert.Contains(GameRun.Server.RequestLog.Skip(served), r => r.Path.EndsWith("leaderboards/top/events/71"));
                Assert.Contains(GameRun.Server.RequestLog.Skip(served), r => r.Path.EndsWith("leaderboards/friends/event/71"));
                TournamentView view = MainUiManager.Instance.GetUi<TournamentView>("converted/TournamentUi.prefab");
                Assert.Equal("Spring Cup", ViewText(view, "m_seasonNameText"));
                Assert.Equal(GameRun.Server.Read(s => s.FindByDevice("tour-guest").DisplayName), ViewText(view, "m_profileUserName"));
                // m_rankUpUIGamObject is private and is read by reflection; the panel being
                // inactive is the check that no tier-up is shown.
                Assert.False(((GameObject)typeof(TournamentView).GetField("m_rankUpUIGamObject", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view)).activeSelf);

                // Its leaderboard button opens the rankings, whose back returns to it; the HUD's back and its own back
                // return to the lobby.
                events.SendEvent(EGameEvents.UI_Tournament_OnLeaderboardClick, null);
                Assert.Equal(LobbyState.ETask.RANKINGS, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
                Assert.True(Settle());
                // The first HUD back pops the rankings opened from the tournament and the second
                // leaves the tournament; the tournament is then reopened to check its own back
                // button.
                events.SendEvent(EGameEvents.UI_HUD_BackPressed, null);
                Assert.Equal(LobbyState.ETask.TOURNAMENT, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
                Assert.True(Settle());
                events.SendEvent(EGameEvents.UI_HUD_BackPressed, null);
                Assert.Equal(LobbyState.ETask.LobbyUI, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
                events.SendEvent(EGameEvents.UI_Lobby_TournamentClicked, null);
                Assert.True(Settle());
                events.SendEvent(EGameEvents.UI_Tournament_OnBackClick, null);
                Assert.Equal(LobbyState.ETask.LobbyUI, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
            }
            finally
            {
                GameRun.Reset();
                RemoveEvent(tournament);
            }
        }

        /// <summary>
        /// Event 72 starts in an hour and ends in two, so GetCurrentId is 0 and the tournament
        /// click leaves the state at LobbyUI.
        /// </summary>
        [Fact]
        public void TournamentButtonOpensNoScreenWhileTheOnlyEventIsStillToCome()
        {
            JsonObject tournament = AddEvent(72, "Summer Cup", 3600000, 7200000);
            try
            {
                Assert.NotNull(GameRun.StartInLobby("tour-early"));
                Assert.True(Settle());
                EventManager events = Services.Get<EventManager>();
                Assert.Equal(0, Services.Get<TournamentService>().GetCurrentId());
                events.SendEvent(EGameEvents.UI_Lobby_TournamentClicked, null);
                Assert.Equal(LobbyState.ETask.LobbyUI, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
            }
            finally
            {
                GameRun.Reset();
                RemoveEvent(tournament);
            }
        }

        /// <summary>
        /// The earlier best placement is 5 and the gift carries placement 3; the test expects 3 to
        /// become the stored best, and Collect to claim the gift and clear the client's pending
        /// reward.
        /// </summary>
        [Fact]
        public void EndedEventsRewardGiftMakesItsPlacementThePlayersBestTournamentRank()
        {
            // The player finished an earlier event 5th; the event that ended now left a gift for 3rd place.
            long me = GameRun.Server.AddGuest("event-end-guest", 2);
            GameRun.Server.Read(s =>
            {
                s.Get(me).Data["client__tournamentRank"] = 5;
                var parts = new JsonArray { new JsonObject { ["kind"] = "add", ["target"] = "parts_currency", ["data"] = "50" } };
                // GiveGift files an event_end_rewards gift that adds 50 parts_currency, and its
                // last argument carries the placement the popup and rank update read.
                return GameServer.GeneralApi.GiveGift(GameRun.Server, s.Get(me), "event_end_rewards", parts, new JsonObject { ["placement"] = 3 });
            });
            try
            {
                Assert.NotNull(GameRun.StartInLobby("event-end-guest"));
                // The gift reaches the client some steps after login, so it is waited for rather
                // than asserted at once.
                Assert.True(GameRun.StepUntil(() => Services.Get<TournamentService>().PlayerEventFinishReward != null, 300));
                Assert.Equal(50, Services.Get<TournamentService>().PlayerEventFinishReward.rewardData.PartsRewardNum);
                // The client writes the new best back to the server profile, where 3 must replace
                // the seeded 5.
                Assert.True(GameRun.StepUntil(() => GameRun.Server.Read(s => GameServer.StandInJson.Int(s.Get(me).Data["client__tournamentRank"])) == 3, 300));

                // The lobby shows the placement and the parts; Collect claims the gift.
                ELNONEX.UI.EventsFinishRewardPopup popup = null;
                // popup is assigned inside the condition, so the instance found is kept for the
                // checks after the wait.
                Assert.True(GameRun.StepUntil(() => (popup = Object.FindObjectOfType<ELNONEX.UI.EventsFinishRewardPopup>()) != null, 300));
                // Placement 3 is shown as "3RD", and the 50 parts appear in m_goldTxt; both fields
                // are TextMeshPro, hence TmpText.
                Assert.Equal("3RD", TmpText(popup, "m_rankTxt"));
                Assert.Equal("50", TmpText(popup, "m_goldTxt"));
                popup.OnClickCollect();
                // Collect must mark every gift of this player claimed on the server and then clear
                // PlayerEventFinishReward on the client.
                Assert.True(GameRun.StepUntil(() => GameRun.Server.Read(s => s.Get(me).Gifts.All(g => (bool)g["claimed"])), 300));
                Assert.True(GameRun.StepUntil(() => Services.Get<TournamentService>().PlayerEventFinishReward == null, 300));
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void CalendarBooksTodaysCheckInIntoTheStandInsProfile()
        {
            // The key follows the local clock in the form calendar_MM_yyyy, so the seeded calendar
            // is the one for the month in which the test runs.
            string month = "calendar_" + System.DateTime.Now.ToString("MM_yyyy");
            // The entry keyed "1" pays 100 soft_currency, the amount the first check-in is
            // expected to book on the server and on the client.
            GameRun.Server.Read(s => s.AppData[month] = "{\"1\": [{\"kind\": \"add\", \"target\": \"soft_currency\", \"data\": 100}]}");
            try
            {
                Assert.NotNull(GameRun.StartInLobby("calendar-guest"));
                Assert.True(Settle());
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_Lobby_CalendarClicked, null);
                Assert.True(Settle());

                // Exactly one CalendarUI may be active in the hierarchy after the click.
                Assert.Single(Object.FindObjectsOfType<ELNONEX.UI.CalendarUI>(), c => c.gameObject.activeInHierarchy);
                Assert.Equal(1, GameRun.Server.Read(s => (int)s.FindByDevice("calendar-guest").Data["client__lastCheckinCount"]));
                Assert.Equal(System.DateTime.Now.Month, GameRun.Server.Read(s => (int)s.FindByDevice("calendar-guest").Data["client__lastCheckinMonth"]));
                Assert.Equal(100, GameRun.Server.Read(s => (int)s.FindByDevice("calendar-guest").Data["soft_currency"]));
                Assert.Equal(100, Services.Get<PlayerManager>().GetLocalPlayer().Coin);

                // A second visit the same day books and pays nothing.
                MainUiManager.Instance.HideCalendarUI();
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_Lobby_CalendarClicked, null);
                Assert.True(Settle());
                Assert.Equal(1, GameRun.Server.Read(s => (int)s.FindByDevice("calendar-guest").Data["client__lastCheckinCount"]));
                Assert.Equal(100, Services.Get<PlayerManager>().GetLocalPlayer().Coin);
            }
            finally
            {
                GameRun.Reset();
                GameRun.Server.Read(s => s.AppData.Remove(month));
            }
        }

        [Fact]
        public void AchievementClaimedOnItsScreenIsUnlockedOnTheStandInWithItsReward()
        {
            // One achievement for a won match, paying 5 gold; the guest has won one.
            string achievements = GameRun.Server.Read(s => s.AppData["achievements"]);
            // Server achievement 901 is named ach_2, the same name as the client entry below, and
            // adds 5 hard_currency; the claim of "ach_2" is expected to unlock 901.
            var achievement = new JsonObject { ["id"] = 901, ["name"] = "ach_2", ["changes"] = new JsonArray { new JsonObject { ["kind"] = "add", ["target"] = "hard_currency", ["data"] = "5" } } };
            GameRun.Server.Read(s =>
            {
                // The client definition needs one won match and gives 5 gold; with won set to 1
                // below, CheckAchievementClaimable("ach_2") holds.
                s.AppData["achievements"] = "{\"datas\": [{\"id\": 2, \"g_id\": 1, \"stars\": 1, \"achievementname\": \"ach_2\", \"requirements\": {\"matches_won\": 1}, \"rewards\": {\"gold\": 5}}]}";
                s.Achievements.Add(achievement);
                return s;
            });
            long me = GameRun.Server.AddGuest("achievement-guest", 2);
            GameRun.Server.Read(s => s.Get(me).Data["won"] = 1);
            try
            {
                Assert.NotNull(GameRun.StartInLobby("achievement-guest"));
                Assert.True(Settle());
                EventManager events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_HUD_AchievementPressed, null);
                Assert.Equal(LobbyState.ETask.ACHIEVEMENT, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
                Assert.True(Services.Get<AchievementService>().CheckAchievementClaimable("ach_2"));

                var loading = new System.Collections.Generic.List<bool>();
                // Records each show and hide of the loading panel in order; the claim must produce
                // exactly true, then false.
                new EventListener().ListenForEvent(EGameEvents.TopUIView_ShowLoadingPanel, shown => { loading.Add((bool)shown); return null; });
                events.SendEvent(EGameEvents.UI_ACHIEVEMENTS_ClaimReward, "ach_2");
                Assert.True(Settle());
                Assert.True(GameRun.Server.Read(s => s.Get(me).UnlockedAchievements.ContainsKey(901)));
                Assert.Equal(5, GameRun.Server.Read(s => (int)s.Get(me).Data["hard_currency"]));
                Assert.True(Services.Get<AchievementService>().IsAchievementClaimed("ach_2"));
                // The game shows the reward and its new balance, and drops its loading panel.
                Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<global::RewardUI>().Length > 0, 300));
                Assert.Equal(5, Services.Get<PlayerManager>().GetLocalPlayer().Gold);
                // Its open clip ends in the OK the player taps.
                var ok = (GameObject)typeof(global::RewardUI).GetField("m_okButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Object.FindObjectsOfType<global::RewardUI>().Single());
                Assert.True(GameRun.StepUntil(() => ok.activeSelf, 120));
                Assert.Equal(new[] { true, false }, loading);
            }
            finally
            {
                GameRun.Reset();
                // Puts the saved achievements string back and takes the added achievement out of
                // s.Achievements; the bool from Remove is the lambda's result.
                GameRun.Server.Read(s =>
                {
                    s.AppData["achievements"] = achievements;
                    return s.Achievements.Remove(achievement);
                });
            }
        }

        [Fact]
        public void GachaGiftWithTwoCarsIsClaimedOnEnteringTheLobbyAndCountsOneWonCar()
        {
            long me = GameRun.Server.AddGuest("gacha-gift-guest", 2);
            // One gacha gift holds two inventory_own entries for car_1 with data "1", yet it must
            // count as a single won car.
            var cars = new JsonArray
            {
                new JsonObject { ["kind"] = "inventory_own", ["target"] = "car_1", ["data"] = "1" },
                new JsonObject { ["kind"] = "inventory_own", ["target"] = "car_1", ["data"] = "1" },
            };
            JsonObject gift = GameRun.Server.Read(s => GameServer.GeneralApi.GiveGift(GameRun.Server, s.Get(me), "gacha", cars));
            try
            {
                Assert.NotNull(GameRun.StartInLobby("gacha-gift-guest"));
                // No tap is sent, so the gift must be claimed during lobby entry; gift is the
                // object the server stores, read inside Read.
                Assert.True(GameRun.StepUntil(() => GameRun.Server.Read(s => (bool)gift["claimed"]), 300));
                Assert.True(Settle());
                // The amounts under Inventory[1] are summed, so the check holds however the units
                // are split across entries.
                Assert.Equal(3, GameRun.Server.Read(s => s.Get(me).Inventory[1].Sum(u => (int)u["amount"])));
                // A gift that hands over cars counts one won car, however many it holds; the count is kept in the profile.
                Assert.Equal(1, Services.Get<PlayerManager>().GetLocalPlayer().WonCarCount);
                // The count is checked both on the local player and in the server profile's
                // client__wonCarCount.
                Assert.Equal(1, GameRun.Server.Read(s => (int)s.Get(me).Data["client__wonCarCount"]));
            }
            finally
            {
                GameRun.Reset();
            }
        }

        /// <summary>
        /// Reads the private TextMeshProUGUI field of that name from the view's runtime type and
        /// returns its text; an absent field or one of another type throws.
        /// </summary>
        static string TmpText(object view, string field)
        {
            return ((TMPro.TextMeshProUGUI)view.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view)).text;
        }

        /// <summary>
        /// Like TmpText but for UnityEngine.UI.Text fields, which the rankings and tournament views
        /// use.
        /// </summary>
        static string ViewText(object view, string field)
        {
            return ((UnityEngine.UI.Text)view.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view)).text;
        }

        /// <summary>Steps until the game has no request in flight, as a player waits for a screen to fill.</summary>
        static bool Settle()
        {
            // Polls IsProcessingRequests for up to 300 steps; the tests assert the result, so a
            // request still running after that fails them.
            return GameRun.StepUntil(() => !Services.Get<ELNONEX.HTTPRequests.HttpRequestManager>().IsProcessingRequests(), 300);
        }
    }
}
