/*
 * Drives the match ball on the Bullet physics wrapper: it sets the ball's physical properties,
 * reacts to car, wall and ground contacts, and reshapes the ball's velocity after a car hit. Awake
 * subscribes handlers to game events. Goals, resets, replays, match-variable changes, freeze and
 * fake-shot requests, and each Bullet simulation step all reach the ball through the event
 * manager. A car contact runs a fixed chain: load per-car factors, redirect velocity, apply shoot
 * assist, scale by car speed. Then, on the server or in single player, accolades and shot-on-goal
 * state are worked out and broadcast. The credited car, kept across contacts, decides goal and
 * own-goal stats, while Update keeps the ball inside a box-shaped arena and drives trails, gravity
 * and crowd sound.
 */
using BulletSharp;
using BulletUnity;
using UnityEngine;
using System;
using System.Collections;

using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;
using ELNONEX.Res;
using static ELNONEX.RB.Enums;
using ELNONEX.RB.Data;
using eFlipType = ELNONEX.VehicleCtrl.eFlipType;
using ri.MainGame;


/// <summary>
/// Ball behaviour script.
/// </summary>
public class Ball : BulletGameObject
{
    #region member

    /// <summary>
    /// Trail effect driven from Update by the ball's speed and recoloured per team through
    /// SetBallTrailsColor.
    /// </summary>
    [SerializeField] private BallTrails m_trails = null;
    /// <summary>
    /// Marker placed at a wall contact point; it is detached from the ball when shown, so Destroy
    /// removes it on its own.
    /// </summary>
    [SerializeField] private GameObject m_hitWallIndicator = null;

    private const float MAX_FORCE_MAGNITUDE = 15f;
    /// <summary>
    /// Largest angle, in degrees, between the car-to-ball direction and world up for a contact to
    /// count as a hit from above in ChangeVelocityDir.
    /// </summary>
    private const int ON_TOP_ANGLE = 40;
    /// <summary>
    /// Together with ON_SIDE_MAX_ANGLE this bounds the angle between the car-to-ball direction and
    /// the car's right axis; outside 60 to 120 degrees the ball sat to the car's left or right, so
    /// the contact counts as a side hit.
    /// </summary>
    private const int ON_SIDE_MIN_ANGLE = 60;
    private const int ON_SIDE_MAX_ANGLE = 120;
    /// <summary>
    /// A top hit from a car moving at this speed or slower leaves the ball's velocity as
    /// ChangeVelocityDir first set it.
    /// </summary>
    private const float VELOCITY_MIN_LENGTH = 1f;
    /// <summary>
    /// Tilt, in degrees, about the car's right axis applied to the car's flat heading when building
    /// the top-hit impulse.
    /// </summary>
    private const float ROTATE_VELOCITY_ANGLE = -45f;

    private GameObject m_root = null;
    private Transform m_transform = null;
    private BRigidBody m_rigidbody = null;

    public GameObject BallAppearRoot;

    /// <summary>
    /// False until a car touches the ball after a reset; it gates the FIRST_TOUCH accolade and the
    /// crowd sound in Update.
    /// </summary>
    private bool m_isFirstTouch = false;
    private GameEventListener m_eventListener = null;
    /// <summary>
    /// These defaults are replaced by SetServerBallPhysics or RefreshCustomVariables, and both push
    /// them to the rigid body through UpdateInitPhysicValue.
    /// </summary>
    private float m_ballGravity = 3;         //m_gravityValue
    private float m_restitution = 0.8f;      //m_restitutionValue
    private float m_linerDamping = 0.3f;    //drag
    private float m_angularDamping = 0.3f;
    private float m_friction = 0.2f;        //m_frictionValue 
    private float m_mass = 7.0f;            //m_mass
    private float m_radius = 1.0f;
    public BSphereShape sphereShape;

    private Vector3 m_lastCollisionPos;

    /// <summary>
    /// Scales of the impulse added on a top hit: the XZ value multiplies the horizontal parts, the
    /// Y value the vertical part.
    /// </summary>
    private float m_mysteryForceXZ = 4.0f;
    private float m_mysteryForceY = 3.5f;

    private GameObject m_assistDriveCircle1;
    private GameObject m_assistDriveCircle2;

    /// <summary>
    /// Latest game step from OnStepChange; ball-hit analytics are skipped while it is Replay or
    /// GameOver.
    /// </summary>
    private GameStep m_gameStep = GameStep.None;
    /// <summary>
    /// Set on a car's contact exit from that car's own BashInVehicle.
    /// </summary>
    private BulletVehicle _bashInVehicle;
    /// <summary>
    /// Axis-aligned regions laid along the pitch's length; Update plays the crowd sound while the
    /// ball is inside entries 0, 1, 2 or 5.
    /// </summary>
    private Bounds[] m_zones;
    /// <summary>
    /// True between a car's contact-enter and contact-exit callbacks.
    /// </summary>
    public bool IsCollisionCar = false;
    private MatchVariablesDataObject mvdo = null;
    
    /// <summary>
    /// Car-speed thresholds and factor pairs used by AddAdditionalForce; each car hit overwrites
    /// them with the hitting car's settings before they are read.
    /// </summary>
    private float m_ballForceMaxValue1 = 4.0f;
    private float m_ballForceMaxValue2 = 6.0f;

    private float m_flyRatioFactor1 = 0.8f;
    private float m_forceDirectionFactor1 = 0.1f;

    private float m_flyRatioFactor2 = 0.6f;
    private float m_forceDirectionFactor2 = 1.0f;

    private float m_flyRatioFactor3 = 0.3f;
    private float m_forceDirectionFactor3 = 1.0f;

    /// <summary>
    /// Multiplier on the ball's speed when a top hit sends the ball along the car's velocity.
    /// </summary>
    private float m_collisionTopVelocityRatio = 1.0f;

    /// <summary>
    /// Set by ChangeVelocityDir for a grounded car that hits with its front; it makes the direction
    /// and fly factors apply in ChangeBallVelocityByVehicle even when match variables turn them
    /// off.
    /// </summary>
    private bool m_isCollisionOnlyFront = false;

    /// <summary>
    /// Offset along world x from the target door's centre to each of the two aim points the attack
    /// shoot assist picks from.
    /// </summary>
    private float m_shootAssistScale = 1.5f;

    /// <summary>
    /// Car credited with the ball; HandleGoal adds a goal or own goal to it, and OnDisable clears
    /// it.
    /// </summary>
    public BulletVehicle m_lastCollideVehicle = null;

    /// <summary>
    /// Shot-on-goal raycast result at the last counted car exit, used to keep an attacker's credit
    /// when an opponent touches a ball still heading to the same door.
    /// </summary>
    private TeamType m_lastShotOnGoalTeamType = TeamType.NONE;

    /// <summary>
    /// Latches once the crowd sound starts so it plays once per stay inside the zones.
    /// </summary>
    private bool m_isPlayingSFX = false;

    /// <summary>
    /// Speed cap enforced after each simulation step by StepSimulte.
    /// </summary>
    private float m_maxSpeed = 25.0f;

    /// <summary>
    /// Built from ArenaRangeMin and ArenaRangeMax in Awake; a ball centre outside it is moved to
    /// BallResetPosition.
    /// </summary>
    private Bounds m_ArenaBound = new Bounds();

    private Vector3 ArenaRangeMin = new Vector3(-17f, -1f, -24f);
    private Vector3 ArenaRangeMax = new Vector3(17f, 13f, 24f);
    private Vector3 BallResetPosition = new Vector3(0f, 10f, 0f);

    private Vector3 m_startPos = Vector3.zero;
    private Vector3 m_startForce = Vector3.zero;

    #endregion region member

    #region properties
    public BallTrails M_Trails {
        get { return m_trails; }
    }

    public GameObject Root {
        get { return m_root; }
    }

