// After the match: a career match won, its winner screen's Continue leads to the result screen, whose buttons (their
// events, as the prefab's button actions send them) take the player back to the lobby or to the match's highlights.
using System.Linq;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.StateManagement;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ELNONEX.RB.Enums;

namespace Game.Tests
{
    public class ResultJobsTests
    {
        [Fact]
        public void CareerMatchWonShowsItsResultScreenWhoseContinueLeavesTheMatchForTheLobby()
        {
            try
            {
                int served = GameRun.Server.RequestLog.Count;
                WinCareerMatchToItsResultScreen("result-jobs-continue");
                // The win earns the career's experience on the account and, once the client's posts and the profile read
                // after it are done, counts one career win there; the screen shows the result and a row for each of the
                // four cars.
                Assert.True(GameRun.StepUntil(() => GameRun.Server.RequestLog.Skip(served).Any(r => r.Method == "POST" && r.Path == "/v1/ftue/career"), 300));
                Assert.True(GameRun.StepUntil(() => GameRun.Server.Read(s => GameServer.StandInJson.Int(s.FindByDevice("result-jobs-continue").Data["xp"])) == 50
                    && !Services.Get<ELNONEX.HTTPRequests.HttpRequestManager>().IsProcessingRequests(), 300));
                Assert.Equal(1, GameRun.Server.Read(s => GameServer.StandInJson.Int(s.FindByDevice("result-jobs-continue").Data["client__careerWins"])));
                var view = Object.FindObjectOfType<QuickPlayStreakView>();
                Assert.Equal(LocalizationManager.Localize(816), view.transform.Find("m_titleText").GetComponent<Text>().text);
                Assert.Equal("1", view.transform.Find("m_blueScoreText").GetComponent<Text>().text);
                Assert.Equal("0", view.transform.Find("m_redScoreText").GetComponent<Text>().text);
                Assert.Equal(2, view.GetBlueStatsRoot().childCount);
                Assert.Equal(2, view.GetRedStatsRoot().childCount);

                // Continue: the player is marked out of the match and goes back to the lobby.
                served = GameRun.Server.RequestLog.Count;
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_QuickPlayStreak_ContinueButtonClicked, null);
                Assert.True(GameRun.StepUntil(() => GameRun.ClientState is LobbyState, 900));
                Assert.True(GameRun.StepUntil(() => GameRun.Server.RequestLog.Skip(served).Any(r => r.Path == "/v1/players/in_match" && r.Body.Contains("\"inMatch\":false")), 300));
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void RecordModeButtonOnTheResultScreenAsksTheShareStatusAndOpensTheHighlightsOfTheMatchsGoal()
        {
            try
            {
                // The share status the replay manager asks for at the kick-off opened nothing then: the match was played.
                BulletPhysWorldState world = WinCareerMatchToItsResultScreen("result-jobs-record");
                int served = GameRun.Server.RequestLog.Count;
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_QuickPlayStreak_RecordModeButtonClicked, null);
                Assert.True(GameRun.StepUntil(() => world.TaskManager.CurrentState == TaskState(world, "TASK_RECORD_HIGHLIGHT"), 300));
                Assert.Contains(GameRun.Server.RequestLog.Skip(served), r => r.Method == "GET" && r.Path == "/v1/players/replays");
                var highlights = Object.FindObjectOfType<ELNONEX.UI.Views.RecordHighlightUiView>();
                var goals = (System.Collections.Generic.List<RecordHighlightItemView>)typeof(ELNONEX.UI.Views.RecordHighlightUiView).GetField("m_goalPreviews", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(highlights);
                // The highlights list the match's goal: its scorer and the score it made.
                Assert.Equal("BY " + Services.Get<PlayerManager>().GetLocalPlayer().Name, goals[0].TextHitCar.text);
                Assert.Equal(new[] { "1", "0" }, new[] { goals[0].TextScoreBlue.text, goals[0].TextScoreRed.text });

                // The highlights' back button returns to the result screen.
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_RecordMode_RecordModeBackButtonClicked, null);
                Assert.Equal(TaskState(world, "TASK_VICTORY_RESULT"), world.TaskManager.CurrentState);
            }
            finally
            {
                GameRun.Reset();
            }
        }

