/*
 * Records, frame by frame, the pose and effect state of up to ten registered physics bodies (cars
 * and the ball) into a time-bounded queue of pooled ReplayTimestep snapshots, then plays them back
 * by writing that state into the rigid bodies. Register and Unregister fill a fixed slot array,
 * and a slot's index is also its index into every snapshot's transformData, so slot i means the
 * same object when recording and when replaying. Update runs RecordUpdate while m_record is set
 * and ReplayUpdate while m_replay is set, and the Start methods switch these flags. StartReplay
 * trims the queue to the last _replayTime seconds and stores it as a group in m_LoopReplayList,
 * which the loop methods later reload into the queue. The class also drives Megacool screen
 * recordings named by a running index, keeps goal summaries for the game-over share prompt, and
 * poses the winning cars for the victory scene.
 */
namespace ELNONEX.Replay {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using ri.MainGame;
    using ELNONEX.Event;
    using ELNONEX.HTTPRequests;
    using ELNONEX.Networking.Messages;
    using ELNONEX.Utils;
    using UnityEngine;
    using Vector3 = UnityEngine.Vector3;
    using Quaternion = UnityEngine.Quaternion;
    using Object = UnityEngine.Object;

    /// <summary>
    /// Implements IUpdatable so that an outside updater drives Update. Other game systems are
    /// reached through Services.Get lookups at each call; the only one held in a field is the car
    /// camera, which is fetched again whenever it is found null.
    /// </summary>
    public class ReplayManager : IUpdatable {
        /// <summary>
        /// 정보
        /// </summary>
        /// <param name="uniqueId">고유 ID. 다른 오브젝트와 구분하기 위한 ID값</param>
        /// <param name="gameObject"> 게임 오브젝트 > 인스턴스</param>
        /// <param name="rigidBody"> 리지드보디</param>
        /// <param name="inUse"> 사용 중</param>
        struct TransformCacheItem {
            /// <summary>
            /// A slot counts as live only while inUse is true. Unregister clears this flag and
            /// rigidBody but leaves uniqueId and the component references in place, and methods
            /// that loop over the whole array test only those references.
            /// </summary>
            public bool                 inUse;
            public string               uniqueId;
            public BulletUnity.BRigidBody rigidBody;
            /// <summary>
            /// Register fills at most one of these two: the vehicle when the body has a boost-trail
            /// child, otherwise the Ball on the body. Either can still be null if that component is
            /// absent.
            /// </summary>
            public BulletVehicle        m_bulletVehicle;
            public Ball            m_bulletBall;
        }

        /// <summary>
        /// High-water mark of handed-out slots. Every per-slot loop in recording and replay stops
        /// here. It shrinks only when the topmost slot is unregistered, so a freed slot below it
        /// stays a gap until Register reuses it.
        /// </summary>
        private uint                 m_nextTransCacheItemId;

        /// <summary>
        /// 게임 오브젝트 최대 갯수
        /// </summary>
        private const uint MAX_TRANS_CACHE_ITEMS = 10;

        /// <summary>
        /// A null value means no goal is pending. Both replay updates test it before firing goal
        /// events and clear it once the goal segment has finished.
        /// </summary>
        private GameEvents.EventGoalData m_goalData;
        /// <summary>
        /// Taken from RiTime.RealTime, the same clock RecordUpdate uses to stamp snapshots, so it
        /// can be compared directly with currentTime during playback.
        /// </summary>
        private float                    m_goalTime;
        /// <summary>
        /// Timestamp of the newest snapshot in the segment being played. StartReplay reads it from
        /// the queue tail, and StartLoopReplay reads it from the stored group.
        /// </summary>
        private float                    m_endTime;
        /// <summary>
        /// Set only by StartLoopReplay. It is the lower bound of the progress fraction sent on
        /// every LoopReplayUpdate.
        /// </summary>
        private float                    m_startTime;
        /// <summary>
        /// Non-null while an end-card timer is scheduled. LoopReplayUpdate schedules one only when
        /// this is null, and StartLoopReplay removes the timer and nulls the field before a new
        /// loop starts.
        /// </summary>
        private Timer                    m_endCardTimer;
        /// <summary>
        /// Set through SetRecordMode. In record mode a loop ends by sending NEXT_RECORD_REQUEST
        /// instead of restarting, and it also shows the end card.
        /// </summary>
        private bool                     isRecordMode;
        private CarCamera                m_camera;
        /// <summary>
        /// Goal summary strings built by GoalSave, with duplicates skipped. OnGameOver sends them
        /// as an array.
        /// </summary>
        private List<string>             goalList;
        private List<string>             saveList;

        /// <summary>
        /// 게임 오브젝트
        /// </summary>
        private TransformCacheItem[] m_transformCache = new TransformCacheItem[MAX_TRANS_CACHE_ITEMS];

        /// <summary>
        /// 게임 오브젝트(id : residxtransform)
        /// </summary>
        private Dictionary<string, uint> m_transformIdMap = new Dictionary<string, uint>();

        /// <summary>
        /// 현재 게임 오브젝트
        /// </summary>
        private Dictionary<string, string> m_gameObjectInfo = new Dictionary<string, string>();

        /// <summary>
        /// Update checks m_record first, so if both flags were set only recording would run. The
        /// Start methods set them so that they exclude each other, and StartLoopReplay clears both.
        /// </summary>
        private bool m_record;
        private bool m_replay;

        /// <summary>
        /// 마지막 기록 시간
        /// </summary>
        private float lastRecordTime;

        /// <summary>
        /// 현재 시간
        /// </summary>
        private float currentTime;

        /// <summary>
        /// 조건 확인 할 대상
        /// </summary>
        private ReplayTimestep preFrame;

        /// <summary>
        /// 리플레이 시간
        /// </summary>
        private float _replayTime = Services.Get<DebugDataManager>().DebugData.ReplayTime;

        /// <summary>
        /// 리플레이 데이터
        /// </summary>
        private Queue<ReplayTimestep> replayData;

        /// <summary>
        /// 현재 리플레이 구조체
        /// </summary>
        private ReplayTimestep _cacheReplayTimestep;

        /// <summary>
        /// 리플레이 구조체 풀
        /// </summary>
        private ELNONEX.Pool.StructPool<ReplayTimestep> _replayTimestepPool;

        /// <summary>
        /// 현재 캐시 구조체
        /// </summary>
        private TransformCacheItem _cacheTransformCacheItem;

        /// <summary>
        /// 이전 트랜스폼 정보
        /// </summary>
        private TransformData _preTransformData;

        /// <summary>
        /// 지나간 트랜스폼 정보
        /// </summary>
        private TransformData _lerpTransformData;

        /// <summary>
        /// 다중 리플레이 리스트
        /// </summary>
        public LoopReplayList m_LoopReplayList = new LoopReplayList();

        /// <summary>
        /// 다중 리플레이 인덱스
        /// </summary>
        private int _multipleRecordsIdx=1;

        /// <summary>
        /// 다중 리플레이 인덱스
        /// </summary>
        private int _loopReplayIndex;

