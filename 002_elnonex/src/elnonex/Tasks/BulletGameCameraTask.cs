using System.Collections;
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.Input;
using ELNONEX.StateManagement;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.Tasks
{
    /// <summary>
    /// Task for camera while bullet game
    /// </summary>
    public class BulletGameCameraTask : Task, IInputListener
    {
        /// <summary>
        /// car camera object
        /// </summary>
        private CarCamera m_camera;

        private Transform m_target;
        private ReplayCamera m_replayCamera;
        private MatchResultCamera m_matchResultCam;
        private IBulletCameraTarget m_vehicle;
        private bool m_replay;
        private bool m_carCrash;

        /// <summary>
        /// Constructor.
        /// </summary>
        public BulletGameCameraTask()
        {
            ListenForEvent(EGameEvents.MainGame_CameraShake, OnCameraShake);
            ListenForEvent(EGameEvents.Replay_Start, OnReplayStart);
            ListenForEvent(EGameEvents.Replay_End, OnReplayEnd);
            ListenForEvent(EGameEvents.Replay_SendLastHitData, OnLastHit, isImmediate: true);
            ListenForEvent(EGameEvents.MainGame_Goal, OnGoal, false, priority: 99);
            ListenForEvent(EGameEvents.Replay_StartTime, OnReplayStartTime);
            // Priority 99 orders the camera update against other FixedUpdate listeners. Camera
            // movement and crash shake run on the fixed physics step.
            ListenForEvent(EGameEvents.MainGame_FixedUpdate, OnFixedUpdate, false, priority: 99);//Resolved camera shaking input priority issue with BulletGameControlTask OnFixedUpdate
            ListenForEvent(EGameEvents.VirtualJoystick_Camera, OnSwitchCameraClicked);
            // These creation events arrive in any order. Each one stores its piece and retries
            // CreateCamera, and the camera is built once the target and vehicle are both set.
            ListenForEvent(EGameEvents.MainGame_BallCreated, OnBallCreated, true);
            ListenForEvent(EGameEvents.MainGame_FlagCreated, OnFlagCreated, true);
            ListenForEvent(EGameEvents.MainGame_MainVehicleCreated, OnVehicleCreated, true);
            ListenForEvent(EGameEvents.Match_Result_Cam, OnSwitchToMatchResult, true);
            ListenForEvent(EGameEvents.MainGame_CarCrash, OnCarCrash, true);
            ListenForEvent(EGameEvents.MainGame_CarRespawn, OnCarRespawn, true);
            ListenForEvent(EGameEvents.MainGame_ChangeCameraTarget, OnChangeTarget);
            ListenForEvent(EGameEvents.MainGame_ChangeAudienceCamera, OnChangeAudienceCamera);
            ListenForEvent(EGameEvents.UI_QuickPlayStreak_RecordModeButtonClicked, OnRecordModeButtonClicked);
            ListenForEvent(EGameEvents.UI_RecordMode_RecordModeBackButtonClicked, OnRecordModeBackButtonClicked);
            ListenForEvent(EGameEvents.MainGame_SetVictoryTeam, SetAnnounceUi);
            ListenForEvent(EGameEvents.UI_RecordMode_SetCameraBlur, (data) => {
                bool isUsed = (bool)data;
                m_camera.SetOverviewAnnounceEffect(isUsed);
                m_camera.SetAnnounceUi();
                return null;
            });

            m_replayCamera = new ReplayCamera();
        }

        /// <summary>
        /// Replay flag for Replay camera</summary>
        private bool Replay
        {
            // The setter does more than store the value: it publishes IsReplay and, when a camera
            // exists, switches its view.
            set
            {
                m_replay = value;
                Services.Get<MainGameDataManager>().IsReplay = value;
                if (m_camera != null)
                {
                    m_camera.SwitchToReplayCamera(m_replay);
                }
            }
            get { return m_replay; }
        }

        /// <summary>
        /// Create car camera object
        /// </summary>
        private void CreateCamera()
        {
            // The camera is built at most once, and only when both the target and the vehicle are
            // known.
            if (m_camera == null && m_target != null && m_vehicle != null)
            {
                CarCamera cameraControler = new CarCamera(m_vehicle, m_target);
                m_camera = cameraControler;
                Services.Get<MainGameDataManager>().CarCamera = m_camera;

                m_matchResultCam = new MatchResultCamera(m_camera.RootTrans);
                Services.Get<MainGameDataManager>().m_MatchResultCam = m_matchResultCam;

                m_carCrash = false;
                // Setting Replay through the property also updates the shared IsReplay flag and
                // switches the new camera out of replay view.
                Replay = false;
                m_replayCamera.Init(m_target);
                // The new camera starts in the mode stored in MainGameDataManager. The event tells
                // listeners which view is active.
                Services.Get<MainGameDataManager>().CarCamera.SetCarCamera(Services.Get<MainGameDataManager>().CameraMode);
                Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ChangePlayCameraView, Services.Get<MainGameDataManager>().CameraMode);
            }
        }

        /// <summary>
        /// Destroys camera
        /// </summary>
        private void DestroyCamera()
        {
            Destroyable.Destroy(m_camera);
            Services.Get<MainGameDataManager>().CarCamera = null;
            m_camera = null;
        }

        
        /// <summary>
        /// Pause the task.
        /// </summary>
        public override void Pause()
		{
		}
        
        /// <summary>
        /// Resume the task.
        /// </summary>
        public override void Resume()
		{
		}
        
        /// <summary>
        /// Shows or hides the view objects of the task.
        /// The view objects are the view parts that are part of the task, and may be
        /// used for decorative effects or other environment elements.
        /// Do NOT use this method to show or hide the UI view parts. Use the separate
        /// ShowUI method instead to show or hide the UI parts.
        /// </summary>
        /// <param name="show">If set to <c>true</c>, the view objects of the task are shown; otherwise the view objects are hidden.</param>
        public override void Show(bool show)
		{
		}

        /// <summary>
        /// Updates the task.
        /// </summary>
        /// <param name="deltaTime">The time in seconds since the last call to Update.</param>
        public override void Update(float deltaTime)
		{
            // Update does nothing until CreateCamera has succeeded. The replay camera only
            // advances while Replay is set.
            if (m_camera == null) return;

            if (Replay)
            {
                m_replayCamera.Update(deltaTime);
            }
		}
        

        /// <summary>
        /// OnPress to record camera slip</summary>
        public bool OnPress(Vector2 position, List<GameObject> hitObjects)
        {
            // A press that lands on UI is not claimed, so UI touches never start a camera swipe.
            if (GameUtil.GetPointerOverUIObject().Count > 0) { return false; }
            isSlideCamera = true;
            // Sliding is switched off on press and back on at swipe release. That order brackets
            // the whole drag.
            m_camera.SetIsSlide(false);

            return true;
        }

        /// <summary>
        /// OnTap, it has small
        /// </summary>
        public bool OnTap(Vector2 position, List<GameObject> hitObjects)
        {
            return false;
        }


        private bool isSlideCamera = false;
        /// <summary>
        /// OnSwipeStarted, is judge slip camera
        /// </summary>
        public bool OnSwipeStarted(Vector2 startPosition, Vector2 currentPosition, List<GameObject> hitObjects)
        {
            // A swipe is claimed only if OnPress accepted it first.
            return isSlideCamera;
        }
        
        /// <summary>
        /// OnSwipeMoved, slip camera
        /// </summary>
        public void OnSwipeMoved(Vector2 startPosition, Vector2 currentPosition, List<GameObject> hitObjects)
        {
            // The offset is measured from the swipe start, not from the last frame, so it is an
            // absolute drag distance.
            m_camera.SlideCamera(currentPosition - startPosition);
        }

        /// <summary>
        /// OnSwipeReleased, put the setting back
        /// </summary>
        public void OnSwipeReleased(Vector2 startPosition, Vector2 endPosition, List<GameObject> hitObjects)
        {
            m_camera.SetIsSlide(true);
            isSlideCamera = false;
        }

        /// <summary>
        /// Destroys the task.
        /// </summary>
        public override void Destroy()
		{
			DestroyCamera();
			base.Destroy();
        }
        /// <summary>
        /// Raises the camera shake event.
        /// </summary>
        /// <returns>null</returns>
        /// <param name="data">this camera shake's parameter</param>
        EventResult OnCameraShake(object data)
        {
            //正常以外のデータが入っている場合は無条件でスルー
            if (data == null || !(data is GameEvents.EventCameraShakeData) || m_camera == null)
                return null;

            GameEvents.EventCameraShakeData shakeSetting = data as GameEvents.EventCameraShakeData;
            m_camera.Shake(shakeSetting.Amount, shakeSetting.Time);
            return null;
        }

        /// <summary>
        /// Raises the replay start event. set camera replay mode
        /// </summary>
        /// <param name="eventData">replay flag</param>
        /// <returns>null</returns>
        EventResult OnReplayStart(object eventData)
        {
            m_carCrash = false;
            Replay = true;
            return null;
        }
        /// <summary>
        /// Raises the replay end event.
        /// </summary>
        /// <param name="eventData">null</param>
        /// <returns>null</returns>
        EventResult OnReplayEnd(object eventData)
        {
            Replay = false;
            m_carCrash = false;
            return null;
        }

        /// <summary>
        /// Raises the last hit event.set last hit player data to camera
        /// </summary>
        /// <param name="eventData">last hit player data</param>
        /// <returns>null</returns>
        EventResult OnLastHit(object eventData)
        {
            // Expects a Hashtable with a "collisionObj" GameObject that carries a BulletVehicle,
            // and an "achievementType" value. A missing piece throws.
            Hashtable data = (Hashtable)eventData;
            GameObject target = (GameObject)data["collisionObj"];
            ELNONEX.RB.Data.AchievementSettings.AchievementType type = (ELNONEX.RB.Data.AchievementSettings.AchievementType)data["achievementType"];

            BulletVehicle vehicle = target.GetComponent<BulletVehicle>();
            m_replayCamera.SetLastHitData(vehicle, vehicle.PlayerNameObj.GetPlayerName, type);

            return null;
        }
        /// <summary>
        /// Raises the goal event.set goal team to replay camera
        /// </summary>
        /// <param name="eventData">team</param>
        /// <returns>null</returns>
        EventResult OnGoal(object eventData)
        {
            // Goals raised while a replay is playing are ignored, so a replayed goal cannot
            // overwrite the stored goal team.
            if (Replay) { return null; }
            GameEvents.EventGoalData data = (GameEvents.EventGoalData)eventData;
            m_replayCamera.SetGoalTeam(data);
            return null;
        }

        /// <summary>
        /// Raises the replay start time event.set current and end time to replay camera
        /// </summary>
        /// <param name="eventData">time data</param>
        /// <returns>null</returns>
        EventResult OnReplayStartTime(object eventData)
        {
            Hashtable data = (Hashtable)eventData;
            // The "current" and "end" entries must be boxed floats, or the unboxing cast throws.
            m_replayCamera.SetReplayTime((float)data["current"], (float)data["end"]);
            return null;
        }

        /// <summary>
        /// Sets loop replay time, focused car, last hit car and team to replay camera.
        /// </summary>
        /// <param name="eventData">loop replay data</param>
        /// <returns>null</returns>
        EventResult SetLoopReplayGoal(object eventData)
        {
            Hashtable data = (Hashtable)eventData;
            m_replayCamera.SetLoopReplayTime((float)data["CurrentTime"], (float)data["EndTime"], (HitInfomation)data["LastFocusCar"], (HitInfomation)data["LastHitCar"], (ri.MainGame.TeamType)data["TeamType"]);
            return null;
        }

        /// <summary>
        ///  Fixed update
        /// </summary>
        /// <returns>null</returns>
        EventResult OnFixedUpdate(object eventData)
        {
            //Falling camera shaking
            if(m_carCrash)
            {
                // m_camera is not null-checked here, so a crash event before the camera exists
                // would throw.
                m_camera.ShakeUpdate((float)eventData);
            }
            // CarCamera Update
            if (m_camera != null)
            {
                m_camera.Update((float)eventData);
            }
            return null;
        }

        EventResult OnSwitchCameraClicked(object data)
        {
            MainGameDataManager mainGameData = Services.Get<MainGameDataManager>();
            if (mainGameData == null)
            {
                return null;
            }
            int nextCameraType;
            // With null data the mode moves to the next one and wraps around. For example, with 3
            // modes, index 2 goes to (2+1)%3 = 0. Non-null data must be a boxed int index, which
            // is used as given.
            if (data == null)
            {
                nextCameraType = ((int)mainGameData.CameraMode + 1) % System.Enum.GetNames(typeof(CarCamera.CameraMode)).Length;
            }
            else
            {
                nextCameraType = (int)data;
            }

            // The mode is stored even when no car camera exists yet, so CreateCamera picks it up
            // later.
            mainGameData.CameraMode = (CarCamera.CameraMode)nextCameraType;
            if (mainGameData.CarCamera != null)
            {
                mainGameData.CarCamera.SetCarCamera((CarCamera.CameraMode)nextCameraType);
            }

            // Send Event
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ChangePlayCameraView,
                                                            Services.Get<MainGameDataManager>().CameraMode);
            return null;

        }

        EventResult OnBallCreated(object eventData)
        {
            m_target = ((BulletGameObject)eventData).gameObject.transform;
            CreateCamera();

            return null;
        }

        EventResult OnFlagCreated(object eventData)
        {
            // A flag creation replaces the ball as the follow target if it arrives before the
            // camera exists. After that, m_target is not passed to the existing camera.
            m_target = Services.Get<MainGameDataManager>().Flag.transform;
            CreateCamera();

            return null;
        }

        EventResult OnVehicleCreated(object eventData)
        {
            m_vehicle = (IBulletCameraTarget)eventData;
            CreateCamera();

            return null;
        }

        EventResult OnSwitchToMatchResult(object p_data)
        {
            Replay = false;

            // Matchend camera move to fixed pos
            m_matchResultCam.MoveToFixedPos(new Vector3(0, 0.45f, -0.26f));
            return null;
        }

        EventResult OnCarCrash(object data)
        {
            m_carCrash = true;
            return null;
        }

        EventResult OnCarRespawn(object data)
        {
            m_carCrash = false;
            return null;
        }

        EventResult OnChangeTarget(object data)
        {
            IBulletCameraTarget vehicle = (IBulletCameraTarget)data;
            m_camera.ChangePlayer(vehicle);
            return null;
        }

        EventResult OnChangeAudienceCamera(object data)
        {
            bool isAudience = (bool)data;
            m_camera.isAudienceView = isAudience;
            return null;
        }

        EventResult OnRecordModeButtonClicked(object eventData)
        {
            // Set recordMode true
            m_replayCamera.SetRecordMode(true);

            // ReplayMode
            m_carCrash = false;
            // Entering record mode switches the car camera out of replay view. The back button
            // switches it into replay view again.
            m_camera.SwitchToReplayCamera(false);
            return null;
        }

        EventResult OnRecordModeBackButtonClicked(object eventData)
        {
            // Set recordMode true
            m_replayCamera.SetRecordMode(true);

            // ReplayMode
            m_carCrash = false;
            m_camera.SwitchToReplayCamera(true);
            return null;
        }

        EventResult SetAnnounceUi(object eventData)
        {
            // Record mode is turned on before the announce UI so the replay camera is in record
            // state while it shows.
            m_replayCamera.SetRecordMode(true);
            m_camera.SetAnnounceUi();
            return null;
        }

        EventResult SetAnnounceCamera(object evnetData)
        {
            m_replayCamera.SetRecordMode(true);
            m_camera.SetOverviewAnnounce(false);

            return null;
        }
    }
}
