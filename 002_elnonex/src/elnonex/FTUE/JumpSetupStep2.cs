/*
 * Second jump step. It logs analytics and, depending on joystick type, shows either the d-pad
 * joystick introduction with its jump button or the CrashOfCar introduction with both boost and
 * jump buttons. Either popup's callback completes the step, which destroys the popup, sends
 * FTUE_NEXTSTEP_JUMP and then requests JumpAction. Update holds the ball at (0,1,0) throughout.
 */
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.FTUE
{
	public class JumpSetupStep2 : BaseFtueStep
	{
		private GameObject m_introductionUi;

		public JumpSetupStep2()
		{

		}

		public override void SetupStep()
		{
			Services.Get<AnalyticsManager>().OnFtueStepNormal(AnalyticsManager.FTUEType.JUMP_SETUP_2);

			// Every joystick type other than DpadMoba takes the CrashOfCar branch.
			if (Services.Get<PlayerManager>().GetLocalPlayer().JoyStickType == ri.Joystick.JoyStickType.DpadMoba)
			{
				m_introductionUi = ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<JoystickIntroductionUi>("Assets/Bundles/UIPrefabs/Popup/JoystickIntroductionUi.prefab",
					(p_popup) =>
					{
						p_popup.ShowJumpBtn(true);
						p_popup.SetIndroductionJumpText(LocalizationManager.Localize(24));
						p_popup.PlayJumpIndroductionAnimation(true);
						p_popup.RegisterCallback(OnJumpButtonClicked);
					}, false);
			}
			else
			{
				m_introductionUi = ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<CrashOfCarIntroductionUI>("Assets/Bundles/UIPrefabs/Popup/CrashOfCarIntroductionUI.prefab",
					(p_popup) =>
					{
						p_popup.RegisterCallback(OnJumpButtonClicked);
						p_popup.SetBoostButton(true);
						p_popup.SetJumpButton(true);
						p_popup.SetJumpText(LocalizationManager.Localize(24));
						p_popup.PlayJumpIntroduction();
					}, false);
			}
		}

		public override ELNONEX.Event.EventResult OnStepComplete(object eventData)
		{
			// The field holds whatever the popup load returned; a null value skips the destroy.
			if (null != m_introductionUi)
			{
				Object.Destroy(m_introductionUi);
			}

			// FTUE_NEXTSTEP_JUMP goes out before the step-change request.
			Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.FTUE_NEXTSTEP_JUMP, true);
			Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.FTUE_NEXTSTEP, FtueGameFlowManager.FtueStep.JumpAction);

			return base.OnStepComplete(eventData);
		}

		public override void Update(float deltaTime)
		{
			Services.Get<MainGameDataManager>().Ball.SetPosition(new Vector3(0, 1, 0));
		}

		private void OnJumpButtonClicked()
		{
			OnStepComplete(null);
		}
	}
}