    public Guid UniqueId {
        get { return m_uniqueID; }
    }

    public Transform RootTrans {
        get { return m_transform; }
    }

    public BRigidBody Rigibody {
        get { return m_rigidbody; }
    }

    public Vector3 m_LastCollisionPos {
        get { return m_lastCollisionPos; }
    }

    public BulletVehicle BashInVehicle {
        get { return _bashInVehicle; }
    }

    public Vector3 StartPos
    {
        get { return m_startPos; }
        set { m_startPos = value; }
    }

    public Vector3 StartForce
    {
        get { return m_startForce; }
        set { m_startForce = value; }
    }

    #endregion

    #region unity life cycle

    protected override void Awake()
	{
        base.Awake();

        m_root = this.gameObject;
        m_transform = this.transform;
        m_rigidbody = Root.GetComponent<BRigidBody>();
        mvdo = Services.Get<MatchVariablesDataObject>();

        // The && binds tighter than ||, so the filter change applies in free play with AI while
        // the tutorial should start, or in CoinGame_3 whatever the tutorial state.
        if (FtueStatus.ShouldStart() &&
            Services.Get<NetworkDataManager>().GameMode == GameMode.Practice_FreePlayWithAI
            || Services.Get<NetworkDataManager>().GameMode == GameMode.CoinGame_3)
        {
            // The ball's own collision group is replaced by the value 9 cast to the group flags.
            int onlyBallFilter = 9;
            m_rigidbody.groupsIBelongTo = (CollisionFilterGroups)onlyBallFilter;
        }

        sphereShape = gameObject.GetComponent<BSphereShape>();

        // Bullet continuous collision detection: when the body moves more than 3 units in a step,
        // a swept sphere of radius 1 is tested along the motion so a fast ball is not carried past
        // thin colliders.
        RigidBody collisionObject = (RigidBody)m_rigidbody.GetCollisionObject();
        collisionObject.CcdMotionThreshold = 3.0f;
        collisionObject.CcdSweptSphereRadius = 1.0f;

        m_eventListener = new GameEventListener();

        // Both replay events share HandleReplyStart; Destroy tears this listener down, which stops
        // every callback registered here.
        m_eventListener.ListenForEvent(EGameEvents.MainGame_Goal, HandleGoal, 0);
        m_eventListener.ListenForEvent(EGameEvents.MainGame_GameReset, HandleGameReset, 0);
        m_eventListener.ListenForEvent(EGameEvents.MainGame_MatchVariablesChanged, HandleMatchVariablesChanged, 0);
        m_eventListener.ListenForEvent(EGameEvents.MainGame_GameStepChanged, OnStepChange, 0);
        m_eventListener.ListenForEvent(EGameEvents.Bullet_Step_Simulate, StepSimulte, 0);
        m_eventListener.ListenForEvent(EGameEvents.MainGame_FakeShootBall, FakeShoot, 0);
        m_eventListener.ListenForEvent(EGameEvents.MainGame_FreezeBall, FreezeBall, 0);
        m_eventListener.ListenForEvent(EGameEvents.Replay_StartTime, HandleReplyStart, 0);
        m_eventListener.ListenForEvent(EGameEvents.Replay_LoopSetGoal, HandleReplyStart, 0);

        // Runs after sphereShape is cached so the collision sphere gets the initial radius as well
        // as the mesh.
        UpdateInitPhysicValue();

        CreateAssistDriveCircle();

        // Bounds take a centre and a full size, so zone 0 spans z -23 to -18 and x -4.5 to 4.5,
        // zone 2 spans z -21 to -9, and the height of 100 makes the ball's height irrelevant to
        // the test.
        m_zones = new Bounds[12];

        m_zones[0] = new Bounds(new Vector3(0, 0, -20.5f), new Vector3(9, 100, 5));
        m_zones[1] = new Bounds(new Vector3(0, 0, 20.5f), new Vector3(9, 100, 5));
        m_zones[2] = new Bounds(new Vector3(0, 0, -15f), new Vector3(40, 100, 12));

        m_zones[3] = new Bounds(new Vector3(0, 0, -4.5f), new Vector3(30, 100, 9));
        m_zones[4] = new Bounds(new Vector3(0, 0, 4.5f), new Vector3(30, 100, 9));
        m_zones[5] = new Bounds(new Vector3(0, 0, 15f), new Vector3(40, 100, 12));

        m_ArenaBound.SetMinMax(ArenaRangeMin, ArenaRangeMax);
    }

    /// <summary>
    /// Applies physics values sent from the server; a null settings object leaves the current
    /// values untouched, and ballScale becomes the radius used for visual and collision scaling.
    /// </summary>
    public void SetServerBallPhysics(ELNONEX.RB.Data.BallPhysicsSettings physicsSetting)
    {
        if (physicsSetting == null)
        {
            return;
        }

        m_mass = physicsSetting.ballMass;
        m_ballGravity = physicsSetting.ballGravity;
        m_restitution = physicsSetting.restitution;
        m_linerDamping = physicsSetting.linerDamping;
        m_angularDamping = physicsSetting.angularDamping;
        m_friction = physicsSetting.friction;
        m_maxSpeed = physicsSetting.maxSpeed;

        m_mysteryForceXZ = physicsSetting.mysteryForceXZ;
        m_mysteryForceY = physicsSetting.mysteryForceY;
        m_radius = physicsSetting.ballScale;

        UpdateInitPhysicValue();
    }

    /// <summary>
    /// Reads the match-variable service; only HandleMatchVariablesChanged calls it, and only in
    /// single player.
    /// </summary>
    private void RefreshCustomVariables()
    {
        m_radius = mvdo.BallScale;
        m_restitution = mvdo.BallBounciness;
        m_ballGravity = mvdo.BallGravity;
        m_linerDamping = mvdo.BallDrag;
        m_angularDamping = mvdo.BallAngularDrag;
        m_friction = mvdo.BallFriction;
        m_maxSpeed = mvdo.BallMaxSpeed;
        m_mass = mvdo.BallMass;

        m_mysteryForceXZ = mvdo.MysteryForceXZ;
        m_mysteryForceY = mvdo.MysteryForceY;

        UpdateInitPhysicValue();
    }

    /// <summary>
    /// Circles exist only in single player with debug mode on; loading is asynchronous, so the
    /// circle fields stay null until OnLoadAssistDriveCircle runs and code that touches them checks
    /// for null.
    /// </summary>
    private void CreateAssistDriveCircle()
    {
        if (!Services.Get<NetworkDataManager>().IsSinglePlayer())
        {
            return;
        }

        // if not debug mode, dont create
        if (!ServiceLocator<GameSettingsService>.Instance.Data.IsDebugMode)
        {
            return;
        }

        // create assist circle
        Services.Get<ResourceManager>().LoadBundleAssetAsync("Assets/Bundles/Prefabs/Ball/AssistDriveCircle.prefab", "assets/bundles/prefabs/ball", OnLoadAssistDriveCircle, null);
    }

    private void OnLoadAssistDriveCircle(AssetbundleAssets res, string assetName, object userData)
    {
        GameObject original = res.asset as GameObject;

        if (original == null)
        {
            return;
        }

        // Red shows the main assist range and green the second range, both instantiated from the
        // same loaded prefab.
        m_assistDriveCircle1 = CreateAssistDriveCircleObj(original, Color.red);
        m_assistDriveCircle2 = CreateAssistDriveCircleObj(original, Color.green);
        UpdateAssistDriveSize();
    }

    private GameObject CreateAssistDriveCircleObj(GameObject cache, Color objColor)
    {
        GameObject obj = GameObject.Instantiate(cache) as GameObject;
        obj.GetComponent<SpriteRenderer>().color = objColor;

        return obj;
    }

