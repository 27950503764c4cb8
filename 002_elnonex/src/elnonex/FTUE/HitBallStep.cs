/*
 * Lets the player drive into the ball and ends on the first hit. SetupStep registers steering and
 * turns on the drift cancel, speedometer, special item button and position displays. It then shows
 * the hint text and logs analytics. The ball-hit event calls OnStepComplete, which acts once and
 * then ignores further hits.
 */
using UnityEngine;

using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.FTUE
{
    public class HitBallStep : BaseFtueStep
    {
        /// <summary>
        /// Becomes true on the first accepted hit and is never cleared within this step.
        /// </summary>
        private bool        m_hitBall           = false;

        public HitBallStep() : base()
        {
        }

        public override void SetupStep()
        {
            InitController();
            InitMessage();
            SendAnalytics();
        }

        private void InitController()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.Input_RegisterSteerStick);
            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_CancelDrift, true);
            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_SpeedometerAppear, true);
            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_SpecialItemButtonAppear, true);
            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_ShowPosition, true);
        }

        private void InitMessage()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_UPDATE, LocalizationManager.Localize(ETextContent.FTUE_TEXT_26));
        }

        private void SendAnalytics()
        {
            Services.Get<CountlyService>().SendFtue(CountlyService.FTUEType.HIT_BALL);
        }

        public override void RegisterCompleteTrigger()
        {
            base.RegisterCompleteTrigger();
            m_eventListener.ListenForEvent(EGameEvents.MainGame_OnBallBeHitted, OnStepComplete);
        }

        public override EventResult OnStepComplete(System.Object eventData)
        {
            // Hit events after the first are ignored, so the explosion placement and teardown run
            // once even if the ball reports several contacts.
            if (m_hitBall)
            {
                return null;
            }
            m_hitBall = true;

            // The transform returned for the next explosion is moved to where the ball is at the
            // moment of the hit.
            Transform nextExp = Services.Get<MainGameDataManager>().GetFTUENextExplosion();
            nextExp.position = Services.Get<MainGameDataManager>().Ball.transform.position;

            // Input is unregistered and the hand hidden before the FTUE end event and the base
            // completion.
            Services.Get<EventManager>().SendEvent(EGameEvents.Input_UnRegisterSteerStick);
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_SHOW_HAND, false);
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_END);
            return base.OnStepComplete(eventData);
        }
    }
}
