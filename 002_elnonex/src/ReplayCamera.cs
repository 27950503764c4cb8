/*
 * Drives the camera during a goal replay. While live play runs, SetLastHitData records each ball
 * touch per team; SetGoalTeam picks the car to focus on once a goal is scored; SetReplayTime, or
 * SetLoopReplayTime for an automatic replay, fixes the time window and the two cars to show. Each
 * Update then advances the replay clock and blends the look-at point from the hitting car to the
 * ball and, in the last 3.5 seconds, toward the focus car. It also toggles slow motion around the
 * hit and hands a clamped camera position to the shared CarCamera. Init must run before Update,
 * since it supplies both the camera and the ball transform.
 */
using UnityEngine;
using System.Collections;
using ri;
using System;
using ELNONEX.RB.Data;
using ELNONEX;
using ELNONEX.Utils;
using ELNONEX.Event;
using TeamType = ri.MainGame.TeamType;

public class ReplayCamera : IUpdatable
{
    private const float MIN_CAMERA_DISTANCE = 10.00f;
    private const float MAX_CAMERA_DISTANCE = 30.00f;
    /// <summary>
    /// Bounds used when clamping the camera: z is limited to MAX_FIELD_LENGTH on the scoring team's
    /// side, and x to -15..MAX_FIELD_WIDTH.
    /// </summary>
    private const float MAX_FIELD_LENGTH = 30.00f;
    private const float MAX_FIELD_WIDTH = 15.00f;
    /// <summary>
    /// Added to the time since the hit when blending from the hit car to the ball, so the blend
    /// starts LERP_TIME seconds before the recorded hit time.
    /// </summary>
    private const float LERP_TIME = 0.30f;

    private CarCamera m_camera;
    private Transform m_ballTrans;
    private TeamType m_teamType;
    /// <summary>
    /// Car the last seconds of the replay turn toward; chosen from the scoring team in SetGoalTeam.
    /// </summary>
    private LastHitData m_lastFocusCar;
    /// <summary>
    /// Car the replay follows first. It starts as the latest touch by any team, may be re-picked in
    /// SetReplayTime, and supplies the LastHitTime used for blending and slow motion.
    /// </summary>
    private LastHitData m_lastHitCar;
    /// <summary>
    /// Per team: m_last*Car holds the last car to touch the ball, and m_last*HitCar the last touch
    /// whose type is in _achievementTypes. SetReplayTime clears all four after each use.
    /// </summary>
    private LastHitData m_lastRedCar;
    private LastHitData m_lastRedHitCar;
    private LastHitData m_lastBlueCar;
    private LastHitData m_lastBlueHitCar;
    /// <summary>
    /// Vehicle the goal event names as the hitter; SetReplayTime compares stats names against it.
    /// </summary>
    private BulletVehicle realVehicle;

    private float m_curTime;
    private float m_endTime;
    private Vector3 m_targetPosition;

    /// <summary>
    /// Sideways offset added to the camera position: random per replay in SetReplayTime, zero for
    /// loop replays.
    /// </summary>
    private Vector3 m_randomPos = Vector3.zero;

    /// <summary>
    /// Passed to CarCamera.Update; only SetLoopReplayTime sets it, to true.
    /// </summary>
    private bool m_loopReplay = false;

    /// <summary>
    /// Touch types that count as a notable hit; only these update the per-team m_last*HitCar
    /// fields.
    /// </summary>
    private readonly AchievementSettings.AchievementType[] _achievementTypes = new []
    {
        AchievementSettings.AchievementType.SHOT_ON_GOAL,
        AchievementSettings.AchievementType.BICYCLE_HIT,
        AchievementSettings.AchievementType.SIDE_HIT,
        AchievementSettings.AchievementType.FLIP_HIT,
        AchievementSettings.AchievementType.AERIAL_HIT,
        AchievementSettings.AchievementType.FIRST_TOUCH
    };

