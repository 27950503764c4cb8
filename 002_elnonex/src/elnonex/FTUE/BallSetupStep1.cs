/*
 * Shows the ball and its projector, switches the camera to follow the ball, and places the ball at
 * rest at a random spot. After half a second it starts BallSetup2.
 */
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.FTUE
{
	public class BallSetupStep1 : BaseFtueStep
	{
		public override void SetupStep()
		{

			Ball ball = ELNONEX.Utils.Services.Get<MainGameDataManager>().Ball;
			ball.Root.SetActive(true);
			ELNONEX.Utils.Services.Get<MainGameDataManager>().BallProjector.Root.SetActive(true);

			ELNONEX.Utils.Services.Get<MainGameDataManager>().CameraMode = CarCamera.CameraMode.FollowBall;
			ELNONEX.Utils.Services.Get<MainGameDataManager>().CarCamera.SetCarCamera(CarCamera.CameraMode.FollowBall);
			// The camera mode is stored, applied to the camera and then broadcast, so listeners
			// see the new mode.
			ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_CameraModeSwitched, ELNONEX.Utils.Services.Get<MainGameDataManager>().CameraMode);

			// z is 10 or -10 with equal odds, and x falls in [-6, 6]. For example, x 2.3 with z
			// -10 gives (2.3, 0.5, -10).
			bool bPos = 0 < UnityEngine.Random.Range(-10f, 10f);
			Vector3 pos = new Vector3(UnityEngine.Random.Range(-6f, 6f), 0.5f, bPos ? 10f : -10f);

			ball.SetAngularVelocity(Vector3.zero);
			ball.SetRotation(UnityEngine.Quaternion.identity);
			ball.SetVelocity(Vector3.zero);
			ball.SetPosition(pos);

			// The marker sits 0.75 above the ball at half scale. If it fails to instantiate, the
			// step still goes on.
			GameObject markerObj = UnityEngine.Object.Instantiate(ELNONEX.Utils.Services.Get<ResourceManager>().Load("FTUE/Bill", null)) as GameObject;
			if ((UnityEngine.Object)null != (UnityEngine.Object)markerObj)
            {
                markerObj.transform.position = pos + Vector3.up * 0.75f;
                markerObj.transform.localScale = 0.5f * Vector3.one;
			}

			Services.Get<TimerManager>().Schedule(0.5f, OnDelayNextStep);
		}

		public override ELNONEX.Event.EventResult OnStepComplete( object eventData )
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.FtueStepStart, FtueGameFlowManager.FtueStep.BallSetup2);
			return base.OnStepComplete(eventData);
		}

		private void OnDelayNextStep(Timer timer)
		{
			OnStepComplete( null );
		}
	}
}
