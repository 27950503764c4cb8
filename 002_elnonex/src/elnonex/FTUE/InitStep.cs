/*
 * Plays the opening cut-scene. SetupStep hides the UI and the ball, fades in crowd sounds and
 * requests the opening bundle. The load callback spawns the animation, pins the player's car under
 * its CarParent and moves the camera onto an anchor. Three events then switch camera anchors, hand
 * car and camera back to play and advance the tutorial.
 */
using UnityEngine;
using ELNONEX.Event;
using static ELNONEX.RB.Enums;
using ELNONEX.Utils;
using ELNONEX.Res;
using ELNONEX.UI;
using ri.ftue;

namespace ELNONEX.FTUE {
    public class InitStep : BaseFtueStep
    {
        private Animator m_animator;
        private Transform m_carParent;
        private BulletVehicle m_bulletVehicle;

        public override void SetupStep() {
            Services.Get<EventManager>().SendEvent(EGameEvents.OPENING_ANIMATION_COMPLETE, false);
            Services.Get<EventManager>().SendEvent(EGameEvents.SET_FTUE_OPENING, true);


            MainUiManager.Instance.UiCanvas.gameObject.SetActive(false);
            Services.Get<MainGameDataManager>().Ball.Root.SetActive(false);
            Services.Get<MainGameDataManager>().BallProjector.Root.SetActive(false);

            Ball ball = Services.Get<MainGameDataManager>().Ball;
            Vector3 ballPos = ball.GetPosition();
            // Only the height is reset and the velocity cleared; x and z keep the ball's current
            // position.
            ballPos.y = 0.5f;
            ball.SetPosition(ballPos);
            ball.SetVelocity(Vector3.zero);

            // Raises ADD_JOY_SCORE twelve times, with indices 0 through 11.
            for (int i = 0; i < 12; i++)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.ADD_JOY_SCORE, i);
            }

            SoundManager.Instance.PlaySfxVolumeFade(true, SoundManager.SFX_DEFINE.SFX_CROWD, 0.0f, 0.5f, true, 5.0f);
            SoundManager.Instance.PlaySfxVolumeFade(true, SoundManager.SFX_DEFINE.SCC_CROWD_INTENSIFYING, 0.0f, 0.5f, true, 5.0f);

            // Loading is asynchronous, so m_animator and the car fields stay null until
            // InitOpeningAnimation runs. Update and Destroy check for null because of this.
            Services.Get<ResourceManager>().LoadBundleAssetAsync("OpeningIntroController", "ftue/opening", InitOpeningAnimation, null);
        }

        private void InitOpeningAnimation(AssetbundleAssets res, string assetName, object userData)
        {
            GameObject obj = Object.Instantiate(res.asset as GameObject);
            m_animator = obj.GetComponent<Animator>();
            SetCameraParent("CameraParent (1)");

            m_carParent = GameObjectUtils.FindChild(m_animator.gameObject, "CarParent").transform;
            m_bulletVehicle = Services.Get<MainGameDataManager>().MyBulletCar;
            // The vehicle stays disabled and parented until OnAnimationFinish re-enables and
            // unparents it.
            m_bulletVehicle.enabled = false;
            m_bulletVehicle.transform.SetParent(m_carParent);
            m_bulletVehicle.transform.localPosition = Vector3.zero;
            m_bulletVehicle.transform.localEulerAngles = Vector3.zero;

            m_animator.SetTrigger("Play");
        }

        private void SetCameraParent(string parentName)
        {
            Transform parent = GameObjectUtils.FindChild(m_animator.gameObject, parentName).transform;
            CarCamera carCamera = Services.Get<MainGameDataManager>().CarCamera;
            // The rig gets no player and a fixed root pose. The camera itself sits on the anchor
            // with zero local offset and rotation, so the animated anchor alone sets the view.
            carCamera.ChangePlayer(null);
            carCamera.RootTrans.position = new Vector3(0f, 0.6080558f, -6.699981f);
            carCamera.RootTrans.localEulerAngles = new Vector3(10f, 0f, 0f);

            Transform cameraTrans = carCamera.MainCamera.transform;
            cameraTrans.SetParent(parent);
            cameraTrans.localPosition = Vector3.zero;
            cameraTrans.localEulerAngles = Vector3.zero;
        }


        public override void Destroy() {
            base.Destroy();

            if (null != m_animator)
            {
                Object.Destroy(m_animator.gameObject);
            }
        }


        /// <summary>
        /// Must follow the base call, which creates the listener these handlers are added to.
        /// </summary>
        public override void RegisterCompleteTrigger() {
            base.RegisterCompleteTrigger();
            m_eventListener.ListenForEvent(EGameEvents.FTUE_SECOND_ANIMATION_PLAY, OnSecondAnimationPlay);
            m_eventListener.ListenForEvent(EGameEvents.FTUE_THIRD_ANIMATION_PLAY, OnThirdAnimationPlay);
            m_eventListener.ListenForEvent(EGameEvents.FTUE_ANIMATION_FINISH, OnAnimationFinish);
        }

        private EventResult OnSecondAnimationPlay(object eventData)
        {
            SetCameraParent("CameraParent (2)");
            return null;
        }

        private EventResult OnThirdAnimationPlay(object eventData)
        {
            SetCameraParent("CameraParent");
            return null;
        }

        private EventResult OnAnimationFinish(object eventData)
        {
            // Clearing m_carParent first stops Update from re-pinning the car once it is
            // unparented.
            m_carParent = null;

            m_bulletVehicle.transform.SetParent(null);
            m_bulletVehicle.enabled = true;
            CarCamera carCamera = Services.Get<MainGameDataManager>().CarCamera;
            carCamera.ChangePlayer(m_bulletVehicle);
            Transform cameraTrans = carCamera.MainCamera.transform;
            // Only the local position is zeroed here; the camera's rotation relative to the rig is
            // not reset.
            cameraTrans.SetParent(carCamera.RootTrans);
            cameraTrans.localPosition = Vector3.zero;
            MainUiManager.Instance.UiCanvas.gameObject.SetActive(true);
            OnStepComplete(null);
            return null;
        }

        public override EventResult OnStepComplete(object eventData)
        {
            // The animation object is destroyed here, and FTUE_NEXT_STEP then makes the manager
            // call Destroy on this step too.
            if (null != m_animator)
            {
                Object.Destroy(m_animator.gameObject);
            }
            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_NEXT_STEP, null);
            return base.OnStepComplete(eventData);
        }

        override public void Update(float deltaTime)
        {
            if(null != m_bulletVehicle && null != m_carParent)
            {
                m_bulletVehicle.transform.SetParent(m_carParent);
                m_bulletVehicle.transform.localPosition = Vector3.zero;
                m_bulletVehicle.transform.localEulerAngles = Vector3.zero;
            }

            // Runs before loading and after the finish as well, zeroing the camera's offset from
            // whatever parent it has each frame.
            CarCamera carCamera = Services.Get<MainGameDataManager>().CarCamera;
            carCamera.MainCamera.transform.localPosition = Vector3.zero;
        }
    }
}
