/*
 * Goal trigger for one team's target. A ball entering plays goal sounds and, on the server or in
 * single-player, builds and sends a goal event with scoring details. Start registers this
 * transform with the door service and subscribes to reset and game-step events, and OnDestroy
 * releases the listener and unregisters. A latch blocks repeated scoring until a reset event
 * clears it. A step-based flag drops goals outside the Playing and Replay steps. When an object
 * named ArenaBg exists, registration and subscription are skipped.
 */
using UnityEngine;
using BulletSharp;
using BulletUnity;
using System.Diagnostics;
using ri.MainGame;
using ELNONEX.Utils;
using Debug = UnityEngine.Debug;
using ELNONEX.Event;

public class Door : BGhostObject
{
    [SerializeField]
    private TeamType m_targetType;

    public TeamType m_TargetType
    {
        get
        { 
            return m_targetType;
        }
    }

    /// <summary>
    /// Set on the first counted goal; after that, ball entries only play sounds. Only the reset
    /// event clears it.
    /// </summary>
    bool m_isGoal = false;

    GameEventListener m_eventListener;
    /// <summary>
    /// True when the current step is neither Playing nor Replay. It stays false until the first
    /// step-change event arrives.
    /// </summary>
    bool m_ignoreGoal = false;

    internal override void Start()
    {
        base.Start();
        // With ArenaBg present, no listener is created, so m_ignoreGoal stays false and the latch
        // is never reset by events.
        if(UnityEngine.GameObject.Find("ArenaBg"))
            return;

        Services.Get<DoorManager>().SetTargetDoor(m_targetType, transform);

        m_eventListener = new GameEventListener();
        m_eventListener.ListenForEvent(EGameEvents.MainGame_GameReset, OnResetGame, 0);
        m_eventListener.ListenForEvent(EGameEvents.MainGame_GameStepChanged, (eventData) =>
        {
            var step = (ELNONEX.RB.Enums.GameStep)eventData;
            m_ignoreGoal = !(step == ELNONEX.RB.Enums.GameStep.Playing || step == ELNONEX.RB.Enums.GameStep.Replay);
            return null;
        }, 0);
    }

    protected override void OnDestroy()
    {
        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
            m_eventListener = null;
        }

        if(UnityEngine.GameObject.Find("ArenaBg"))
            return;

        Services.Get<DoorManager>().SetTargetDoor(m_targetType, null);

        base.OnDestroy();
    }

    EventResult OnResetGame(object args)
    {
        m_isGoal = false;
        return null;
    }

    public override void BOnTriggerEnter(CollisionObject other, AlignedManifoldArray details)
    {
        // Once a goal is latched, or in the brake practice mode, an entry never scores; a ball
        // still gets the goal sounds unless a special hit is reported.
        if(m_isGoal || ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode == ELNONEX.GameMode.Practice_HitBallWithBrake)
        {
            BCollisionObject bco = (BCollisionObject)other.UserObject;
            GameObject collisionGO = bco.gameObject;
            if (collisionGO.CompareTag("Ball"))
            {
                var ballResult = Services.Get<EventManager>().SendEvent((int)EGameEvents.BallController_CanSpecialHit, null, false);
                // The special-hit query goes through the event manager; a null result counts as
                // not special.
                bool isSpecial = ballResult != null && (bool)ballResult.Response;
                if (isSpecial)
                    return;
                
                SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_GOAL_WITH_CROWD, false, false, 0.0f, 0.4f,1f);
                SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_HORN1_1A, false, false, 0, 0.35f,1f);

            }

            return;
        }

        if(m_ignoreGoal)
        {
            RiDebug.Log("Ignore Goal");
            return;
        }
     
        BCollisionObject bco2 = (BCollisionObject)other.UserObject;
        if (null == bco2)
            return;

        GameObject collisionGO2 = bco2.gameObject;
        if(collisionGO2.CompareTag("Ball"))
        {
            var ballResult = Services.Get<EventManager>().SendEvent((int)EGameEvents.BallController_CanSpecialHit, null, false);
            bool isSpecial = ballResult != null && (bool)ballResult.Response;
            if (!isSpecial)
            {
                SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_GOAL_WITH_CROWD, false, false, 0.0f, 0.4f,1f);
                SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_HORN1_1A, false, false, 0, 0.35f,1f);
            }

            // The latch is set on every role, even though only the server or single-player sends
            // the goal event.
            m_isGoal = true;

            NetworkDataManager networkDataManager = Services.Get<NetworkDataManager>();
            if (networkDataManager.roleType == NetworkDataManager.RoleType.Server || networkDataManager.IsSinglePlayer())
            {
                GameEvents.EventGoalData goalData = new GameEvents.EventGoalData();
                goalData.EarnScore = 1;
                goalData.GoalTeam = m_targetType;
                goalData.ExplosionPosition = collisionGO2.transform.position;
                goalData.m_IsLongGoal = false;

                Ball ball = bco2.GetComponent<Ball>();

                if (null != ball)
                {
                    // The goal is long when the distance from the ball's last collision point to
                    // this door reaches the service threshold. For example, with a threshold of
                    // 30, a last contact 31 units away marks it long.
                    float dist = (ball.m_LastCollisionPos - transform.position).magnitude;
                    if(dist >= Services.Get<DoorManager>().GetLongGoalDistance())
                    {
                        goalData.m_IsLongGoal = true;
                    }

                    if (ball.m_lastCollideVehicle != null)
                    {
                        goalData.m_HitCarTeam = ball.m_lastCollideVehicle.TeamType;
                    }

                    // The bash-in vehicle is recorded only when the last-touch team differs from
                    // this door's target team.
                    if(goalData.GoalTeam != goalData.m_HitCarTeam)
                    {
                        goalData.bashInVehicle = ball.BashInVehicle;
                    }
                        
                    if (ball.m_lastCollideVehicle != null)
                    {
                        goalData.hitCarPlayerId = ball.m_lastCollideVehicle.playerId;
                    }
                }

                Services.Get<EventManager>().SendEvent((int)EGameEvents.MainGame_GoalSB, goalData, false);

            }
            
            // The accolade flag is set for each counted ball goal, whatever the network role.
            Services.Get<AccoladeManager>().IsGoal = true;
        }
    }
}
