/*
 * Prepares the gas tutorial. It stops item countdowns and the countdown time, switches the
 * joystick visuals to FTUE, and hides the power bar, time bar, accelerate button and boost button.
 * It puts the camera in follow-car mode and moves the first vehicle to a fixed start point. It
 * then hides boost node Node12 behind a fading emitter with a bill model above it, and shows an
 * introduction popup chosen by joystick type. Either popup's button completes the step, which
 * destroys the popup, restores the time bar for DpadMoba only and requests GasAction.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.FTUE
{
    public class GasSetupStep : BaseFtueStep
    {
        /// <summary>
        /// Popup from whichever branch ran, kept so completion can destroy it.
        /// </summary>
        private GameObject m_introductionUi;
        private GameObject m_boostNode;
        private GameObject m_boostNodeAnimation;
        public override void SetupStep()
        {
            //stop the game
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_NewItemCountdown, false);
            Services.Get<MainGameDataManager>().JoyStickVisualTypeValue = ri.Joystick.JoyStickVisualType.FTUE;

            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_StopCountdowmTime, null);

            // stop the game
            Services.Get<EventManager>().SendEvent(EGameEvents.NewFtue_DispatchJoystickActive, true);
            Services.Get<EventManager>().SendEvent(EGameEvents.NewFtue_DispatchPowerBarVisible, false);
            Services.Get<EventManager>().SendEvent(EGameEvents.NewFtue_DispatchTimeBarVisible, false);
            Services.Get<EventManager>().SendEvent(EGameEvents.Joystick_AcceButtonAppear, false);
            Services.Get<EventManager>().SendEvent(EGameEvents.Joystick_BoostButtonAppear, false);

            // camera
            Services.Get<MainGameDataManager>().CameraMode = CarCamera.CameraMode.FollowCar;
            // The mode is stored on the data manager, applied to the car camera, and then
            // broadcast using the stored value, so listeners receive the same mode.
            Services.Get<MainGameDataManager>().CarCamera.SetCarCamera(CarCamera.CameraMode.FollowCar);
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_CameraStateChange, Services.Get<MainGameDataManager>().CameraMode);

            // car position
            var playerPalyer = WorldSimulator.instance.gameVehicleManager.GetAllBulletVehicles()[0];
            // The first entry of GetAllBulletVehicles is the one moved; it is placed just above
            // the ground at y = 0.05 and z = -6.5.
            playerPalyer.SetPosition(new Vector3(0.0f, 0.05f, -6.5f));

            // Boost node
            m_boostNode = GameObjectUtils.FindChildByPath(Services.Get<MainGameDataManager>().Arena, "scale/BoostNodes/Node12");

            // Node12 may not be found, so each use of m_boostNode in this method has its own null
            // check; a found node is hidden, and the bottom arrow is pointed at it.
            if(null != m_boostNode)
            {
                m_boostNode.SetActive(false);
                Services.Get<EventManager>().SendEvent(EGameEvents.NewFtue_ShowBottomArrow, m_boostNode.transform);
            }

            if (null != m_boostNode)
            {
                // The emitter is created only when the node exists, so OnEmitterAnimationFinished
                // is scheduled only in that case and can use m_boostNode directly.
                var emitterAsset = Services.Get<ResourceManager>().Load("FTUE/EmitterBaseFading", null) as GameObject;

                m_boostNodeAnimation = GameObject.Instantiate(emitterAsset) as GameObject;
                // This uses the same parenting trick as GasActionStep.
                m_boostNodeAnimation.transform.SetParent(m_boostNode.transform.GetChild(0));
                m_boostNodeAnimation.transform.localPosition = Vector3.zero;
                m_boostNodeAnimation.transform.localEulerAngles = Vector3.zero;
                m_boostNodeAnimation.transform.localScale = Vector3.one;
                m_boostNodeAnimation.transform.SetParent(m_boostNode.transform.parent);

                var particleHandle = m_boostNodeAnimation.GetComponent<EmitterBaseFading>();
                particleHandle.SetCamera(Services.Get<MainGameDataManager>().CarCamera.MainCamera);
                particleHandle.Play();

                // Node reactivation and emitter cleanup are timed to the emitter's Duration.
                Services.Get<TimerManager>().Schedule(particleHandle.Duration, OnEmitterAnimationFinished);
            }

            var quessCube = Services.Get<ResourceManager>().Load("FTUE/Bill") as GameObject;
            GameObject quessCubeInstance = null;

            // The bill model is placed 0.5 units above Node12 at half scale, and only when both
            // the asset and the node were found.
            if (null != quessCube && null != m_boostNode)
            {
                quessCubeInstance = GameObject.Instantiate(quessCube) as GameObject;
                quessCubeInstance.transform.position = m_boostNode.transform.position + Vector3.up * 0.5f;
                quessCubeInstance.transform.localScale = 0.5f * Vector3.one;
            }

            Services.Get<EventManager>().SendEvent(EGameEvents.New_Ftue_ShowChronometer, false);

            Services.Get<AnalyticsManager>().OnFtueStepNormal(AnalyticsManager.FTUEType.GAS_SETUP);

			// DpadMoba gets the joystick gas introduction. Every other joystick type gets a
			// dynamic popup aimed at Node12 when it was found, with close blocking turned on.
			if(Services.Get<PlayerManager>().GetLocalPlayer().JoyStickType == ri.Joystick.JoyStickType.DpadMoba)
			{
	            m_introductionUi = ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<JoystickIntroductionUi>("Assets/Bundles/UIPrefabs/Popup/JoystickIntroductionUi.prefab", (p_popup) =>
	            {
	                p_popup.SetIndroductionGasText(LocalizationManager.Localize(17));
	                p_popup.PlayGasIntroductionAnimation();
	                p_popup.RegisterCallback(OnClickGasButton);
	            });
			}
			else
			{
				m_introductionUi = ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<DynamicIntroductionUI>("Assets/Bundles/UIPrefabs/Popup/DynamicIntroductionUI.prefab", (p_popup) =>
	            {
	                if (null != m_boostNode)
	                    p_popup.SetTarget(m_boostNode.transform);
	                p_popup.SetDescription(LocalizationManager.Localize(446));
	                p_popup.SetButtonCallback(OnClickGasButton);
	                p_popup.PlayAnimation();
					p_popup.SetCloseBlock(true);
	            });
			}
        }


        /// <summary>
        /// Reactivates Node12 and destroys the emitter once the effect has played.
        /// </summary>
        void OnEmitterAnimationFinished(Timer timer)
        {
            m_boostNode.SetActive(true);
            GameObject.Destroy(m_boostNodeAnimation);
        }

        public override EventResult OnStepComplete(object eventData)
        {
            if(null != m_introductionUi)
                GameObject.Destroy(m_introductionUi);
			// Only DpadMoba gets the time bar back here; for other joystick types it stays hidden
			// as setup left it.
			if(Services.Get<PlayerManager>().GetLocalPlayer().JoyStickType == ri.Joystick.JoyStickType.DpadMoba)
			{
            	Services.Get<EventManager>().SendEvent(EGameEvents.NewFtue_DispatchTimeBarVisible, true);
			}
            Services.Get<EventManager>().SendEvent(EGameEvents.NewFtue_NextStep, FtueGameFlowManager.FtueStep.GasAction);

            return base.OnStepComplete(eventData);
        }

        /// <summary>
        /// Both popup variants use this as their button callback, so either one ends the step.
        /// </summary>
        private void OnClickGasButton()
        {
            OnStepComplete(null);
        }
    }
}
