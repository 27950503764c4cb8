/*
 * Teaches steering toward a boost node and ends when a boost node is eaten. SetupStep deactivates
 * the FTUE joystick, registers the steer stick, turns on drift cancel and the speedometer, shows
 * the text, shows the gas and steer hints and logs analytics. Update and OnUpdateInterating share
 * the hint flag and the idle timer. A forward press hides both hints, and five seconds without a
 * press after a release shows them again.
 */
using UnityEngine;

using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.FTUE
{
    public class SteerStep : BaseFtueStep
    {
        /// <summary>
        /// Seconds without forward input, counted only while the hints are hidden, before both
        /// hints reappear.
        /// </summary>
        private const float NO_INTERACT_TIME    = 5.0f;

        private bool	    m_introductionShowUp= false;
        private float	    m_timer             = 0.0f;
        private bool        m_interacting       = false;

        public SteerStep() : base()
        {
        }

        public override void SetupStep()
        {
            InitController();
            InitMessage();
            InitIntroduction();
            SendAnalytics();
        }

        private void InitController()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_JoyStick_Active, false);
            
            Services.Get<EventManager>().SendEvent(EGameEvents.Input_RegisterSteerStick);
            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_CancelDrift, true);
            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_SpeedometerAppear, true);
        }

        private void InitMessage()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_UPDATE, LocalizationManager.Localize(ETextContent.FTUE_TEXT_24));
        }

        private void InitIntroduction()
        {
            SetIntroduction(true);
        }

        private void SetIntroduction(bool show)
        {
            m_introductionShowUp = show;
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_SHOW_GAS_INFO, m_introductionShowUp);
            // Both hints follow one flag, so they always appear and disappear together.
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_SHOW_STEER_INFO, m_introductionShowUp);
        }

        private void SendAnalytics()
        {
            Services.Get<CountlyService>().SendFtue(CountlyService.FTUEType.TAP_LEFT_RIGHT);
        }

        public override void Update(float deltaTime)
        {
            if (m_introductionShowUp)
            {
                return;
            }

            if (m_interacting)
            {
                return;
            }

            // The timer runs only while the hints are hidden and forward is not pressed. It is
            // reset only on a press.
            m_timer += deltaTime;
            if (m_timer >= NO_INTERACT_TIME)
            {
                SetIntroduction(true);
            }
        }

        public override void RegisterCompleteTrigger()
        {
            base.RegisterCompleteTrigger();
            m_eventListener.ListenForEvent(EGameEvents.MainGame_EatBoostNode, OnStepComplete);
            // Only the forward control counts as interaction here. Steering input does not reset
            // the idle timer.
            m_eventListener.ListenForEvent(EGameEvents.VirtualJoystick_Forward, OnUpdateInterating);
        }

        public override EventResult OnStepComplete(System.Object eventData)
        {
            // Steer stick input is removed and the hand hidden before the FTUE end event and the
            // base completion.
            Services.Get<EventManager>().SendEvent(EGameEvents.Input_UnRegisterSteerStick);
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_SHOW_HAND, false);
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_END);
            return base.OnStepComplete(eventData);
        }

        private EventResult OnUpdateInterating(System.Object eventData)
        {
            // The payload must be a bool. A true value resets the timer and hides the hints, while
            // false only lets Update resume counting.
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
