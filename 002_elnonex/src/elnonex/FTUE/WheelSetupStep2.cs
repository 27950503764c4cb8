/*
 * Second wheel step. Setup switches the car to its wheel-up state, sends gas true and brake false,
 * logs analytics, and shows either the d-pad left/right introduction or the auto-gas introduction,
 * depending on joystick type. Either popup's callback completes the step, which destroys the popup
 * and requests WheelAction.
 */
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.FTUE
{
	public class WheelSetupStep2 : BaseFtueStep
	{
		private GameObject m_introductionUi;

		public WheelSetupStep2()
		{
			
		}

		public override void SetupStep() 
		{
			Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.FTUE_PLAYER_CHANGE_CAR_STATE, (int)CarBase.CarActualState.CarState_WheelUp);
			Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.FTUE_BUTTON_GAS, true);
			Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.FTUE_BUTTON_BREAK, false);

			Services.Get<AnalyticsManager>().OnFtueStepNormal(AnalyticsManager.FTUEType.WHEEL_SETUP_2);

			// Joystick types other than DpadMoba get AutoGasIntroductionUI, whose close button is
			// ignored while its animations play.
			if (Services.Get<PlayerManager>().GetLocalPlayer().JoyStickType == ri.Joystick.JoyStickType.DpadMoba)
			{
				m_introductionUi = ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<JoystickIntroductionUi>("Assets/Bundles/UIPrefabs/Popup/JoystickIntroductionUi.prefab",
					(p_popup) =>
					{
						p_popup.ShowLeftRoot(true);
						p_popup.SetIndroductionLeftRightText(LocalizationManager.Localize(19));
						p_popup.PlayLeftRightIndroductionAnimation(true);
						p_popup.RegisterCallback(OnClickGasButton);
					}, false);
			}
			else
			{
				m_introductionUi = ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<AutoGasIntroductionUI>("Assets/Bundles/UIPrefabs/Popup/AutoGasIntroductionUI.prefab",
					(p_popup) =>
					{
						p_popup.RegisterCallback(OnClickGasButton);
						p_popup.Play();
					}, false);
			}
		}

		public override ELNONEX.Event.EventResult OnStepComplete(object eventData)
		{
			if(null != m_introductionUi)
			{
				Object.Destroy(m_introductionUi);
			}
			Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.FTUE_NEXTSTEP, FtueGameFlowManager.FtueStep.WheelAction);
			return base.OnStepComplete (eventData);		
		}

		/// <summary>
		/// Registered as the callback for both popup kinds.
		/// </summary>
		private void OnClickGasButton()
		{
			OnStepComplete(null);
		}
	}
}
