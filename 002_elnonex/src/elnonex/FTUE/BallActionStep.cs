/*
 * A tutorial step that waits for the ball to be hit. Either the ball-hit event or Update completes
 * it, and Update fires once the ball's speed reaches 0.1. Completion runs only once. It removes
 * the reminder popup, moves the next FTUE explosion to the ball, and sends StepCompleted. Half a
 * second later it starts JumpSetup1.
 */
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.FTUE
{
	public class BallActionStep : BaseFtueStep
	{
		private UnityEngine.GameObject m_reminder;
		private bool m_hitBall;

		public override void SetupStep()
		{
			m_reminder = ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<FtueReminderUI>("Assets/Bundles/UIPrefabs/Popup/FtueReminderUI.prefab",
				delegate(FtueReminderUI p_popup)
				{
					p_popup.SetReminderText(LocalizationManager.Localize(22));
				});

			// With the CrashOfCar joystick, the three-hand hint is hidden while the step runs and
			// shown again when it completes.
			if (ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().JoyStickType == ri.Joystick.JoyStickType.CrashOfCar)
			{
				Services.Get<EventManager>().SendEvent(EGameEvents.FtueJoyStickShowThreeHand, false);
			}
		}

		public override void RegisterCompleteTrigger()
		{
			base.RegisterCompleteTrigger();
			m_eventListener.ListenForEvent(EGameEvents.MainGame_OnBallBeHitted, OnStepComplete);
		}

		public override ELNONEX.Event.EventResult OnStepComplete( object eventData )
		{
			// m_hitBall stops the event and Update from both completing the step. Later calls
			// return null and do not reach the base.
			if (m_hitBall)
				return null;

			if( null != m_reminder)
			{
				UnityEngine.Object.Destroy(m_reminder);
			}

			if (ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().JoyStickType == ri.Joystick.JoyStickType.CrashOfCar)
			{
				Services.Get<EventManager>().SendEvent(EGameEvents.FtueJoyStickShowThreeHand, true);
			}

			m_hitBall = true;
			UnityEngine.Transform nextExplosionTrans = ELNONEX.Utils.Services.Get<MainGameDataManager>().GetFTUENextExplosion();
			nextExplosionTrans.position = ELNONEX.Utils.Services.Get<MainGameDataManager>().Ball.transform.position;

			Services.Get<EventManager>().SendEvent(EGameEvents.StepCompleted, null);

			Services.Get<TimerManager>().Schedule(0.5f, OnDelayNextStep);
			return base.OnStepComplete(eventData);
		}

		public override void Update( float deltaTime )
		{
			if(ELNONEX.Utils.Services.Get<MainGameDataManager>().Ball.Rigibody.velocity.magnitude >= 0.1f)
			{
				OnStepComplete( null );
			}
		}

		private void OnDelayNextStep( Timer timer )
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.FtueStepStart, FtueGameFlowManager.FtueStep.JumpSetup1);
		}
	}
}
