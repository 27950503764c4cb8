using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ELNONEX.StateManagement;
using ELNONEX.Event;
using static GameEvents;
using ELNONEX.Utils;
using ELNONEX.Input;

namespace ELNONEX.Tasks
{
    /// <summary>
    /// Builds the match cameras and chooses which one moves each frame. A CarCamera follows the
    /// player's car, or no car, along with the ball; a ReplayCamera and a MatchResultCamera are
    /// built as well, and they are published on MainGameDataManager. In normal play the car camera
    /// advances on the MainGame_LateUpdate event, while during a replay the replay camera advances
    /// in Update. Replay start and end events flip m_replay, whose setter also updates the data
    /// manager's IsReplay and switches the car camera. A press outside the UI starts a camera
    /// slide, swipes move the camera, and release ends the slide.
    /// </summary>
    public class CarCameraTask : Task, IInputListener
    {
        private CarCamera m_camera = null;
        private Transform m_ball = null;
        private ReplayCamera m_replayCamera = null;
        private MatchResultCamera m_matchResultCam = null;
        private bool _replay = false;

        private bool m_isSlideCamera = false;

        /// <summary>
        /// The setter calls m_camera, so it may only be set after m_camera is assigned, as
        /// CreateCamera does.
        /// </summary>
        public bool m_replay{
            get {
                return _replay;
            }
            set{
                _replay = value;
                Services.Get<MainGameDataManager>().IsReplay = value;
                m_camera.SwitchToReplayCamera(_replay);
            }
        }

        public CarCameraTask ()
        {
            CreateCamera();
            ListenForEvent(EGameEvents.MainGame_CameraShake,    OnCameraShake,      false, 0);
            ListenForEvent(EGameEvents.Replay_Start,          OnReplayStart,      false, 0);
            ListenForEvent(EGameEvents.Replay_End,      OnReplayEnd,    false, 0);
            ListenForEvent(EGameEvents.Replay_SendLastHitData,      OnLastHit,    true, 0);
            ListenForEvent(EGameEvents.MainGame_Goal,      OnGoal,    false, 0);
            ListenForEvent(EGameEvents.Replay_StartTime,        OnReplayStartTime,    false, 0);
            ListenForEvent(EGameEvents.MainGame_LateUpdate,     OnLateUpdate,       false, 99);
            ListenForEvent(EGameEvents.MainGame_GameReset,      OnGameReset,        false, 0);
            ListenForEvent(EGameEvents.Match_Result_Cam, OnSwitchToMatchResult, true, 0);
        }

        private void CreateCamera ()
        {
            CarCamera cam= null;
            if (Services.Get<MainGameDataManager>().MyCar != null)
            {
                // The check is on MyCar, but the camera is given MyBulletCar.
                cam = new CarCamera(Services.Get<MainGameDataManager>().MyBulletCar, Services.Get<MainGameDataManager>().Ball.transform);
            }
            else
            {
                cam = new CarCamera(null, Services.Get<MainGameDataManager>().Ball.transform);
            }
            Services.Get<MainGameDataManager>().CarCamera = m_camera = cam;
            // This runs after m_camera is assigned because the setter uses it.
            m_replay = false;
            m_replayCamera = new ReplayCamera(Services.Get<MainGameDataManager>().Ball.transform);

            // The match-result camera works from the car camera's root transform.
            m_matchResultCam = new MatchResultCamera( m_camera.RootTrans );
			Services.Get<MainGameDataManager>().m_MatchResultCam = m_matchResultCam;
        }

        private void DestroyCamera ()
        {
            Destroyable.Destroy(m_camera);
            m_camera = null;
        }

        public override void Pause ()
        {
        }

        public override void Resume ()
        {
        }

        public override void Show(bool show)
        {
        }

        public override void Update(float deltaTime)
        {
            if (m_camera == null) return;

            if (m_replay){
                m_replayCamera.Update(deltaTime);
            }else {
                // Outside replays, the time scale is forced back to 1 each update, so any scale
                // left over from a replay is undone.
                if (Time.timeScale != 1.0f){
                    Time.timeScale = 1.0f;
                }
            }
        }