    /// <summary>
    /// When true, Update only feeds the hit car's position to CarCamera.RecordUpdate and skips all
    /// replay logic.
    /// </summary>
    private bool _isRecordMode = false;

    private Vector3 m_vPosition;
    private float fieldOfView;

    /// <summary>
    /// Replay Camera construcotr
    /// </summary>
    public ReplayCamera()
    {
    }

    /// <summary>
    /// Replay Camera construcotr
    /// </summary>
    public ReplayCamera(Transform ballTrans)
    {
        Init(ballTrans);
    }

    /// <summary>
    /// Initialize Replay Camera
    /// </summary>
    public void Init(Transform ballTrans)
    {
        m_ballTrans = ballTrans;
        // Update needs both the ball transform and this camera, so Init must run before the first
        // Update.
        m_camera = Services.Get<MainGameDataManager>().CarCamera;
    }

    /// <summary>
    /// Set the last hit car from which team
    /// </summary>
    public void SetLastHitData(IBulletVehicle lastHitCar, string lastHitName, AchievementSettings.AchievementType achievementType)
    {
        if (lastHitCar == null)
            return;

        // Touches are ignored while a replay plays, so the data gathered in live play stays as it
        // is during playback.
        if (Services.Get<MainGameDataManager>().IsReplay) return;

        Transform lastHitTrans = lastHitCar.GetRootTrans();
        // Every touch becomes the overall last hit; the team checks below decide which per-team
        // fields also take the same object.
        m_lastHitCar = new LastHitData(lastHitTrans, achievementType);

        // Any team other than Red goes to the blue fields.
        if (lastHitTrans.GetComponent<BulletVehicle>().TeamType == TeamType.Red)
        {
            m_lastRedCar = m_lastHitCar;
            // Example: a SIDE_HIT by a red car sets both m_lastRedCar and m_lastRedHitCar, while a
            // touch of type NONE sets only m_lastRedCar.
            for (int i = 0; i < _achievementTypes.Length; i++)
            {
                if (achievementType == _achievementTypes[i])
                {
                    m_lastRedHitCar = m_lastHitCar;
                    break;
                }
            }
        }
        else
        {
            m_lastBlueCar = m_lastHitCar;
            for (int i = 0; i < _achievementTypes.Length; i++)
            {
                if (achievementType == _achievementTypes[i])
                {
                    m_lastBlueHitCar = m_lastHitCar;
                    break;
                }
            }
        }
    }


    /// <summary>
    /// Set the scored team
    /// </summary>
    public void SetGoalTeam(GameEvents.EventGoalData data)
    {
        m_teamType = data.GoalTeam;
        if (m_teamType == TeamType.Red)
        {
            //replay相机镜头首先照进球队
            m_lastFocusCar = GetLastRedHitCar();
            // The focus falls back to the other team only when the scoring team has no recorded
            // touch and no cars at all.
            if (m_lastFocusCar == null)
            {
                m_lastFocusCar = GetLastBlueHitCar();
            }
        }
        else
        {
            m_lastFocusCar = GetLastBlueHitCar();
            if (m_lastFocusCar == null)
            {
                m_lastFocusCar = GetLastRedHitCar();
            }
        }

        //如果没找到最后一个击球玩家小车，默认设置为进球球队球员
        if (m_lastHitCar == null)
        {
            m_lastHitCar = m_lastFocusCar;
        }
        // SetReplayTime compares the hit car's name with this vehicle, so SetGoalTeam must run
        // before it.
        realVehicle = Services.Get<GameVehicleManager>().GetBulletVehicle(data.hitCarPlayerId);
    }

