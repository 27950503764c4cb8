/*
 * Shows the ball held in the air before the jump rounds and waits for the message button.
 * SetupStep registers the steer stick, activates and resets the ball at (0, 1.5, 0), shows the
 * message and logs analytics. Update keeps the ball at that point each frame. The click handler
 * hides the hand and the message, then sends the FTUE end event.
 */
using UnityEngine;

using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.FTUE
{
    public class JumpStepSetup : BaseFtueStep
    {
        private Ball    m_ball          = null;
        private Vector3 m_ballPosition  = new Vector3(0, 1.5f, 0);

        public JumpStepSetup() : base()
        {
        }

        public override void SetupStep()
        {
            InitController();
            InitBall();
            InitMessage();
            SendAnalytics();
        }

        private void InitController()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.Input_RegisterSteerStick);
        }

        private void InitBall()
        {
            m_ball = Services.Get<MainGameDataManager>().Ball;
            // The ball object is activated and made visible before its position, rotation and both
            // velocities are reset, so it appears motionless at the fixed point.
            m_ball.gameObject.SetActive(true);
            m_ball.VisibleBallAppear(true);
            m_ball.SetPosition(m_ballPosition);
            m_ball.SetRotation(Quaternion.identity);
            m_ball.SetVelocity(Vector3.zero);
            m_ball.SetAngularVelocity(Vector3.zero);
        }

        private void InitMessage()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_UPDATE, LocalizationManager.Localize(ETextContent.FTUE_TEXT_27));
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_SHOW_MESSAGE, true);
        }

        private void SendAnalytics()
        {
            Services.Get<CountlyService>().SendFtue(CountlyService.FTUEType.AIR_BALL);
        }

        public override void Update(float deltaTime)
        {
            if (null != m_ball)
            {
                // Writing the position every frame holds the ball in place against gravity and
                // contacts for as long as this step runs.
                m_ball.SetPosition(m_ballPosition);
            }
        }

        public override void RegisterCompleteTrigger()
        {
            base.RegisterCompleteTrigger();
            m_eventListener.ListenForEvent(EGameEvents.UI_FTUE_MESSAGE_BUTTON_CLICK, OnStepComplete);
        }

        public override EventResult OnStepComplete(System.Object eventData)
        {
            // The hand and message are hidden before the FTUE end event and the base completion.
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_SHOW_HAND, false);
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_SHOW_MESSAGE, false);
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_END);
            return base.OnStepComplete(eventData);
        }
    }
}