        /// <summary>
        /// Plays the career's first match, the player's team scoring once (the player taps through the goals' replays),
        /// until its clock ends it, then taps the winner screen's Continue and steps until the result screen shows.
        /// </summary>
        static BulletPhysWorldState WinCareerMatchToItsResultScreen(string deviceId)
        {
            IGameFlowManager flow = OfflineModesTests.StartCareerMatch(deviceId);
            var world = (BulletPhysWorldState)GameRun.ClientState;
            var events = Services.Get<EventManager>();
            var data = Services.Get<MainGameDataManager>();
            // The ball into the goal at -z: a goal for Blue, the player's team; after its replay the ball is held on the
            // centre spot, so the AI scores no goal before the clock ends the match.
            data.Ball.SetPosition(new Vector3(0f, 1f, -22.5f));
            Assert.True(GameRun.StepUntil(() =>
            {
                if (flow.GetCurrentStep() == GameStep.Replay)
                    events.SendEvent(EGameEvents.MainGame_ReplayTouchScreen);
                if (flow.GetCurrentStep() == GameStep.Playing && data.GetTeamScore(ri.MainGame.TeamType.Blue) == 1)
                    data.Ball.SetPosition(new Vector3(0f, 1f, 0f));
                return flow.GetCurrentStep() == GameStep.GameOver;
            }, 3600));
            Assert.Equal(new[] { 1, 0 }, new[] { data.GetTeamScore(ri.MainGame.TeamType.Blue), data.GetTeamScore(ri.MainGame.TeamType.Red) });

            UIEventListener continueButton = null;
            Assert.True(GameRun.StepUntil(() => (continueButton = System.Array.Find(Object.FindObjectsOfType<UIEventListener>(), b => b.name == "ContinueButton" && b.onClick != null && b.gameObject.activeInHierarchy)) != null, 600));
            continueButton.OnPointerClick(null);
            Assert.True(GameRun.StepUntil(() => world.TaskManager.CurrentState == TaskState(world, "TASK_VICTORY_RESULT") && Object.FindObjectOfType<QuickPlayStreakView>() != null, 300));
            return world;
        }

        internal static long TaskState(BulletPhysWorldState world, string name)
        {
            return (long)typeof(BulletPhysWorldState).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(world);
        }

        [Fact]
        public void MatchEndingInATieAnnouncesNoWinningTeam()
        {
            try
            {
                // The match's game-over arrives with the score level at 0 - 0: the winner screen shows, naming neither team
                // as the winner and showing neither team's group.
                OfflineModesTests.StartCareerMatch("result-jobs-tie");
                var world = (BulletPhysWorldState)GameRun.ClientState;
                var stats = new ELNONEX.Networking.Messages.GamePlayerStats.Data();
                stats.blueStats = new ELNONEX.Networking.Messages.GamePlayerStats.PlayerData[0];
                stats.redStats = new ELNONEX.Networking.Messages.GamePlayerStats.PlayerData[0];
                Services.Get<EventManager>().SendEvent(EGameEvents.Network_ClientGameOver, stats);
                Assert.True(GameRun.StepUntil(() => world.TaskManager.CurrentState == TaskState(world, "TASK_PRE_GAME_OVER"), 300));
                GameRun.StepUntil(() => false, 30);
                Text subTitle = System.Array.Find(Object.FindObjectsOfType<Text>(), t => t.name == "TextSubTitle");
                Assert.Equal(string.Empty, subTitle.text);
                Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => (t.name == "GroupBlue" || t.name == "GroupRed") && t.gameObject.activeInHierarchy);
            }
            finally
            {
                GameRun.Reset();
            }
        }
    }
}