        /// <summary>
        /// Fills the pool with 300 timesteps. Each one gets its own transformData array sized to
        /// the slot count, so RecordUpdate can reuse them instead of allocating every frame. Both
        /// trimming loops hand dequeued steps back through RecoveryStruct.
        /// </summary>
        public ReplayManager() {
            replayData = new Queue<ReplayTimestep>();
            // New struct arrays already default to false, so this only makes the starting state of
            // every slot explicit.
            for (int i = 0; i < MAX_TRANS_CACHE_ITEMS; ++i) {
                m_transformCache[i].inUse = false;
            }

            _replayTimestepPool = new ELNONEX.Pool.StructPool<ReplayTimestep>(1);
            for (int i = 0; i < 300; i++) {
                ReplayTimestep replayTimestep = new ReplayTimestep();
                // The array length equals MAX_TRANS_CACHE_ITEMS, so every slot index below the
                // high-water mark has an entry in each pooled snapshot.
                replayTimestep.transformData = new TransformData[MAX_TRANS_CACHE_ITEMS];
                _replayTimestepPool.RecoveryStruct(replayTimestep);
            }

            // Replaces the instance made by the field initializer. Init is called only on this
            // second instance.
            m_LoopReplayList = new LoopReplayList();
            m_LoopReplayList.Init();

            // This can still be null at construction time. InitMegacool and the lazy checks in
            // StartLoopReplay and SetRecordMode fetch it again later.
            m_camera = Services.Get<MainGameDataManager>().CarCamera;

            goalList = new List<string>();
            saveList = new List<string>();

            // If the camera is not ready yet, InitMegacool reschedules itself every second, so
            // Megacool setup can finish well after the constructor returns.
            InitMegacool();
        }

        /// <summary>
        /// Read-only view of the current loop group index. LoopReplayIndex further down returns the
        /// same field.
        /// </summary>
        public int m_LoopReplayIndex {
            get { return _loopReplayIndex; }
        }

        /// <summary>
        /// 오브젝트 등록
        /// </summary>
        /// <param name="target"> 대상</param>
        public void Register(UniqueIdTransforms target) {
            // This map is keyed by the bare Guid string, while the slot map below uses the Guid
            // plus the object name, so the same object has different keys in the two maps.
            m_gameObjectInfo[target.uniqueId.ToString()] = target.prefabPath;

            BulletUnity.BRigidBody rigidBody = target.rigidBody;
            // The key is the Guid, a slash, and the GameObject name. A body registered with Guid g
            // on an object named Car gets the key "g/Car", and Unregister must rebuild exactly
            // this string to find the slot.
            string id = UniqueIdForTransform(target.uniqueId, rigidBody.transform);
            // Once every slot index has been handed out, this searches for the first freed slot
            // and reuses it. If no slot is free, nothing is stored and the object is never
            // recorded.
            if (m_nextTransCacheItemId == MAX_TRANS_CACHE_ITEMS) {
                for (uint i = 0; i < m_nextTransCacheItemId; ++i) {
                    if (!m_transformCache[i].inUse) {
                        m_transformIdMap[id] = i;

                        m_transformCache[i].uniqueId  = id;
                        m_transformCache[i].rigidBody = rigidBody;
                        // The boost-trail child decides the object's role. If it is found, the
                        // vehicle is looked up from that child with GetComponentInParent. If it is
                        // not found, the Ball on the body is used instead.
                        Transform boostTrail = rigidBody.transform.Find(CarStructureName.BOOST_TRAIL_TRANS);
                        m_transformCache[i].m_bulletVehicle  = boostTrail != null ? boostTrail.GetComponentInParent<BulletVehicle>() : null;
                        m_transformCache[i].m_bulletBall = boostTrail == null ? rigidBody.GetComponent<Ball>() : null;
                        m_transformCache[i].inUse     = true;
                        break;
                    }
                }
            } else {
                // While free indices remain, the new object goes at the high-water mark, which
                // then advances by one.
                m_transformIdMap[id]           = m_nextTransCacheItemId;
                m_transformCache[m_nextTransCacheItemId].uniqueId  = id;
                m_transformCache[m_nextTransCacheItemId].rigidBody = rigidBody;
                m_transformCache[m_nextTransCacheItemId].inUse     = true;
                Transform boostTrail = rigidBody.transform.Find(CarStructureName.BOOST_TRAIL_TRANS);
                m_transformCache[m_nextTransCacheItemId].m_bulletVehicle = boostTrail != null ? boostTrail.GetComponentInParent<BulletVehicle>() : null;
                m_transformCache[m_nextTransCacheItemId].m_bulletBall = boostTrail == null ? rigidBody.GetComponent<Ball>() : null;
                ++m_nextTransCacheItemId;
            }
        }

        /// <summary>
        /// 오브젝트 등록 취소
        /// </summary>
        /// <param name="target"> 대상</param>
        public void Unregister(UniqueIdTransforms target) {
            // Removes the prefab entry first, whether or not a matching slot is found below.
            m_gameObjectInfo.Remove(target.uniqueId.ToString());

            BulletUnity.BRigidBody rigidBody = target.rigidBody;
            // Uses rigidBody.gameObject.transform, which is the same object whose name Register
            // used, so the rebuilt key matches the one stored at registration.
            string id = UniqueIdForTransform(target.uniqueId, rigidBody.gameObject.transform);
            // Linear search by key up to the high-water mark. Only the first matching slot is
            // freed.
            for (uint i = 0; i < m_nextTransCacheItemId; ++i) {
                if (m_transformCache[i].uniqueId != id) continue;
                m_transformIdMap.Remove(id);

                m_transformCache[i].inUse     = false;
                m_transformCache[i].rigidBody = null;
                // Only freeing the topmost slot lowers the mark. With slots 0 to 3 in use, freeing
                // slot 3 drops the mark to 3, while freeing slot 1 leaves it at 4 with slot 1 free
                // for Register to reuse.
                if (i == m_nextTransCacheItemId - 1) --m_nextTransCacheItemId;
                break;
            }
        }

        /// <summary>
        /// 리플레이 동작
        /// </summary>
        public void StartRecord() {
            // Clears the queue and any replay state before recording starts, so the new recording
            // does not continue an earlier one.
            ResetData();

            m_replay = false;
            m_record = true;
            // A Megacool capture runs alongside the transform recording. Starting it also advances
            // the recording index that GoalSave and OnDestroy rely on.
            StartMegacoolRecord();
        }

        /// <summary>
        /// 리부레이 데이터 설정
        /// </summary>
        public void StartReplay() {
            // Stops a running Megacool capture before playback begins.
            GoalCheck();
            // Sets every cached car back to respawn type NONE and active, so cars left crashed
            // during live play are visible when the replay starts.
            ResetCarRespawnType();
            m_record = false;
            m_replay = true;

            // With nothing recorded, the method returns here with the replay flag already set and
            // without adding a group to the loop list.
            if (replayData.Count == 0)
                return;

            // Drops steps older than the window measured back from the last recorded time,
            // returning each one to the pool. For example, a last record at 100.0 s with
            // _replayTime 5 keeps steps from 95.0 s on.
            while (replayData.Peek().matchTime < lastRecordTime - _replayTime) {
                _replayTimestepPool.RecoveryStruct(replayData.Dequeue());
            }

            // The playback clock starts at the oldest kept timestamp, so currentTime and the
            // queued steps share the same match-time scale.
            currentTime = replayData.Peek().matchTime;
            // Queue offers no access to its tail, so the queue is copied to an array to read the
            // newest step's time.
            m_endTime   = replayData.ToArray()[replayData.Count - 1].matchTime;

            // These start and end times go out with Replay_StartTime, after the group has been
            // stored.
            Hashtable hashtable = new Hashtable();
            hashtable.Add("current", currentTime);
            hashtable.Add("end",     m_endTime);
            // The queued steps, their time range and the pending goal are packed into a group.
            // CheckContains keeps the loop list from receiving the same group twice.
            ReplayTimestepGroup replayGroup = new ReplayTimestepGroup();
            replayGroup.SetReplayGroup(replayData);
            replayGroup.SetGroupTime(currentTime, m_endTime);
            replayGroup.SetGoalInfo(m_goalData, m_goalTime);
            if (!m_LoopReplayList.CheckContains(replayGroup)) {
                m_LoopReplayList.AddReplayList(replayGroup);
            }

            Services.Get<EventManager>().SendEvent((int) EGameEvents.Replay_StartTime, hashtable, false);
        }

