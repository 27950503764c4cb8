// The lobby's progress jobs (rankings), reached from the lobby the way a player reaches them, against the game-server
// stand-in.
using System.Linq;
using System.Reflection;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.StateManagement;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ProgressJobsTests
    {
        [Fact]
        public void RankingsWinsTabShowsThePlayersTheStandInRanks()
        {
            // A rival with more weekly points than the player: the top-winners board puts the rival first.
            long rival = GameRun.Server.AddGuest("rank-rival", 2);
            long me = GameRun.Server.AddGuest("rank-guest", 2);
            GameRun.Server.Read(s =>
            {
                s.Get(rival).Data["weekly_score"] = 900000;
                s.Get(rival).Data["won"] = 41;
                s.Get(me).Data["weekly_score"] = 800000;
                s.Get(me).Data["won"] = 7;
                return s;
            });
            try
            {
                Assert.NotNull(GameRun.StartInLobby("rank-guest"));
                Assert.True(Settle());
                // The art is not in the tree: the screen's prefab holds its three top tabs under the tab screen.
                RankingsView view = MainUiManager.Instance.GetView<RankingsView>(ELNONEX.UI.Tasks.RankingsUITask.UI_PREFAB_PATH);
                TabScreen tabs = (TabScreen)typeof(RankingsView).GetField("m_tabScreenTemplate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
                for (int i = 0; i < 3; ++i)
                {
                    tabs.transform.Find("Tab" + i).gameObject.AddComponent<BaseTab>();
                }
                typeof(TabScreen).GetMethod("ResetToggles", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tabs, null);

                EventManager events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.Lobby_LeaderboardsClicked, null);
                Assert.Equal(LobbyState.ETask.RANKINGS, events.SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
                Assert.True(Settle());

                // The player opens the wins tab: the board is asked of the stand-in and its rows are shown.
                int served = GameRun.Server.RequestLog.Count;
                events.SendEvent(EGameEvents.UI_RANKINGS_WINS_TAB_CLICK, null);
                Assert.True(Settle());
                Assert.Contains(GameRun.Server.RequestLog.Skip(served), r => r.Path.Contains("leaderboards/top-winners"));
                RankerPlayerView first = view.GetRankerPlayerById(rival), second = view.GetRankerPlayerById(me);
                Assert.NotNull(first);
                Assert.NotNull(second);
                Assert.True(view.GetRankingPlayerIndex(rival) < view.GetRankingPlayerIndex(me));
                Assert.Equal("41", first.GetUserValue());
                Assert.Equal(GameRun.Server.Read(s => s.Get(rival).DisplayName), first.GetUserName());
            }
            finally
            {
                GameRun.Reset();
                GameRun.Server.Read(s =>
                {
                    foreach (long userId in new[] { rival, me })
                    {
                        s.Get(userId).Data["weekly_score"] = 0;
                        s.Get(userId).Data["won"] = 0;
                    }
                    return s;
                });
            }
        }

        /// <summary>Steps until the game has no request in flight, as a player waits for a screen to fill.</summary>
        static bool Settle()
        {
            return GameRun.StepUntil(() => !Services.Get<ELNONEX.HTTPRequests.HttpRequestManager>().IsProcessingRequests(), 300);
        }
    }
}