    /// <summary>
    /// Scale is the range value times 0.76, so a range of 10 gives a local scale of 7.6 on every
    /// axis; UpdateInitPhysicValue calls this again whenever ball physics change.
    /// </summary>
    private void UpdateAssistDriveSize()
    {
        // if no game setting info or current, dont do anything
        if (null != m_assistDriveCircle1)
        {
            m_assistDriveCircle1.SetActive(mvdo.ShowAssistDriveRange);
            m_assistDriveCircle1.transform.localScale = Vector3.one * mvdo.CarAssistDriveRangeValue * 0.76f;
        }

        if (null != m_assistDriveCircle2)
        {
            m_assistDriveCircle2.SetActive(mvdo.ShowAssistDriveRange);
            m_assistDriveCircle2.transform.localScale = Vector3.one * mvdo.AssistDriveSecondRangeValue * 0.76f;
        }
    }

    public void OnBallCollisionEnter(BCollisionObject collision, BCollisionCallbacksDefault.PersistentManifoldList p_info)
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, which
        // this check catches before any member is touched.
        if(this == null)
        {
            RiDebug.LogError("THIS ball object is null.");
            return;
        }
        GameObject collisionObj = collision.gameObject;
        // Any new contact first hides a visible wall marker; a wall contact may show it again
        // below.
        if (m_hitWallIndicator != null && m_hitWallIndicator.activeSelf) {
            m_hitWallIndicator.SetActive(false);
        }