        /// <summary>
        /// 반복 리플레이 시작
        /// </summary>
        private void StartLoopReplay() {
            // Clears crash state on all cars before loading a group, so a car exploded at the end
            // of the previous loop starts visible.
            ResetCarRespawnType();
            Services.Get<EventManager>().SendEvent((int) EGameEvents.REPLAY_START);
            // In record mode REPLAY_END follows REPLAY_START immediately.
            if (isRecordMode) Services.Get<EventManager>().SendEvent((int) EGameEvents.REPLAY_END);
            if (m_camera == null) {
                m_camera = Services.Get<MainGameDataManager>().CarCamera;
            }

            // Hides any end card left over from the previous loop. LoopReplayUpdate shows it again
            // through the timer.
            m_camera.SetEndcard(false);

            // Clearing both flags means Update neither records nor runs ReplayUpdate while a loop
            // group plays.
            m_record = false;
            m_replay = false;

            // Re-enables the ball and its projector, which SetVictoryTeam deactivates.
            Services.Get<MainGameDataManager>().Ball.gameObject.SetActive(true);
            Services.Get<MainGameDataManager>().BallProjector.Root.gameObject.SetActive(true);
            Services.Get<MainGameDataManager>().Ball.VisibleBallAppear(true);

            ReplayTimestepGroup Group = m_LoopReplayList.GetReplayGroup(_loopReplayIndex);

            // A group without data ends the call here. The flag, camera and ball changes above
            // have already been applied, and the queue is left untouched.
            if (Group.ReplayGroup == null) {
                return;
            }
            // The queue is emptied and refilled from the group's array in order, so Dequeue during
            // playback returns the group's steps from oldest to newest.
            replayData.Clear();

            // Cancels a pending end card from the previous loop so it cannot appear during this
            // one.
            if (m_endCardTimer!=null) {
                Services.Get<TimerManager>().Remove(m_endCardTimer);
            }

            m_endCardTimer = null;

            for (int i = 0; i < Group.ReplayGroup.Length; i++) {
                replayData.Enqueue(Group.ReplayGroup[i]);
            }

            // currentTime and m_startTime both start at the group's first timestamp, which makes
            // the progress fraction in LoopReplayUpdate begin at 0.
            currentTime            = Group.CurrentTime;
            m_startTime            = Group.CurrentTime;
            m_endTime              = Group.EndTime;
            m_goalTime             = Group.GoalTime;
            m_goalData             = Group.GoalData;
            // The goal time is also published to MainGameDataManager so that other systems see the
            // same timeline.
            Services.Get<MainGameDataManager>().GoalTime = m_goalTime;

            // Time.timeScale is forced back to normal speed, and Update feeds Time.deltaTime to
            // playback, which that scale affects.
            Time.timeScale = 1.0f;

            SetLoopReplayGoal();
        }

        /// <summary>
        /// 리퀘스트: 다음 반복 리플레이 요청 
        /// </summary>
        public void DoNextLoopReplay() {
            // Reset data
            m_goalData          = null;

            // The index wraps forward. With three groups, index 2 advances to 3 and wraps to 0.
            _loopReplayIndex ++;
            if (_loopReplayIndex >= m_LoopReplayList.GetLoopCount()) {
                _loopReplayIndex = 0;
            }
            StartLoopReplay();
        }

        /// <summary>
        /// 리퀘스트: 이전 반복 리플레이 요청
        /// </summary>
        public void DoPreLoopReplay() {
            // Reset data
            m_goalData          = null;

            // The index wraps backward. From index 0 it goes to -1 and then to the last group,
            // GetLoopCount() minus 1.
            _loopReplayIndex --;
            if(_loopReplayIndex < 0) {
                _loopReplayIndex = m_LoopReplayList.GetLoopCount()-1;
            }

            StartLoopReplay();
        }

        /// <summary>
        /// 데이터 리셋
        /// </summary>
        public void ResetData() {
            // Clears both flags and the queue, and resets car respawn state. Cached slots, the
            // loop list and the Megacool state are kept.
            m_replay = false;
            m_record = false;
            replayData.Clear();
            ResetCarRespawnType();
        }

        /// <summary>
        /// The deltaTime argument is not used. Recording stamps steps with RiTime.RealTime, while
        /// replay advances by UnityEngine.Time.deltaTime, so playback speed follows Time.timeScale.
        /// </summary>
        public void Update(float deltaTime) {
            if (m_record)
                RecordUpdate(RiTime.RealTime);
            else if (m_replay) {
                ReplayUpdate(UnityEngine.Time.deltaTime);
            }
        }

        /// <summary>
        /// Builds the "guid/name" key shared by Register and Unregister.
        /// </summary>
        private static string UniqueIdForTransform(Guid uid, Transform transform) {
            return string.Format("{0}/{1}", uid.ToString(), transform.gameObject.name);
        }

        /// <summary>
        /// 리플레이 기록
        /// </summary>
        /// <param name="time"> 시간</param>
        private void RecordUpdate(float time) {
            // Takes a pooled step. If that step has no array yet, one is allocated with the same
            // length the constructor uses.
            _cacheReplayTimestep = _replayTimestepPool.GetStruct();
            if (_cacheReplayTimestep.transformData == null)
                _cacheReplayTimestep.transformData = new TransformData[MAX_TRANS_CACHE_ITEMS];

            // Visits slots below the high-water mark and skips freed slots and slots whose body is
            // gone. A skipped index keeps whatever that pooled array held before.
            for (int i = 0; i < m_nextTransCacheItemId; i++) {
                if (i >= m_transformCache.Length)
                    continue;
                // The struct is copied into a field, so the reads below see a snapshot of the
                // slot.
                _cacheTransformCacheItem = m_transformCache[i];
                if (!_cacheTransformCacheItem.inUse)
                    continue;
                if (_cacheTransformCacheItem.rigidBody == null)
                    continue;
                Transform rootTrans                   = _cacheTransformCacheItem.rigidBody.gameObject.transform;

                // Boost state comes from the vehicle's parameters. For the ball, or any body
                // without a vehicle, this is false.
                bool useBoost =  _cacheTransformCacheItem.m_bulletVehicle != null &&  _cacheTransformCacheItem.m_bulletVehicle.VehicleData.vehicleParams.isBoost;
                // Tire-trail state is read from the left trail only. BuildVehicleAndTrans later
                // applies it to both sides.
                bool useTrail =  _cacheTransformCacheItem.m_bulletVehicle != null &&  _cacheTransformCacheItem.m_bulletVehicle.MSpeedTireTrailL != null && _cacheTransformCacheItem.m_bulletVehicle.MSpeedTireTrailL.activeSelf;
                // For the ball, isBlue records whether its first blue-team trail is active, and
                // the trail time is read from that same trail. Cars store false and 0.
                bool isball = _cacheTransformCacheItem.m_bulletBall!=null &&  _cacheTransformCacheItem.m_bulletBall.M_Trails.MBlueTeamTrails[0].gameObject.activeSelf;
                float ballTrailTime = _cacheTransformCacheItem.m_bulletBall!=null ? _cacheTransformCacheItem.m_bulletBall.M_Trails.MBlueTeamTrails[0].time : 0f;
                // A vehicle's respawn type is stored every step. During playback
                // BuildVehicleAndTrans turns CRASH and RESPAWN values back into explosion and
                // reactivation.
                ERespawnType respawnType = _cacheTransformCacheItem.m_bulletVehicle !=null? _cacheTransformCacheItem.m_bulletVehicle.RespawnType : ERespawnType.NONE;

                _cacheReplayTimestep.transformData[i].SetPosition(rootTrans.position);
                _cacheReplayTimestep.transformData[i].SetRotation(rootTrans.rotation);
                _cacheReplayTimestep.transformData[i].SetUseTrail(useTrail);
                _cacheReplayTimestep.transformData[i].SetUseBoost(useBoost);
                _cacheReplayTimestep.transformData[i].SetIsBlue(isball);
                _cacheReplayTimestep.transformData[i].SetBallTrailTime(ballTrailTime);
                _cacheReplayTimestep.transformData[i].SetRespawnTime(respawnType);
                
                // Wheel poses are stored only for vehicles, so ball entries carry no wheel data.
                if(_cacheTransformCacheItem.m_bulletVehicle != null)
                    _cacheReplayTimestep.transformData[i].SetWheel(_cacheTransformCacheItem.m_bulletVehicle.WheelTransforms);
            }
            // The step is stamped with the same time that becomes lastRecordTime, which the
            // trimming below and StartReplay both measure against.
            _cacheReplayTimestep.SetMatchTime(time);
            replayData.Enqueue(_cacheReplayTimestep);
            lastRecordTime = time;
            // Drops steps older than the window. With _replayTime 5 and time 60, every step
            // stamped before 55 goes back to the pool. The step just enqueued is never older than
            // the window, so the queue is not empty when Peek runs.
            while (replayData.Peek().matchTime < lastRecordTime - _replayTime) {
                _replayTimestepPool.RecoveryStruct(replayData.Dequeue());
            }
        }

