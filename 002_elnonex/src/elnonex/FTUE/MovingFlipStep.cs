/*
 * Runs three rounds in which a rolling ball must be sent into a goal. ResetStep sets up a round:
 * it resets input and round flags, shows the round text, resets the game, places the ball and car,
 * re-registers the steer stick and starts the countdown. Update waits for the remaining time to
 * read 0, then OnRoundTimeFinished starts play, pushes the ball and starts a five-second reset
 * timer. A goal stops that timer, and two seconds later OnGoalFinish starts the next round or
 * completes the step. A round with no goal in five seconds is replayed with the same count.
 */
using UnityEngine;
using BulletSharp;

using static ELNONEX.RB.Enums;
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.FTUE
{
    public class MovingFlipStep : BaseFtueStep
    {
        /// <summary>
        /// Only goals lower this count. Timeouts replay the round without changing it.
        /// </summary>
        private int         m_roundLeft     = 3;
        private Vector3     m_ballPosition  = new Vector3(8, 0.5f, -16);
        private float       m_resetTimer    = 0.0f;
        private bool        m_resetTimerOn  = false;
        private BulletVehicle m_vehicle     = null;
        /// <summary>
        /// Holds the round count that analytics were last sent for. It starts at 0, so the first
        /// round always logs, and a replayed round with the same count does not log again.
        /// </summary>
        private int         m_sentAnalytics = 0;
        /// <summary>
        /// True from each reset until RemainTime reads 0, so play starts once per round.
        /// </summary>
        private bool        m_waitingRoundTime = true;

        public MovingFlipStep() : base()
        {
        }

        public override void SetupStep()
        {
            InitUI();
            ResetStep();
        }

        private void InitUI()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_SHOW_SKIP_BUTTON, false);
        }

        private void ResetStep()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.Input_ResetSteerStick);
            // Flags are cleared before the countdown, so a reset timer left from the previous
            // attempt cannot fire a second reset.
            m_waitingRoundTime = true;
            m_resetTimerOn = false;
            m_resetTimer = 0.0f;
            UpdateRoundLeftRelate();
            // The game reset lets the goals score again after the last goal; the ball and car are placed after it.
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_GameReset);
            InitBall();
            InitCar();
            InitController();
            Services.Get<EventManager>().SendEvent(EGameEvents.Internal_GameFlow, GameStep.CountDownToStart);
        }

        private void UpdateRoundLeftRelate()
        {
            if (3 == m_roundLeft)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_UPDATE, LocalizationManager.Localize(ETextContent.FTUE_TEXT_35));
                // Example: after a timeout in round 3, m_sentAnalytics is already 3, so the text
                // is shown again but MOVE_BALL_1 is not resent.
                if (m_sentAnalytics != m_roundLeft)
                {
                    Services.Get<CountlyService>().SendFtue(CountlyService.FTUEType.MOVE_BALL_1);
                }
            }
            else if (2 == m_roundLeft)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_UPDATE, LocalizationManager.Localize(ETextContent.FTUE_TEXT_29));
                if (m_sentAnalytics != m_roundLeft)
                {
                    Services.Get<CountlyService>().SendFtue(CountlyService.FTUEType.MOVE_BALL_2);
                }
            }
            else if (1 == m_roundLeft)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_UPDATE, LocalizationManager.Localize(ETextContent.FTUE_TEXT_30));
                if (m_sentAnalytics != m_roundLeft)
                {
                    Services.Get<CountlyService>().SendFtue(CountlyService.FTUEType.MOVE_BALL_3);
                }
            }
            m_sentAnalytics = m_roundLeft;
        }

        private void InitBall()
        {
            Ball ball = Services.Get<MainGameDataManager>().Ball;
            ball.gameObject.SetActive(true);
            ball.VisibleBallAppear(true);
            ball.SetPosition(m_ballPosition);
            ball.SetRotation(Quaternion.identity);
            ball.SetVelocity(Vector3.zero);
            ball.SetAngularVelocity(Vector3.zero);
            // Forcing the active state and waking the body keeps the Bullet body from staying
            // asleep after being placed with zero velocity.
            ball.GetRigidBody().GetCollisionObject().ForceActivationState(ActivationState.ActiveTag);
            ball.GetRigidBody().GetCollisionObject().Activate();
        }

        private void InitCar()
        {
            // The car is fetched once and reused by later resets and by OnRoundTimeFinished.
            if (null == m_vehicle)
            {
                m_vehicle = Services.Get<MainGameDataManager>().MyBulletCar;
            }
            m_vehicle.SetPosition(new Vector3(0, 0.05f, -15));
            m_vehicle.SetRotation(Quaternion.Euler(0, 180.0f, 0));
            m_vehicle.SetVelocity(Vector3.zero);
            m_vehicle.SetAngularVelocity(Vector3.zero);
            m_vehicle.UpdatePhysics();
            m_vehicle.GetRigidBody().GetCollisionObject().ForceActivationState(ActivationState.ActiveTag);
            m_vehicle.GetRigidBody().GetCollisionObject().Activate();
        }

        private void InitController()
        {
            // This runs on every reset, so the stick is unregistered before each new registration.
            Services.Get<EventManager>().SendEvent(EGameEvents.Input_UnRegisterSteerStick);
            Services.Get<EventManager>().SendEvent(EGameEvents.Input_RegisterSteerStick);
        }

        public override void Update(float deltaTime)
        {
            if (m_waitingRoundTime)
            {
                // Play begins on the first frame RemainTime reads 0. The flag is cleared so this
                // happens once per round.
                if (Services.Get<MainGameDataManager>().RemainTime == 0)
                {
                    m_waitingRoundTime = false;
                    OnRoundTimeFinished();
                }
            }

            if (m_resetTimerOn)
            {
                m_resetTimer += deltaTime;
                // Example: with no goal, the round resets 5 seconds after play began and
                // m_roundLeft stays as it is.
                if (m_resetTimer >= 5.0f)
                {
                    ResetStep();
                }
            }
        }

        private void OnRoundTimeFinished()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_BoostButton_Active, true);
            Services.Get<EventManager>().SendEvent(EGameEvents.Internal_GameFlow, GameStep.Playing);
            // The ball starts at x 8 and is pushed along negative x at 5 units per second. Without
            // friction or contact it would cross x 0, the car's line, after 1.6 seconds.
            Services.Get<MainGameDataManager>().Ball.SetVelocity(new Vector3(-5, 0, 0));
            Services.Get<MainGameDataManager>().Ball.GetRigidBody().GetCollisionObject().ForceActivationState(ActivationState.ActiveTag);
            Services.Get<MainGameDataManager>().Ball.GetRigidBody().GetCollisionObject().Activate();
            // The car is placed again at its reset pose, so play starts from the same spot as
            // after ResetStep.
            m_vehicle.SetPosition(new Vector3(0, 0.05f, -15));
            m_vehicle.SetRotation(Quaternion.Euler(0, 180.0f, 0));
            m_vehicle.GetRigidBody().GetCollisionObject().ForceActivationState(ActivationState.ActiveTag);
            m_vehicle.GetRigidBody().GetCollisionObject().Activate();
            m_resetTimerOn = true;
            m_resetTimer = 0.0f;
        }

        public override void RegisterCompleteTrigger()
        {
            base.RegisterCompleteTrigger();
            m_eventListener.ListenForEvent(EGameEvents.MainGame_Goal, OnGoal);
        }

        private EventResult OnGoal(System.Object eventData)
        {
            // Stopping the reset timer keeps a goal near the five-second mark from also triggering
            // a reset during the two-second wait.
            m_resetTimerOn = false;
            Services.Get<TimerManager>().Schedule(2.0f, OnGoalFinish, null);
            return null;
        }

        private void OnGoalFinish(Timer timer)
        {
            // Example: goals in rounds 3, 2 and 1 take the count to 0 on the third goal, which
            // completes the step.
            m_roundLeft--;
            if (0 == m_roundLeft)
            {
                OnStepComplete(null);
            }
            else
            {
                ResetStep();
            }
        }

        public override EventResult OnStepComplete(System.Object eventData)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_SHOW_HAND, false);
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_END);
            return base.OnStepComplete(eventData);
        }
    }
}
