/*
 * Runs a timed practice round in which hitting the ball teleports it to a random boost node. Setup
 * prepares a hidden final-countdown popup, a reminder, a 45-second RoundTimeMeter and the
 * countdown game step. Update waits for the main game's RemainTime to reach zero, and one second
 * later OnRoundTimeFinished starts the round and shows its controls. While the round runs, Update
 * advances the meter, completes the step when it reaches zero, and either relocates a moving ball
 * or pins a resting one. Completion clears the popups, restores the charge button for CrashOfCar
 * and requests Award.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Utils;
using ri.MainGame;
using static ELNONEX.RB.Enums;

namespace ELNONEX.FTUE
{
    public class CarActionStep : BaseFtueStep
    {
        /// <summary>
        /// Final-countdown popup, loaded in SetupStep but kept inactive until OnRemainTimeChanged
        /// receives a value of 10 or less.
        /// </summary>
        private MainGameTimeFinalCountDownUI m_mainGameTimeFinalCountDownUI;
        /// <summary>
        /// Gate for the meter and ball handling in Update; it stays false until OnRoundTimeFinished
        /// runs.
        /// </summary>
        private bool m_startUpdate;
        private RoundTimeMeter m_roundTimeMeter;
        private GameObject m_reminder;
        /// <summary>
        /// Set after a relocation and cleared 0.2 seconds later by OnTimerFinished, so hit signals
        /// inside that window are ignored.
        /// </summary>
        private bool m_hitBall;
        /// <summary>
        /// Index of the boost node the ball was last moved to; -1 matches no index, so any node may
        /// be picked first.
        /// </summary>
        private int m_previousNode = -1;
        /// <summary>
        /// Position a resting ball is held at; it starts at the ball's setup position and becomes
        /// each chosen node's position with y set to 0.5.
        /// </summary>
        private Vector3 m_previousBallPosition = Vector3.zero;
        private Ball m_ball;
        /// <summary>
        /// True during the pre-round countdown; Update returns early until RemainTime reads 0.
        /// </summary>
        private bool m_waitingRoundTime = true;
        private BulletVehicle[] m_allVehicles;

        /// <summary>
        /// Last value pushed to the countdown popup, so a repeated value does not restart it; -1
        /// means none yet.
        /// </summary>
        private int m_roundTime = -1;

        public override void SetupStep()
        {
            m_mainGameTimeFinalCountDownUI = ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<MainGameTimeFinalCountDownUI>(
                                                         "Assets/Bundles/UIPrefabs/MainGameTimeFinalCountDownUI.prefab").GetComponent<MainGameTimeFinalCountDownUI>();
            m_mainGameTimeFinalCountDownUI.gameObject.SetActive(false);

            m_reminder = ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<FtueReminderUI>("Assets/Bundles/UIPrefabs/Popup/FtueReminderUI.prefab", (ui) =>
                {
                    ui.SetReminderText(string.Format(LocalizationManager.Localize(26),45));
                });

            //game not start so that time dont run
            m_startUpdate = false;
            // The meter length matches the 45 formatted into the reminder text above.
            m_roundTimeMeter = new RoundTimeMeter(45);

            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ChangeGameStep, GameStep.CountDownToStart);

            //close countdown timer & time bar
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_SetTimeTxtVisible, true);
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ReduceBarActive, false);
            m_ball = Services.Get<MainGameDataManager>().Ball;
            m_previousBallPosition = m_ball.transform.position;
            // The vehicle list is captured once here and reused by every nearest-vehicle search in
            // OnBallBeHitted.
            m_allVehicles = WorldSimulator.instance.gameVehicleManager.GetAllBulletVehicles();
        }

        public override void RegisterCompleteTrigger()
        {
            base.RegisterCompleteTrigger();

            m_eventListener.ListenForEvent(EGameEvents.MainGame_OnBallBeHitted, OnBallBeHitted);
            m_eventListener.ListenForEvent(EGameEvents.MainGame_RemainTimeChanged, OnRemainTimeChanged);
        }

        public override EventResult OnStepComplete(object eventData)
        {
            if(null != m_reminder)
                GameObject.Destroy(m_reminder);

            if (null != m_mainGameTimeFinalCountDownUI)
                GameObject.Destroy(m_mainGameTimeFinalCountDownUI.gameObject);

			if(Services.Get<PlayerManager>().GetLocalPlayer().JoyStickType == ri.Joystick.JoyStickType.CrashOfCar)
			{
				Services.Get<EventManager>().SendEvent(EGameEvents.Joystick_ChargeButtonAppear, true);
			}

            Services.Get<EventManager>().SendEvent(EGameEvents.NewFtue_NextStep, FtueGameFlowManager.FtueStep.Award);
            return base.OnStepComplete(eventData);
        }

        public override void Update(float deltaTime)
        {
            if (m_waitingRoundTime)
            {
                // The flag is cleared at once, so the 1-second timer is scheduled a single time
                // even if RemainTime stays 0.
                if (Services.Get<MainGameDataManager>().RemainTime == 0)
                {
                    m_waitingRoundTime = false;
                    Services.Get<TimerManager>().Schedule(1.0f, OnRoundTimeFinished);
                }

                return;
            }

            if (null == m_roundTimeMeter || false == m_startUpdate)
                return;

            m_roundTimeMeter.Update(deltaTime);

            if (m_roundTimeMeter.RemainTime == 0)
            {
                OnStepComplete(null);
            }

            //prevent ball falling to the ground
            if (Services.Get<MainGameDataManager>().Ball.Rigibody.velocity.magnitude >= 0.1f)
                OnBallBeHitted(null);
            else
            {
                // A ball slower than 0.1 is reset to the stored position with no rotation,
                // velocity or spin, which holds it at node height; a faster ball is handled as a
                // hit.
                m_ball.SetAngularVelocity(Vector3.zero);
                m_ball.SetRotation(Quaternion.identity);
                m_ball.SetVelocity(Vector3.zero);
                m_ball.SetPosition(m_previousBallPosition);
            }
        }

        /// <summary>
        /// Runs one second after RemainTime reaches 0. From here Update drives the meter and the
        /// ball, and the controls appear: the charge button is hidden for CrashOfCar, and the nitro
        /// button is shown for other joystick types.
        /// </summary>
        void OnRoundTimeFinished(Timer timer)
        {
            //game start now
            m_startUpdate = true;

            // UI
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_SetTimeTxtVisible, false);
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ReduceBarActive, true);
            Services.Get<EventManager>().SendEvent(EGameEvents.Joystick_AcceButtonAppear, true);
            Services.Get<EventManager>().SendEvent(EGameEvents.Joystick_BoostButtonAppear, true);
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_NewItemCountdown, true);

            if (Services.Get<PlayerManager>().GetLocalPlayer().JoyStickType == ri.Joystick.JoyStickType.CrashOfCar)
            {
                // close boost button
                Services.Get<EventManager>().SendEvent(EGameEvents.Joystick_ChargeButtonAppear, false);
            }
            else
            {
                // open nitro button
                Services.Get<EventManager>().SendEvent(EGameEvents.Joystick_NitroButtonAppear, true);
            }
        }

        private EventResult OnRemainTimeChanged(object eventData)
        {
            int time = (int)eventData;
            // Only new values of 10 or less reach the popup. For example, 15 is ignored, 10 shows
            // "10", a second 10 is skipped, and 9 stops the popup's coroutines, resets it and
            // shows "9".
            if (m_roundTime != time)
            {
                if (time <= 10)
                {
                    m_roundTime = time;
                    if (null != m_mainGameTimeFinalCountDownUI)
                    {
                        m_mainGameTimeFinalCountDownUI.gameObject.SetActive(true);
                        m_mainGameTimeFinalCountDownUI.StopAllCoroutines();
                        m_mainGameTimeFinalCountDownUI.ResetElems();
                        m_mainGameTimeFinalCountDownUI.SetupContents(((int)eventData).ToString());
                    }
                }

            }
            return null;
        }

        /// <summary>
        /// Handles both the hit event and the fast-ball case from Update. It finds the vehicle
        /// nearest the ball and picks a random boost node different from the previous one. It marks
        /// the old and new ball positions, then stops the ball at the node.
        /// </summary>
        private EventResult OnBallBeHitted(object eventData)
        {
            if (m_hitBall)
                return null;

            //find the closed car
            float minDis = 999;
            float distance = 0.0f;
            int vehicleIndex = -1;
            for (int index = 0; index < m_allVehicles.Length; ++index)
            {
                var vehicle = m_allVehicles[index];
                if (vehicle == null || vehicle.transform == null)
                    continue;
                distance = Vector3.Distance(m_ball.transform.position, vehicle.transform.position);
                if (distance < minDis)
                {
                    minDis = distance;
                    vehicleIndex = index;
                }
            }

            var boostParent = GameObjectUtils.FindChildByPath(Services.Get<MainGameDataManager>().Arena, "scale/BoostNodes").transform;

            //find the next position to move ball
            if (null != boostParent)
            {
                // Integer Random.Range excludes its upper bound, so indices run from 0 to
                // childCount - 1. The redraw avoids repeating the last node: with 4 nodes and a
                // previous node of 2, the result is 0, 1 or 3.
                int nodeIndex = Random.Range(0, boostParent.childCount);
                while (nodeIndex == m_previousNode)
                {
                    nodeIndex = Random.Range(0, boostParent.childCount);
                }
                m_previousNode = nodeIndex;

                var boostNodeTransform = boostParent.GetChild(m_previousNode);
                if (null != boostNodeTransform)
                {
                    // The bill popup appears only when the nearest vehicle is on the Blue team; it
                    // is given the ball's transform and an amount of 1.
                    if (m_allVehicles[vehicleIndex].TeamType == TeamType.Blue)
                    {
                        ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<FtueBillCollectUI>("Assets/Bundles/UIPrefabs/Popup/FtueBillCollectUI.prefab", (p_popup) =>
                            {
                                p_popup.GetBillWithAmount(m_ball.transform, 1);
                            });
                    }

                    //fitting the position of the boost node
                    m_previousBallPosition = boostNodeTransform.transform.position;
                    m_previousBallPosition.y = 0.5f;

                    // The explosion marker takes the ball's position before SetPosition moves it,
                    // and the teleport marker takes the destination.
                    var tmp = Services.Get<MainGameDataManager>().GetFTUENextExplosion();
                    tmp.position = m_ball.transform.position;

                    tmp = Services.Get<MainGameDataManager>().GetFTUETeleport();
                    tmp.position = m_previousBallPosition;

                    m_ball.SetAngularVelocity(Vector3.zero);
                    m_ball.SetRotation(Quaternion.identity);
                    m_ball.SetVelocity(Vector3.zero);
                    m_ball.SetPosition(m_previousBallPosition);

                    m_hitBall = true;

                    // After 0.2 seconds OnTimerFinished clears m_hitBall, so the next hit can
                    // relocate the ball again.
                    Services.Get<TimerManager>().Schedule(0.2f, OnTimerFinished);
                }
            }
            return null;
        }

        void OnTimerFinished(Timer timer)
        {
            m_hitBall = false;
        }
    }
}