    /// <summary>
    /// Get the last Red Hit car
    /// </summary>
    private LastHitData GetLastRedHitCar()
    {
        // Prefers the last notable red hit, then the last red touch, then builds an entry from the
        // first red car with type NONE and keeps it in m_lastRedCar. Returns null only when red
        // has no touches and no cars.
        if (m_lastRedHitCar != null)
        {
            return m_lastRedHitCar;
        }
        else
        {
            if (m_lastRedCar == null)
            {
                BulletVehicle[] redCars = Services.Get<GameVehicleManager>().GetCarsByTeam(TeamType.Red);
                // The fallback entry gets the current real time as its hit time, through the
                // LastHitData constructor.
                if (redCars.Length > 0)
                    m_lastRedCar = new LastHitData(redCars[0].transform, AchievementSettings.AchievementType.NONE);
            }
            return m_lastRedCar;
        }
    }

    /// <summary>
    /// Get the last Blue Hit car
    /// </summary>
    private LastHitData GetLastBlueHitCar()
    {
        // Same lookup order as GetLastRedHitCar, for the blue team.
        if (m_lastBlueHitCar != null)
        {
            return m_lastBlueHitCar;
        }
        else
        {
            if (m_lastBlueCar == null)
            {
                BulletVehicle[] blueCars = Services.Get<GameVehicleManager>().GetCarsByTeam(TeamType.Blue);
                if (blueCars.Length > 0)
                    m_lastBlueCar = new LastHitData(blueCars[0].transform, AchievementSettings.AchievementType.NONE);
            }
            return m_lastBlueCar;
        }
    }

    /// <summary>
    /// Returns whichever per-team notable hit belongs to a car whose stats name equals _name,
    /// checking red first; null when neither matches.
    /// </summary>
    private LastHitData getLastHitDataByName(string _name)
    {
        LastHitData m_lastHitData = null;
        BulletVehicle _bulletVehicle = null;

        _bulletVehicle = m_lastRedHitCar.LastHitCar.GetComponent<BulletVehicle>();
        if (_bulletVehicle.m_StatsData.name.Equals(_name))
        {
            m_lastHitData = m_lastRedHitCar;
            return m_lastHitData;
        }
        _bulletVehicle = m_lastBlueHitCar.LastHitCar.GetComponent<BulletVehicle>();
        if (_bulletVehicle.m_StatsData.name.Equals(_name))
        {
            m_lastHitData = m_lastBlueHitCar;
            return m_lastHitData;
        }

        return m_lastHitData;
    }

    /// <summary>
    /// Set the replay time and begin replaying
    /// </summary>
    public void SetReplayTime(float curTime, float endTime)
    {
        m_curTime = curTime;
        m_endTime = endTime;

        // Keeps m_lastHitCar non-null for the steps below; SetGoalTeam must already have set
        // m_lastFocusCar.
        if (m_lastHitCar == null) {
            m_lastHitCar = m_lastFocusCar;
        }

        // 如果除发球队直接进球外，小球被其他人踢过，focus应该在发球队的球员身上，lasthit在得分队的球员身上
        BulletVehicle HitCarBulletVehicle = m_lastHitCar.LastHitCar != null ? m_lastHitCar.LastHitCar.GetComponent<BulletVehicle>() : null;
        BulletVehicle LastFocusCarBulletVehicle = m_lastFocusCar.LastHitCar.GetComponent<BulletVehicle>();

        // When the recorded last toucher is not the car the goal event credits, the hit car is
        // re-picked from the scoring team in the same fallback order as SetGoalTeam. Red and any
        // team not listed share the red branch.
        if (HitCarBulletVehicle != null && !HitCarBulletVehicle.m_StatsData.name.Equals(this.realVehicle.m_StatsData.name))
        {
            switch (this.m_teamType)
            {
                case TeamType.Blue:
                    m_lastHitCar = GetLastBlueHitCar();
                    if (m_lastHitCar == null)
                    {
                        m_lastHitCar = GetLastRedHitCar();
                    }
                    break;

                case TeamType.Red:
                default:
                    m_lastHitCar = GetLastRedHitCar();
                    if (m_lastHitCar == null)
                    {
                        m_lastHitCar = GetLastBlueHitCar();
                    }
                    break;

            }
        }
        BulletVehicle m_lastHitBulletVehicle = m_lastHitCar.LastHitCar != null ? m_lastHitCar.LastHitCar.GetComponent<BulletVehicle>() : null;
        // When focus and hit car are on the same team, or the hit car is gone, the replay treats them as one car.
        if (m_lastHitBulletVehicle == null || LastFocusCarBulletVehicle.TeamType == m_lastHitBulletVehicle.TeamType)
        {
            m_lastHitCar = m_lastFocusCar;
        }

        // Clears the per-team records so the next play's touches start fresh. m_lastHitCar and
        // m_lastFocusCar keep their objects for Update and for SetLoopReplayTime.
        m_lastRedCar = null;
        m_lastRedHitCar = null;
        m_lastBlueCar = null;
        m_lastBlueHitCar = null;

        // The achievement view receives the two LastHitData objects and the scoring team under
        // these keys.
        Hashtable evtDatas = new Hashtable();
        evtDatas.Add("lastHitCar", m_lastHitCar);
        evtDatas.Add("lastFocusCar", m_lastFocusCar);
        evtDatas.Add("teamType", m_teamType);
        Services.Get<EventManager>().SendEvent(EGameEvents.Replay_ShowAcahievementView, evtDatas);

        // Random sideways camera offset between -5 and 5 for this replay.
        m_randomPos = new Vector3(UnityEngine.Random.Range(-5.0f, 5.0f), 0, 0);
    }

