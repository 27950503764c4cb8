/*
 * Shows a popup aimed at the ball's root transform that describes the timed round using
 * TIME_DURATION, and logs the CAR_SETUP_2 analytics step. Pressing the popup's button completes
 * the step, which requests CarAction.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.FTUE
{
    public class CarSetupStep2 : BaseFtueStep
    {
        /// <summary>
        /// Seconds formatted into the description. CarActionStep formats the same text and sizes
        /// its meter with its own literal 45.
        /// </summary>
        public const int TIME_DURATION = 45;
        public override void SetupStep()
        {
            Services.Get<AnalyticsManager>().OnFtueStepNormal(AnalyticsManager.FTUEType.CAR_SETUP_2);
            ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<DynamicIntroductionUI>("Assets/Bundles/UIPrefabs/Popup/DynamicIntroductionUI.prefab", (p_popup) =>
                {
                    p_popup.SetTarget(Services.Get<MainGameDataManager>().Ball.RootTrans);
                    p_popup.SetDescription(string.Format(LocalizationManager.Localize(26),TIME_DURATION));
                    p_popup.SetButtonCallback(OnButtonOkClicked);
                    p_popup.PlayAnimation(true);
                });
        }

        public override EventResult OnStepComplete(object eventData)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.NewFtue_NextStep, FtueGameFlowManager.FtueStep.CarAction);
            return base.OnStepComplete(eventData);
        }

        private void OnButtonOkClicked()
        {
            OnStepComplete(null);
        }
    }
}
