/*
 * Runs a two-page highlight on the ball. The first description shows with closing blocked, and a
 * button press swaps in the second text. Half a second later the button becomes OK and closing is
 * allowed. Pressing OK starts the BallAction step.
 */
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.FTUE
{
	public class BallSetupStep2 : BaseFtueStep
	{
		public override void SetupStep()
		{
			ELNONEX.Utils.Services.Get<AnalyticsManager>().OnFtueStepNormal(AnalyticsManager.FTUEType.BALL_SETUP_1);

			ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<DynamicIntroductionUI>("Assets/Bundles/UIPrefabs/Popup/DynamicIntroductionUI.prefab",
				delegate(DynamicIntroductionUI p_popup)
				{
					p_popup.SetTarget(ELNONEX.Utils.Services.Get<MainGameDataManager>().Ball.RootTrans);
					p_popup.SetDescription(LocalizationManager.Localize(21));
					p_popup.SetButtonCallback(OnDisplaySecondHighlight);
					p_popup.PlayAnimation(false);
					p_popup.SetCloseBlock(true);
				});
		}

		public override ELNONEX.Event.EventResult OnStepComplete( object eventData )
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.FtueStepStart, FtueGameFlowManager.FtueStep.BallAction);
			return base.OnStepComplete(eventData);
		}

		private void OnDisplaySecondHighlight()
		{
			ELNONEX.Utils.Services.Get<AnalyticsManager>().OnFtueStepNormal(AnalyticsManager.FTUEType.BALL_SETUP_2);

			// Both handlers get the popup from PopupManager's current window, so that window must
			// still be the DynamicIntroductionUI opened in SetupStep.
			DynamicIntroductionUI popup = ManagerComponent<PopupManager>.Instance.m_currentWindow.GetComponent<DynamicIntroductionUI>();

			popup.SetDescription(LocalizationManager.Localize(22));
			popup.PlayTextAnimation();

			// Clearing the callback stops further presses from rerunning this handler during the
			// half-second wait.
			popup.SetButtonCallback(null);

			Services.Get<TimerManager>().Schedule(0.5f, OnDisplaySecondHighlightFinished);
		}

		private void OnDisplaySecondHighlightFinished(Timer timer)
		{
			DynamicIntroductionUI popup = ManagerComponent<PopupManager>.Instance.m_currentWindow.GetComponent<DynamicIntroductionUI>();

			popup.SetButtonCallback(OnButtonOkClicked);
			popup.SetCloseBlock(false);
		}

		private void OnButtonOkClicked()
		{
			OnStepComplete(null);
		}
	}
}
