// Replays and highlights: a goal in a match entered from the lobby is recorded and its replay played back.
using System.Collections;
using System.Reflection;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Replay;
using ELNONEX.StateManagement;
using ELNONEX.Utils;
using UnityEngine;
using Xunit;
using static ELNONEX.RB.Enums;

namespace Game.Tests
{
    public class ReplayJobsTests
    {
        static FieldInfo Field(System.Type type, string name)
        {
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
        }

        [Fact]
        public void GoalInACareerMatchIsRecordedAndItsReplayPlaysTheRecordedFramesBack()
        {
            try
            {
                IGameFlowManager flow = OfflineModesTests.StartCareerMatch("replay-jobs-1");
                var world = (BulletPhysWorldState)GameRun.ClientState;
                var events = Services.Get<EventManager>();

                // The replay screen and the manager the replay task drives.
                var screen = (ReplayScreen)Field(typeof(ReplayUITask), "m_screen").GetValue(world.TaskManager.GetTask<ReplayUITask>());
                var replay = (ReplayManager)Field(typeof(ReplayTask), "m_replayManager").GetValue(world.TaskManager.GetTask<ReplayTask>());
                FieldInfo recording = Field(typeof(ReplayManager), "m_record");
                FieldInfo replaying = Field(typeof(ReplayManager), "m_replay");
                var frames = (ICollection)Field(typeof(ReplayManager), "replayData").GetValue(replay);
                // The four cars and the ball are registered for the replay, and from the kick-off they are recorded; the
                // replay screen's touch button is up, the screen itself hidden.
                Assert.Equal(5, ((ICollection)Field(typeof(ReplayManager), "m_transformIdMap").GetValue(replay)).Count);
                Assert.True((bool)recording.GetValue(replay));
                Assert.True(screen.Root.FindChild("TouchBtn").activeSelf);
                Assert.False(screen.Visible);

                // The ball goes into the net of the goal at +z: a goal for red.
                var data = Services.Get<MainGameDataManager>();
                data.Ball.SetPosition(new Vector3(0, 1, 22.5f));
                Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() == GameStep.Scored, 60));
                Assert.Equal(1, data.GetTeamScore(ri.MainGame.TeamType.Red));

                // Three seconds later the replay runs: recording stops, its last five seconds are kept as the goal's
                // replay and shown on the replay screen; as its frames play, the cars and the ball are moved where they
                // were recorded (the ball in the goal, though the replay's start put it back on its kick-off spot).
                Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() == GameStep.Replay, 600));
                Assert.False((bool)recording.GetValue(replay));
                Assert.True((bool)replaying.GetValue(replay));
                Assert.Equal(1, replay.m_LoopReplayList.GetLoopCount());
                Assert.True(screen.Visible);
                int recorded = frames.Count;
                Assert.InRange(recorded * Time.unscaledDeltaTime, 4.9f, 5.1f);
                GameRun.StepUntil(() => false, 10);
                Assert.True(data.Ball.transform.position.z > 15f);
                Assert.InRange(frames.Count, 1, recorded - 5);

                // A touch ends the replay: its screen closes, and the next kick-off records anew.
                events.SendEvent(EGameEvents.MainGame_ReplayTouchScreen);
                GameRun.StepUntil(() => false, 2);
                Assert.False(screen.Visible);
                Assert.False((bool)replaying.GetValue(replay));
                Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() == GameStep.Playing, 600));
                Assert.True((bool)recording.GetValue(replay));
            }
            finally
            {
                GameRun.Reset();
            }
        }
    }
}