        /// <summary>
        /// 골 데이터 설정
        /// </summary>
        /// <param name="data"> 대상</param>
        public void SetGoalData(GameEvents.EventGoalData data) {
            // Stores the goal even during playback, so a goal arriving mid-replay still replaces
            // the pending goal data and time.
            m_goalData = data;
            m_goalTime = RiTime.RealTime;
            Services.Get<MainGameDataManager>().GoalTime = m_goalTime;
            if (m_replay) // NOTE: 재생 중일 때는 무시
                return;
            
            // Searches all slots for the vehicle whose playerId matches the goal's hitter. The
            // first match sends REPLAY_LAST_HIT with that player's id, team and name, and the
            // search stops.
            for (int i = 0; i < m_transformCache.Length; ++i) {
                if (m_transformCache[i].m_bulletVehicle == null)
                    continue;
                if (m_transformCache[i].m_bulletVehicle.playerId != m_goalData.hitCarPlayerId)
                    continue;
                Services.Get<EventManager>().SendEvent((int) EGameEvents.REPLAY_LAST_HIT, new Hashtable() {
                    {
                        "userID", m_transformCache[i].m_bulletVehicle.m_StatsData.userID
                    }
                    , {
                        "TeamType", m_transformCache[i].m_bulletVehicle.TeamType
                    }
                    , {
                        "userName",  m_transformCache[i].m_bulletVehicle.m_StatsData.name
                    }
                });
                break;
            }
        }

