/*
 * First wheel step. Setup puts the player's car in its normal state, sends gas true and brake
 * false button events, logs analytics and shows an introduction popup aimed at arena node Node4.
 * The popup's OK button completes the step, which requests WheelSetup2.
 */
using ELNONEX.Utils;

namespace ELNONEX.FTUE
{
	public class WheelSetupStep1 : BaseFtueStep
	{
		public WheelSetupStep1()
		{

		}

		public override void SetupStep() 
		{
			Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.FTUE_PLAYER_CHANGE_CAR_STATE, (int)CarBase.CarActualState.CarState_Normal);
			Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.FTUE_BUTTON_GAS, true);
			Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.FTUE_BUTTON_BREAK, false);

			Services.Get<AnalyticsManager>().OnFtueStepNormal(AnalyticsManager.FTUEType.WHEEL_SETUP_1);

			ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<DynamicIntroductionUI>("Assets/Bundles/UIPrefabs/Popup/DynamicIntroductionUI.prefab",
				(p_popup) =>
				{
					// The target is looked up when the popup has loaded, not when the step is set
					// up.
					UnityEngine.Transform target = GameObjectUtils.FindChildByPath(Services.Get<MainGameDataManager>().Arena, "scale/BoostNodes/Node4").transform;
					p_popup.SetTarget(target);
					p_popup.SetDescription(LocalizationManager.Localize(18));
					p_popup.SetButtonCallback(OnButtonOkClicked);
					p_popup.PlayAnimation();
				}, false);
		}

		public override ELNONEX.Event.EventResult OnStepComplete(object eventData)
		{
			// The next-step request is sent before the base completion handler runs.
			Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.FTUE_NEXTSTEP, FtueGameFlowManager.FtueStep.WheelSetup2);	
			return base.OnStepComplete(eventData);
		}

		private void OnButtonOkClicked()
		{
			OnStepComplete(null);
		}
	}
}
