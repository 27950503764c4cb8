/*
 * FTUE step in which the player must hit the ball. Setup shows a reminder and, for the CrashOfCar
 * joystick, sends Joystick_Jump false; until the hit, Update pins the ball at (0,1,0). The first
 * MainGame_OnBallBeHitted removes the reminder, sends Joystick_Jump true for CrashOfCar, moves the
 * FTUE explosion marker to the ball, plays the explosion and schedules the CarSetup1 request half
 * a second later.
 */
using ELNONEX.Utils;
using ri;

namespace ELNONEX.FTUE
{
	public class JumpActionStep : BaseFtueStep
	{
		/// <summary>
		/// Set on the first hit. It stops Update from pinning the ball and makes later hits skip
		/// the effects.
		/// </summary>
		private bool m_hitBall;
		private UnityEngine.GameObject m_reminder;

		public JumpActionStep()
		{

		}

		public override void SetupStep()
		{
			m_reminder = ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<FtueReminderUI>("Assets/Bundles/UIPrefabs/Popup/FtueReminderUI.prefab",
				(p_popup) =>
				{
					p_popup.SetReminderText(LocalizationManager.Localize(24));
				}, false);

			if (Services.Get<PlayerManager>().GetLocalPlayer().JoyStickType == ri.Joystick.JoyStickType.CrashOfCar)
			{
				Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Joystick_Jump, false);
			}
		}

		public override void RegisterCompleteTrigger()
		{
			base.RegisterCompleteTrigger();

			m_eventListener.ListenForEvent(EGameEvents.MainGame_OnBallBeHitted, OnStepComplete);
		}

		public override ELNONEX.Event.EventResult OnStepComplete(object eventData)
		{
			// Repeated hit events only call the base handler, so the explosion and the next-step
			// timer run once.
			if (m_hitBall)
			{
				return base.OnStepComplete(eventData);
			}

			if (null != m_reminder)
			{
				UnityEngine.Object.Destroy(m_reminder);
			}

			if (Services.Get<PlayerManager>().GetLocalPlayer().JoyStickType == ri.Joystick.JoyStickType.CrashOfCar)
			{
				Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Joystick_Jump, true);
			}

			m_hitBall = true;

			UnityEngine.Transform trans = Services.Get<MainGameDataManager>().GetFTUENextExplosion();
			// The marker is moved to the ball's current position just before the explosion event
			// is sent.
			trans.position = Services.Get<MainGameDataManager>().Ball.transform.position;

			Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Effect_PlayBall_Explosion, null);

			Services.Get<ELNONEX.TimerManager>().Schedule(0.5f , OnDelayNextStep);

			return base.OnStepComplete(eventData);
		}

		void OnDelayNextStep(ELNONEX.Timer timer)
		{
			Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.FTUE_NEXTSTEP, FtueGameFlowManager.FtueStep.CarSetup1);
		}

		public override void Update(float deltaTime)
		{
			if (!m_hitBall)
			{
				// Resets the position every frame until the hit, undoing any physics motion.
				Services.Get<MainGameDataManager>().Ball.SetPosition(new UnityEngine.Vector3(0, 1, 0));
			}
		}
	}
}
