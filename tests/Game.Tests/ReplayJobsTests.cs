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
                var camera = (ReplayCamera)Field(typeof(ELNONEX.Tasks.BulletGameCameraTask), "m_replayCamera").GetValue(world.TaskManager.GetTask<ELNONEX.Tasks.BulletGameCameraTask>());
                FieldInfo lastHit = Field(typeof(ReplayCamera), "m_lastHitCar");
                FieldInfo recording = Field(typeof(ReplayManager), "m_record");
                FieldInfo replaying = Field(typeof(ReplayManager), "m_replay");
                var frames = (ICollection)Field(typeof(ReplayManager), "replayData").GetValue(replay);
                // The four cars and the ball are registered for the replay, and from the kick-off they are recorded; the
                // replay screen's touch button is up, the screen itself hidden.
                Assert.Equal(5, ((ICollection)Field(typeof(ReplayManager), "m_transformIdMap").GetValue(replay)).Count);
                Assert.True((bool)recording.GetValue(replay));
                Assert.True(screen.Root.FindChild("TouchBtn").activeSelf);
                Assert.False(screen.Visible);

                // An AI car drives into the ball: the ball's hit reaches the replay camera, which keeps that car as the
                // last hitter to follow in the replay.
                var data = Services.Get<MainGameDataManager>();
                Assert.True(GameRun.StepUntil(() => lastHit.GetValue(camera) != null, 120));
                Assert.False(((LastHitData)lastHit.GetValue(camera)).LastHitCar.GetComponent<BulletVehicle>().isMyCar);

                // The ball goes into the net of the goal at +z: a goal for red.
                data.Ball.SetPosition(new Vector3(0, 1, 22.5f));
                Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() == GameStep.Scored, 60));
                Assert.Equal(1, data.GetTeamScore(ri.MainGame.TeamType.Red));

                // Three seconds later the replay runs: recording stops, its last eight seconds (here from the kick-off),
                // the goal among them, are kept as the goal's replay and shown on the replay screen; as its frames play,
                // the cars and the ball are moved where they were recorded (the ball into the goal, though the replay's
                // start put it back on its kick-off spot).
                Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() == GameStep.Replay, 600));
                Assert.False((bool)recording.GetValue(replay));
                Assert.True((bool)replaying.GetValue(replay));
                Assert.Equal(1, replay.m_LoopReplayList.GetLoopCount());
                Assert.True(screen.Visible);
                int recorded = frames.Count;
                Assert.InRange(recorded * Time.unscaledDeltaTime, 6.1f, 8.1f);
                // The replay camera runs over the same recorded span.
                Assert.Equal(Field(typeof(ReplayManager), "m_endTime").GetValue(replay), Field(typeof(ReplayCamera), "m_endTime").GetValue(camera));
                Assert.True(data.Ball.transform.position.z < 15f);
                Assert.True(GameRun.StepUntil(() => data.Ball.transform.position.z > 15f, 600));
                Assert.InRange(frames.Count, 1, recorded - 5);

                // A touch ends the replay: its screen closes, and the next kick-off puts the ball back on its spot, records
                // anew and counts the next goal (here blue's, in the net at -z).
                events.SendEvent(EGameEvents.MainGame_ReplayTouchScreen);
                GameRun.StepUntil(() => false, 2);
                Assert.False(screen.Visible);
                Assert.False((bool)replaying.GetValue(replay));
                Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() == GameStep.Playing, 600));
                Assert.True((bool)recording.GetValue(replay));
                Assert.InRange(data.Ball.transform.position.z, -1f, 1f);
                data.Ball.SetPosition(new Vector3(0, 1, -22.5f));
                Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() == GameStep.Scored, 60));
                Assert.Equal(1, data.GetTeamScore(ri.MainGame.TeamType.Blue));
            }
            finally
            {
                GameRun.Reset();
            }
        }
    }
}