        /// <summary>
        /// 리플레이 업데이트
        /// </summary>
        /// <param name="deltaTime"></param>
        private void ReplayUpdate(float deltaTime) {
            // The clock advances by the frame delta and is then compared with snapshot timestamps
            // that were recorded on RiTime.RealTime.
            currentTime += deltaTime;
            if (m_goalData != null) {
                // While goal data is pending, ON_GOAL is sent again on every frame once the clock
                // reaches the goal time.
                if (currentTime >= m_goalTime) {
                    Services.Get<EventManager>().SendEvent((int) EGameEvents.ON_GOAL, m_goalData, false);
                }
                // When the clock reaches m_endTime minus m_goalTime, the goal is cleared,
                // ON_GOAL_ENDED is sent, and every cached car respawns with type NONE. The frame
                // then returns without applying any pose.
                if (currentTime >= m_endTime - m_goalTime) {
                    m_goalData = null;
                    Services.Get<EventManager>().SendEvent((int) EGameEvents.ON_GOAL_ENDED, null, false);
                    if (m_transformCache != null) {
                        for (int i = 0; i < m_transformCache.Length; ++i) {
                            if (m_transformCache[i].m_bulletVehicle != null) {
                                m_transformCache[i].m_bulletVehicle.Respawn(ERespawnType.NONE);
                            }
                        }
                    }
                    return;
                }
            }

            // Step branch: once the clock reaches the head step's time, that step is dequeued and
            // every body is placed exactly at its recorded pose. At most one step is consumed per
            // Update.
            if (replayData != null && replayData.Count > 0) {
                if (currentTime >= replayData.Peek().matchTime) {
                    if (m_transformCache != null) {
                        // This ON_GOAL carries the goal data of the newest group in the loop list,
                        // not m_goalData.
                        if (currentTime >= m_goalTime) {
                            Services.Get<EventManager>().SendEvent((int) EGameEvents.ON_GOAL,m_LoopReplayList.GetReplayGroup(m_LoopReplayList.GetLoopCount()-1).GoalData , false);
                        }
                        // Before dequeuing, the step at index 2 is fetched as a look-ahead. Its
                        // respawn type is passed as testData, so a crash recorded two steps ahead
                        // already triggers the explosion now.
                        ReplayTimestep nextFrame = new ReplayTimestep();
                        if (replayData.Count > 2) {
                            nextFrame = replayData.ToArray()[2];
                        }

                        preFrame = replayData.Dequeue();
                        for (int i = 0; i < m_nextTransCacheItemId; ++i) {
                            _cacheTransformCacheItem = m_transformCache[i];
                            if (!_cacheTransformCacheItem.inUse)
                                continue;
                            if ((preFrame.transformData == null) || (preFrame.transformData.Length <= i))
                                continue;
                            TransformData preTransformData = preFrame.transformData[i];
                            
                            
                            // Look-ahead data is used only while more than two steps remain after
                            // the dequeue. Otherwise an empty TransformData is passed, which
                            // triggers no crash.
                            TransformData testData = replayData.Count > 2 ? nextFrame.transformData[i] : new TransformData();
                            if (_cacheTransformCacheItem.rigidBody != null) {
                                // The body is placed at the recorded position and rotation without
                                // interpolation. A slot whose body is gone is logged and skipped.
                                _cacheTransformCacheItem.rigidBody.SetPosition(preTransformData.Position);
                                _cacheTransformCacheItem.rigidBody.SetRotation(preTransformData.Rotation);
                            } else {
                                RiDebug.LogError("[Null Exception] _preTransformData is null");
                                continue;
                            }
                            
                            if( _cacheTransformCacheItem.rigidBody != null && _cacheTransformCacheItem.m_bulletVehicle!=null ) 
                                BuildVehicleAndTrans(_cacheTransformCacheItem.m_bulletVehicle, _cacheTransformCacheItem.rigidBody.transform, preTransformData, testData);

                            if (_cacheTransformCacheItem.m_bulletVehicle == null) continue;
                            
                            // Wheel poses are applied only when both arrays were recorded.
                            // Otherwise the missing side is logged and the wheels are left as they
                            // are.
                            if (preTransformData.wheelPosition != null && preTransformData.wheelRotation != null) {
                                _cacheTransformCacheItem.m_bulletVehicle.ReplaySetWheel(preTransformData.wheelPosition, preTransformData.wheelRotation);
                            } else {
                                if (preTransformData.wheelPosition == null) {
                                    RiDebug.LogError("[Null Exception] TransformData.wheelPosition is null");
                                }
                                if (preTransformData.wheelRotation == null)
                                {
                                    RiDebug.LogError("[Null Exception] TransformData.wheelRotation is null");
                                }
                            }
                        }
                    }
                    // Returning here means a frame that consumed a step does no interpolation.
                    return;
                }
            }
            
            if (replayData != null) {
                // Interpolation branch: the last consumed step is blended toward the queue head.
                // If the queue is empty, the target is the last step itself, so the body holds its
                // final pose.
                ReplayTimestep nextFrame = preFrame;
                if (replayData.Count > 0) {
                    nextFrame = replayData.Peek();
                }

                for (int i = 0; i < m_nextTransCacheItemId; ++i) {
                    if (m_transformCache != null) {
                        _cacheTransformCacheItem = m_transformCache[i];
                    }

                    TransformData testData = new TransformData();
                    // Skips freed slots and steps without data. The length checks use "<", so an
                    // index equal to the array length is not skipped here.
                    if (!_cacheTransformCacheItem.inUse || (preFrame.transformData == null || preFrame.transformData.Length < i || nextFrame.transformData.Length < i))
                        continue;

                    _preTransformData   = preFrame.transformData[i];
                    _lerpTransformData  = nextFrame.transformData[i];
                    // The blend fraction is how far the clock has moved past the last step,
                    // divided by the gap between the two steps. With steps at 10.00 and 10.04 and
                    // the clock at 10.03, it is 0.75.
                    float nextRecordTime = nextFrame.matchTime - preFrame.matchTime;
                    float currentRecordTime = currentTime - preFrame.matchTime;
                    
                    float lerpTime = currentRecordTime / nextRecordTime;

                    // Blending happens only when the fraction is between 0.15 and 10000. Otherwise
                    // the head step's pose is used unchanged, including when equal timestamps make
                    // the division yield NaN or infinity. Unity's Lerp clamps the fraction, so any
                    // value above 1 also gives the head pose.
                    if (lerpTime > 0.15f && lerpTime < 10000) {
                        _lerpTransformData.Position = Vector3.Lerp(_preTransformData.Position, _lerpTransformData.Position, lerpTime);
                        // A head rotation made of all zeros is kept as it is rather than blended.
                        if (!_lerpTransformData.Rotation.Equals(new Quaternion(0, 0, 0, 0)))
                            _lerpTransformData.Rotation = Quaternion.Lerp(_preTransformData.Rotation, _lerpTransformData.Rotation, lerpTime);

                    }
                    
                    if (_cacheTransformCacheItem.rigidBody != null) {
                        _cacheTransformCacheItem.rigidBody.SetPosition(_lerpTransformData.Position);
                        _cacheTransformCacheItem.rigidBody.SetRotation(_lerpTransformData.Rotation);
                    }

                    // The ball's trail colour and length follow the head step's recorded values.
                    if (_cacheTransformCacheItem.m_bulletBall != null) {
                        SetTransformData(_cacheTransformCacheItem.m_bulletBall, _lerpTransformData);
                    }

                    if (_cacheTransformCacheItem.m_bulletVehicle == null || _cacheTransformCacheItem.rigidBody==null) continue;
                    // A fresh empty testData is passed, so only the blended data's own respawn
                    // type can crash or respawn the car on this path.
                    BuildVehicleAndTrans(_cacheTransformCacheItem.m_bulletVehicle, _cacheTransformCacheItem.rigidBody.transform, _lerpTransformData, testData);
                    // Wheels take the previous step's pose and are not blended.
                    if (_preTransformData.wheelPosition != null && _preTransformData.wheelRotation != null) {
                        _cacheTransformCacheItem.m_bulletVehicle.ReplaySetWheel(_preTransformData.wheelPosition, _preTransformData.wheelRotation);
                    } else {
                        if (_preTransformData.wheelPosition == null) {
                            RiDebug.LogError("[Null Exception] TransformData.wheelPosition is null");
                        }
                        if (_preTransformData.wheelRotation == null)
                        {
                            RiDebug.LogError("[Null Exception] TransformData.wheelRotation is null");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 리플레이 업데이트
        /// </summary>
        /// <param name="deltaTime"></param>
        private void LoopReplayUpdate(float deltaTime) {
            // Mirrors ReplayUpdate for stored loop groups. It also sends progress, schedules the
            // record-mode end card, and chains to the next loop or request.
            currentTime += deltaTime;
            if (m_goalData != null) {
                if (currentTime >= m_goalTime) {
                    Services.Get<EventManager>().SendEvent((int) EGameEvents.ON_GOAL, m_goalData, false);
                    if (isRecordMode && m_endCardTimer == null) {
                        // In record mode, one second after the goal a timer shows an end card
                        // naming the last hitter. The blue team is searched after red, so a match
                        // on blue overwrites a match on red. This branch runs every frame while
                        // currentTime is at or past m_goalTime, but Schedule is called only while
                        // no end-card timer is held.
                        m_endCardTimer = Services.Get<TimerManager>().Schedule(1.0f,
                            delegate(Timer timer) {
                                //Record Mode Endcard Timer
                                GamePlayerStats.Data data = Services.Get<MainGameDataManager>().PlayerStatsResult;
                                        
                                long uiid = 0;
                                string usernames = string.Empty;

                                for (int i = 0; i < data.redStats.Length; i++)
                                {
                                    if (m_goalData.hitCarPlayerId == data.redStats[i].playerId)
                                    {
                                        uiid = data.redStats[i].userID;
                                        usernames = data.redStats[i].name;
                                        break;
                                    }
                                }
                                for (int i = 0; i < data.blueStats.Length; i++)
                                {
                                    if (m_goalData.hitCarPlayerId == data.blueStats[i].playerId)
                                    {
                                        uiid = data.blueStats[i].userID;
                                        usernames = data.blueStats[i].name;
                                        break;
                                    }
                                }

                                m_camera.SetScorers(uiid, usernames);
                                m_camera.SetEndcard(true);
                            });
                    }
                }
                // The goal segment ends 0.3 s before the group's last timestamp. Record mode then
                // asks for the next record, and otherwise the same group restarts through
                // StartLoopReplay. This check runs only while goal data is pending.
                if (currentTime >= m_endTime - 0.3f) {
                    m_goalData = null;
                    if (isRecordMode) {
                        Services.Get<EventManager>().SendEvent((int) EGameEvents.NEXT_RECORD_REQUEST);
                    } else {
                        StartLoopReplay();
                    }
                    return;
                }
            }

            // Both values treat the group as ending 0.5 s before its last timestamp. With start
            // 50, end 60.5 and clock 55, timeLeft is 5 and the progress fraction is 0.5.
            float timeLeft = m_endTime - 0.5f - currentTime;
            float normalizedTime = (currentTime - m_startTime) / (m_endTime - 0.5f - m_startTime);
            float[] times = {
                timeLeft, normalizedTime
            };

            Services.Get<EventManager>().SendEvent((int) EGameEvents.REPLAY_TIME_UPDATE, times, false);

            if (replayData != null && replayData.Count > 0) {
                // Step branch, the same as in ReplayUpdate: the head step is dequeued and applied
                // exactly, with the step two places ahead used for its crash state.
                if (currentTime >= replayData.Peek().matchTime) {
                    ReplayTimestep nextFrame = new ReplayTimestep();
                    if (replayData.Count > 2) {
                        nextFrame = replayData.ToArray()[2];
                    }

                    preFrame = replayData.Dequeue();
                    for (int i = 0; i < m_nextTransCacheItemId; ++i) {
                        _cacheTransformCacheItem = m_transformCache[i];
                        if (!_cacheTransformCacheItem.inUse) continue;
                        // Only null step data is checked here; unlike ReplayUpdate, there is no
                        // length check.
                        if (preFrame.transformData == null) continue;
                        TransformData preTransformData = preFrame.transformData[i];
                        TransformData nextTransformData = replayData.Count > 2 ? nextFrame.transformData[i] : new TransformData();

                        if (null != _cacheTransformCacheItem.rigidBody) {
                            _cacheTransformCacheItem.rigidBody.SetPosition(preTransformData.Position);
                            _cacheTransformCacheItem.rigidBody.SetRotation(preTransformData.Rotation);
                        }

                        // BuildVehicleAndTrans is called even for the ball's slot, where the
                        // vehicle is null. That is allowed only because the ball's recorded
                        // respawn type is NONE.
                        if (_cacheTransformCacheItem.rigidBody != null)
                            BuildVehicleAndTrans(m_transformCache[i].m_bulletVehicle, _cacheTransformCacheItem.rigidBody.gameObject.transform, preTransformData, nextTransformData);

                        if (m_transformCache[i].m_bulletVehicle != null)
                            m_transformCache[i].m_bulletVehicle.ReplaySetWheel(preTransformData.wheelPosition, preTransformData.wheelRotation);
                    }
                   
                    return;
                }
            }

            // Interpolation branch with the same 0.15 to 10000 fraction window and zero-rotation
            // rule as in ReplayUpdate.
            ReplayTimestep nextframe = preFrame;
            if (replayData != null && replayData.Count > 0) {
                nextframe = replayData.Peek();
            }

            for (int i = 0; i < m_nextTransCacheItemId; ++i) {
                _cacheTransformCacheItem = m_transformCache[i];
                TransformData testData = new TransformData();
                if (!_cacheTransformCacheItem.inUse) continue;
                if (preFrame.transformData == null) continue;
                _preTransformData  = preFrame.transformData[i];
                _lerpTransformData = nextframe.transformData[i];
                float nextRecordTime = nextframe.matchTime - preFrame.matchTime;
                float currentRecordTime = currentTime - preFrame.matchTime;
                    
                float lerpTime = currentRecordTime / nextRecordTime;
                if (lerpTime > 0.15f && lerpTime < 10000) {
                    _lerpTransformData.Position = Vector3.Lerp(_preTransformData.Position, _lerpTransformData.Position, lerpTime);
                    if (!_lerpTransformData.Rotation.Equals(new Quaternion(0, 0, 0, 0)))
                        _lerpTransformData.Rotation = Quaternion.Lerp(_preTransformData.Rotation, _lerpTransformData.Rotation, lerpTime);

                }

                if (null != _cacheTransformCacheItem.rigidBody) {
                    _cacheTransformCacheItem.rigidBody.SetPosition(_lerpTransformData.Position);
                    _cacheTransformCacheItem.rigidBody.SetRotation(_lerpTransformData.Rotation);
                }

                if (_cacheTransformCacheItem.rigidBody != null)
                    BuildVehicleAndTrans(m_transformCache[i].m_bulletVehicle, _cacheTransformCacheItem.rigidBody.gameObject.transform, _lerpTransformData, testData);
                // Called for every slot. SetTransformData returns at once when the slot has no
                // ball.
                SetTransformData(m_transformCache[i].m_bulletBall, _lerpTransformData);


                if (m_transformCache[i].m_bulletVehicle != null)
                    m_transformCache[i].m_bulletVehicle.ReplaySetWheel(_preTransformData.wheelPosition, _preTransformData.wheelRotation);
            }
        }

        /// <summary>
        /// Applies the recorded crash or respawn state, boost effects and tire trails to one car.
        /// Both crash branches and the RESPAWN branch dereference the vehicle before the null check
        /// further down, so a null vehicle is allowed only when both respawn types are NONE.
        /// </summary>
        private static void BuildVehicleAndTrans(BulletVehicle vehicle, Transform rootTrans, TransformData transformData, TransformData testData) {
            // A look-ahead crash is applied first: the explosion is shown if it is not already
            // active, and the car is respawned as CRASH and deactivated.
            if (testData.RespawnType == ERespawnType.CRASH) {
                if (!vehicle.ExplosionObj.activeSelf) {
                    vehicle.ExplosionObj.transform.SetParent(vehicle.transform.parent);
                    vehicle.ExplosionObj.transform.position = vehicle.ExplosionObjPos;
                    vehicle.ExplosionObj.SetActive(true);
                }

                vehicle.Respawn(ERespawnType.CRASH);
                vehicle.gameObject.SetActive(false);
            }

            switch (transformData.RespawnType) {
                // Before the car is deactivated, the explosion is moved to the car's parent and
                // placed at ExplosionObjPos, so the effect stays visible while the car is hidden.
                case ERespawnType.CRASH:
                    if (!vehicle.ExplosionObj.activeSelf) {
                        vehicle.ExplosionObj.transform.SetParent(vehicle.transform.parent);
                        vehicle.ExplosionObj.transform.position = vehicle.ExplosionObjPos;
                        vehicle.ExplosionObj.SetActive(true);
                    }

                    vehicle.Respawn(ERespawnType.CRASH);
                    vehicle.gameObject.SetActive(false);

                    break;
                // RESPAWN only undoes a crash. The explosion is put back under the car at local
                // zero and hidden, and the car is reactivated. Cars that are not crashed are left
                // alone.
                case ERespawnType.RESPAWN:
                    if (vehicle.RespawnType == ERespawnType.CRASH) {
                        vehicle.ExplosionObj.transform.SetParent(vehicle.transform);
                        vehicle.ExplosionObj.transform.localPosition = Vector3.zero;
                        vehicle.ExplosionObj.SetActive(false);

                        vehicle.Respawn(ERespawnType.RESPAWN);
                        vehicle.gameObject.SetActive(true);
                    }

                    break;
            }

            // Boost effects are switched only on roots that have a boost-trail child and a
            // BoostEffectInstaller. The particles, trail and pipe flames all follow the single
            // recorded useBoost flag.
            Transform boostTrail = rootTrans.Find(CarStructureName.BOOST_TRAIL_TRANS);
            if (boostTrail != null) {
                BoostEffectInstaller boostEffectInstaller = rootTrans.GetComponent<BoostEffectInstaller>();
                if (boostEffectInstaller != null) {
                    if (transformData.useBoost) {
                        boostEffectInstaller.EnableInstalledBoostParticles(true);
                        boostEffectInstaller.EnableTrail(true);
                        boostEffectInstaller.EnablePipeflames(true);
                    } else {
                        boostEffectInstaller.EnableInstalledBoostParticles(false);
                        boostEffectInstaller.EnableTrail(false);
                        boostEffectInstaller.EnablePipeflames(false);
                    }
                }
            }

            if (vehicle == null) return;
            if (vehicle.MSpeedTireTrailL == null) return;
            // Trails are changed only when the recorded state differs from the left trail's
            // current state, and both sides then take the recorded state.
            if (transformData.useTrail != vehicle.MSpeedTireTrailL.activeSelf) {
                vehicle.MSpeedTireTrailL.SetActive(transformData.useTrail);
                vehicle.MSpeedTireTrailR.SetActive(transformData.useTrail);
            }
        }

        /// <summary>
        /// Shows the recorded team's trail set, then gives both the orange and blue trail arrays
        /// the one recorded trail time.
        /// </summary>
        private void SetTransformData(Ball bulletBall, TransformData transformData) {
            if (bulletBall == null) return;
            bulletBall.M_Trails.ShowTeamTrails(transformData.isBlue ? TeamType.Blue : TeamType.Red);

            for (int i = 0; i < bulletBall.M_Trails.MOrageTeamTrails.Length; i++) {
                bulletBall.M_Trails.MOrageTeamTrails[i].time = transformData.ballTrailTime;
            }
            for (int i = 0; i < bulletBall.M_Trails.MBlueTeamTrails.Length; i++) {
                bulletBall.M_Trails.MBlueTeamTrails[i].time = transformData.ballTrailTime;
            }
        }

        /// <summary>
        /// 차 리스폰 타입 리셋
        /// </summary>
        public void ResetAllCar() {
            // Public entry to the same reset that the replay start methods run.
            ResetCarRespawnType();
        }

        private void ResetCarRespawnType() {
            // Walks the whole array rather than only up to the high-water mark. Any slot that
            // still holds a vehicle reference is set to respawn type NONE and reactivated.
            for (int i = 0; i < m_transformCache.Length; i++) {
                if (m_transformCache[i].m_bulletVehicle == null) continue;
                m_transformCache[i].m_bulletVehicle.SetRespawn(ERespawnType.NONE);
                m_transformCache[i].m_bulletVehicle.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 리플레이 파일 이름 
        /// </summary>
        /// <returns></returns>
        private string GetReplayFileName() {
            return Application.persistentDataPath + "/replay.dat";
        }

        /// <summary>
        /// 리플레이 URL 
        /// </summary>
        /// <returns></returns>
        private string GetReplayURI() {
            return "https://api.replay-service.example/v1/rocketball/replay";
        }

        public int LoopReplayIndex {
            get { return _loopReplayIndex; }
        }

        /// <summary>
        /// Expects a Hashtable with the keys lastHitCar, lastFocusCar and teamType holding values
        /// of the cast types. A missing key or a value of another type makes the casts throw.
        /// </summary>
        public void JoinReplayHitCar(object eventData) {
            Hashtable data = (Hashtable) eventData;
            LastHitData lastHitCar = (LastHitData) data["lastHitCar"];
            LastHitData lastFocusCar = (LastHitData) data["lastFocusCar"];
            TeamType teamType = (TeamType) data["teamType"];


            // Always updates the newest group, so this has to follow the StartReplay that stored
            // that goal's group.
            ReplayTimestepGroup Group = m_LoopReplayList.GetReplayGroup(m_LoopReplayList.GetLoopCount()-1);
            Group.SetLastHitData(lastHitCar, lastFocusCar, teamType);
            m_LoopReplayList.UpdataList(m_LoopReplayList.GetLoopCount()-1,Group);
            // The hitter's name is read from the BulletVehicle on the last-hit car object and then
            // saved as a goal summary.
            string hitName = lastHitCar.LastHitCar.GetComponent<BulletVehicle>().m_StatsData.name;
            GoalSave(hitName);

        }

        /// <summary>
        /// Sends the current group's hit and focus car info, time range and team with
        /// REPLAY_LOOP_START, so listeners can label the loop.
        /// </summary>
        private void SetLoopReplayGoal() {
            Hashtable hashtable = new Hashtable();
            
            ReplayTimestepGroup Group = m_LoopReplayList.GetReplayGroup(_loopReplayIndex);
            

            hashtable.Add("LastFocusCar",   Group.LastFocusCarInfo);
            hashtable.Add("LastHitCar",     Group.LastHitCarInfo);

            hashtable.Add("CurrentTime",    Group.CurrentTime);
            hashtable.Add("EndTime",        Group.EndTime);

            hashtable.Add("TeamType",       Group.m_TeamType);

            Services.Get<EventManager>().SendEvent((int) EGameEvents.REPLAY_LOOP_START, hashtable, false);
        }

        /// <summary>
        /// Besides storing the flag, this shows the game logo only in record mode and always hides
        /// the end card.
        /// </summary>
        public void SetRecordMode(bool _isRecord) {
            if (m_camera == null) {
                m_camera = Services.Get<MainGameDataManager>().CarCamera;
            }
            isRecordMode = _isRecord;
            m_camera.SetGameLogo(_isRecord);
            m_camera.SetEndcard(false);
        }


        public void RecordReStart() {
            // Reset data
            m_goalData          = null;

            // Restarts the loop sequence from the first stored group.
            _loopReplayIndex = 0;
            StartLoopReplay();
        }

        /// <summary>
        /// Replays the group at the current index without moving it.
        /// </summary>
        public void RecordReplay() {
            // Reset data
            m_goalData          = null;

            StartLoopReplay();
        }

        public void CheckStatusMessage() {
        }


        /// <summary>
        /// Stops the Megacool capture only if one is running.
        /// </summary>
        private void GoalCheck() {
            if(!Megacool.Instance.IsRecording)
                return;
            Megacool.Instance.StopRecording();
        }

        /// <summary>
        /// Builds a comma-separated summary of the recording index, hitter name, game time, blue
        /// score and red score. It uses the index minus 1 because StartMegacoolRecord advances it
        /// after naming. The first recording is named with 1, the counter becomes 2, and goals
        /// saved during it carry 1.
        /// </summary>
        private void GoalSave(string hitName) {
            int score_Blue = Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Blue);
            int score_Red = Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Red);
            int GameTime = Services.Get<MainGameDataManager>().GetGameTime();
            string data = String.Format("Recoed{0},{1},{2},{3},{4}", _multipleRecordsIdx-1, hitName, GameTime, score_Blue, score_Red);
            // Identical summaries are stored once.
            if (!goalList.Contains(data)) {
                goalList.Add(data);
            }
        }

        /// <summary>
        /// In single-player games no capture starts and the recording index does not advance.
        /// </summary>
        private void StartMegacoolRecord() {
            if(Services.Get<NetworkDataManager>().IsSinglePlayer())
                return;
            // Asks Megacool to keep completed recordings. OnDestroy deletes them later by the same
            // name pattern.
            Megacool.Instance.KeepCompletedRecordings = true;
            string recordingName                      = string.Format("Recoed{0}", _multipleRecordsIdx);
            Megacool.Instance.StartRecording(new MegacoolRecordingConfig(null, recordingName));

            _multipleRecordsIdx++;
        }

        /// <summary>
        /// Stops any capture, then sends the goal and save summaries as string arrays with
        /// ON_SHARE_REQUEST_SHOW.
        /// </summary>
        public void OnGameOver() {
            if(Megacool.Instance.IsRecording) {
                Megacool.Instance.StopRecording();
            }
        
            string[] goals = new string[goalList.Count];
            string[] saves = new string[saveList.Count];
            for (int i = 0; i < goalList.Count; i++) {
                goals[i] = goalList[i];
            }
            for (int i = 0; i < saveList.Count; i++) {
                saves[i] = saveList[i];
            }

            Hashtable ht = new Hashtable() {
                {"goals",goals},
                {"saves",saves}
            };

            Services.Get<EventManager>().SendEvent((int) EGameEvents.ON_SHARE_REQUEST_SHOW, ht, false);
        }

        /// <summary>
        /// Stops any capture, then deletes recordings for every index below the counter, which
        /// covers every name StartMegacoolRecord has handed out.
        /// </summary>
        public void OnDestroy() {
            if (Megacool.Instance.IsRecording) {
                Megacool.Instance.StopRecording();
            }

            for (int i = 0; i < _multipleRecordsIdx; i++) {
                string recordingName = string.Format("Recoed{0}", i);
                Megacool.Instance.DeleteRecording(recordingName);    // 마지막 경기 데이터 제거
            }
            Megacool.Instance.ResetIdentity();                       // 재접속시 다른사람의 이벤트를 받을 수 있기때문에 접속끊기 전에 리셋
        }

        //Megacool경우 카메라1개당 인증확인이 필요로 하는 문제로 카메라 초기화 후 초기화하도록.
        private void InitMegacool() {
            // Until both the car camera and its main camera exist, the camera is fetched again and
            // the whole method is retried after one second.
            if (m_camera == null || m_camera.MainCamera == null) {
                m_camera = Services.Get<MainGameDataManager>().CarCamera;
                Services.Get<TimerManager>().Schedule(
                    1.0f
                    , delegate(Timer timer) {
                        InitMegacool();
                    });
                return;
            }

            // The MegacoolManager component is added to the main camera if missing, then read back
            // so that manager is never null at Initialize.
            MegacoolManager manager = m_camera.MainCamera.GetComponent<MegacoolManager>();
            if (manager == null) {
                m_camera.MainCamera.gameObject.AddComponent<MegacoolManager>();
                manager = m_camera.MainCamera.GetComponent<MegacoolManager>();
            }
            
            manager.Initialize();
            
            // These handlers are added to static Megacool events each time setup completes. The
            // three link events only log.
            Megacool.OnSentShareOpened += megaEvent => {
                RiDebug.LogErrorFormat("[Megacool] - OnSentShareOpened!");
                if (megaEvent.FirstSession) {
                    RiDebug.LogErrorFormat("[Megacool] - Give reward!");
                }
            };
            
            Megacool.OnReceivedShareOpened += megaEvent => {
                RiDebug.LogErrorFormat("[Megacool] - OnReceivedShareOpened!");
            };
            
            Megacool.OnLinkClicked += megaEvent => {
                RiDebug.LogErrorFormat("[Megacool] - OnLinkClicked!");
            };
            
            // A completed share and a dismissed share are handled the same way: the reward is
            // requested and ON_GIVE_REWARD sent only while HasShard is false, and the flag is then
            // set so this happens once.
            Megacool.Instance.PossiblyCompletedSharing += () => {
                RiDebug.Log("[Megacool] - PossiblyCompletedSharing!");
                if (!Services.Get<MainGameDataManager>().HasShard) {
                    ShareVideoRequest.GetRewards();
                    Services.Get<EventManager>().SendEvent((int) EGameEvents.ON_GIVE_REWARD);
                }
                Services.Get<MainGameDataManager>().HasShard = true;
            };
            
            Megacool.Instance.DismissedSharing += () => {
                RiDebug.Log("[Megacool] - DismissedSharing!");
                if (!Services.Get<MainGameDataManager>().HasShard) {
                    ShareVideoRequest.GetRewards();
                    Services.Get<EventManager>().SendEvent((int) EGameEvents.ON_GIVE_REWARD);
                }
                Services.Get<MainGameDataManager>().HasShard = true;
                
            };
            
            // The colour table, identity reset, start call and capture method are set in this
            // order before the overlay is chosen.
            Megacool.Instance.GifColorTable = Megacool.GifColorTableType.GifColorTableDynamic;
            Megacool.Instance.ResetIdentity();
            Megacool.Instance.Start();
            Megacool.Instance.CaptureMethod          = MegacoolCaptureMethod.BLIT;

            // The last-frame overlay is picked by screen aspect ratio. 2340x1080 gives about 2.17
            // and uses the 18_9 file, 1024x768 gives 1.33 and uses the 4_3 file, and 1920x1080
            // gives 1.78 and uses the 16_9 file.
            float aspectRation = (float) Screen.width / (float) Screen.height;
            string overlayFilename = "overlay.png";
            if (aspectRation > 1.9f) {
                overlayFilename = "18_9/overlay.png";
            } else if (aspectRation < 1.5f) {
                overlayFilename = "4_3/overlay.png";
            } else {
                overlayFilename = "16_9/overlay.png";
            }
            Megacool.Instance.setDefaultLastFrameOverlay(overlayFilename);
            // Queries the share-video status once Megacool has been configured.
            ShareVideoRequest.GetStatus();
        }

        /// <summary>
        /// Poses the winning team's cars on five fixed podium spots and hides the losing cars and
        /// the ball. Position and rotation arrays share the same index.
        /// </summary>
        public void SetVictoryTeam() {
            Vector3[] winPositions = {    
                    new Vector3(-3, 0.1f, 0),
                    new Vector3(-2.8f, 0.1f, 0.75f),
                    new Vector3(-2.6f, 0.1f, -0.7f),
                    new Vector3(-3, 0.1f, 0.4f),
                    new Vector3(-2.8f, 0.1f, -0.4f)
            };

            Quaternion[] winRotations = {
                    Quaternion.Euler(0, -70, 0),
                    Quaternion.Euler(0, -130, 0),
                    Quaternion.Euler(0, -50, 0),
                    Quaternion.Euler(0, -130, 0),
                    Quaternion.Euler(0, -50, 0)
            };

            GamePlayerStats.Data data = Services.Get<MainGameDataManager>().PlayerStatsResult;
            int redScore = Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Red);
            int blueScore = Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Blue);

            // A team with exactly two players starts at spot 3 and uses spots 3 and 4. Any other
            // team size starts at 0, so three blue winners take spots 0, 1 and 2.
            int count_Blue = data.blueStats.Length == 2 ? 3 : 0;
            int count_Red = data.redStats.Length == 2 ? 3 : 0;

            for (int i = 0; i < m_transformCache.Length; i++) {
                if (m_transformCache[i].m_bulletVehicle != null) {
                    m_transformCache[i].m_bulletVehicle.SwitchCarArrow(false);
                    m_transformCache[i].m_bulletVehicle.ResetStatus();
                    // Every car first loses its arrow and has its status reset. After that, its
                    // team and the score decide whether it is placed or hidden.
                    switch (m_transformCache[i].m_bulletVehicle.TeamType) {
                        case TeamType.Blue:
                            // A team is shown only with a strictly higher score, so a tie hides
                            // the cars of both teams.
                            if (blueScore > redScore) {
                                m_transformCache[i].m_bulletVehicle.gameObject.SetActive(true);
                                m_transformCache[i].m_bulletVehicle.ShowCarName(false);
                                m_transformCache[i].m_bulletVehicle.SetEndCarShadow();
                                m_transformCache[i].rigidBody.SetPosition(winPositions[count_Blue]);
                                m_transformCache[i].rigidBody.SetRotation(winRotations[count_Blue]);
                                m_transformCache[i].m_bulletVehicle.ShowCarNameTag(true);
                                m_transformCache[i].m_bulletVehicle.SetTireImage(true);
                                count_Blue++;
                            } else {
                                m_transformCache[i].m_bulletVehicle.ShowCarName(false);
                                m_transformCache[i].m_bulletVehicle.gameObject.SetActive(false);
                            }
                            break;
                        case TeamType.Red:
                            if (blueScore < redScore) {
                                m_transformCache[i].m_bulletVehicle.gameObject.SetActive(true);
                                m_transformCache[i].m_bulletVehicle.ShowCarName(false);
                                m_transformCache[i].m_bulletVehicle.SetEndCarShadow();
                                m_transformCache[i].rigidBody.SetPosition(winPositions[count_Red]);
                                m_transformCache[i].rigidBody.SetRotation(winRotations[count_Red]);
                                m_transformCache[i].m_bulletVehicle.ShowCarNameTag(true);
                                m_transformCache[i].m_bulletVehicle.SetTireImage(true);

                                count_Red++;
                            } else {
                                m_transformCache[i].m_bulletVehicle.ShowCarName(false);
                                m_transformCache[i].m_bulletVehicle.gameObject.SetActive(false);
                            }
                            break;
                    }
                } else {
                    // A slot without a vehicle but with a ball has its body parked at (0, 0.5, 0),
                    // and the ball and its projector are hidden.
                    if (m_transformCache[i].m_bulletBall != null) {
                        m_transformCache[i].rigidBody.SetPosition(new Vector3(0, 0.5f, 0));
                        m_transformCache[i].m_bulletBall.gameObject.SetActive(false);
                        Services.Get<MainGameDataManager>().BallProjector.Root.SetActive(false);
                    }
                }
            }
        }
    }
}
