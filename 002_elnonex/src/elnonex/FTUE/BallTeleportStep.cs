/*
 * Places the ball at a fixed spot and hands the teleport marker and the camera to it. After two
 * seconds, it puts the camera back on the car and advances the tutorial. No event ends this step;
 * only the timer scheduled in SetupStep does, because the base trigger registration adds no
 * handlers.
 */
using UnityEngine;

using UnityEngine.UI;
using ELNONEX.HTTPRequests;
using ELNONEX.UI;
using static ELNONEX.RB.Enums;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.Service;
using ELNONEX.Joystick;
using ri.ftue;

namespace ELNONEX.FTUE {
    /// <summary>
    /// 足球Ftue
    /// </summary>
    public class BallTeleportStep : BaseFtueStep
    {
        public override void SetupStep() {
            InitController();
            InitBall();
            InitCamera();

            Services.Get<TimerManager>().Schedule(2, OnTeleportAnimationFinish);
        }

        private void InitController()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.CURSOR_JOYSTICK_REFRESH, null);
        }

        private void InitBall()
        {
            Ball ball = Services.Get<MainGameDataManager>().Ball;
            // Root and projector are switched back on because InitStep hid them. Spin and velocity
            // are zeroed so the ball rests at (0, 0.5, 12).
            ball.Root.SetActive(true);
            Services.Get<MainGameDataManager>().BallProjector.Root.SetActive(true);
            ball.SetAngularVelocity(Vector3.zero);
            ball.SetRotation(Quaternion.identity);
            ball.SetVelocity(Vector3.zero);
            ball.SetPosition(new Vector3(0f, 0.5f, 12f));

            Transform ftueTeleport = Services.Get<MainGameDataManager>().GetFTUETeleport();
            // The marker copies the ball's transform position, and INIT_BALL_TELEPORT then passes
            // the ball's transform to listeners.
            ftueTeleport.position = ball.transform.position;
            Services.Get<EventManager>().SendEvent(EGameEvents.INIT_BALL_TELEPORT, ball.transform);
        }

        private void InitCamera()
        {
            Services.Get<MainGameDataManager>().CameraMode = CarCamera.CameraMode.FollowBall;
            Services.Get<MainGameDataManager>().CarCamera.SetCarCamera(CarCamera.CameraMode.FollowBall);
            Services.Get<EventManager>().SendEvent(EGameEvents.CHANGE_CAMERA_MODE, Services.Get<MainGameDataManager>().CameraMode);
        }

        private void OnTeleportAnimationFinish(Timer timer)
        {
            OnStepComplete(null);
        }

        /// <summary>
        /// Restores FollowCar in the same three moves InitCamera used for FollowBall. It then
        /// raises FTUE_NEXT_STEP, which makes the flow manager destroy this step and start the next
        /// one.
        /// </summary>
        public override EventResult OnStepComplete(object eventData) {
            Services.Get<MainGameDataManager>().CameraMode = CarCamera.CameraMode.FollowCar;
            Services.Get<MainGameDataManager>().CarCamera.SetCarCamera(CarCamera.CameraMode.FollowCar);
            Services.Get<EventManager>().SendEvent(EGameEvents.CHANGE_CAMERA_MODE, Services.Get<MainGameDataManager>().CameraMode);
            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_NEXT_STEP, null);
            return base.OnStepComplete(eventData);
        }
    }
}
