/*
 * Asks the player to drive onto a boost node, and reacts when MainGame_EatBoostNode fires. Setup
 * shows a reminder, sends fake-active states for indices 0 to 11, sets bill state 11, enables the
 * gas boost and, for CrashOfCar, forces nitro and hides the charge button. Completion removes the
 * reminder, shows the charge button again, reports the bill and hides Node4 behind a fading
 * emitter until the emitter's duration ends. It also places a bill model above that node, sends
 * the fake states again with bill state 3 and requests WheelSetup1 after 0.5 seconds.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.FTUE
{
    public class GasActionStep : BaseFtueStep
    {
        private GameObject m_reminder;
        /// <summary>
        /// Node4 under the arena's BoostNodes; it is hidden during the emitter animation and
        /// reactivated by OnEmitterAnimationFinished.
        /// </summary>
        private GameObject m_boostNode;
        /// <summary>
        /// Emitter instance, kept so OnEmitterAnimationFinished can destroy it.
        /// </summary>
        private GameObject m_boostNodeAnimation;
        public override void SetupStep()
        {
            m_reminder = ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<FtueReminderUI>("Assets/Bundles/UIPrefabs/Popup/FtueReminderUI.prefab", (ui) =>
                {
                    ui.SetReminderText(LocalizationManager.Localize(17));
                });

            Services.Get<EventManager>().SendEvent(EGameEvents.NewFtue_ShowFtueReminder, 50);
            for (int i = 0; i < 12; ++i)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.NewFtue_SetFakeActiveState, i);
            }
            Services.Get<EventManager>().SendEvent(EGameEvents.NewFtue_SetBillState, 11);
            Services.Get<EventManager>().SendEvent(EGameEvents.NewFtue_DispatchGasBoostActive, true);

            if (Services.Get<PlayerManager>().GetLocalPlayer().JoyStickType == ri.Joystick.JoyStickType.CrashOfCar)
            {
                // close boost button
                Services.Get<EventManager>().SendEvent(EGameEvents.Joystick_ForceNitroActive, true);
                Services.Get<EventManager>().SendEvent(EGameEvents.Joystick_ChargeButtonAppear, false);
            }
        }

        public override void RegisterCompleteTrigger()
        {
            base.RegisterCompleteTrigger();

            m_eventListener.ListenForEvent(EGameEvents.MainGame_EatBoostNode, OnStepComplete);
        }

        public override EventResult OnStepComplete(object eventData)
        {
            if (null != m_reminder)
                GameObject.Destroy(m_reminder);

            if (Services.Get<PlayerManager>().GetLocalPlayer().JoyStickType == ri.Joystick.JoyStickType.CrashOfCar)
            {
                // open boost button
                Services.Get<EventManager>().SendEvent(EGameEvents.Joystick_ChargeButtonAppear, true);
            }

            Services.Get<EventManager>().SendEvent(EGameEvents.NewFtue_DispatchEnergyBillCollected, null);

            m_boostNode = GameObjectUtils.FindChildByPath(Services.Get<MainGameDataManager>().Arena, "scale/BoostNodes/Node4");

            if(null != m_boostNode)
            {
                m_boostNode.SetActive(false);
                Services.Get<EventManager>().SendEvent(EGameEvents.NewFtue_ShowBottomArrow, m_boostNode.transform);
            }

            var emitterAsset = Services.Get<ResourceManager>().Load("FTUE/EmitterBaseFading", null) as GameObject;

            m_boostNodeAnimation = GameObject.Instantiate(emitterAsset) as GameObject;
            // The emitter is first parented to the node's first child and zeroed there, which
            // gives it that child's position, rotation and scale. It is then moved to the node's
            // parent, keeping its world placement, so it stays active while the node itself is
            // inactive.
            m_boostNodeAnimation.transform.SetParent(m_boostNode.transform.GetChild(0));
            m_boostNodeAnimation.transform.localPosition = Vector3.zero;
            m_boostNodeAnimation.transform.localEulerAngles = Vector3.zero;
            m_boostNodeAnimation.transform.localScale = Vector3.one;
            m_boostNodeAnimation.transform.SetParent(m_boostNode.transform.parent);

            var particleHandle = m_boostNodeAnimation.GetComponent<EmitterBaseFading>();
            particleHandle.SetCamera(Services.Get<MainGameDataManager>().CarCamera.MainCamera);
            particleHandle.Play();

            // The cleanup timer uses the emitter's own Duration, so the node reappears when the
            // effect ends.
            Services.Get<TimerManager>().Schedule(particleHandle.Duration, OnEmitterAnimationFinished);

            var quessCube = Services.Get<ResourceManager>().Load("FTUE/Bill") as GameObject;
            GameObject quessCubeInstance = null;

            if (null != quessCube)
            {
                quessCubeInstance = GameObject.Instantiate(quessCube) as GameObject;
                // The bill model sits 0.5 units above the node at half scale.
                quessCubeInstance.transform.position = m_boostNode.transform.position + Vector3.up * 0.5f;
                quessCubeInstance.transform.localScale = 0.5f * Vector3.one;
            }

            // The same twelve indices are sent again, this time followed by bill state 3 instead
            // of the 11 used in setup.
            for (int i = 0; i < 12; ++i)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.NewFtue_SetFakeActiveState, i);
            }

            Services.Get<EventManager>().SendEvent(EGameEvents.NewFtue_SetBillState, 3);
            // The next-step request is delayed 0.5 seconds, so the base completion below runs
            // first.
            Services.Get<TimerManager>().Schedule(0.5f, OnDelayNextStep);


            return base.OnStepComplete(eventData);
        }

        /// <summary>
        /// Runs once the emitter's duration has passed; it reactivates the node hidden in
        /// OnStepComplete and destroys the emitter.
        /// </summary>
        void OnEmitterAnimationFinished(Timer timer)
        {
            m_boostNode.SetActive(true);
            GameObject.Destroy(m_boostNodeAnimation);
        }

        void OnDelayNextStep(Timer timer)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.NewFtue_NextStep, FtueGameFlowManager.FtueStep.WheelSetup1);
        }
    }
}
