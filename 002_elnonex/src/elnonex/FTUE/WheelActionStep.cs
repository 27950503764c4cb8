/*
 * FTUE step that waits for the car to collect a boost node. Setup shows a reminder and sends
 * joystick events chosen by joystick type. On MainGame_EatBoostNode the step removes the reminder,
 * hides arena node Node8 and plays its eat effect, spawns a fading emitter and a bill at that
 * node, sends every boost-state index to the ball, sets the ball to waiting-for-leaving, and
 * schedules the BoostSetup request half a second later. A second timer shows the node again once
 * the emitter's Duration has passed.
 */
using System;

using ELNONEX.Utils;
using UnityEngine;
using ri;

namespace ELNONEX.FTUE
{
	public class WheelActionStep : BaseFtueStep
	{
		private UnityEngine.GameObject m_reminder;
		/// <summary>
		/// Node8 under the arena. It is hidden on completion and shown again by
		/// OnEmitterAnimationFinished.
		/// </summary>
		private UnityEngine.GameObject m_boostNode;
		/// <summary>
		/// Emitter instance that OnEmitterAnimationFinished destroys after its Duration.
		/// </summary>
		private UnityEngine.GameObject m_boostNodeAnimation;

		public WheelActionStep()
		{
			
		}

		public override void SetupStep()
		{
			m_reminder = ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<FtueReminderUI>("Assets/Bundles/UIPrefabs/Popup/FtueReminderUI.prefab",
				(p_popup) =>
				{
					p_popup.SetReminderText(LocalizationManager.Localize(19));
				}, false);

			// CrashOfCar sends false for Joystick_Gas and Joystick_Jump. Other types send false
			// for Joystick_LeftRight and true for the left/right introduction animation.
			if (Services.Get<PlayerManager>().GetLocalPlayer().JoyStickType == ri.Joystick.JoyStickType.CrashOfCar)
			{
				Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Joystick_Gas, false);
				Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Joystick_Jump, false);
			}
			else
			{
				Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Joystick_LeftRight, false);
				Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Joystick_LeftRightIndroductionAnimation, true);
			}
		}

		public override void RegisterCompleteTrigger()
		{
			base.RegisterCompleteTrigger();

			m_eventListener.ListenForEvent(EGameEvents.MainGame_EatBoostNode, OnStepComplete);
		}

		public override ELNONEX.Event.EventResult OnStepComplete(object eventData)
		{
			if (null != m_reminder)
			{
				UnityEngine.Object.Destroy(m_reminder);
			}

			if (Services.Get<PlayerManager>().GetLocalPlayer().JoyStickType == ri.Joystick.JoyStickType.CrashOfCar)
			{
				Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Joystick_Jump, true);
			}

			Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Effect_PlayBall_Explosion, null);

			// FindChildByPath may return null. Both of the following blocks check for this, so
			// without the node the eat effect, the emitter and the bill placement are skipped.
			m_boostNode = GameObjectUtils.FindChildByPath(Services.Get<MainGameDataManager>().Arena, "scale/BoostNodes/Node8");
			if (null != m_boostNode)
			{
				m_boostNode.SetActive(false);
				Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Effect_PlayBoostNode_EatAnimation, m_boostNode.transform);
			}

			if (null != m_boostNode)
			{
				UnityEngine.GameObject m_boostNodeAnimationPrafab = Services.Get<ResourceManager>().Load("FTUE/EmitterBaseFading") as UnityEngine.GameObject;
				m_boostNodeAnimation = UnityEngine.Object.Instantiate(m_boostNodeAnimationPrafab);
				// Parenting to the node's first child and zeroing the local transform puts the
				// emitter exactly on that child. Reparenting to the node's parent afterwards keeps
				// that world pose and detaches the emitter from the node deactivated above, which
				// would otherwise make it inactive too.
				m_boostNodeAnimation.transform.SetParent(m_boostNode.transform.GetChild(0));
				m_boostNodeAnimation.transform.localPosition = UnityEngine.Vector3.zero;
				m_boostNodeAnimation.transform.localEulerAngles = UnityEngine.Vector3.zero;
				m_boostNodeAnimation.transform.localScale = UnityEngine.Vector3.one;
				m_boostNodeAnimation.transform.SetParent(m_boostNode.transform.parent);

				EmitterBaseFading animation = m_boostNodeAnimation.GetComponent<EmitterBaseFading>();
				animation.SetCamera(Services.Get<MainGameDataManager>().CarCamera.MainCamera);
				animation.Play();

				// The timer length equals the emitter's Duration, so the node reappears as the
				// effect ends.
				Services.Get<ELNONEX.TimerManager>().Schedule(animation.Duration , OnEmitterAnimationFinished);
			}

			// make bill
			UnityEngine.GameObject billGo = UnityEngine.Object.Instantiate(Services.Get<ResourceManager>().Load("FTUE/Bill")) as UnityEngine.GameObject;
			// The bill is still instantiated when the node is missing, but it then keeps its
			// prefab position.
			if (null != billGo && null != m_boostNode)
			{
				billGo.transform.position = m_boostNode.transform.position + UnityEngine.Vector3.up * 0.5f;
				billGo.transform.localScale = 0.5f * UnityEngine.Vector3.one;
			}

			// Sends FTUE_SET_BALL_BOOSTSTATE once for each index from 0 up to BoostState_Max − 1.
			// After that, Ball_ChangeToState sets BoostState_WaitingForLeaving.
			for(int i = 0; i < (int)Ball.BallBoostState.BoostState_Max; i++)
			{
				Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.FTUE_SET_BALL_BOOSTSTATE, i);
			}
			Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Ball_ChangeToState, (int)Ball.BallBoostState.BoostState_WaitingForLeaving);

			Services.Get<ELNONEX.TimerManager>().Schedule(0.5f , OnDelayNextStep);

			return base.OnStepComplete(eventData);
		}

		void OnEmitterAnimationFinished(ELNONEX.Timer timer)
		{
			m_boostNode.SetActive(true);
			UnityEngine.Object.Destroy(m_boostNodeAnimation);
		}

		void OnDelayNextStep(ELNONEX.Timer timer)
		{
			Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.FTUE_NEXTSTEP, FtueGameFlowManager.FtueStep.BoostSetup);
		}
	}
}
