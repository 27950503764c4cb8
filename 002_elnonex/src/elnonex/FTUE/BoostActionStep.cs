/*
 * Shows a reminder popup while the player performs a boost, and hides the charge button for the
 * CrashOfCar joystick during the step. The step ends when a MainGame_EatBoostNode event arrives.
 * On completion it removes the reminder, brings the charge button back for that joystick type and
 * reports the collected energy bill. Half a second later it requests the BallSetup1 step.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.FTUE
{
    public class BoostActionStep : BaseFtueStep
    {
        /// <summary>
        /// Popup returned by the popup manager; kept so completion can destroy it, with a null
        /// check first.
        /// </summary>
        private GameObject m_reminder;
        public override void SetupStep()
        {
            m_reminder = ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<FtueReminderUI>("Assets/Bundles/UIPrefabs/Popup/FtueReminderUI.prefab", (ui) =>
            {
                ui.SetReminderText(LocalizationManager.Localize(20));
            });

            Services.Get<EventManager>().SendEvent(EGameEvents.NewFtue_ShowFtueReminder, 50);

			if(Services.Get<PlayerManager>().GetLocalPlayer().JoyStickType == ri.Joystick.JoyStickType.CrashOfCar)
			{
				// close boost button
				Services.Get<EventManager>().SendEvent(EGameEvents.Joystick_ChargeButtonAppear, false);
			}
        }

        public override void RegisterCompleteTrigger()
        {
            base.RegisterCompleteTrigger();

            // Eating a boost node ends the step, and the event data is handed unchanged to
            // OnStepComplete, which passes it on to the base.
            m_eventListener.ListenForEvent(EGameEvents.MainGame_EatBoostNode, OnStepComplete);
        }

        public override EventResult OnStepComplete(object eventData)
        {
            if (null != m_reminder)
                GameObject.Destroy(m_reminder);

			if(Services.Get<PlayerManager>().GetLocalPlayer().JoyStickType == ri.Joystick.JoyStickType.CrashOfCar)
			{
				Services.Get<EventManager>().SendEvent(EGameEvents.Joystick_ChargeButtonAppear, true);
			}

            Services.Get<EventManager>().SendEvent(EGameEvents.NewFtue_DispatchEnergyBillCollected, null);

            // The NextStep request is deferred 0.5 seconds through the timer, so the base
            // completion below runs before it.
            Services.Get<TimerManager>().Schedule(0.5f, OnDelayNextStep);

            return base.OnStepComplete(eventData);
        }

        void OnDelayNextStep(Timer timer)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.NewFtue_NextStep, FtueGameFlowManager.FtueStep.BallSetup1);
        }
    }
}