        public bool OnPress(Vector2 position, List<GameObject> hitObjects)
        {
            // A press over a UI element is refused so that it doesn't start a camera slide.
            if(GameUtil.IsPointerOverUIObject())
            {
                return false;
            }
            m_isSlideCamera = true;
            m_camera.SetIsSlide(false);
            return true;
        }

        public bool OnTap(Vector2 position, List<GameObject> hitObjects)
        {
            return false;
        }

        public bool OnSwipeStarted(Vector2 startPosition, Vector2 currentPosition, List<GameObject> hitObjects)
        {
            // A swipe is accepted only after OnPress has started a slide.
            return m_isSlideCamera;
        }

        public void OnSwipeMoved(Vector2 startPosition, Vector2 currentPosition, List<GameObject> hitObjects)
        {
            // The offset passed is the total offset from the swipe start, not a per-frame delta.
            m_camera.SlideCamera(currentPosition - startPosition);
        }

        public void OnSwipeReleased(Vector2 startPosition, Vector2 endPosition, List<GameObject> hitObjects)
        {
            m_camera.SetIsSlide(true);
            m_isSlideCamera = false;
        }

        public override void Destroy()
        {
            DestroyCamera();

            base.Destroy();
        }

        EventResult OnCameraShake (object data)
        {
            EventCameraShakeData shakeData = data as EventCameraShakeData;
            m_camera.Shake(shakeData.Amount, shakeData.Time);

            return null;
        }

        EventResult OnGameReset (object eventData)
        {
            // Re-targets the camera to the player's bullet car after a reset, when a player car
            // exists.
            if (m_camera != null && Services.Get<MainGameDataManager>().MyCar != null){
                m_camera.ChangePlayer(Services.Get<MainGameDataManager>().MyBulletCar);
            }
            return null;
        }

         EventResult OnReplayStart (object eventData)
        {
            m_replay = true;
            return null;
        }

        EventResult OnReplayEnd (object eventData)
        {
            m_replay = false;
            return null;
        }

		private EventResult OnSwitchToMatchResult(object p_data)
		{   
			// Moves the camera to a fixed point and starts its sequence, then hides the ball and
			// its projector for the result view.
			m_matchResultCam.MoveToFixedPos( new Vector3( 0, 0.45f, -0.26f ) );
			m_matchResultCam.StartMovingSequence();
			Services.Get<MainGameDataManager>().Ball.gameObject.SetActive( false );
			Services.Get<MainGameDataManager>().BallProjector.Root.gameObject.SetActive( false );
		   	return null;
		}


        EventResult OnLastHit(object eventData)
        {
            // The payload is a Hashtable with "collisionObj" (the hitting GameObject) and
            // "achievementType"; the hitter's IBulletVehicle is handed to the replay camera.
            Hashtable data = (Hashtable)eventData;
            GameObject hitPlayer = (GameObject)data[ "collisionObj" ];
            ELNONEX.RB.Data.AchievementSettings.AchievementType achType = ( ELNONEX.RB.Data.AchievementSettings.AchievementType ) data[ "achievementType" ];
            IBulletVehicle vehicle = hitPlayer.GetComponent<IBulletVehicle>();

            m_replayCamera.SetLastHitData(vehicle, string.Empty, achType );
            return null;
        }

        
        EventResult OnGoal(object eventData)
        {
            // Goals raised while a replay is playing are ignored so that they don't overwrite the
            // scoring team set for it.
            if (m_replay) return null;
            EventGoalData goalData = (EventGoalData)eventData;
            m_replayCamera.SetGoalTeam(goalData);
            return null;
        }

        EventResult OnReplayStartTime (object eventData)
        {
            Hashtable ht = (Hashtable)eventData;
            // The "current" and "end" values are unboxed as float, so they must be stored as
            // float.
            m_replayCamera.SetReplayTime((float)ht["current"], (float)ht["end"]);
            return null;
        }

        EventResult OnLateUpdate (object eventData)
        {
            if (!m_replay){
                // The event payload is unboxed as the frame's float delta time.
                m_camera.Update((float)eventData);
            }
            
            return null;
        }
    }
}