    /// <summary>
    /// Loop the replay
    /// </summary>
    public void SetLoopReplayTime(float curTime, float endTime, HitInfomation lastFocusCar, HitInfomation lastHitCar, TeamType teamtype)
    {
        // Rebuilds the two existing LastHitData objects from stored HitInfomation, so a looped
        // replay shows the saved cars and hit times instead of live state.
        BulletVehicle focusCar = Services.Get<GameVehicleManager>().GetBulletVehicle(lastFocusCar.PlayerId);
        BulletVehicle hitCar = Services.Get<GameVehicleManager>().GetBulletVehicle(lastHitCar.PlayerId);
        // This needs objects left by an earlier SetReplayTime. If both fields refer to one object,
        // the hit car gets its own object first.
        if (ReferenceEquals(m_lastHitCar, m_lastFocusCar))
            m_lastHitCar = new LastHitData(hitCar.transform, AchievementSettings.AchievementType.NONE);
        m_lastFocusCar.ReBuild(focusCar.transform, lastFocusCar.LastHitTime, lastFocusCar.HitType);
        m_lastHitCar.ReBuild(hitCar.transform, lastHitCar.LastHitTime, lastHitCar.HitType);
        m_curTime = curTime;
        m_endTime = endTime;
        m_teamType = teamtype;
        m_loopReplay = true;
        // 自动播放回放时使用固定角度
        m_randomPos = Vector3.zero;
    }

    /// <summary>
    /// Set Record Mode
    /// </summary>
    public void SetRecordMode(bool isRecordMode)
    {
        this._isRecordMode = isRecordMode;
    }

