/*
 * Introduces the boost control with a popup chosen by the local player's joystick type: DpadMoba
 * gets the joystick introduction, and every other type gets the CrashOfCar introduction. Both
 * popups route their button to OnClickBoostButton, which completes the step. Completion destroys
 * the popup, shows the accelerate button and requests the BoostAction step before running the base
 * completion.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.FTUE
{
    public class BoostSetupStep : BaseFtueStep
    {
        private GameObject m_introductionUi;
        public override void SetupStep()
        {
            Services.Get<AnalyticsManager>().OnFtueStepNormal(AnalyticsManager.FTUEType.BOOST_SETUP);
			if(Services.Get<PlayerManager>().GetLocalPlayer().JoyStickType == ri.Joystick.JoyStickType.DpadMoba)
			{
	            // Here the click handler is registered after the text and animation are set up,
	            // while the other branch registers it first; in both cases a click ends the step.
	            m_introductionUi = ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<JoystickIntroductionUi>("Assets/Bundles/UIPrefabs/Popup/JoystickIntroductionUi.prefab", (p_popup) =>
	            {
	                p_popup.ShowBoostBtn(true);                                    
	                p_popup.SetIndroductionBoostText(LocalizationManager.Localize(20));
	                p_popup.PlayBoostIndroductionAnimation();
	                p_popup.RegisterCallback(OnClickBoostButton);
	            });
			}
			else
			{
				m_introductionUi = ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<CrashOfCarIntroductionUI>("Assets/Bundles/UIPrefabs/Popup/CrashOfCarIntroductionUI.prefab", (p_popup) =>
				{					
					p_popup.RegisterCallback(OnClickBoostButton);		                                    
	                p_popup.SetBoostButton(true);
	                p_popup.SetBoostText(LocalizationManager.Localize(20));
	                p_popup.PlayBoostIntroduction();
				});
			}
        }

        public override EventResult OnStepComplete(object eventData)
        {
            if(null != m_introductionUi)
                GameObject.Destroy(m_introductionUi);

            // The accelerate button is shown before the next step is requested, so it is already
            // visible when BoostAction begins.
            Services.Get<EventManager>().SendEvent(EGameEvents.Joystick_AcceButtonAppear, true);
            Services.Get<EventManager>().SendEvent(EGameEvents.NewFtue_NextStep, FtueGameFlowManager.FtueStep.BoostAction);
            return base.OnStepComplete(eventData);
        }

        private void OnClickBoostButton()
        {
            OnStepComplete(null);
        }
    }
}