        // Non-car contacts end here: ground or wall resets the same-car hit streak, and a ground
        // contact also hides the personal indicator.
        if (collisionObj != null && collisionObj.gameObject != null && !(collisionObj.CompareTag("Car"))) {
            if (collisionObj.CompareTag("Ground") || collisionObj.CompareTag("Wall")) {
                Services.Get<AccoladeManager>().SameCarHitsCount = 0;
                if (collisionObj.CompareTag("Wall")) {
                    Vector3 hitpoint = Vector3.zero;
                    ManifoldPoint currentPoint = null;

                    if (p_info != null && p_info.manifolds != null) {
                        // Only the first contact of the first manifold that has contacts places
                        // the marker, because once it is active the inner check fails for the
                        // rest.
                        for (int j = 0; j < p_info.manifolds.Count; j++) {
                            PersistentManifold manifold = p_info.manifolds[j];
                            if (manifold == null || manifold.NumContacts == 0) {
                                continue;
                            }
                            currentPoint = manifold.GetContactPoint(0);
                            // PositionWorldOnA is a Bullet vector, copied field by field into a
                            // Unity vector; the marker is then turned to face the ball.
                            hitpoint = new Vector3(currentPoint.PositionWorldOnA.X, currentPoint.PositionWorldOnA.Y, currentPoint.PositionWorldOnA.Z);

                            if (m_hitWallIndicator != null && !m_hitWallIndicator.activeSelf) {
                                m_hitWallIndicator.transform.SetParent(null);
                                m_hitWallIndicator.transform.localScale = Vector3.one;
                                m_hitWallIndicator.transform.position = hitpoint;
                                m_hitWallIndicator.transform.LookAt(this.transform);
                                m_hitWallIndicator.gameObject.SetActive(true);
                            }
                        }
                    }
                } else {
                    Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_HidePersonalIndicator);
                }
            }
            return;
        }

        BulletVehicle vehicleObj = collisionObj.GetComponent<BulletVehicle>();

        // A Car-tagged object without BulletVehicle is logged and ignored, so none of the velocity
        // changes below run.
        if (null == vehicleObj) {
            RiDebug.LogWarning("not including BulletVehicle component!!");
            return;
        }

        Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_HidePersonalIndicator);
        // A car hit the ball: what waits for the ball to be hit (the tutorial's and the hit-ball drill's steps) hears it.
        Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_OnBallBeHitted, vehicleObj);

        // play vibration
        if (vehicleObj.isMyCar) {
            // Vibration plays for the local player's car on every hit; analytics record it only
            // outside replay and game over.
            Services.Get<VibrationService>().PlayVibration(VibrationService.VibrationType.BALL_HIT);
            if (m_gameStep != GameStep.Replay && m_gameStep != GameStep.GameOver) {
                Services.Get<CountlyService>().RecordBallHit();
            }
        }

        BulletVehicle myCar = Services.Get<MainGameDataManager>().MyBulletCar;
        if (myCar == null) {
            // A missing local car is only logged; the sound block below checks it again before
            // use.
            RiDebug.LogError("BulletVehicle myCar is null");
        }

        if (Services.Get<MainGameDataManager>().CanPlaySfx() && myCar != null) {
            EventResult reponse = Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_IsBoosting);
            // The response is unboxed to bool, so the boosting handler has to answer with a bool.
            bool isBoosting = (bool)reponse.Response;
            // While boosting the hit sound is skipped. The steps below still run, so force,
            // assist and hit event are applied.
            if (!isBoosting) {

            float dis = Vector3.Distance(myCar.transform.position, this.transform.position);
            // Volume falls linearly with distance from the local car to zero at 30 units: at 15
            // units with base volume 1 it is 0.5, and the 0.05 floor means nothing plays beyond
            // 28.5 units.
            float vol = (1 - Mathf.Min(dis / 30, 1)) * SoundManager.Instance.GetBaseVolume();

            if (vol > 0.05f) {
                SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_BALL_HIT_2, false, false, 0, vol);
            }
            }
        }

        // Order matters: AssignBallHitForceByCar loads this car's factors that AddAdditionalForce
        // reads, and ChangeVelocityDir sets m_isCollisionOnlyFront used later in
        // ChangeBallVelocityByVehicle. Shoot assist rotates the redirected velocity before the
        // speed scaling.
        m_lastCollisionPos = transform.position;
        AssignBallHitForceByCar(vehicleObj);

        ChangeVelocityDir(vehicleObj, p_info);

        ShootAssist(vehicleObj);
        AddAdditionalForce(vehicleObj);

        // Only the authority evaluates shot on goal and accolades; clients still send the hit
        // event, but with NONE.
        if (Services.Get<NetworkDataManager>().roleType == NetworkDataManager.RoleType.Server 
            || Services.Get<NetworkDataManager>().IsSinglePlayer()) {
            TeamType shotOnGoalTeam = GetShotOnGoalInfo();

            AchievementSettings.AchievementType achievementType = CheckSelfAccolade(collisionObj, shotOnGoalTeam);
            Hashtable data = new Hashtable();
            data.Add("collisionObj", collisionObj);
            data.Add("achievementType", achievementType);
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_BallHitSth, data);
        } else {
            Hashtable data = new Hashtable();
            data.Add("collisionObj", collisionObj);
            data.Add("achievementType", AchievementSettings.AchievementType.NONE);
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_BallHitSth, data);
        }
        // Set after CheckSelfAccolade so the first car contact after a reset is the one that sees
        // it false.
        m_isFirstTouch = true;

        IsCollisionCar = true;
    }

    private void ChangeVelocityDir(BulletVehicle bulletVehicleObj, BCollisionCallbacksDefault.PersistentManifoldList p_info)
    {
        // Keeps the ball's speed but swaps the horizontal parts of its direction for the
        // car-to-ball direction, keeping the old vertical part: old direction (0, 0.6, 0.8) and
        // car-to-ball (1, 0, 0) give (1, 0.6, 0) times the old speed. Grounded cars then classify
        // the contact, and a top hit by a moving car sends the ball along the car's velocity.
        m_isCollisionOnlyFront = false;

        Vector3 dirVec = (RootTrans.position - bulletVehicleObj.transform.position).normalized;
        float velocityLength = Rigibody.velocity.magnitude;

        Vector3 normlVelocity = Rigibody.velocity.normalized;
        normlVelocity.x = dirVec.x;
        normlVelocity.z = dirVec.z;

        Rigibody.velocity = velocityLength * normlVelocity;

        if (bulletVehicleObj.VehicleData.physicState.isGround) {
            // Angle to world up of 40 or less means the ball was above the car; angle to the car's
            // right axis under 60 or over 120 means it sat to the side.
            float angle = Math.Abs(Vector3.Angle(dirVec, Vector3.up));
            float angle2 = Vector3.Angle(dirVec, bulletVehicleObj.transform.right);

            bool isCollisionByTop = angle <= ON_TOP_ANGLE;
            bool isCollisionBySide = !(angle2 <= ON_SIDE_MAX_ANGLE && angle2 >= ON_SIDE_MIN_ANGLE);

            m_isCollisionOnlyFront = !isCollisionByTop && !isCollisionBySide;

            if (isCollisionByTop) {
                Vector3 directionVec = bulletVehicleObj.GetRigidBody().velocity;

                if (directionVec.magnitude <= VELOCITY_MIN_LENGTH) {
                    return;
                }

                Vector3 ballVelocity = Rigibody.velocity;
                Vector3 directionVecNormlized = directionVec.normalized;

                Vector3 horizontalVec = new Vector3(directionVecNormlized.x, 0, directionVecNormlized.z);
                // The car's flat heading is tilted 45 degrees about its right axis and its y made
                // positive, so the impulse always has an upward part.
                horizontalVec = Quaternion.AngleAxis(ROTATE_VELOCITY_ANGLE, bulletVehicleObj.GetTransform().right) * horizontalVec;

                if (horizontalVec.y < 0) {
                    horizontalVec.y = -horizontalVec.y;
                }

                // Horizontal parts scale by m_mysteryForceXZ and the vertical by m_mysteryForceY;
                // with defaults 4 and 3.5, a tilted heading of (0, 0.707, 0.707) gives about (0,
                // 2.47, 2.83).
                Vector3 mysteryForce = new Vector3(horizontalVec.x * m_mysteryForceXZ, horizontalVec.y, horizontalVec.z * m_mysteryForceXZ);
                mysteryForce.y *= m_mysteryForceY;

                // Velocity is replaced before the impulse, so the impulse adds on top of the
                // car-aligned velocity.
                Rigibody.velocity = directionVecNormlized * ballVelocity.magnitude  
                    * m_collisionTopVelocityRatio;
                if (!mvdo.DisableMysteryForce) {
                    Rigibody.AddImpulse(mysteryForce);
                }
            }
        }
    }

    private void AssignBallHitForceByCar(BulletVehicle bulletVehicleObj)
    {
        // Copies the hitting car's thresholds and factors into the ball's fields; they stay in
        // effect until the next car hit.
        if (null == bulletVehicleObj) {
            return;
        }

        m_ballForceMaxValue1 = bulletVehicleObj.CarSetting.ballForceMaxValue1;
        m_ballForceMaxValue2 = bulletVehicleObj.CarSetting.ballForceMaxValue2;

        m_flyRatioFactor1 = bulletVehicleObj.CarSetting.flyRatioFactor1;
        m_forceDirectionFactor1 = bulletVehicleObj.CarSetting.forceDirectionFactor1;

        m_flyRatioFactor2 = bulletVehicleObj.CarSetting.flyRatioFactor2;
        m_forceDirectionFactor2 = bulletVehicleObj.CarSetting.forceDirectionFactor2;

        m_flyRatioFactor3 = bulletVehicleObj.CarSetting.flyRatioFactor3;
        m_forceDirectionFactor3 = bulletVehicleObj.CarSetting.forceDirectionFactor3;

        m_collisionTopVelocityRatio = bulletVehicleObj.CarSetting.collisionTopVelocityRatio;
    }

    private void AddAdditionalForce(BulletVehicle bulletVehicleObj)
    {
        // Only the local player's car changes the ball here. Absolute car speed picks a band: up
        // to the first threshold uses set 1 directly, up to the second blends sets 1 and 2 by
        // speed over the second threshold, and above that blends sets 2 and 3 by speed over 13.
        if (!bulletVehicleObj.isMyCar) {
            return;
        }

        float carSpeed = Mathf.Abs(bulletVehicleObj.GetCurrentSpeed());
        if (carSpeed <= m_ballForceMaxValue1) {
            ChangeBallVelocityByVehicle(bulletVehicleObj, m_flyRatioFactor1, m_forceDirectionFactor1);

        } else if (carSpeed > m_ballForceMaxValue1 && carSpeed <= m_ballForceMaxValue2) {
            // With thresholds 4 and 6, speed 5 gives t of about 0.83, a fly factor from 0.8 toward
            // 0.6 of about 0.63 and a direction factor from 0.1 toward 1.0 of about 0.85; the
            // blend starts at t equal to threshold 1 over threshold 2, not at 0.
            float lerpValue = carSpeed / m_ballForceMaxValue2;
            float flyRatioFact = Mathf.Lerp(m_flyRatioFactor1, m_flyRatioFactor2, lerpValue);
            float directionForceFact = Mathf.Lerp(m_forceDirectionFactor1, m_forceDirectionFactor2, lerpValue);
            ChangeBallVelocityByVehicle(bulletVehicleObj, flyRatioFact, directionForceFact);

        } else {
            // Mathf.Lerp clamps t to 0..1, so any speed of 13 or more uses set 3 as is; speed 10
            // gives t of about 0.77 and, with default values, a fly factor near 0.37.
            float lerpValue = carSpeed / 13.0f;
            float flyRatioFact = Mathf.Lerp(m_flyRatioFactor2, m_flyRatioFactor3, lerpValue);
            float directionForceFact = Mathf.Lerp(m_forceDirectionFactor2, m_forceDirectionFactor3, lerpValue);
            ChangeBallVelocityByVehicle(bulletVehicleObj, flyRatioFact, directionForceFact);
        }
    }

    private void ChangeBallVelocityByVehicle(BulletVehicle bulletVehicleObj, float flyRatioFactor, float forceDirectionFactor)
    {
        VehiclePhysicAttr vehPhyAttr = bulletVehicleObj.VehicleData.PhysicAttr;

        float forceDirection = vehPhyAttr.ForceDirection;
        float flyRatio = vehPhyAttr.FlyRatio;

        // Each factor is the band factor times the car's own attribute, applied unless match
        // variables disable it on a grounded, non-front hit. If both stay exactly 1 nothing
        // changes; otherwise vertical velocity scales by the fly factor and the whole vector by
        // the direction factor, so (2, 4, 6) with fly 0.5 and direction 2 becomes (4, 4, 12).
        // Angular velocity gets the same treatment.
        float flyRatioFact = 1.0f;
        float dirctFact = 1.0f;
        if (!mvdo.DisableDirectionFactor || m_isCollisionOnlyFront 
            || !bulletVehicleObj.VehicleData.physicState.isGround) {
            dirctFact = forceDirectionFactor * forceDirection;
        }

        if (!mvdo.DisableFlyRatioFactor || m_isCollisionOnlyFront 
            || !bulletVehicleObj.VehicleData.physicState.isGround) {
            flyRatioFact = flyRatioFactor * flyRatio;
        }

        if (flyRatioFact == 1.0f && dirctFact == 1.0f) {
            return;
        }

        Vector3 originVel = m_rigidbody.velocity;
        originVel.y *= flyRatioFact;
        originVel *= dirctFact;
        SetVelocity(originVel);

        Vector3 angularVel = m_rigidbody.angularVelocity;
        angularVel.y *= flyRatioFact;
        angularVel *= dirctFact;
        SetAngularVelocity(angularVel);
    }

    private TeamType GetShotOnGoalInfo()
    {
        // Casts from the ball along its velocity for the door manager's shot-on-goal distance, not
        // the velocity's length, against the two door collider layers only.
        bool shot = Physics.Raycast(m_transform.position, Rigibody.velocity, out tempRayHitInfo, Services.Get<DoorManager>().GetShotOnGoalDistance(), 1 << LayerMask.NameToLayer("ArenaColliderDoor") |
                                                                                                                  1 << LayerMask.NameToLayer("ArenaColliderDoor_IgnoreProjector"));
        if (!shot)
        {
            return TeamType.NONE;
        }


        // The sign of the door parent's z scale names the result: zero or positive gives Red,
        // negative gives Blue. CheckSelfAccolade credits a Red result to a Blue shooter and a Blue
        // result to a Red shooter.
        if (tempRayHitInfo.collider.transform.parent.localScale.z >= 0){
            return TeamType.Red;
        }
        else if (tempRayHitInfo.collider.transform.parent.localScale.z < 0){
            return TeamType.Blue;
        }

        return TeamType.NONE;
    }

    /// <summary>
    /// Shared hit result; each raycast in GetShotOnGoalInfo overwrites it.
    /// </summary>
    RaycastHit tempRayHitInfo = new RaycastHit();


    private AchievementSettings.AchievementType CheckSelfAccolade(GameObject p_carGo, TeamType p_shotOnGoalTeam)
    {
        // Later checks overwrite the returned type, so precedence runs shot on goal, aerial, front
        // flip, side flip, back flip, first touch; every matching accolade event is still sent,
        // and the car's back-hit and special-hit flags are reset before being set again.
        AchievementSettings.AchievementType achievementType = AchievementSettings.AchievementType.NONE;
        BulletVehicle carObj = p_carGo.GetComponent<BulletVehicle>();

        if (null != carObj) {
            Services.Get<AccoladeManager>().assignLastHitCars(carObj);

            if (!m_isFirstTouch) {
                Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_AchievementGet,
                    new AchievementStatsData(carObj, AchievementSettings.AchievementType.FIRST_TOUCH));

                achievementType = AchievementSettings.AchievementType.FIRST_TOUCH;
            }

            carObj.m_isBackHit = false;
            carObj.m_speHitBeforeGoal = AchievementSettings.AchievementType.NONE;

            if (carObj.GetFlipType() == eFlipType.Back) {
                // 目前只有向後翻攔截球會進入
                carObj.m_speHitBeforeGoal = AchievementSettings.AchievementType.BICYCLE_HIT;
                Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_AchievementGet,
                    new AchievementStatsData(carObj, AchievementSettings.AchievementType.BICYCLE_HIT));

                achievementType = AchievementSettings.AchievementType.BICYCLE_HIT;
            }

            if (carObj.GetFlipType() == eFlipType.Right
                || carObj.GetFlipType() == eFlipType.Left) {
                Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_AchievementGet,
                    new AchievementStatsData(carObj, AchievementSettings.AchievementType.SIDE_HIT));

                achievementType = AchievementSettings.AchievementType.SIDE_HIT;
            }

            if (carObj.GetFlipType() == eFlipType.Front) {
                Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_AchievementGet,
                    new AchievementStatsData(carObj, AchievementSettings.AchievementType.FLIP_HIT));

                achievementType = AchievementSettings.AchievementType.FLIP_HIT;
            }

            // Reversing faster than 0.5 without a flip marks a back hit.
            if (carObj.GetCurrentSpeed() < -0.5f && carObj.GetFlipType() == eFlipType.None) {
                carObj.m_isBackHit = true;
            }

            if (!carObj.GetIsFullGround()) {
                // Aerial needs the car not fully grounded, the ball's local height at least its
                // local x scale, no flip, and boost active.
                if (m_root.transform.localPosition.y >= m_root.transform.localScale.x
                    && carObj.GetFlipType() == eFlipType.None
                    && carObj.VehicleData.vehicleParams.isBoost) {
                    carObj.m_speHitBeforeGoal = AchievementSettings.AchievementType.AERIAL_HIT;
                    Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_AchievementGet,
                        new AchievementStatsData(carObj, AchievementSettings.AchievementType.AERIAL_HIT));
                    achievementType = AchievementSettings.AchievementType.AERIAL_HIT;
                }
            }

            Services.Get<AccoladeManager>().HitInCenter = false;
            if (Services.Get<AccoladeManager>().BallInCenter) {
                Services.Get<AccoladeManager>().HitInCenter = true;
            }

            // Counted only while the ball is in the centre and the matching shot flag is still
            // clear; the shots stat and flag need the hitter on the attacking team, but the
            // returned type becomes SHOT_ON_GOAL either way.
            if (p_shotOnGoalTeam != TeamType.NONE) {
                if (Services.Get<AccoladeManager>().BallInCenter) {
                    if (p_shotOnGoalTeam == TeamType.Red && !Services.Get<AccoladeManager>().BlueShotOnGoal) {
                        if (carObj.TeamType == TeamType.Blue) {
                            carObj.m_StatsData.shots++;
                            Services.Get<AccoladeManager>().BlueShotOnGoal = true;
                            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_AchievementGet,
                                new AchievementStatsData(carObj, AchievementSettings.AchievementType.SHOT_ON_GOAL));
                        }
                        achievementType = AchievementSettings.AchievementType.SHOT_ON_GOAL;
                    } else if (p_shotOnGoalTeam == TeamType.Blue && !Services.Get<AccoladeManager>().OrangeShotOnGoal) {
                        if (carObj.TeamType == TeamType.Red) {
                            carObj.m_StatsData.shots++;
                            Services.Get<AccoladeManager>().OrangeShotOnGoal = true;
                            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_AchievementGet,
                                new AchievementStatsData(carObj, AchievementSettings.AchievementType.SHOT_ON_GOAL));
                        }
                        achievementType = AchievementSettings.AchievementType.SHOT_ON_GOAL;
                    }
                }
            }

            // A touch that is not a shot closes a pending shot: checkSave receives whether the
            // ball is within the epic-save distance of the hitter's own door, then that flag is
            // cleared, Blue checked before Orange, one per touch.
            if (p_shotOnGoalTeam == TeamType.NONE) {
                Transform ownDoorTransform = Services.Get<DoorManager>().GetOwnDoor(carObj.TeamType);
                bool isPass = (transform.position - ownDoorTransform.position).magnitude <= Services.Get<DoorManager>().GetEpicSaveDistance();    //逼近在球門範圍內

                if (Services.Get<AccoladeManager>().BlueShotOnGoal) {
                    Services.Get<AccoladeManager>().checkSave(isPass);
                    Services.Get<AccoladeManager>().BlueShotOnGoal = false;
                }
                else if (Services.Get<AccoladeManager>().OrangeShotOnGoal) {
                    Services.Get<AccoladeManager>().checkSave(isPass);
                    Services.Get<AccoladeManager>().OrangeShotOnGoal = false;
                }
            }
        }

        return achievementType;
    }

    public void OnBallInCenter_CheckShotOnGaoal(bool isOrange)
    {
        // Re-runs the shot-on-goal raycast for the accolade manager's last collision car with the
        // same team pairing as CheckSelfAccolade; whenever the ray hits a door, the hit event goes
        // out as SHOT_ON_GOAL even if no shot was credited.
        BulletVehicle carObj = Services.Get<AccoladeManager>().LastCollisionCar;
        TeamType shotOnGoalTeam = GetShotOnGoalInfo();

        if(carObj==null){
            return;
        }

        if(shotOnGoalTeam != TeamType.NONE){
            if(shotOnGoalTeam == TeamType.Red && !Services.Get<AccoladeManager>().BlueShotOnGoal){ 
                if(carObj.TeamType == TeamType.Blue){
                    carObj.m_StatsData.shots++;
                    Services.Get<AccoladeManager>().BlueShotOnGoal = true;
                    Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_AchievementGet, 
                        new AchievementStatsData(carObj, AchievementSettings.AchievementType.SHOT_ON_GOAL));
                }
            }else if(shotOnGoalTeam == TeamType.Blue && !Services.Get<AccoladeManager>().OrangeShotOnGoal){
                if(carObj.TeamType == TeamType.Red){
                    carObj.m_StatsData.shots++;
                    Services.Get<AccoladeManager>().OrangeShotOnGoal = true;
                    Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_AchievementGet, 
                        new AchievementStatsData(carObj, AchievementSettings.AchievementType.SHOT_ON_GOAL));
                }
            }
            Hashtable data = new Hashtable();
            data.Add("collisionObj", carObj.gameObject);
            data.Add("achievementType", AchievementSettings.AchievementType.SHOT_ON_GOAL);
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_BallHitSth, data);
        }
    }

    public void OnBallCollisionStay(BCollisionObject collision)
	{
	}

    public void OnBallCollisionExit(BCollisionObject collision)
    {
        // Wall exits hide the marker; car exits clear IsCollisionCar and, on the authority outside
        // replay, update the credited car.
        if (collision == null) {
            RiDebug.LogWarning("Collision is missing on ball");
            return;
        }

        GameObject collisionObj = collision.gameObject;
        if (collisionObj == null) {
            RiDebug.LogWarning("Collision gameobject is missing on ball");
            return;
        }
        if (collisionObj.CompareTag("Ground") || collisionObj.CompareTag("Wall"))
        {
            if (collisionObj.CompareTag("Wall") && m_hitWallIndicator != null && m_hitWallIndicator.activeSelf == true)
            {
                m_hitWallIndicator.gameObject.SetActive(false);
            }
        }
        else if (collisionObj.CompareTag("Car"))
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_HidePersonalIndicator);

            BulletVehicle bulletVehicle = collisionObj.GetComponent<BulletVehicle>();
            if (bulletVehicle == null)
            {
                return;
            }

            IsCollisionCar = false;
            NetworkDataManager networkDataManager = Services.Get<NetworkDataManager>();

            if (networkDataManager.roleType == NetworkDataManager.RoleType.Server || networkDataManager.IsSinglePlayer())
            {
                if (!Services.Get<MainGameDataManager>().IsReplay)
                {
                    _bashInVehicle = bulletVehicle.BashInVehicle;

                    // A car carrying a bash-in vehicle becomes the credited car at once, so the
                    // team check below sees the same team and falls through.
                    if (_bashInVehicle != null) { m_lastCollideVehicle = bulletVehicle; }

                    TeamType shotOnGoalTeam = GetShotOnGoalInfo();

                    // Keeps an attacker's credit: if the credited car is on the other team, its
                    // last shot headed to the opposing door, and the ball still heads there, the
                    // touching car gains nothing. Example: a Red car's shot reads Blue, a Blue car
                    // grazes the ball and the ray still reads Blue, so the Red car keeps credit.
                    if (m_lastCollideVehicle != null && m_lastCollideVehicle.TeamType != bulletVehicle.TeamType)
                    {
                        if (m_lastCollideVehicle.TeamType == TeamType.Red && m_lastShotOnGoalTeamType == TeamType.Blue
                            || (m_lastCollideVehicle.TeamType == TeamType.Blue && m_lastShotOnGoalTeamType == TeamType.Red))
                        {
                            if(m_lastShotOnGoalTeamType == shotOnGoalTeam)
                            {
                                return;
                            }
                        }
                    }

                    m_lastShotOnGoalTeamType = shotOnGoalTeam;

                    m_lastCollideVehicle = bulletVehicle;
                }
            }
        }
    }
    #endregion unity life cycle

    /// <summary>
    /// Shoot assist.
    /// The towards are near oneself left or right door, the closer one the towards
    /// closer to.
    /// e.g. Calculate the middle point of each door's start point and end point
    /// First calculate the distances from this vehicle to the middle of the door
    /// Use the closer distance as the height and the far one as the base to get
    /// the closer distance's angle
    /// Then calculate the angle between this vehicle's front direction and distance vector
    /// Check the hit ball distance to the door is smaller
    /// Subtract the angle between them to slerp to the rotation
    /// </summary>
    /// <param name="vehicleObj">Vehicle object.</param>
    /// 

    /*
     * 逼近：
     * 1. defensive，踢球反射角愈接近門中央，則愈逼近門中央，距離只看hit ball distance
     * 2. attack，踢球反射角愈接近門兩側，則愈逼近門兩側，距離只看hit ball distance
     */
    private void ShootAssist(BulletVehicle vehicleObj)
    {
        // Returns early for a null car, a car without shoot assist, or a car whose forward faces
        // away from its target door, which makes the dot product negative; otherwise attack mode
        // runs.
        if (null == vehicleObj) {
            return;
        }

        if (!vehicleObj.VehicleData.vehicleParams.shootAsist) {
            return;
        }

        Transform doorTrans = Services.Get<DoorManager>().GetTargetDoor(vehicleObj.TeamType);
        Transform vehTrans = vehicleObj.GetTransform();

        float dotVelocity = Vector3.Dot(vehTrans.forward, doorTrans.position - vehTrans.position);
        if (dotVelocity < 0) {
            return;
        }

        ShootAssistAttackMode(vehicleObj, doorTrans);
    }

    private void ShootAssistDefendMode(BulletVehicle vehicleObj)
    {
        // Takes the door targeted by the other team, places points 5 units either side along x,
        // and measures angles only in the XZ plane. The closer point wins; beyond the car's
        // ShootAssistAngle nothing changes, otherwise velocity turns about world up by the lerped
        // fraction, signed toward that point.
        TeamType othTeam = TeamType.Red;
        if (vehicleObj.TeamType == TeamType.Red)
        {
            othTeam = TeamType.Blue;
        }
        Transform doorTrans = Services.Get<DoorManager>().GetTargetDoor(othTeam);

        // Calculate middle point of left and right distance.
        Vector3 doorPosition = doorTrans.position;
        Vector3 ballPosition = this.transform.position;

        float leftRightDoorRange = 5f;

        float leftDoorX = doorPosition.x + leftRightDoorRange;
        float rightDoorX = doorPosition.x - leftRightDoorRange;

        Vector3 leftDoorPos = new Vector3(leftDoorX, doorPosition.y, doorPosition.z);
        Vector3 rightDoorPos = new Vector3(rightDoorX, doorPosition.y, doorPosition.z);

        Vector3 ballNormalDir = m_rigidbody.velocity.normalized;
        Vector3 gotoLeftDoorPosition = (leftDoorPos - ballPosition).normalized;
        float leftAngle = Vector2.Angle(new Vector2(ballNormalDir.x, ballNormalDir.z),
                                        new Vector2(gotoLeftDoorPosition.x, gotoLeftDoorPosition.z));

        Vector3 gotoRightDoorPosition = (rightDoorPos - ballPosition).normalized;
        float rightAngle = Vector2.Angle(new Vector2(ballNormalDir.x, ballNormalDir.z),
                                       new Vector2(gotoRightDoorPosition.x, gotoRightDoorPosition.z));
        if (rightAngle < leftAngle) {
            leftAngle = rightAngle;
            gotoLeftDoorPosition = gotoRightDoorPosition;
        }

        if (leftAngle > vehicleObj.VehicleData.PhysicAttr.ShootAssistAngle) {
            return;
        }

        leftAngle = Mathf.LerpAngle(0, leftAngle, vehicleObj.VehicleData.PhysicAttr.ShootAssistLerp);

        //If the cross product's Y value is negative, make the angle negative
        if (Vector3.Cross(ballNormalDir, gotoLeftDoorPosition).y < 0) {
            leftAngle *= -1f;
        }

        //Rotate the ball direction to the final value
        Quaternion rotation = Quaternion.AngleAxis(leftAngle, Vector3.up);
        SetVelocity(rotation * m_rigidbody.velocity);
    }

    private void ShootAssistAttackMode(BulletVehicle vehicleObj, Transform doorTrans)
    {
        // Calculate middle point of left and right distance.
        Vector3 doorPosition = doorTrans.position;
        Vector3 ballPosition = this.transform.position;
        // Picks whichever aim point is angularly closer to the ball's velocity, then turns the
        // velocity about world up toward it by ShootAssistLerp of the angle: 10 degrees off with
        // lerp 0.3 turns 3 degrees, while 40 degrees off with an assist angle of 30 changes
        // nothing. Angles here are full 3D, so vertical mismatch counts.
        Vector3 ballVelocity = m_rigidBody.velocity;

        float leftRightDoorRange = m_shootAssistScale;

        float leftDoorX = doorPosition.x + leftRightDoorRange;
        float rightDoorX = doorPosition.x - leftRightDoorRange;

        Vector3 leftDoorPos = new Vector3(leftDoorX, doorPosition.y, doorPosition.z);
        Vector3 rightDoorPos = new Vector3(rightDoorX, doorPosition.y, doorPosition.z);

        float leftDoorAngle = Vector3.Angle(leftDoorPos - ballPosition, ballVelocity);
        float rightDoorAngle = Vector3.Angle(rightDoorPos - ballPosition, ballVelocity);

        Vector3 pickAngleDoorPos = leftDoorAngle < rightDoorAngle ? leftDoorPos : rightDoorPos;

        //Calculate the direction to final door.
        Vector3 gotoDoorPosition = (pickAngleDoorPos - ballPosition).normalized;

        //Calculate the angle between direction of ball and door.
        float angle = Vector3.Angle(ballVelocity, gotoDoorPosition);

        if (angle > vehicleObj.VehicleData.PhysicAttr.ShootAssistAngle) {
            return;
        }

        angle = Mathf.LerpAngle(0, angle, vehicleObj.VehicleData.PhysicAttr.ShootAssistLerp);

        //If the cross product's Y value is negative, make the angle negative
        if (Vector3.Cross(ballVelocity, gotoDoorPosition).y < 0) {
            angle *= -1f;
        }

        //Rotate the ball direction to the final value
        Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.up);
        SetVelocity(rotation * m_rigidbody.velocity);
    }

    void OnDisable(){
        // Clears credit so a re-enabled ball starts with no credited car.
        m_lastCollideVehicle = null;
    }

	/// <summary>
	/// Destroy this instance.
	/// </summary>
	public override void Destroy()
    {
        // The listener goes first so no event reaches a handler mid-teardown; the marker and
        // circles can sit outside the root, so each is destroyed on its own.
        if (m_eventListener != null) {
            m_eventListener.Destroy();
            m_eventListener = null;
        }

        Destroy(m_root);

		if (null != m_hitWallIndicator)
			Destroy(m_hitWallIndicator);

        if (null != m_assistDriveCircle1)
            Destroy(m_assistDriveCircle1);

        if (null != m_assistDriveCircle2)
            Destroy(m_assistDriveCircle2);

        base.Destroy();
    }
			
	/// <summary>
	/// Update this instance.
	/// </summary>
		
	private void Update()
    {
        // The arena clamp runs only where this instance simulates with authority: in single player
        // or on the server.
        NetworkDataManager netDataMgr = Services.Get<NetworkDataManager>();

        // check if in local event only and update aid circle
        if (netDataMgr.IsSinglePlayer())
        {
            LimitBallPositionInArena();

            if (netDataMgr.GameMode == GameMode.Practice_Shooting || 
                netDataMgr.GameMode == GameMode.Practice_HitBall)
            {
                // In the shooting and hit-ball practice modes, a ball at speed 0.3 or less resets
                // the player, and this repeats every frame while it stays slow.
                if(m_rigidBody.velocity.magnitude <= 0.3)
                {
                    Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_SelfPlayerReset);
                }
            }

            if (m_assistDriveCircle1 != null) 
	        {
	            // Circles follow the ball flat on the ground at heights 0.02 and 0.01; both are
	            // created in the same callback, so checking the first covers the second.
	            Vector3 curPos = new Vector3(RootTrans.position.x, 0.02f, RootTrans.position.z);
	            m_assistDriveCircle1.transform.position = curPos;
	            curPos = new Vector3(RootTrans.position.x, 0.01f, RootTrans.position.z);
	            m_assistDriveCircle2.transform.position = curPos;
	        }
        } 
        else if(netDataMgr.roleType == NetworkDataManager.RoleType.Server)
        {
            LimitBallPositionInArena();
        }

        // Below speed 6 the trail fades by twice the frame time each frame; at 6 or more its
        // lifetime is set back to 2.
        if (m_rigidBody.velocity.magnitude < 6) {
            m_trails.FadeOutTrail(2f * Time.deltaTime);
        }
        else {
            m_trails.SetTrailLifetime(2f);
        }
        
        // Compared and reapplied every frame so a new m_ballGravity from server settings or match
        // variables takes effect.
        if(Rigibody.GetGravity() != -Vector3.up * m_ballGravity) {
			Rigibody.SetGravity (-Vector3.up * m_ballGravity);
        }

        // Crowd sound starts once per stay in zones 0, 1, 2 or 5 after the first touch; leaving
        // them clears the latch so the next entry plays it again.
        if (m_zones[1].Contains(m_transform.position) || m_zones[0].Contains(m_transform.position)
            || m_zones[2].Contains(m_transform.position) || m_zones[5].Contains(m_transform.position)) {
            
            if (!m_isPlayingSFX && m_isFirstTouch)
            {
                SoundManager.Instance.PlaySfxVolumeFadeInOut(SoundManager.SFX_DEFINE.SCC_CROWD_INTENSIFYING, 0.5f, 1.0f, 1.0f, 2.5f);
                m_isPlayingSFX = true;
            }
        }
        else if (m_isPlayingSFX)
        {
            m_isPlayingSFX = false;
        }
	}
		
	/// <summary>
	/// Updates the init physic value.
	/// Vel , Rotation , gravity
	/// </summary>
	private void UpdateInitPhysicValue()
    {
        // Pushes cached values to the rigid body. The child named ball_new is scaled by the radius
        // while the collision sphere gets half of it, so radius 1 gives a visual scale of 1 and a
        // shape scaling of 0.5.
        Rigibody.restitution = m_restitution;
		Rigibody.linearDamping = m_linerDamping;
        Rigibody.angularDamping = m_angularDamping;
        Rigibody.friction = m_friction;
		Rigibody.mass = m_mass;

        //apply the radius
        Vector3 newScale = Vector3.one * m_radius;
        // Requires a child named ball_new under the ball's transform.
        m_transform.Find("ball_new").transform.localScale = newScale;
        if (sphereShape != null) {
            sphereShape.LocalScaling = newScale * 0.5f;
        }

        UpdateAssistDriveSize();
    }
		
	/// <summary>
	/// Handles the goal.
	/// </summary>
	/// <returns><c>true</c>, if goal was handled, <c>false</c> otherwise.</returns>
	/// <param name="data">Data.</param>
	private EventResult HandleGoal(object data)
	{
		// The payload must be an EventGoalData.
		GameEvents.EventGoalData carData = (GameEvents.EventGoalData)data;

		// add goal stats
		if(!Services.Get<MainGameDataManager>().IsReplay)
		{
            // Outside replay, the credited car gets a goal when its team equals the event's
            // GoalTeam, otherwise an own goal; with no credited car no stat changes.
            if(null != m_lastCollideVehicle)
            {
    			if (m_lastCollideVehicle.TeamType == carData.GoalTeam) {
    				m_lastCollideVehicle.m_StatsData.goals++;
    			} else {
    				m_lastCollideVehicle.m_StatsData.ownGoals++;
    			}
            }
		}

		// Only clients show the celebration here: a positive explosion z picks the Red effect,
		// anything else Blue; InitExplode hides both again.
		if (Services.Get<NetworkDataManager> ().roleType == NetworkDataManager.RoleType.Client) {
			if (carData.ExplosionPosition.z > 0) {
				if(null == Services.Get<MainGameDataManager>().GoalCelebrateRed)
				{
					RiDebug.LogError ("null reference in Services.Get<MainGameDataManager>().GoalCelebrateRed");
				}
				else
				{
					Services.Get<MainGameDataManager>().GoalCelebrateRed.transform.position = carData.ExplosionPosition;
					Services.Get<MainGameDataManager>().GoalCelebrateRed.SetActive(true);
				}
			} else {
				if(null == Services.Get<MainGameDataManager>().GoalCelebrateBlue)
				{
					RiDebug.LogError ("null reference in Services.Get<MainGameDataManager>().GoalCelebrateBlue");
				}
				else
				{
					Services.Get<MainGameDataManager>().GoalCelebrateBlue.transform.position = carData.ExplosionPosition;
					Services.Get<MainGameDataManager>().GoalCelebrateBlue.SetActive(true);
				}
			}
		}

		// scale camshake strength by score
		GameEvents.EventCameraShakeData camData = new GameEvents.EventCameraShakeData();
		// Shake strength is equal on all axes and, like its duration, comes from the match
		// variables.
		camData.Amount = Vector3.one * mvdo.CameraShakeScore;
        camData.Time = mvdo.CameraShakeScoreTime;

		Services.Get<EventManager>().SendEvent (EGameEvents.MainGame_CameraShake, camData);

        // Hides the ball's appear visuals after a goal.
        VisibleBallAppear(false);

        return null;
	}

    public void VisibleBallAppear(bool isVisible)
    {
        // A missing root is ignored.
        if (BallAppearRoot != null) {
            BallAppearRoot.SetActive(isVisible);
        }
    }

    /// <summary>
    /// Handles the game reset.
    /// </summary>
    /// <returns><c>true</c>, if game reset was handled, <c>false</c> otherwise.</returns>
    /// <param name="data">Data.</param>
    /// 

    private EventResult HandleGameReset(object data)
	{
        // Clearing first touch means the next car contact earns FIRST_TOUCH again and the crowd
        // sound waits for it.
        BallGlow ballGlow = this.GetComponent<BallGlow>();
        if (null != ballGlow) {
            ballGlow.StopShine();
        }

        m_isFirstTouch = false;
		InitExplode ();
        return null;
	}

    private EventResult HandleReplyStart(object eventData)
    {
        // Both replay events only clear celebrations and reset the last collision position.
        InitExplode();
        return null;
    }

    private EventResult FakeShoot(object eventData)
	{
		Vector3 ballPos = transform.position;
		// Aims from the ball to a centre-line point at z -21 when the default team is Red, z 21
		// otherwise, then fixes y at 0.5 before scaling, so height scales too: ball at the origin,
		// Red, factor 0.6 turns (0, 0.5, -21) into (0, 0.3, -12.6).
		Vector3 shootForce = (MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE == TeamType.Red ? 
            new Vector3(0, 0, -21f) : new Vector3(0, 0, 21f)) - ballPos;

		shootForce.y = 0.5f;

		if (MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE == TeamType.Red) {
	        // The random scale range depends on which side of z -5 for Red, or z 5 otherwise, the
	        // ball is on.
	        if (ballPos.z <= -5) {
	            shootForce *= UnityEngine.Random.Range(0.7f, 0.9f);
	        } else {
	            shootForce *= UnityEngine.Random.Range(0.5f, 0.7f);
	        }
		} else {
			if (ballPos.z <= 5) {
				shootForce *= UnityEngine.Random.Range(0.7f, 0.9f);
			} else {
				shootForce *= UnityEngine.Random.Range(0.5f, 0.7f);
			}
		}

        Vector3 randomPos = transform.position;

        // The float Random.Range includes both ends, so the ball is lifted by 0 to 1 unit.
        randomPos.y += UnityEngine.Random.Range(0, 1f);

        // Forces the body awake so the new state is simulated; the same vector is also used as
        // angular velocity.
        m_rigidBody.GetCollisionObject().ForceActivationState(ActivationState.ActiveTag); //minor : force wake up

        SetPosition(randomPos);
        SetVelocity(shootForce);
        SetAngularVelocity(shootForce);

        return null;
	}

    private EventResult FreezeBall(object eventData)
	{
        // Null or true freezes by letting Bullet deactivate the body; false wakes it and pushes it
        // down by the gravity value so it starts moving. Any other payload type fails the cast.
        if (eventData == null || (bool)eventData)
        {
            m_rigidBody.GetCollisionObject().ForceActivationState(ActivationState.WantsDeactivation);
        }
        else
        {
            m_rigidBody.GetCollisionObject().ForceActivationState(ActivationState.ActiveTag); //minor : force wake up
            m_rigidBody.GetCollisionObject().Activate();

            //just a small push to let ball wake up 
            m_rigidBody.AddImpulse(-Vector3.up * m_ballGravity);
        }

		return null;
	}

    private void InitExplode()
	{
        if (null != Services.Get<MainGameDataManager>().GoalCelebrateRed) {
			Services.Get<MainGameDataManager>().GoalCelebrateRed.SetActive (false);
		}

        if (null != Services.Get<MainGameDataManager>().GoalCelebrateBlue) {
			Services.Get<MainGameDataManager>().GoalCelebrateBlue.SetActive (false);
		}

        // The last collision position returns to the ball's local position.
        m_lastCollisionPos = m_transform.localPosition;
	}

	private EventResult HandleMatchVariablesChanged(object data)
	{
		// Match-variable changes reach the ball only in single player.
		if(Services.Get<NetworkDataManager> ().IsSinglePlayer ()){
			RefreshCustomVariables();
		}
		return null;
	}
    private EventResult OnStepChange(object data)
    {
        // The payload must be a GameStep; entering Replay clears the celebrations.
        m_gameStep = (GameStep)data;
        if (m_gameStep == GameStep.Replay) {
            InitExplode();
        }

        return null;
    }

    private EventResult StepSimulte(object data)
    {
        // Clamps speed after each Bullet step while keeping direction: with a cap of 25, a speed
        // of 50 scales the velocity by 0.5.
        Vector3 velocity = m_rigidbody.velocity;
        float velocityMagnitude = m_rigidbody.velocity.magnitude;

        if (velocityMagnitude > m_maxSpeed) {
            velocity = velocity * (m_maxSpeed / velocityMagnitude);

            SetVelocity(velocity);
        }
        return null;
    }

    public void SetColor(Color color)
    {
        // Reading material in Unity gives this renderer its own material instance, so only this
        // ball changes colour.
        gameObject.GetComponent<MeshRenderer>().material.color = color;
    }

    public bool CheckIsOnGround()
    {
        // The ray goes straight down for the radius plus 0.1, so 1.1 units at radius 1; the result
        // is true only when the first hit is tagged Ground.
        RaycastHit rayHitInfo;
        bool isHit = Physics.Raycast(transform.position, -Vector3.up, 
            out rayHitInfo, m_radius + 0.1f);

        if (isHit)
        {
            return rayHitInfo.collider.gameObject.CompareTag("Ground");
        }

        return false;
    }

    public void SetBallTrailsColor(TeamType p_type)
    {
        // A missing trail component is ignored.
        if(null != m_trails)
        {
            m_trails.ShowTeamTrails(p_type);
        }
    }

    public void LimitBallPositionInArena()
    {
        // Bounds.Contains includes the edges, so a centre outside x -17..17, y -1..13, z -24..24
        // is moved to (0, 10, 0).
        if(!m_ArenaBound.Contains(this.transform.position))
        {
            m_rigidbody.SetPosition(BallResetPosition);
        }
    }
}
