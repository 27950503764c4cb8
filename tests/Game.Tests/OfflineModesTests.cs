// Offline modes: a training drill entered from the lobby as the training screen's card starts it, played from its
// kick-off through its rounds to its result.
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.StateManagement;
using ELNONEX.Utils;
using UnityEngine;
using Xunit;
using static ELNONEX.RB.Enums;

namespace Game.Tests
{
    public class OfflineModesTests
    {
        [Fact]
        public void JumpDrillFromTheLobbyKicksOffPlaysItsFiveRoundsAndRecordsItsTime()
        {
            try
            {
                Assert.NotNull(GameRun.StartInLobby("offline-modes-1"));
                var events = Services.Get<EventManager>();
                events.SendEvent(EGameEvents.UI_HUD_TrainingPressed, null);
                GameRun.StepUntil(() => false, 30);
                events.SendEvent(EGameEvents.UI_Training_HitBallWithJump, null);

                // The training task loads the practice arena and the car, then the match starts with the drill's flow.
                Assert.True(GameRun.StepUntil(() => GameRun.ClientState is BulletPhysWorldState, 1500));
                var world = (BulletPhysWorldState)GameRun.ClientState;
                IGameFlowManager flow = null;
                Assert.True(GameRun.StepUntil(() => (flow = world.GetFlowManager()) != null && flow.GetCurrentStep() == GameStep.CountDownToStart, 600));
                Assert.IsType<HitBallGameFlowManager>(flow);

                // Each round: the countdown ends in kick-off, the car's contact with the ball ends the round.
                var data = Services.Get<MainGameDataManager>();
                for (int round = 0; round < 5; ++round)
                {
                    Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() == GameStep.Playing, 600));
                    GameRun.StepUntil(() => false, 5);
                    // As the car's collision callback reports touching the ball.
                    events.SendEvent(EGameEvents.MainGame_OnHitBall, data.MyBulletCar);
                    Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() != GameStep.Playing, 600));
                }

                // After the fifth round the drill is over: its time (the seconds played) is the player's best, and the
                // medals it earned show on the reward screen.
                Assert.True(GameRun.StepUntil(() => flow.GetCurrentStep() == GameStep.GameOver, 600));
                int best = Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.client__bestHitBallTimeWithJump;
                Assert.InRange(best, 5, 7);
                Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<global::RewardUI>().Length > 0, 300));
            }
            finally
            {
                GameRun.Reset();
            }
        }
    }
}
