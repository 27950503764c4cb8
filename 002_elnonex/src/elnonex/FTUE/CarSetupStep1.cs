/*
 * Opens the car tutorial by making the game world visible, sending the ball to the origin and
 * turning off the reduce bar. After 1.5 seconds it logs the CAR_SETUP_1 analytics step and shows
 * the car introduction popup. Pressing the popup's button completes the step, which requests
 * CarSetup2 before the base completion runs.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.FTUE
{
    public class CarSetupStep1 : BaseFtueStep
    {
        public override void SetupStep()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.NewFtue_DispatchGameWorldVisible, true);
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_OnBallSetPosition, Vector3.zero);

            //stop the game
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ReduceBarActive, false);

            // The analytics call and the popup both wait for this 1.5-second timer instead of
            // running during setup.
            Services.Get<TimerManager>().Schedule(1.5f, OnTimerFinished);
        }

        public override EventResult OnStepComplete(object eventData)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.NewFtue_NextStep, FtueGameFlowManager.FtueStep.CarSetup2);
            return base.OnStepComplete(eventData);
        }

        private void OnTimerFinished(Timer timer)
        {
            Services.Get<AnalyticsManager>().OnFtueStepNormal(AnalyticsManager.FTUEType.CAR_SETUP_1);
            ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<CarIntroductionUI>("Assets/Bundles/UIPrefabs/Popup/CarIntroductionUI.prefab", (p_popup) =>
                {
                    p_popup.SetDescription(LocalizationManager.Localize(25));
                    p_popup.SetButtonCallback(OnButtonOkClicked);
                    p_popup.PlayAnimation();
                });
        }

        private void OnButtonOkClicked()
        {
            OnStepComplete(null);
        }
    }
}