    /// <summary>
    /// Update the Replay Camera
    /// </summary>
    public void Update(float deltaTime)
    {
        // Record mode follows only the hit car and bypasses timing, slow motion and clamping.
        if (this._isRecordMode)
        {
            if (m_lastHitCar != null)
            {
                m_camera.RecordUpdate(m_lastHitCar.LastHitCar.position);
            }
            else
            {
                RiDebug.LogErrorFormat("[Debug Win]: m_lastHitCar is null");
            }
            return;
        }
        

        MatchVariablesDataObject matchVariableData = Services.Get<MatchVariablesDataObject>();
        // Nothing to show until SetReplayTime or SetLoopReplayTime has supplied both cars.
        if (m_lastFocusCar == null || m_lastHitCar == null)
            return;
        // The replay clock advances by the frame delta; LastHitTime must share this time base for
        // the blends below to line up.
        m_curTime += deltaTime;

        float lastTime = m_endTime - m_curTime;

        Vector3 positionToFocus = Vector3.zero;
        // In the last 3.5 seconds the target slides from the ball to the focus car and FOV narrows
        // from 40 to 30. Lerp clamps t to 0..1, so the move completes within one second. Example:
        // endTime 10 and curTime 7 give lastTime 3 and t 0.5, so the target is halfway and FOV is
        // 35.
        if (lastTime < 3.5f)
        {
            // A missing car transform falls back to the ball position.
            positionToFocus = (m_lastFocusCar.LastHitCar == null) ? m_ballTrans.position : m_lastFocusCar.LastHitCar.position;
            m_targetPosition = Vector3.Lerp(m_ballTrans.position, positionToFocus, (3.5f - lastTime));
            fieldOfView = Mathf.Lerp(40, 30, 3.5f - lastTime);
        }
        else
        {
            // Earlier on, the target slides from the hit car to the ball and FOV goes from 60 to
            // 40, with t = curTime - LastHitTime + LERP_TIME. Example: for a hit at 5, t is 0 at
            // 4.7 (on the car, FOV 60) and 1 at 5.7 (on the ball, FOV 40).
            positionToFocus = (m_lastHitCar.LastHitCar == null) ? m_ballTrans.position : m_lastHitCar.LastHitCar.position;
            m_targetPosition = Vector3.Lerp(positionToFocus, m_ballTrans.position, m_curTime - m_lastHitCar.LastHitTime + LERP_TIME);
            fieldOfView = Mathf.Lerp(60, 40, m_curTime - m_lastHitCar.LastHitTime + LERP_TIME);
        }




        // Slow motion starts once the clock is within Replay_HitBefore seconds of the hit, and
        // only from normal speed. The next check returns to normal speed Replay_HitAfter seconds
        // after the hit.
        if (m_lastHitCar.LastHitTime - m_curTime <= matchVariableData.Replay_HitBefore && Time.timeScale == 1f)
        {
            Time.timeScale = matchVariableData.Replay_HitSlowMotion;
        }

        if (m_curTime - m_lastHitCar.LastHitTime >= matchVariableData.Replay_HitAfter && Time.timeScale != 1f)
        {
            Time.timeScale = 1f;
        }



        // Set Camera Position, the camera position is override after called m_camera.Update

        m_vPosition = new Vector3(m_targetPosition.x, 1, m_targetPosition.z) + m_randomPos;

        // The camera sits at height 1 plus the random offset, then moves 5 units along z: toward
        // negative z for a Red goal and positive z for any other team.
        if (m_teamType == TeamType.Red)
        {
            m_vPosition.z += -5;
        }
        else
        {
            m_vPosition.z += 5;
        }

        // x is held to -15..15. z is clamped only on the side matching the team's offset: Red is
        // capped at +30 and Blue at -30, and the other side keeps its value.
        m_vPosition.x = Mathf.Clamp(m_vPosition.x, -15, MAX_FIELD_WIDTH);
        if (Mathf.Abs(m_vPosition.z) > MAX_FIELD_LENGTH)
        {
            if (m_vPosition.z > MAX_FIELD_LENGTH && m_teamType == TeamType.Red)
            {
                m_vPosition.z = MAX_FIELD_LENGTH;
            }
            else if (m_vPosition.z < -MAX_FIELD_LENGTH && m_teamType == TeamType.Blue)
            {
                m_vPosition.z = -MAX_FIELD_LENGTH;
            }
        }

        // Height rises toward the touchlines: x of 0 gives t 1 and adds 2, while |x| of 15 gives t
        // 0 and adds 4, so camera y runs from 3 to 5.
        m_vPosition += Vector3.up * Mathf.Lerp(4, 2, (MAX_FIELD_WIDTH - Mathf.Abs(m_vPosition.x)) / MAX_FIELD_WIDTH);
        m_camera.Update(m_vPosition, m_targetPosition, fieldOfView,
            // replay时使用loop相机移动效果
            m_loopReplay);
    }
}
