/*
 * Runs three rounds in which the player hits a ball held in the air, and moves the ball above a
 * different boost node after each hit. SetupStep enables steering, the drift cancel, the
 * speedometer, special item, position and boost controls, shows round 3's text and analytics,
 * shows the attack hint and pins the ball. Update writes m_ballPosition to the ball every frame
 * and runs an idle hint timer. OnStepComplete handles each hit: it counts rounds down and
 * relocates the ball. On the last hit it hides the ball, turns the controls off and ends the step
 * three seconds later.
 */
using UnityEngine;
using BulletSharp;

using ri.MainGame;
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.FTUE
{
    public class JumpStep : BaseFtueStep
    {
        private const float NO_INTERACT_TIME    = 5.0f;

        /// <summary>
        /// Counts down from 3 to 0. The message and analytics event are picked by this value, and 0
        /// finishes the step.
        /// </summary>
        private int         m_roundLeft         = 3;
        /// <summary>
        /// -1 matches no child index, so the first random pick is always accepted.
        /// </summary>
        private int         m_previousNode      = -1;
        private bool        m_introductionShowUp= false;
        private float       m_timer             = 0.0f;
        private bool        m_interacting       = false;
        /// <summary>
        /// Debounce flag shared by OnStepComplete, SetBallRandomPosition and OnTimerFinished. It is
        /// set on each accepted hit and cleared 0.2 seconds after the ball is moved.
        /// </summary>
        private bool        m_hitBall           = false;
        private Ball        m_ball              = null;
        private GameObject  m_ballShadow        = null;
        private bool        m_stepFinished      = false;
        private Transform   m_boostNodeParent   = null;

        /// <summary>
        /// The ball's target position. Update copies it to the ball each frame, so changing this
        /// value is how the ball gets moved.
        /// </summary>
        private Vector3     m_ballPosition = new Vector3(0, 1.5f, 0);

        public JumpStep() : base()
        {
        }

        public override void SetupStep()
        {
            InitController();
            UpdateRoundLeftRelate();
            InitIntroduction();
            InitBall();
        }

        private void InitController()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.Input_RegisterSteerStick);
            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_CancelDrift, true);
            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_SpeedometerAppear, true);
            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_SpecialItemButtonAppear, true);
            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_ShowPosition, true);
            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_BoostButton_Active, true);
        }

        /// <summary>
        /// Values other than 3, 2 or 1 leave the message and analytics unchanged.
        /// </summary>
        private void UpdateRoundLeftRelate()
        {
            if (3 == m_roundLeft)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_UPDATE, LocalizationManager.Localize(ETextContent.FTUE_TEXT_28));
                Services.Get<CountlyService>().SendFtue(CountlyService.FTUEType.JUMP_HIT_BALL_1);
            }
            else if (2 == m_roundLeft)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_UPDATE, LocalizationManager.Localize(ETextContent.FTUE_TEXT_29));
                Services.Get<CountlyService>().SendFtue(CountlyService.FTUEType.JUMP_HIT_BALL_2);
            }
            else if (1 == m_roundLeft)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_UPDATE, LocalizationManager.Localize(ETextContent.FTUE_TEXT_30));
                Services.Get<CountlyService>().SendFtue(CountlyService.FTUEType.JUMP_HIT_BALL_3);
            }
        }

        private void InitIntroduction()
        {
            SetIntroduction(true);
        }

        private void SetIntroduction(bool show)
        {
            m_introductionShowUp = show;
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_SHOW_ATTACK_INFO, m_introductionShowUp);
        }

        private void InitBall()
        {
            m_ball = Services.Get<MainGameDataManager>().Ball;
            m_ball.SetPosition(m_ballPosition);
        }

        private void SetBallRandomPosition()
        {
            // The boost node parent is fetched from the arena's ArenaController once and then
            // cached.
            if (null == m_boostNodeParent)
            {
                m_boostNodeParent = Services.Get<MainGameDataManager>().Arena.GetComponent<ArenaController>().GetBoostNodes().transform;
            }

            if (null != m_boostNodeParent)
            {
                // Random.Range with ints excludes the upper bound, so it yields 0 to childCount -
                // 1. The loop redraws until the index differs from the last node used. Example:
                // with 12 children and a previous node of 4, a draw of 4 is redrawn.
                int nodeID = Random.Range(0, m_boostNodeParent.childCount);
                while (nodeID == m_previousNode)
                {
                    nodeID = Random.Range(0, m_boostNodeParent.childCount);
                }
                m_previousNode = nodeID;
                Transform randomNode = m_boostNodeParent.GetChild(m_previousNode);

                if (null != randomNode)
                {
                    m_ballPosition = randomNode.transform.position;
                    // Height is fixed at 1.5 whatever the node's height, matching the starting
                    // position.
                    m_ballPosition.y = 1.5f;
                    // Spin and velocity are cleared along with the move, so the ball carries no
                    // motion from the hit into its new spot.
                    m_ball.SetAngularVelocity(Vector3.zero);
                    m_ball.SetRotation(Quaternion.identity);
                    m_ball.SetVelocity(Vector3.zero);
                    m_ball.SetPosition(m_ballPosition);

                    m_hitBall = true;
                    //让球经过一小段时间落下，再允许接下来的碰触，防止球弹飞走
                    Services.Get<TimerManager>().Schedule(0.2f, OnTimerFinished, null);
                }
            }
        }

        private void OnTimerFinished(Timer timer)
        {
            //允许玩家碰触下一颗球
            m_hitBall = false;
        }

        public override void Update(float deltaTime)
        {
            if (m_stepFinished)
            {
                return;
            }

            if (null != m_ball)
            {
                // Rewriting the position each frame holds the ball at m_ballPosition. Once the
                // step is finished, the early return above stops this.
                m_ball.SetPosition(m_ballPosition);
            }

            if (m_introductionShowUp)
            {
                return;
            }

            if (m_interacting)
            {
                return;
            }

            // The idle timer counts only while the hint is hidden and no control reports a press.
            // After five seconds the attack hint returns.
            m_timer += deltaTime;
            if (m_timer >= NO_INTERACT_TIME)
            {
                SetIntroduction(true);
            }
        }

        public override void RegisterCompleteTrigger()
        {
            base.RegisterCompleteTrigger();
            m_eventListener.ListenForEvent(EGameEvents.MainGame_OnBallBeHitted, OnStepComplete);
            // Forward, boost and jump all feed one flag, so the flag holds whatever the latest of
            // those three events reported.
            m_eventListener.ListenForEvent(EGameEvents.VirtualJoystick_Forward, OnUpdateInterating);
            m_eventListener.ListenForEvent(EGameEvents.VirtualJoystick_Boost, OnUpdateInterating);
            m_eventListener.ListenForEvent(EGameEvents.VirtualJoystick_Jump, OnUpdateInterating);
        }

        public override EventResult OnStepComplete(System.Object eventData)
        {
            if (m_hitBall)
            {
                //防止碰撞飞来的球造成多次event触发
                return null;
            }
            m_hitBall = true;

            Transform nextExp = Services.Get<MainGameDataManager>().GetFTUENextExplosion();
            nextExp.position = Services.Get<MainGameDataManager>().Ball.transform.position;

            // Example: the first accepted hit takes 3 to 2, updates the text and moves the ball.
            // The third takes 1 to 0 and finishes the step.
            m_roundLeft--;
            if (0 == m_roundLeft)
            {
                // This is set first so Update stops pinning the ball before the ball is
                // deactivated.
                m_stepFinished = true;
                m_ball.gameObject.SetActive(false);
                Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ShowGameModeModel, false);
                Services.Get<MainGameDataManager>().MyBulletCar.ExplosionEffect(m_ball.transform.position);
                Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_CancelDrift, false);
                Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_SpeedometerAppear, false);
                Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_SpecialItemButtonAppear, false);
                Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_ShowPosition, false);
                Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_BoostButton_Active, false);
                // The hand is hidden and the FTUE end event sent only when this three-second timer
                // fires.
                Services.Get<TimerManager>().Schedule(3.0f, OnNextStepTimerFinish, null);
            }
            else
            {
                UpdateRoundLeftRelate();
                SetBallRandomPosition();
            }
            // The base completion runs on every accepted hit, not only the final one.
            return base.OnStepComplete(eventData);
        }

        private void OnNextStepTimerFinish(Timer timer)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_SHOW_HAND, false);
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_END);
        }

        private EventResult OnUpdateInterating(System.Object eventData)
        {
            m_interacting = (bool)eventData;

            if (m_interacting)
            {
                m_timer = 0.0f;
                SetIntroduction(false);
            }
            return null;
        }
    }
}
