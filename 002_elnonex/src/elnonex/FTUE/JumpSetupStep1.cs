/*
 * First jump-tutorial step. Setup stops the ball at (0,1,0), spawns a half-scale bill two units
 * up, logs the step to analytics and shows an introduction popup aimed at the ball. The popup's OK
 * button completes the step, which requests JumpSetup2; Update keeps the ball pinned meanwhile.
 */
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.FTUE
{
	public class JumpSetupStep1 : BaseFtueStep
	{
		public JumpSetupStep1()
		{

		}

		public override void SetupStep()
		{
			Ball ball = Services.Get<MainGameDataManager>().Ball;
			// Angular velocity, rotation and velocity are cleared as well as the position, so the
			// ball starts fully at rest.
			ball.SetAngularVelocity(Vector3.zero);
			ball.SetRotation(Quaternion.identity);
			ball.SetVelocity(Vector3.zero);
			ball.SetPosition(new Vector3(0, 1, 0));

			GameObject billGo = GameObject.Instantiate(Services.Get<ResourceManager>().Load("FTUE/Bill")) as GameObject;
			// If the instantiated object is not a GameObject, the cast gives null and placement is
			// skipped.
			if (null != billGo)
			{
				billGo.transform.position = (Vector3.up * 2);
				billGo.transform.localScale = 0.5f * Vector3.one;
			}

			Services.Get<AnalyticsManager>().OnFtueStepNormal(AnalyticsManager.FTUEType.JUMP_SETUP_1);

			ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<DynamicIntroductionUI>("Assets/Bundles/UIPrefabs/Popup/DynamicIntroductionUI.prefab",
				(p_popup) =>
				{
					p_popup.SetTarget(Services.Get<MainGameDataManager>().Ball.RootTrans);
					p_popup.SetDescription(LocalizationManager.Localize(23));
					p_popup.SetButtonCallback(OnButtonOkClicked);
					p_popup.PlayAnimation();
				}, false);
		}

		public override ELNONEX.Event.EventResult OnStepComplete(object eventData)
		{
			Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.FTUE_NEXTSTEP, FtueGameFlowManager.FtueStep.JumpSetup2);

			return base.OnStepComplete(eventData);
		}

		public override void Update(float deltaTime)
		{
			// Runs every frame to hold the ball at (0,1,0) while the popup is open.
			Services.Get<MainGameDataManager>().Ball.SetPosition(new Vector3(0, 1, 0));
		}

		private void OnButtonOkClicked()
		{
			OnStepComplete(null);
		}
	}
}
