/*
 * Guides the player to drive forward onto a single boost node, and finishes when that node is
 * eaten. SetupStep hides the skip button and registers the forward button and steer stick. It also
 * puts the camera in follow mode, places the car, leaves one boost node type enabled, spawns one
 * node, shows the gas hint and sends analytics. Update and OnUpdateInterating share the hint flag
 * and the idle timer: pressing forward hides the hint, and five idle seconds bring it back.
 * RegisterCompleteTrigger wires both handlers, and OnStepComplete tears down input and ends the
 * step.
 */
using UnityEngine;

using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.FTUE
{
    public class GasStep : BaseFtueStep
    {
        /// <summary>
        /// Seconds without forward input before the hint is shown again. The count runs only while
        /// the hint is hidden.
        /// </summary>
        private const float NO_INTERACT_TIME         = 5.0f;

        private bool        m_introductionShowUp     = false;
        private float       m_timer                  = 0.0f;
        private bool        m_interacting            = false;

        public GasStep() : base()
        {
        }

        public override void SetupStep()
        {
            InitUI();
            InitController();
            InitCamera();
            InitCar();
            InitBoostNode();
            InitMessage();
            InitIntroduction();
            SendAnalytics();
        }

        private void InitUI()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_SHOW_SKIP_BUTTON, false);
        }

        private void InitController()
        {
            Services.Get<MainGameDataManager>().JoyStickVisualTypeValue = ri.Joystick.JoyStickVisualType.FTUE;
            Services.Get<EventManager>().SendEvent(EGameEvents.Input_RegisterForwardButton);
            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_JoyStick_Active, true);
            Services.Get<EventManager>().SendEvent(EGameEvents.Input_RegisterSteerStick);
            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_SpeedometerAppear, true);
        }

        private void InitCamera()
        {
            // The mode is stored on the data manager first, so the event below broadcasts the same
            // value that was just applied to the camera.
            Services.Get<MainGameDataManager>().CameraMode = CarCamera.CameraMode.FollowCar;
            Services.Get<MainGameDataManager>().CarCamera.SetCarCamera(CarCamera.CameraMode.FollowCar);
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_MainCameraChange, Services.Get<MainGameDataManager>().CameraMode);
        }

        private void InitCar()
        {
            BulletVehicle car = Services.Get<MainGameDataManager>().MyBulletCar;
            // The car starts at z -6.5 and just above the ground at y 0.05, with identity
            // rotation. UpdatePhysics runs after both setters.
            car.SetPosition(new Vector3(0, 0.05f, -6.5f));
            car.SetRotation(Quaternion.identity);
            car.UpdatePhysics();
        }

        private void InitBoostNode()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_BoostNodeVisible, true);
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_BoostNodeCatchRadius, 50);
            // Disables all twelve types from 0 through 11, so only type 11, re-enabled just below,
            // stays active.
            for (int i = 0; i < 12; i++)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_DisableBoostNodeType, i);
            }
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_EnableBoostNodeType, 11);
            // The node is looked up by path under the arena. When the path finds nothing, no node
            // is force-spawned.
            GameObject nodeGo = GameObjectUtils.FindChildByPath(Services.Get<MainGameDataManager>().Arena, "BoostNodes/Node12");
            if (null != nodeGo)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ForceSpawnBoostNode, nodeGo.transform);
            }
        }

        private void InitMessage()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_UPDATE, LocalizationManager.Localize(ETextContent.FTUE_TEXT_25));
        }

        private void InitIntroduction()
        {
            SetIntroduction(true);
        }

        private void SetIntroduction(bool show)
        {
            // The flag is stored before it is sent, so Update's early return and the UI hint
            // agree.
            m_introductionShowUp = show;
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_SHOW_GAS_INFO, m_introductionShowUp);
        }

        private void SendAnalytics()
        {
            Services.Get<CountlyService>().SendFtue(CountlyService.FTUEType.TAP_GAS);
        }

        public override void Update(float deltaTime)
        {
            // While the hint is shown the idle timer is frozen. It only counts between a release
            // of the forward control and the next press.
            if (m_introductionShowUp)
            {
                return;
            }

            if (m_interacting)
            {
                return;
            }

            m_timer += deltaTime;
            // m_timer is not cleared here. It is cleared on the next forward press, which also
            // hides the hint. Example: a release at time t with no further press shows the hint at
            // t + 5.
            if (m_timer >= NO_INTERACT_TIME)
            {
                SetIntroduction(true);
            }
        }

        public override void RegisterCompleteTrigger()
        {
            base.RegisterCompleteTrigger();
            // Eating a boost node completes the step. Forward-button events only drive the hint
            // timer.
            m_eventListener.ListenForEvent(EGameEvents.MainGame_EatBoostNode, OnStepComplete);
            m_eventListener.ListenForEvent(EGameEvents.VirtualJoystick_Forward, OnUpdateInterating);
        }

        public override EventResult OnStepComplete(System.Object eventData)
        {
            // Steer stick input is removed and the hand is hidden before the FTUE end event and
            // the base completion run.
            Services.Get<EventManager>().SendEvent(EGameEvents.Input_UnRegisterSteerStick);
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_SHOW_HAND, false);
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_END);
            return base.OnStepComplete(eventData);
        }

        private EventResult OnUpdateInterating(System.Object eventData)
        {
            // The payload must be a bool, since the cast throws for anything else. Only a press
            // (true) resets the timer and hides the hint; a release just lets Update start
            // counting.
            m_interacting = (bool)eventData;

            if (m_interacting)
            {
                m_timer = 0.0f;
                SetIntroduction(false);
            }
            return null;
        }
    }
}
