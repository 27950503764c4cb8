/*
 * Simulates a four-wheeled Bullet rigid-body vehicle, using Unity raycasts for the wheels, and
 * adds arcade assists on top: boost, steering, drifting, engine, double jump, flips, air control,
 * landing alignment, speed capping and surface-aligned gravity. Wheels are registered through
 * SetWhellPos, which must run before UpdatePhysics because several steps index wheels 0 to 3
 * directly, front pair first. UpdatePhysics is the per-step entry: its helpers read input from the
 * shared VehicleSimulationData (vehicleParams) and write flags into its physicState, and many of
 * them read flags or currentSpeed left by the previous step. UpdateWheelSupension does the wheel
 * raycasts, suspension impulses and tyre friction, keeping per-wheel results in
 * WheelInfo.RaycastInfo and the per-wheel scratch arrays.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using BulletSharp;
using BulletSharp.Math;
using BulletUnity;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.RB;
using Vector3 = BulletSharp.Math.Vector3;
using Quaternion = UnityEngine.Quaternion;



/// <summary>
/// One instance per vehicle: it holds the chassis body taken from the simulation data and the wheel
/// list, and owns an event listener that the finalizer releases.
/// </summary>
public class VehicleWheelSimulate
{
    /// <summary>
    /// Shared simulation state: input in vehicleParams, tuning in PhysicAttr, flags in physicState;
    /// this class reads and writes all three every step.
    /// </summary>
    private VehicleSimulationData m_simulateData;
    /// <summary>
    /// Cached as 1 / InvMass in the constructor; most forces and impulses are multiplied by it, so
    /// tuning values act as accelerations or velocity changes whatever the mass.
    /// </summary>
    private float chassisMass;
    /// <summary>
    /// Set by AdjustLocalGravity from the Wall tag of grounded wheels' colliders and returned by
    /// IsWall(); separate from physicState.isWall, which UpdateIsGound sets.
    /// </summary>
    private bool isWall;  //是否靠墙

    private VehicleCtrl.eFlipType m_flipType = VehicleCtrl.eFlipType.None;

    /// <summary>
    /// Default basis column indices used as the right and forward axes; the constructor passes them
    /// to SetCoordinateSystem.
    /// </summary>
    private const int rightIndex = 0;
    private const int forwardIndex = 2;
    /// <summary>
    /// Signed chassis speed in m/s written by UpdateWheelSupension: the magnitude is the full
    /// linear speed, the sign is negative when velocity points against transform forward, and
    /// values under 0.01 snap to zero.
    /// </summary>
    private float currentSpeed;
    private float currentVehicleSpeedKmHour;

    /// <summary>
    /// Creates one zero-mass Bullet body shared by every instance; RayCast stores it as each
    /// wheel's GroundObject, so the friction solvers treat every hit surface as immovable ground.
    /// </summary>
    static VehicleWheelSimulate()
    {
        using (var ci = new RigidBodyConstructionInfo(0,null,null))
        {
            fixedBody = new RigidBody(ci);
            fixedBody.SetMassProps(0, Vector3.Zero);
        }

    }

    public VehicleWheelSimulate(VehicleSimulationData simulateData)
    {

        m_simulateData = simulateData;
        // The chassis body comes from the simulation data's wrapper, and all forces in this class
        // go to it.
        chassisBody = (RigidBody)simulateData.rigidBody.GetCollisionObject();
        // A body with InvMass 0 would make this mass infinite, so the chassis is expected to be
        // dynamic.
        chassisMass = 1.0f / chassisBody.InvMass;
        // Caches transposed bases here; ResolveSingleBilateral reads these cached matrices instead
        // of recomputing them on each call.
        UpdateBodyTransposeMatrix();
        //default index
        SetCoordinateSystem(rightIndex, forwardIndex);

        // Landing sounds stay off until the countdown game step or the tutorial jump event turns
        // this on.
        m_isPlaySound = false;

        eventListener = new GameEventListener();
        eventListener.ListenForEvent(EGameEvents.MainGame_GameStepChanged, OnGameStepChanged);
        // The tutorial jump listener is registered only when a local player with a profile exists
        // and the tutorial should start.
        if (ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer(false) != null &&
            ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer(false).GetProfile() != null &&
            FtueStatus.ShouldStart())
        {
            eventListener.ListenForEvent(EGameEvents.FTUE_SET_JUMP, OnFTUESetJump);
        }

        // Bit mask of four arena collider layers; only the AutoBalance look-ahead ray uses it,
        // while the wheel rays in RayCast use Unity's default layers.
        layerMask = 0;
        layerMask = 1 << LayerMask.NameToLayer("ArenaCollider");
        layerMask |= 1 << LayerMask.NameToLayer("ArenaColliderDoor");
        layerMask |= 1 << LayerMask.NameToLayer("ArenaCollider_IgnoreProjector");
        layerMask |= 1 << LayerMask.NameToLayer("ArenaColliderDoor_IgnoreProjector");
    }

    /// <summary>
    /// Set by Bicycle to the flip direction and reset to None when UpdateIsGound detects a landing.
    /// </summary>
    public VehicleCtrl.eFlipType FlipType { get { return m_flipType; } }

    private float m_freestyleBarreRollScale = 1.1f;


    public bool m_bAutoBalance = true;
    /// <summary>
    /// True while Drifting sees the brake held on the ground; it also makes EngineForce use full
    /// gas whatever the throttle and blocks the reverse brake sound.
    /// </summary>
    public bool bDrift { get; private set; }


    /// <summary>
    /// Hit buffer shared by RayCast and AutoBalance; each raycast overwrites it, so its content is
    /// only meaningful right after the call that filled it.
    /// </summary>
    RaycastHit rayCastHitInfo = new RaycastHit();

    public float GetSteering()
    {
        return m_simulateData.vehicleParams.steering.x;
    }

    public RigidBody RigidBody
    {
        get { return chassisBody; }

    }

    public int RightAxis { get { return indexRightAxis; } }

    public Matrix ChassisWorldTransform
    {
        // Bullet's centre-of-mass transform; the columns of its 3x3 part are the chassis axes
        // picked by indexRightAxis and indexForwardAxis.
        get { return RigidBody.CenterOfMassTransform; }
    }

    static private RigidBody fixedBody;
    private RigidBody chassisBody;
    /// <summary>
    /// Wheels in registration order; SetWhellPos adds front-right, front-left, rear-right,
    /// rear-left, so indices 0 and 1 are the steered front wheels and 2 and 3 the rear.
    /// </summary>
    public List<WheelInfo> wheelInfo = new List<WheelInfo>();


    /// <summary>
    /// Chassis-space defaults given to every new wheel: suspension points down along -Y and the
    /// axle lies along -X.
    /// </summary>
    private Vector3 wheelDirectionCS0 = new Vector3(0.0f, -1.0f, 0.0f);
    private Vector3 wheelAxleCS = new Vector3(-1.0f, 0.0f, 0.0f);
    /// <summary>
    /// Per-wheel scratch arrays for UpdateFriction, reallocated to the wheel count in
    /// UpdateFrictionArraySize; they start empty, and UpdateFriction returns early while there are
    /// no wheels.
    /// </summary>
    private Vector3[] forwardWS = new Vector3[0];
    private Vector3[] axle = new Vector3[0];
    private float[] forwardImpulse = new float[0];
    private float[] sideImpulse = new float[0];

    int indexRightAxis;
    /// <summary>
    /// The initial 1 is replaced with 2 by the constructor's SetCoordinateSystem call.
    /// </summary>
    int indexForwardAxis = 1;
    int layerMask;


    int _wheelNumbers;

    /// <summary>
    /// How many wheels the vehicle has
    /// </summary>
    public int WheelNumbers { get { return _wheelNumbers; } }

    //chassis轴向的矩阵转置,避免每次计算再求transpose
    Matrix _chassisBodyTransposeMatrix;
    /// <summary>
    /// Transposed basis of the shared static body, used on the second body's cross product in
    /// ResolveSingleBilateral.
    /// </summary>
    Matrix _fixedBodyTransposeMatrix;

    //侧向
    float sideForceFront = 1.0f;
    /// <summary>
    /// Side-friction multipliers for the front wheels (0, 1) and rear wheels (2, 3); Drifting
    /// lowers them to the drift slip values and then raises them back towards 1.
    /// </summary>
    float sideForceRear = 1.0f;
    /// <summary>
    /// Scratch matrix reused by UpdateWheelTransform to hold the wheel's right, forward and up
    /// vectors as columns.
    /// </summary>
    Matrix basis2 = new Matrix();

    /// <summary>
    /// Chooses which basis columns RotateWheel and UpdateFriction read as the forward and right
    /// axes.
    /// </summary>
    public void SetCoordinateSystem(int rightIndex, int forwardIndex)
    {
        indexRightAxis = rightIndex;
        indexForwardAxis = forwardIndex;
    }

    private GameEventListener eventListener;
    private bool m_isPlaySound;
    /// <summary>
    /// Cleared at the start of each UpdatePhysics, set by Jump's second-jump branch when bicycle
    /// input is active, and read later in the same step by AirMove and Bicycle.
    /// </summary>
    private bool needBicycle = false;

    /// <summary>
    /// 获取当前速度
    /// </summary>
    /// <returns>当前速度</returns>
    public float GetCurrentSpeed()
    {
        return currentSpeed;
    }

    private void SetFlipType(VehicleCtrl.eFlipType m_type)
    {
        m_flipType = m_type;
    }

    /// <summary>
    /// Releases the event listener when the garbage collector finalizes the instance; no other
    /// method here destroys it.
    /// </summary>
    ~VehicleWheelSimulate()
    {
        if (eventListener != null)
        {
            eventListener.Destroy();
            eventListener = null;
        }
    }

    /// <summary>
    /// The payload is cast straight to GameStep; only CountDownToStart enables landing sounds, and
    /// any other step leaves the flag as it is.
    /// </summary>
    private EventResult OnGameStepChanged(object eventData)
    {
        ELNONEX.RB.Enums.GameStep gameStep = (ELNONEX.RB.Enums.GameStep)eventData;
        if (gameStep == ELNONEX.RB.Enums.GameStep.CountDownToStart)
        {
            m_isPlaySound = true;
        }
        return null;
    }

    /// <summary>
    /// Enables landing sounds as soon as the tutorial jump event fires.
    /// </summary>
    private EventResult OnFTUESetJump(object eventData)
    {
        m_isPlaySound = true;
        return null;
    }

    /// <summary>
    /// Gets an instance of the wheel at the given index.
    /// </summary>
    public WheelInfo GetWheelInfo(int index)
    {
        // Indexes the list directly, so an index outside 0 to WheelNumbers-1 throws.
        return wheelInfo[index];
    }
    /// <summary>
    /// 初始化一个轮子
    /// </summary>
    /// <returns>The wheel.</returns>
    /// <param name="connectionPointCS">Connection point in chassis space, 连接点 相对于车体</param>
    /// <param name="isFrontWheel">If set to <c>true</c> is front wheel.</param>
    public WheelInfo AddWheel(Vector3 connectionPointCS, float suspensionRestLength, float wheelRadius, bool isFrontWheel)
    {
        WheelInfo wheel = new WheelInfo(new WheelInfoConstructionInfo
        {
            ChassisConnectionCS = connectionPointCS,
            WheelDirectionCS = wheelDirectionCS0,
            WheelAxleCS = wheelAxleCS,
            SuspensionRestLength = suspensionRestLength,
            WheelRadius = wheelRadius,
            IsFrontWheel = isFrontWheel
        });

        // WheelNumbers is refreshed after each add, then the world-space ray data and wheel
        // transform are built from the non-interpolated chassis transform, so the new wheel is
        // posed at once.
        wheelInfo.Add(wheel);
        _wheelNumbers = wheelInfo.Count;

        UpdateWheelTransformsWS(wheel, false);
        UpdateWheelTransform(WheelNumbers - 1, false);

        // Reallocates the friction scratch arrays to the new count, dropping their earlier
        // contents.
        UpdateFrictionArraySize();
        return wheel;
    }
    void UpdateBodyTransposeMatrix()
    {
        // Bullet bases are orthonormal, so each transpose is also the inverse rotation and maps
        // world vectors into body space.
        _chassisBodyTransposeMatrix = Matrix.Transpose(chassisBody.CenterOfMassTransform.Basis);
        _fixedBodyTransposeMatrix = Matrix.Transpose(fixedBody.CenterOfMassTransform.Basis);
    }
    void UpdateFrictionArraySize()
    {
        forwardWS = new Vector3[WheelNumbers];
        axle = new Vector3[WheelNumbers];

        forwardImpulse = new float[WheelNumbers];
        sideImpulse = new float[WheelNumbers];
    }
    /// <summary>
    /// 更新车轮的世界坐标
    /// </summary>
    void UpdateWheelTransformsWS(WheelInfo wheel, bool interpolatedTransform)
    {
        // Contact is cleared here and set again only by RayCast when its ray hits something.
        wheel.RaycastInfo.IsInContact = false;

        Matrix t = ChassisWorldTransform;
        // The motion state's transform is used only when interpolation is requested and the body
        // has a motion state; otherwise the centre-of-mass transform is used.
        if (interpolatedTransform && (RigidBody.MotionState != null))
        {
            t = RigidBody.MotionState.WorldTransform;
        }
        wheel.RaycastInfo.HardPointWS = Vector3.TransformCoordinate(wheel.ChassisConnectionPointCS, t);
        // Directions are transformed by the rotation part only, so the chassis position does not
        // shift them.
        var m = t.Basis;

        wheel.RaycastInfo.WheelDirectionWS = Vector3.TransformCoordinate(wheel.WheelDirectionCS, m);

        wheel.RaycastInfo.WheelAxleWS = Vector3.TransformCoordinate(wheel.WheelAxleCS, m);
    }

    /// <summary>
    /// Updates the world transform of the wheel.
    /// </summary>
    public void UpdateWheelTransform(int wheelIndex, bool interpolatedTransform = true)
    {
        WheelInfo wheel = GetWheelInfo(wheelIndex);

        UpdateWheelTransformsWS(wheel, interpolatedTransform);


        // Up is the opposite of the suspension direction and right is the axle, so forward = up x
        // right completes a right-handed wheel frame.
        Vector3 up = -wheel.RaycastInfo.WheelDirectionWS;
        Vector3 right = wheel.RaycastInfo.WheelAxleWS;
        Vector3 fwd = Vector3.Cross(up, right);
        fwd.Normalize();

        // Steering is in degrees (0.01745329 converts to radians) and turns the wheel about up, so
        // Steering 30 gives 0.5236 rad; Rotation is the spin angle in radians about the axle,
        // negated.
        Matrix steerMat = Matrix.RotationAxis(up, wheel.Steering * 0.01745329f);
        Matrix rotMat = Matrix.RotationAxis(right, -wheel.Rotation);

        // Columns of basis2 are right, forward and up, so the composed matrix maps wheel space
        // into world space.
        basis2.M11 = right[0]; basis2.M12 = fwd[0]; basis2.M13 = up[0];
        basis2.M21 = right[1]; basis2.M22 = fwd[1]; basis2.M23 = up[1];
        basis2.M31 = right[2]; basis2.M32 = fwd[2]; basis2.M33 = up[2];
        Matrix m = steerMat * rotMat * basis2;
        // The wheel centre sits down the suspension direction from the hard point by the current
        // suspension length: a hard point at y 1, pointing down, with length 0.3 puts the wheel at
        // y 0.7.
        m.Origin = wheel.RaycastInfo.HardPointWS + wheel.RaycastInfo.WheelDirectionWS * wheel.RaycastInfo.SuspensionLength;
        wheel.WorldTransform = m;

    }

    public void DebugDraw()
    {
        WheelInfo wheel = null;
        for (int i = 0; i < WheelNumbers; i++)
        {
            wheel = GetWheelInfo(i);
            Color wheelColor;
            if (wheel.RaycastInfo.IsInContact)
            {
                wheelColor = new Color(0f, 1f, 1f, 0.5f);
            }
            else
            {
                wheelColor = new Color(1f, 0f, 1f, 0.5f);
            }

            Matrix wheelTransform = wheel.WorldTransform;
            Vector3 wheelPosWS = wheelTransform.Origin;
            // Column 0 of the wheel matrix is its axle direction.
            Vector3 axleDir = new Vector3(wheelTransform[0, 0], wheelTransform[1, 0], wheelTransform[2, 0]);
            Vector3 axleStart = wheelPosWS + axleDir * 0.072f * 0.5f;
            Vector3 axleEnd = wheelPosWS - axleDir * 0.072f * 0.5f;
            Vector3 contactPoint = wheel.RaycastInfo.ContactPointWS;
            Debug.DrawLine(wheelPosWS.ToUnity(), axleStart.ToUnity(), wheelColor);
            Debug.DrawLine(wheelPosWS.ToUnity(), axleEnd.ToUnity(), wheelColor);
            Debug.DrawLine(wheelPosWS.ToUnity(), contactPoint.ToUnity(), wheelColor);

            Vector3 centerOfMass = RigidBody.CenterOfMassPosition;
            Matrix chassisTransform = ChassisWorldTransform;
            Vector3 hardPoint = Vector3.TransformCoordinate(wheel.ChassisConnectionPointCS, chassisTransform);
            Debug.DrawLine(centerOfMass.ToUnity(), hardPoint.ToUnity(), Color.yellow);
        }
    }

    //确定轮胎信息
    public void SetWhellPos(Vector3 posFR, Vector3 posFL, Vector3 posRR, Vector3 posRL)
    {
        // This order fixes the wheel indices used elsewhere: 0 and 1 are the steered front wheels,
        // 2 and 3 the rear; front and rear use separate radii but one rest length.
        AddWheel(posFR, m_simulateData.PhysicAttr.SuspensionRestLength, m_simulateData.PhysicAttr.WheelFrontRadius, true);    //右前
        AddWheel(posFL, m_simulateData.PhysicAttr.SuspensionRestLength, m_simulateData.PhysicAttr.WheelFrontRadius, true);    //左前
        AddWheel(posRR, m_simulateData.PhysicAttr.SuspensionRestLength, m_simulateData.PhysicAttr.WheelRearRadius, false);
        AddWheel(posRL, m_simulateData.PhysicAttr.SuspensionRestLength, m_simulateData.PhysicAttr.WheelRearRadius, false);

        //更新其他信息
        UpdateWheelParams();
    }

    /// <summary>
    /// Copies suspension and friction tuning from PhysicAttr into every wheel; it runs once after
    /// the four wheels exist, so later PhysicAttr changes reach the wheels only if it runs again.
    /// </summary>
    void UpdateWheelParams()
    {
        WheelInfo wheel = null;
        for (int i = 0; i < WheelNumbers; i++)
        {
            wheel = GetWheelInfo(i);
            //自身参数
            wheel.SuspensionStiffness = m_simulateData.PhysicAttr.SuspensionStiffness;
            wheel.WheelsDampingRelaxation = m_simulateData.PhysicAttr.SuspensionDamping;
            wheel.WheelsDampingCompression = m_simulateData.PhysicAttr.SuspensionCompression;
            wheel.RollInfluence = m_simulateData.PhysicAttr.RollInfluence;
            wheel.MaxSuspensionTravelCm = m_simulateData.PhysicAttr.MaxSuspensionTravelCm;
            wheel.FrictionSlip = m_simulateData.PhysicAttr.FrictionSlip;
            wheel.MaxSuspensionForce = m_simulateData.PhysicAttr.MaxSuspensionForce;
        }
    }

    public void RotateWheel()
    {
        // Spins the wheels: a grounded wheel's rotation comes from the chassis velocity at its
        // hard point along the chassis forward column, an airborne wheel keeps its last delta, and
        // every delta decays by 1% per call.
        WheelInfo wheel = null;
        Vector3 relPos = new Vector3(0.0f, 0, 0);
        Vector3 chassisVelocity = new Vector3(0.0f, 0, 0);
        //车身方向
        Vector3 forward = new Vector3(ChassisWorldTransform[0, indexForwardAxis], ChassisWorldTransform[1, indexForwardAxis], ChassisWorldTransform[2, indexForwardAxis]);


        float projVel = 0f;
        for (int i = 0; i < wheelInfo.Count; i++)
        {
            wheel = GetWheelInfo(i);
            relPos = wheel.RaycastInfo.HardPointWS - RigidBody.CenterOfMassPosition;
            chassisVelocity = RigidBody.GetVelocityInLocalPoint(relPos);

            if (wheel.RaycastInfo.IsInContact)
            {
                projVel = Vector3.Dot(forward, chassisVelocity);
                // Arc length over radius gives the angle: 10 m/s forward, a 0.02 s fixed step and
                // radius 0.5 give 0.4 rad this step.
                wheel.DeltaRotation = (projVel * Time.fixedDeltaTime) / (wheel.WheelsRadius);
                wheel.Rotation -= wheel.DeltaRotation;
            }
            else
            {
                wheel.Rotation -= wheel.DeltaRotation;
            }
            wheel.DeltaRotation *= .99f;

        }


    }

    //获得当前速度
    public float GetForwardSpeed()
    {
        // Speed times the cosine between velocity and transform forward gives the signed forward
        // component; a zero velocity normalizes to zero and yields 0.
        float forwardspeed = 0;
        var velocity = chassisBody.LinearVelocity.ToUnity();
        var forwardVelocity = m_simulateData.getTransform().forward;
        var forwardVelocityDirection = UnityEngine.Vector3.Dot(velocity.normalized, forwardVelocity.normalized);
        forwardspeed = velocity.magnitude * forwardVelocityDirection;
        return forwardspeed;
    }

    /// <summary>
    /// 保持速度
    /// </summary>
    /// <param name="speed"></param>
    void KeepSpeed(float speed)
    {
        // A target of zero means no target speed, so nothing is applied.
        if (speed == 0)
        {
            return;
        }
        var forwardspeed = GetForwardSpeed();
        var needAddSpeed = (speed - forwardspeed);
        // Gravity direction crossed with the transform right gives a forward direction
        // perpendicular to gravity; the impulse (target - current) * mass changes velocity by
        // exactly the gap, so target 12 at current 10 adds 2 m/s.
        var dir = UnityEngine.Vector3.Cross(chassisBody.Gravity.ToUnity().normalized, m_simulateData.getTransform().right);
        chassisBody.ApplyCentralImpulse(dir.ToBullet() * needAddSpeed * chassisMass);
    }

    /// <summary>
    /// 下落修正
    /// </summary>
    void Falling()
    {
        // The levelling assist runs only when airborne, not boosting, not after a double jump and
        // with no stick input.
        if (m_simulateData.physicState.isGround)
            return;
        if (m_simulateData.vehicleParams.isBoost)
            return;
        if (m_simulateData.physicState.isDoubleJump)
            return;
        if (m_simulateData.vehicleParams.steering.x != 0 ||
            m_simulateData.vehicleParams.steering.y != 0)
            return;

        float playerHeight = m_simulateData.getTransform().position.y;
        //玩家过低,表示在墙上
        if (playerHeight <= 0.5f)
            return;

        // Vertical displacement for one step; the assist needs a descent faster than 0.04 per
        // step, which is 2 m/s downward at a 0.02 s step.
        float fallDistance = chassisBody.LinearVelocity.Y * Time.fixedDeltaTime;
        if (fallDistance >= -0.04f)
            return;
        UnityEngine.Vector3 worldUp = UnityEngine.Vector3.up;
        UnityEngine.Vector3 localUp = m_simulateData.getTransform().up;
        // The rotation that takes body up to world up, read as Euler angles and mapped into
        // -180..180 by DeltaAngle, gives the tilt about X and Z.
        var quatenion = Quaternion.FromToRotation(localUp, worldUp);
        float xAngle = Mathf.DeltaAngle(quatenion.eulerAngles.x, 0);
        float zAngle = Mathf.DeltaAngle(quatenion.eulerAngles.z, 0);
        Vector3 eulerAngles = new Vector3(-xAngle, 0, -zAngle);
        // A small gain on the tilt minus the current angular velocity, scaled by mass and 0.3,
        // damps spin while the body rights itself.
        Vector3 fixDirection = ((eulerAngles * 0.05f) - chassisBody.AngularVelocity) * chassisMass * 0.3f;
        RigidBody.ApplyTorque(fixDirection);
    }
    /// <summary>
    /// 限制玩家最大速度
    /// </summary>
    void LimitHeightestSpeed()
    {

        // Caps the full 3D speed, vertical part included, at twice NormalSpeed while keeping the
        // direction: with NormalSpeed 15 a 36 m/s body is scaled down to 30 m/s.
        float MaxHorizontalSpeed = m_simulateData.PhysicAttr.NormalSpeed * 2;

        Vector3 newSpeed = RigidBody.LinearVelocity;
        var prevHorizontalSpeed = newSpeed.Length;
        if (prevHorizontalSpeed > MaxHorizontalSpeed)
        {
            newSpeed.Normalize();
            RigidBody.LinearVelocity = newSpeed * MaxHorizontalSpeed;
        }
    }


    /// <summary>
    /// 每frame辅助力更新
    /// </summary>
    public void UpdatePhysics()
    {

        // Order matters: needBicycle is cleared before Jump may set it for AirMove and Bicycle;
        // Steering, EngineForce and AddTopForce use currentSpeed from the previous step's
        // UpdateWheelSupension; UpdateIsGound runs last and leaves physicState.isGround for the
        // next step.
        needBicycle = false;
        // Wakes the body so a sleeping chassis still responds to the forces applied below.
        chassisBody.Activate();
        //加速
        Boost();
        //方向
        Steering();
        //甩尾
        Drifting();
        //引擎
        EngineForce();
        //二段跳
        Jump();
        //压力值
        AddTopForce();
        //空气中模拟力
        AirMove();
        //自行车
        Bicycle();
        //下落自动修正
        Falling();
        //自动平衡
        var speed = AutoBalance();
        //弹簧（计算在空中轮胎坐标）
        UpdateWheelSupension();
        //自动调速
        KeepSpeed(speed);
        //限制最高速
        LimitHeightestSpeed();
        //修正重力
        AdjustLocalGravity();
        //判断地面
        UpdateIsGound();
    }

    //控制左右控制
    public void Steering()
    {
        float steeringDirection = m_simulateData.vehicleParams.steering.x;//steeringDirection
        float ratio = Math.Abs(currentSpeed) / m_simulateData.PhysicAttr.NormalSpeed;
        ratio = Mathf.Clamp01(ratio);
        // The steering angle blends from SteeringLowAngle at rest to SteeringHighAngle at
        // NormalSpeed or faster; NormalSpeed 20 at speed 10 gives the midpoint, and reversing uses
        // the absolute speed.
        float steeringAngle = Mathf.Lerp(m_simulateData.PhysicAttr.SteeringLowAngle, m_simulateData.PhysicAttr.SteeringHighAngle, ratio);

        if (m_simulateData.vehicleParams.isBoost)
        {
            steeringAngle *= m_simulateData.PhysicAttr.WheelHeavierValue;
        }

        // Only front wheels 0 and 1 steer, with the input sign inverted; UpdateWheelTransform
        // reads the result in degrees.
        GetWheelInfo(0).Steering = -steeringDirection * (m_simulateData.PhysicAttr.SteeringValue * steeringAngle);
        GetWheelInfo(1).Steering = -steeringDirection * (m_simulateData.PhysicAttr.SteeringValue * steeringAngle);

    }

    /// <summary>
    /// 车辆甩尾
    /// </summary>
    void Drifting()
    {
        // A drift starts when braking on the ground above 0.1 m/s forward, then continues while
        // the brake stays held on the ground even if the speed drops or reverses.
        if ((m_simulateData.vehicleParams.isBrake && currentSpeed > 0.1f && m_simulateData.physicState.isGround)
            || (m_simulateData.vehicleParams.isBrake && bDrift && m_simulateData.physicState.isGround))
        {
            bDrift = true;
            sideForceFront = m_simulateData.PhysicAttr.DriftFrontSlip;
            sideForceRear = m_simulateData.PhysicAttr.DriftRearSlip;
        }
        else
        {
            // Out of a drift each slip factor rises by 0.15 per step: 0.5 goes to 0.65, 0.8, 0.95,
            // 1.1, and is set back to 1 on the following step.
            bDrift = false;
            //slowly back force
            if (sideForceFront < 1)
                sideForceFront += 0.15f;
            else
                sideForceFront = 1;

            if (sideForceRear < 1)
                sideForceRear += 0.15f;
            else
                sideForceRear = 1;
        }

        // Wheel tracks are shown exactly while drifting.
        m_simulateData.BulltVehicleObj.EnableWheelTrack(bDrift);

    }


    /// <summary>
    /// 车辆引擎
    /// </summary>
    void EngineForce()
    {
        // Gas force fades only within the last unit of speed below NormalSpeed: with NormalSpeed
        // 20, speed 19.5 gives factor 0.5, speed 18 still gives 1, and 20 or more leaves the
        // engine force at 0.
        float throttleForce = 0;
        float remainSpeedRatio = m_simulateData.PhysicAttr.NormalSpeed - Math.Abs(currentSpeed);
        if (remainSpeedRatio > 0)
        {
            float rr = Mathf.Clamp01(remainSpeedRatio);
            float forceRatio = rr * m_simulateData.PhysicAttr.GasForce;

            // While drifting the throttle input is ignored and full force is used.
            if (bDrift)
            {
                throttleForce = forceRatio * chassisMass;
            }
            else
            {
                throttleForce = m_simulateData.vehicleParams.throttle * forceRatio * chassisMass;
            }
        }
        var throttle = m_simulateData.vehicleParams.throttle;
        // Reverse assist on the ground without brake: when the throttle opposes the direction of
        // travel, an extra central impulse works against the current motion.
        if (!m_simulateData.vehicleParams.isBrake && m_simulateData.physicState.isGround)
        {
            float m_currentSpeed = Math.Abs(currentSpeed);
            var currentDir = chassisBody.LinearVelocity;
            currentDir.Normalize();
            Vector3 forward = m_simulateData.getTransform().forward.normalized.ToBullet();
            // c is the cosine between forward and the velocity direction, so throttle forward
            // while rolling backwards gives c < 0.
            float c = Vector3.Dot(forward, currentDir);
            if ((throttle > 0.01f && c < 0) || (throttle < -0.01f && c > 0))
            {

                if (m_currentSpeed > 0 && throttle < 0 && m_simulateData.BulltVehicleObj.isMyCar && !bDrift)
                {
                    // The tutorial event's response, or false when there is none, blocks the sound
                    // when it is true.
                    bool ai = (bool)(ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_CanPlaySound)?.Response ?? false);
                    if (!ai)
                    {
                        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_BRAKES, false, false, 0.0f, 0.4f, 1.0f);
                    }
                }
                // Example: c -1, speed 5, throttle 1, mass 1000 gives -1000, and -forward * -1000
                // pushes forward by 1 m/s.
                var filpImpluse = c * m_currentSpeed * Math.Abs(throttle) * chassisMass * 0.2f;
                chassisBody.ApplyCentralImpulse(-forward * filpImpluse);
            }



        }

        // All four wheels get the same engine force; UpdateFriction turns it into forward impulses
        // at each contact.
        GetWheelInfo(0).EngineForce = throttleForce;
        GetWheelInfo(1).EngineForce = throttleForce;
        GetWheelInfo(2).EngineForce = throttleForce;
        GetWheelInfo(3).EngineForce = throttleForce;
    }


    /// <summary>
    /// 二段跳
    /// </summary>
    void Jump()
    {
        // Runs only on a step with jump input.
        if (!m_simulateData.vehicleParams.isJump)
            return;

        var matchVariables = ELNONEX.Utils.Services.Get<MatchVariablesDataObject>();

        Vector3 axleVector;
        //把加速方向使用车身和地面平均值计算，模拟法线方向，处理陡坡问题
        if (m_simulateData.physicState.isCollisionGround)
        {
            // Averages the contact normals of wheels whose rays hit something, so a car half on a
            // ramp jumps between the two normals; with no hit wheels it falls back to world up.
            int count = 0;
            Vector3 v = Vector3.Zero;
            WheelInfo wheelInfo = null;
            for (int i = 0; i < WheelNumbers; i++)
            {
                wheelInfo = GetWheelInfo(i);
                if (wheelInfo.RaycastInfo.GroundObject != null)
                {
                    count++;
                    v += wheelInfo.RaycastInfo.ContactNormalWS;
                }
            }
            if (count == 0)
            {
                axleVector = UnityEngine.Vector3.up.ToBullet();
            }
            else
            {
                v /= count;
                v.Normalize();
                axleVector = v;
            }
        }
        else
        {
            axleVector = m_simulateData.GetBodyUpVector().ToBullet();
        }

        // Jumping needs the push direction within about 21.6 degrees of body up (cosine above
        // 0.93); otherwise the recovery branch below handles a car that is tipped over.
        var upVector = m_simulateData.GetBodyUpVector().ToBullet();
        var value = Vector3.Dot(axleVector, upVector);


        if (value > 0.93f)//interval 0-1
        {
            //first jump
            if (
                !m_simulateData.physicState.isJump &&
                m_simulateData.physicState.isGround
                )
            {
                if (m_simulateData.BulltVehicleObj.isMyCar)
                {
                    SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_JUMP, false, false, 0.0f, 0.4f, 1.0f);
                }

                // First jump, which needs ground and no jump in progress: spin drops to 10%, jump
                // damping is set and JumpForce * mass is applied as a velocity change along the
                // push direction.
                chassisBody.AngularVelocity *= 0.1f;
                chassisBody.SetDamping(m_simulateData.PhysicAttr.JumpLinearDamping, m_simulateData.PhysicAttr.JumpAngularDamping);
                m_simulateData.physicState.isJump = true;
                float a = m_simulateData.PhysicAttr.JumpForce;
                chassisBody.ApplyCentralImpulse(axleVector * a * chassisMass);
                //震动
                if (m_simulateData.BulltVehicleObj != null)
                {
                    m_simulateData.BulltVehicleObj.ShakeCamera(matchVariables.CameraShakeJump, matchVariables.CameraShakeJumpTime);
                    m_simulateData.BulltVehicleObj.ShowJumpParticle(m_simulateData.physicState.isDoubleJump);
                }
            }
            //second jump
            else if (!m_simulateData.physicState.isGround &&
                //浮空状态
                     !m_simulateData.physicState.isDoubleJump)
            {
                m_simulateData.physicState.isDoubleJump = true;
                if (m_simulateData.BulltVehicleObj.isMyCar)
                {
                    bool ai = (bool)(ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_CanPlaySound)?.Response ?? false);
                    if (!ai)
                    {
                        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_DOUBLE_JUMP, false, false, 0.0f, 0.5f, 1.0f);
                    }
                }
                // Without bicycle input this is a second push; with it the car is prepared for a
                // flip: needBicycle is raised for Bicycle(), spin drops to 10% and linear velocity
                // is scaled by JumpForceDecrease or, while boosting, JumpForceBoost.
                if (!m_simulateData.vehicleParams.isBicycle)
                {
                    chassisBody.ApplyCentralImpulse(axleVector *
                                                    m_simulateData.PhysicAttr.DoubleJumpForce *
                                                    chassisMass);
                    //震动
                    if (m_simulateData.BulltVehicleObj != null)
                    {
                        m_simulateData.BulltVehicleObj.ShakeCamera(matchVariables.CameraShakeJump, matchVariables.CameraShakeJumpTime);
                        m_simulateData.BulltVehicleObj.ShowJumpParticle(m_simulateData.physicState.isDoubleJump);
                    }
                }
                else
                {
                    needBicycle = true;
                    chassisBody.AngularVelocity *= 0.1f;

                    if (!m_simulateData.vehicleParams.isBoost)
                    {
                        chassisBody.LinearVelocity *= m_simulateData.PhysicAttr.JumpForceDecrease;
                    }
                    else
                    {
                        chassisBody.LinearVelocity *= m_simulateData.PhysicAttr.JumpForceBoost;
                    }
                }
            }
        }

        //布布跳跃 没学会走路
        else if (m_simulateData.physicState.isCollisionGround && currentSpeed < 0.3f)
        {
            // Recovery when body up is far from the push direction, for example a car lying on its
            // side and nearly stopped: it marks a jump and applies a torque impulse from the x and
            // z parts of the righting rotation, minus twice the current angular velocity.
            m_simulateData.physicState.isJump = true;
            var upDir = m_simulateData.GetBodyUpVector();
            var vertical = Vector3.UnitY.ToUnity();
            Quaternion rotation = m_simulateData.getTransform().rotation;
            rotation.SetFromToRotation(upDir, vertical);
            var vectorDir = new Vector3(rotation.x, 0, rotation.z);
            var forceDirection = vectorDir * chassisMass * Time.fixedDeltaTime * 8f;
            var tempDirection = forceDirection - chassisBody.AngularVelocity * 2.0f;
            chassisBody.ApplyTorqueImpulse(tempDirection * m_simulateData.PhysicAttr.JumpForceTurnBack);
        }
    }

    /// <summary>
    /// 添加压力值
    /// </summary>
    void AddTopForce()
    {
        // Downforce on the ground outside a jump: an impulse against body up proportional to
        // absolute speed, so TopForce 0.01 at 20 m/s pushes down by 0.2 m/s each step.
        if (!m_simulateData.physicState.isJump &&
            m_simulateData.physicState.isGround)
        {
            float pressure = Math.Abs(currentSpeed) * m_simulateData.PhysicAttr.TopForce * chassisMass;
            Vector3 axleVector = -m_simulateData.GetBodyUpVector().ToBullet();
            chassisBody.ApplyCentralImpulse(axleVector * pressure);
        }
    }

    void AirMove()
    {
        // Air control only: skipped on the ground, during a flip, and on the step a flip is
        // requested.
        if (needBicycle)
            return;
        //只有空中能滚动
        if (m_simulateData.physicState.isGround)
            return;

        if (m_simulateData.physicState.isBicycle)
            return;

        // Stick values under 0.1 are a dead zone; sideways input yaws about body up, or with the
        // brake held rolls about body forward at 1.1 times the torque.
        UnityEngine.Vector3 rolling = UnityEngine.Vector3.zero;
        //进行左右滚
        if (Mathf.Abs(m_simulateData.vehicleParams.steering.x) >= 0.1f)
        {
            if (m_simulateData.vehicleParams.isBrake)
            {
                rolling = m_freestyleBarreRollScale * m_simulateData.GetBodyForwardVector() * m_simulateData.PhysicAttr.AirMoveRightTorque * m_simulateData.vehicleParams.steering.x;
            }
            else
            {
                rolling = m_simulateData.GetBodyUpVector() * m_simulateData.PhysicAttr.AirMoveRightTorque * m_simulateData.vehicleParams.steering.x;
            }

            // Torque goes through the simulation data's rigidBody wrapper as a Unity vector,
            // scaled by mass.
            m_simulateData.rigidBody.AddTorque(rolling * chassisMass);
        }

        //进行前后转
        if (Mathf.Abs(m_simulateData.vehicleParams.steering.y) >= 0.1f)
        {
            // Vertical input pitches the car about its body right axis.
            rolling = m_simulateData.GetBodyRightVector() * m_simulateData.PhysicAttr.AirMoveForwardTorque * m_simulateData.vehicleParams.steering.y;
            m_simulateData.rigidBody.AddTorque(rolling * chassisMass);
        }
    }

    /// <summary>
    /// Performs a directional flip once per airtime: only when Jump requested it this step, no flip
    /// is active and the double-jump flag is set; it ends by setting isBicycle, which landing or
    /// boost clears.
    /// </summary>
    void Bicycle()
    {
        if (needBicycle == false)
            return;
        if (m_simulateData.physicState.isBicycle)
            return;

        if (m_simulateData.physicState.isDoubleJump)
        {
            float a = m_simulateData.vehicleParams.steering.x;
            float b = m_simulateData.vehicleParams.steering.y;
            float c = System.Math.Abs(a);
            Vector3 forwardAxle;
            Vector3 rightAxle;
            // Sideways input under 0.5 gives a front or back flip; otherwise a side flip toward
            // the stick side.
            if (c < 0.5f)
            {
                float turnForce = m_simulateData.PhysicAttr.BicycleMoveForwardTurnForce * chassisMass;
                float forwardForce = m_simulateData.PhysicAttr.BicycleMoveForwardForce * chassisMass;
                // Vertical input picks the direction; with none, moving forward or nearly still
                // (dot above -0.1) flips forward and clearly reversing flips back.
                if (b != 0)
                {
                    if (b > 0)
                    {
                        // Forward is flattened to the horizontal plane so the push neither lifts
                        // nor sinks the car; the torque axis is transform right, negated for back
                        // flips.
                        forwardAxle = m_simulateData.getTransform().forward.ToBullet();
                        forwardAxle.Y = 0;
                        forwardAxle.Normalize();
                        rightAxle = m_simulateData.getTransform().right.ToBullet();
                        SetFlipType(VehicleCtrl.eFlipType.Front);
                    }
                    else
                    {
                        forwardAxle = (-m_simulateData.getTransform().forward).ToBullet();
                        forwardAxle.Y = 0;
                        forwardAxle.Normalize();
                        rightAxle = (-m_simulateData.getTransform().right).ToBullet();
                        SetFlipType(VehicleCtrl.eFlipType.Back);
                    }
                }
                else
                {

                    if (Vector3.Dot(RigidBody.LinearVelocity, m_simulateData.GetBodyForwardVector().ToBullet()) >= -0.1f)
                    {
                        forwardAxle = m_simulateData.getTransform().forward.ToBullet();
                        forwardAxle.Y = 0;
                        forwardAxle.Normalize();
                        rightAxle = m_simulateData.getTransform().right.ToBullet();
                        SetFlipType(VehicleCtrl.eFlipType.Front);
                    }
                    else
                    {
                        forwardAxle = (-m_simulateData.getTransform().forward).ToBullet();
                        forwardAxle.Y = 0;
                        forwardAxle.Normalize();
                        rightAxle = (-m_simulateData.getTransform().right).ToBullet();
                        SetFlipType(VehicleCtrl.eFlipType.Back);
                    }
                }
                // A torque impulse about the chosen axis plus a horizontal central push, both
                // scaled by mass.
                chassisBody.ApplyTorqueImpulse(rightAxle * turnForce);
                chassisBody.ApplyCentralImpulse(forwardAxle * forwardForce);
            }
            else
            {
                float turnForce = m_simulateData.PhysicAttr.BicycleMoveRightTurnForce * chassisMass;
                float forwardForce = m_simulateData.PhysicAttr.BicycleMoveRightForce * chassisMass;
                if (a > 0)
                {
                    // Side flip: the push goes along the flattened right or left and the spin is
                    // about the backward or forward axis.
                    forwardAxle = m_simulateData.getTransform().right.ToBullet();
                    forwardAxle.Y = 0;
                    forwardAxle.Normalize();
                    rightAxle = (-m_simulateData.getTransform().forward).ToBullet();
                    SetFlipType(VehicleCtrl.eFlipType.Right);
                }
                else
                {
                    forwardAxle = (-m_simulateData.getTransform().right).ToBullet();
                    forwardAxle.Y = 0;
                    forwardAxle.Normalize();
                    rightAxle = m_simulateData.getTransform().forward.ToBullet();
                    SetFlipType(VehicleCtrl.eFlipType.Left);
                }

                // An extra push along flattened forward proportional to the current signed speed
                // keeps forward momentum through a side flip; reversing speed pushes backwards.
                Vector3 _axle = BulletUnity.BSExtensionMethods2.ToBullet(m_simulateData.getTransform().forward);
                _axle.Y = 0;
                _axle.Normalize();
                chassisBody.ApplyTorqueImpulse(rightAxle * turnForce);
                chassisBody.ApplyCentralImpulse(forwardAxle * forwardForce + _axle * m_simulateData.vehicleSimulate.GetCurrentSpeed() * m_simulateData.PhysicAttr.BicycleMoveRightAddForce);
            }
            m_simulateData.physicState.isBicycle = true;
        }

    }

    /// <summary>
    /// Boost is a continuous force along transform forward, using GroundBoostForce on ground or
    /// wall and AirBoostForce otherwise, and it cancels the flip state; damping priority is boost,
    /// then jump, then normal.
    /// </summary>
    void Boost()
    {
        if (m_simulateData.vehicleParams.isBoost)
        {
            var front = m_simulateData.getTransform().forward.ToBullet();

            if (m_simulateData.physicState.isGround || m_simulateData.physicState.isWall)
            {
                chassisBody.ApplyCentralForce(front * m_simulateData.PhysicAttr.GroundBoostForce * chassisMass);
            }
            else
            {
                chassisBody.ApplyCentralForce(front * m_simulateData.PhysicAttr.AirBoostForce * chassisMass);
            }
            chassisBody.SetDamping(m_simulateData.PhysicAttr.BoostLinearDamping, m_simulateData.PhysicAttr.BoostAngularDamping);
            m_simulateData.physicState.isBicycle = false;
        }
        else if (m_simulateData.physicState.isJump)
        {
            chassisBody.SetDamping(m_simulateData.PhysicAttr.JumpLinearDamping, m_simulateData.PhysicAttr.JumpAngularDamping);
        }
        else
        {
            chassisBody.SetDamping(m_simulateData.PhysicAttr.LinearDamping, m_simulateData.PhysicAttr.AngularDamping);
        }
    }

    void UpdateIsGound()
    {
        // Grounded means at least one wheel ray hit something in this step's RayCast pass.
        bool bGround = true;
        bool isGround = false;
        WheelInfo wheel = null;
        for (int i = 0; i < WheelNumbers; i++)
        {
            wheel = GetWheelInfo(i);
            if (wheel.RaycastInfo.GroundObject != null)
            {
                isGround = true;
                break;
            }
        }
        //from air to ground
        if (!m_simulateData.physicState.isGround && isGround && m_simulateData.physicState.isJump)
        {
            // Landing from a jump shakes the camera.
            var matchVariables = ELNONEX.Utils.Services.Get<MatchVariablesDataObject>();
            m_simulateData.BulltVehicleObj.ShakeCamera(matchVariables.CameraShakeLanding, matchVariables.CameraShakeLandingTime);
        }
        // Any air-to-ground change resets jump, double jump, flip and damping, and for the local
        // car may play the landing sound once sounds are enabled and the game allows effects.
        if (!m_simulateData.physicState.isGround && isGround)
        {
            if (m_simulateData.BulltVehicleObj.isMyCar && m_isPlaySound && ELNONEX.Utils.Services.Get<MainGameDataManager>().CanPlaySfx())
            {
                bool ai = (bool)(ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_CanPlaySound)?.Response ?? false);
                if (!ai)
                {
                    SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_JUMP_LAND_2, false, false, 0.0f, 0.4f, 1.0f);
                }
            }

            m_simulateData.physicState.isJump = false;
            m_simulateData.physicState.isDoubleJump = false;
            m_simulateData.physicState.isBicycle = false;
            m_flipType = VehicleCtrl.eFlipType.None;
            chassisBody.SetDamping(m_simulateData.PhysicAttr.LinearDamping, m_simulateData.PhysicAttr.AngularDamping);
        }
        m_simulateData.physicState.isGround = isGround;

        //测试是否靠在墙上
        bool bIsWall = false;
        // Any wheel whose ray hit a collider tagged Wall marks the vehicle as being on a wall.
        for (int i = 0; i < WheelNumbers; i++)
        {
            wheel = GetWheelInfo(i);
            if (wheel.RaycastInfo.isWall)
            {
                bIsWall |= bGround;
            }
        }
        m_simulateData.physicState.isWall = bIsWall;
    }

    /// <summary>
    /// With throttle beyond 0.1 it sets gravity to the negated given vector scaled by GravityValue;
    /// otherwise gravity stays as it is.
    /// </summary>
    void AdjustGravity(UnityEngine.Vector3 Gravity)
    {
        if (Math.Abs(m_simulateData.vehicleParams.throttle) > 0.1f)
        {
            chassisBody.Gravity = -Gravity.ToBullet() * m_simulateData.PhysicAttr.GravityValue;
        }
    }

    /// <summary>
    /// 车身重力调整
    /// </summary>
    void AdjustLocalGravity()
    {
        // With throttle beyond 0.1, gravity points against the average contact normal of grounded
        // wheels so the car clings to ramps and walls; normals (0,1,0) and (0,0,1) average to
        // about (0,0.71,0.71); with little throttle or no contact it points straight down.
        int count = 0;
        Vector3 v = Vector3.Zero;
        isWall = false;
        RaycastInfo ray;
        ray = new RaycastInfo();
        if (Math.Abs(m_simulateData.vehicleParams.throttle) > 0.1f)
        {
            for (int i = 0; i < WheelNumbers; i++)
            {
                // isWall ends up with the tag result of the last grounded wheel in index order.
                ray = GetWheelInfo(i).RaycastInfo;
                if (ray.GroundObject != null)
                {
                    //是否靠在墙上
                    isWall = ray.ColliderObj.CompareTag("Wall");
                    count++;
                    v += ray.ContactNormalWS;
                }
            }
        }
        float gravityValue = m_simulateData.PhysicAttr.GravityValue;
        if (count == 0)
        {
            chassisBody.Gravity = -Vector3.UnitY * gravityValue;
        }
        else
        {
            v /= count;
            v.Normalize();
            chassisBody.Gravity = v * (-gravityValue);
        }

    }

    /// <summary>
    /// 自动平衡
    /// </summary>
    float AutoBalance()
    {
        // Landing alignment for airborne cars: a ray along the velocity looks ahead for arena
        // colliders, and on a hit the body turns toward the surface and its velocity may bend
        // along it.
        if (m_simulateData.physicState.isGround)
            return 0;
        float dealSpeed = 0f;






        Vector3 velocity = chassisBody.LinearVelocity;
        // One step's displacement; the ray covers eight times that, so 20 m/s at 0.02 s moves 0.4
        // per step and looks 3.2 ahead.
        Vector3 desVelocity = velocity * Time.fixedDeltaTime;


        UnityEngine.Vector3 desPosition = chassisBody.CenterOfMassPosition.ToUnity();
        UnityEngine.Vector3 ishitV = desVelocity.ToUnity();



        UnityEngine.Vector3 hitCheckV = ishitV * 8;
        var desLength = ishitV.magnitude;
        var hitCheckLength0 = hitCheckV.magnitude;

        //auto balance
        Physics.Raycast(desPosition, ishitV, out rayCastHitInfo, hitCheckLength0, layerMask);

        Matrix desWorldTransform = new Matrix();
        // The target orientation keeps forward projected onto the hit plane with the surface
        // normal as up; forward is flipped when the car's up faces away from the surface.
        if (rayCastHitInfo.collider != null)
        {
            UnityEngine.Vector3 hitPosition = rayCastHitInfo.point;
            UnityEngine.Vector3 hitNormal = rayCastHitInfo.normal;
            float hitLength = (hitPosition - desPosition).magnitude;
            // argValue is hit distance over look-ahead, and the slerp weight is 1 - argValue: a
            // hit at 0.8 of the range turns 20% of the way this step, one just ahead almost fully
            // aligns.
            float argValue = hitLength / hitCheckLength0;
            argValue = Mathf.Clamp01(argValue);
            Quaternion rot = m_simulateData.getTransform().rotation;
            Quaternion targetQuaternion = Quaternion.identity;
            UnityEngine.Vector3 fwdVector = m_simulateData.GetBodyForwardVector();
            var upValue = UnityEngine.Vector3.Dot(hitNormal, m_simulateData.GetBodyUpVector());
            if (upValue < 0)
            {
                fwdVector = -fwdVector;
            }
            UnityEngine.Vector3 l = UnityEngine.Vector3.Cross(fwdVector, hitNormal);
            fwdVector = UnityEngine.Vector3.Cross(hitNormal, l);
            targetQuaternion = Quaternion.LookRotation(fwdVector, hitNormal);


            Quaternion q = Quaternion.Slerp(rot, targetQuaternion, 1f - argValue);
            BulletSharp.Math.Quaternion q1 = q.ToBullet();

            BulletSharp.Math.Matrix.RotationQuaternion(ref q1, out desWorldTransform);

            desWorldTransform.Origin = chassisBody.CenterOfMassPosition;

            // Writes the rotated transform straight onto the body and keeps the centre-of-mass
            // position.
            chassisBody.CenterOfMassTransform = desWorldTransform;

            // checkLength is 0.9 * front radius / cos(angle between the normal and the hit-to-body
            // direction): radius 0.5 head-on gives 0.45, at 60 degrees it gives 0.9.
            float radiusOffset = m_simulateData.PhysicAttr.WheelFrontRadius * 0.9f;
            UnityEngine.Vector3 hitDirection = desPosition - hitPosition;
            float hitAngle = UnityEngine.Vector3.Angle(hitNormal, hitDirection);
            float checkLength = radiusOffset / Mathf.Cos(hitAngle * Mathf.Deg2Rad);

            // If the next step would pass that point, velocity is rebuilt from the part up to the
            // surface plus the overshoot turned along the surface tangent and scaled by
            // ResumeMomentumValue, then divided by the step to turn displacement back into
            // velocity.
            if (desLength >= hitLength - checkLength)
            {
                float hitArgValue = (hitLength - checkLength) / desLength;
                float additionLength = desLength - (hitLength - checkLength);
                //worldVelocity
                UnityEngine.Vector3 worldVelocity = chassisBody.LinearVelocity.ToUnity().normalized;
                UnityEngine.Vector3 normalNormal = UnityEngine.Vector3.Cross(worldVelocity, hitNormal);
                worldVelocity = UnityEngine.Vector3.Cross(hitNormal, normalNormal);

                UnityEngine.Vector3 ffp = (chassisBody.LinearVelocity * hitArgValue).ToUnity() * Time.fixedDeltaTime;
                UnityEngine.Vector3 val2 = ffp + (worldVelocity.normalized * additionLength) * m_simulateData.PhysicAttr.ResumeMomentumValue;
                chassisBody.LinearVelocity = val2.ToBullet() / Time.fixedDeltaTime;
            }


            // Within the last 15% of the look-ahead, linear and angular velocity are multiplied
            // component-wise by the absolute target forward vector, damping motion on the axes it
            // barely covers.
            if (argValue < 0.15f)
            {
                Vector3 angularVelocity = chassisBody.AngularVelocity;
                Vector3 linearVelocity = chassisBody.LinearVelocity;


                Vector3 upVector = fwdVector.ToBullet();
                upVector.Abs();

                angularVelocity *= upVector;
                linearVelocity *= upVector;

                chassisBody.AngularVelocity = angularVelocity;
                chassisBody.LinearVelocity = linearVelocity;
            }

        }
        return dealSpeed;
    }

    void UpdateWheelSupension()
    {
        // Wheel frames are rebuilt from the current chassis transform first, because RayCast reads
        // HardPointWS and WheelDirectionWS.
        for (int i = 0; i < WheelNumbers; i++)
        {
            UpdateWheelTransform(i, false);
        }
        RigidBody.LinearVelocity.Normalize();

        var forwardDir = m_simulateData.getTransform().forward.ToBullet();
        var fLV = RigidBody.LinearVelocity;
        // Speed is the full linear speed, 3.6 converts m/s to km/h, and the sign comes from
        // velocity versus transform forward: 5 m/s backwards gives -5 and -18.
        currentSpeed = fLV.Length;
        //计算当前速度
        currentVehicleSpeedKmHour = 3.6f * currentSpeed;

        //for rounding error
        if (currentSpeed < 0.01f)
            currentSpeed = 0f;

        fLV.Normalize();
        float forflectionAngle = Vector3.Dot(fLV, forwardDir);
        if (forflectionAngle < 0.0f)
        {
            currentSpeed *= -1;
            currentVehicleSpeedKmHour *= -1;
        }

        // Raycasts come first, then spring forces from the new lengths, then impulses at the
        // contacts, then friction, which also uses WheelsSuspensionForce.
        for (int i = 0; i < wheelInfo.Count; i++)
        {
            RayCast(GetWheelInfo(i));
        }


        //suspension
        UpdateSuspension(Time.fixedDeltaTime);

        WheelInfo wheel = null;
        Vector3 linearAction = Vector3.Zero;
        Vector3 angularAction = Vector3.Zero;
        for (int i = 0; wheelInfo.Count > i; i++)
        {
            wheel = GetWheelInfo(i);
            float suspensionForce = wheel.WheelsSuspensionForce;

            // Capped at MaxSuspensionForce; airborne wheels have force 0, so their impulse is
            // zero.
            if (suspensionForce > wheel.MaxSuspensionForce)
            {
                suspensionForce = wheel.MaxSuspensionForce;
            }

            // Force times step is applied along the contact normal at the contact point, so uneven
            // compression also makes pitch and roll torque.
            linearAction = wheel.RaycastInfo.ContactNormalWS * suspensionForce * Time.fixedDeltaTime;
            angularAction = wheel.RaycastInfo.ContactPointWS - RigidBody.CenterOfMassPosition;
            RigidBody.ApplyImpulse(linearAction, angularAction);
        }

        //frictions
        UpdateFriction(Time.fixedDeltaTime);
    }


    /// <summary>
    /// Tyre friction in three passes: per grounded wheel work out forward and side impulses and a
    /// skid factor, scale the impulses of skidding wheels, then apply everything to the chassis.
    /// </summary>
    public void UpdateFriction(float timeStep)
    {
        if (WheelNumbers == 0)
            return;

        bool sliping = false;

        WheelInfo wheel = null;
        RigidBody groundObject;
        int i;
        float rollingFriction;

        Matrix wheelTrans;
        Vector3 surfNormalWS;
        float denom;
        for (i = 0; i < WheelNumbers; i++)
        {
            sideImpulse[i] = 0f;
            forwardImpulse[i] = 0f;
            wheel = GetWheelInfo(i);
            wheel.SkidInfo = 1f;
            groundObject = wheel.RaycastInfo.GroundObject as RigidBody;
            // Airborne wheels keep zero impulses because both arrays were just cleared and the
            // branch below is skipped.
            rollingFriction = wheel.EngineForce * timeStep;

            if (groundObject != null)
            {
                // The axle comes from the wheel transform, so it includes steering; it is
                // projected onto the contact plane and normalized, and forward = normal x axle.
                wheelTrans = GetWheelTransformWS(i);
                axle[i] = new Vector3(wheelTrans[0, indexRightAxis],
                    wheelTrans[1, indexRightAxis],
                    wheelTrans[2, indexRightAxis]);

                surfNormalWS = wheel.RaycastInfo.ContactNormalWS;
                Vector3.Dot(ref axle[i], ref surfNormalWS, out denom);
                axle[i] -= surfNormalWS * denom;
                axle[i].Normalize();

                Vector3.Cross(ref surfNormalWS, ref axle[i], out forwardWS[i]);
                forwardWS[i].Normalize();


                // The side impulse works against sideways relative velocity at the contact,
                // measured against the shared static ground body.
                ResolveSingleBilateral(chassisBody, wheel.RaycastInfo.ContactPointWS,
                    groundObject, wheel.RaycastInfo.ContactPointWS,
                    0, axle[i], out sideImpulse[i], timeStep);

                // Driven wheels push with engine force times step; a wheel with a brake but no
                // engine force gets zero here.
                if ((wheel.EngineForce != 0) || (wheel.Brake != 0))
                {
                    rollingFriction = wheel.EngineForce * timeStep;

                }
                else //半刹stats
                {
                    // Free-rolling wheels get a friction impulse capped at 10, or with throttle
                    // past 0.1 at (1 - |throttle|) * 7 plus up to 2.5 rising from speed 7 to 10:
                    // throttle 0.5 at 8.5 m/s gives 3.5 + 1.25 = 4.75.
                    float defaultRollingFrictionImpulse = 10.0f;

                    float rf = 0f;
                    if ((m_simulateData.vehicleParams.throttle > 0.1f) ||
                        (m_simulateData.vehicleParams.throttle < -0.1f))
                    {
                        //限制车的速度
                        float calcVelocity = Mathf.InverseLerp(7, 10, currentSpeed) * 2.5f;

                        defaultRollingFrictionImpulse = (1f - Math.Abs(m_simulateData.vehicleParams.throttle)) * 7f + calcVelocity;
                    }
                    if (wheel.Brake != 0)
                    {
                        rf = wheel.Brake;
                    }
                    else
                    {
                        rf = defaultRollingFrictionImpulse;
                    }
                    rollingFriction = CalcRollingFriction(chassisBody, groundObject,
                        wheel.RaycastInfo.ContactPointWS,
                        forwardWS[i], rf);
                }

                // caclulate skidding
                wheel.SkidInfo = 1f;

                // The grip limit is suspension force * step * FrictionSlip, with the forward
                // impulse counted at half: limit 4, forward 6 and side 4 give x 3, y 4, magnitude
                // 5 and skid factor 0.8.
                float maximp = wheel.WheelsSuspensionForce * timeStep * wheel.FrictionSlip;
                float maximpSide = maximp;

                float maximpSquared = maximp * maximpSide;

                forwardImpulse[i] = rollingFriction;

                float x = forwardImpulse[i] * 0.5f;
                float y = sideImpulse[i] * 1;
                float impulseSquared = (x * x + y * y);

                if (impulseSquared > maximpSquared)
                {
                    sliping = true;

                    float factor = maximp / (float)Math.Sqrt(impulseSquared);
                    wheel.SkidInfo *= factor;
                }
            }
        }

        // Skid scaling happens only when some wheel passed its limit, and only to wheels with a
        // nonzero side impulse.
        if (sliping)
        {
            for (i = 0; i < WheelNumbers; i++)
            {
                if (sideImpulse[i] != 0)
                {
                    wheel = GetWheelInfo(i);
                    if (wheel.SkidInfo < 1f)
                    {
                        forwardImpulse[i] *= wheel.SkidInfo;
                        sideImpulse[i] *= wheel.SkidInfo;
                    }
                }
            }
        }

        WheelInfo whee = null;
        Vector3 rel_pos;
        Vector3 impulse;
        Vector3 userDirection;
        float relDir;
        for (i = 0; i < WheelNumbers; i++)
        {
            whee = GetWheelInfo(i);

            rel_pos = whee.RaycastInfo.ContactPointWS - chassisBody.CenterOfMassPosition;

            // The forward impulse acts at the contact point, so it also makes torque about the
            // centre of mass.
            if (forwardImpulse[i] != 0f)
            {
                chassisBody.ApplyImpulse(forwardWS[i] * (forwardImpulse[i]), rel_pos);
            }
            if (sideImpulse[i] != 0f)
            {
                impulse = axle[i] * sideImpulse[i];

                // The side impulse point moves toward centre-of-mass height along body up by (1 -
                // RollInfluence): 0 gives no roll torque, 1 keeps the real contact point.
                userDirection = m_simulateData.GetBodyUpVector().normalized.ToBullet();

                Vector3.Dot(ref userDirection, ref rel_pos, out relDir);
                rel_pos -= userDirection * (relDir * (1f - whee.RollInfluence));

                // Drift factors: front slip scales wheels 0 and 1, rear slip scales wheels 2 and
                // 3.
                if (i == 0 || i == 1)
                {
                    impulse *= sideForceFront;
                }
                if (i == 2 || i == 3)
                {
                    impulse *= sideForceRear;

                }
                RigidBody.ApplyImpulse(impulse, rel_pos);
            }
        }
    }

    /// <summary>
    /// Works out the impulse that would cancel relative velocity along the friction direction from
    /// both bodies' impulse denominators, then softens it: within twice the cap it is scaled by
    /// 0.3, beyond that clamped to the cap; with cap 10, a need of 15 gives 4.5 and 25 gives 10.
    /// </summary>
    float CalcRollingFriction(RigidBody body0, RigidBody body1, Vector3 contactPosWorld, Vector3 frictionDirectionWorld, float maxImpulse)
    {
        float denom0 = body0.ComputeImpulseDenominator(contactPosWorld, frictionDirectionWorld);
        float denom1 = body1.ComputeImpulseDenominator(contactPosWorld, frictionDirectionWorld);
        float relaxation = 1f;
        float jacDiagABInv = relaxation / (denom0 + denom1);

        float velocityImpulse;
        {
            Vector3 rel_pos1 = contactPosWorld - body0.CenterOfMassPosition;
            Vector3 rel_pos2 = contactPosWorld - body1.CenterOfMassPosition;

            Vector3 vel1 = body0.GetVelocityInLocalPoint(rel_pos1);
            Vector3 vel2 = body1.GetVelocityInLocalPoint(rel_pos2);
            Vector3 vel = vel1 - vel2;

            float vrel;
            Vector3.Dot(ref frictionDirectionWorld, ref vel, out vrel);

            velocityImpulse = -vrel * jacDiagABInv;


            if (Math.Abs(velocityImpulse) <= maxImpulse * 2)
            {
                velocityImpulse = velocityImpulse * 0.3f;
            }
            else
            {
                velocityImpulse = Math.Min(velocityImpulse, maxImpulse);
                velocityImpulse = Math.Max(velocityImpulse, -maxImpulse);
            }
        }


        return velocityImpulse;
    }

    /// <summary>
    /// Side-friction impulse: returns 0 for a direction whose squared length is over 1.1; otherwise
    /// it is -0.2 times the relative velocity along the direction divided by the step, so 0.5 m/s
    /// at 0.02 s gives -5.
    /// </summary>
    void ResolveSingleBilateral(RigidBody body1, Vector3 pos1,
                        RigidBody body2, Vector3 pos2,
                        float distance, Vector3 normal, out float impulse, float timeStep)
    {
        float normalLenSqr = normal.LengthSquared;

        if (normalLenSqr > 1.1f)
        {
            impulse = 0f;
            return;
        }

        Vector3 rel_pos1 = pos1 - body1.CenterOfMassPosition;
        Vector3 rel_pos2 = pos2 - body2.CenterOfMassPosition;
        //this jacobian entry could be re-used for all iterations
        Vector3 vel1 = body1.GetVelocityInLocalPoint(rel_pos1);
        Vector3 vel2 = body2.GetVelocityInLocalPoint(rel_pos2);
        Vector3 vel = vel1 - vel2;

        Vector3 vel1_cross_normal = Vector3.TransformCoordinate(Vector3.Cross(rel_pos1, normal), _chassisBodyTransposeMatrix);
        Vector3 vel2_cross_normal = Vector3.TransformCoordinate(Vector3.Cross(rel_pos2, -normal), _fixedBodyTransposeMatrix);

        Vector3 dst1_vec = body1.InvInertiaDiagLocal * vel1_cross_normal;
        Vector3 dst2_vec = body2.InvInertiaDiagLocal * vel2_cross_normal;

        float diff3;
        Vector3.Dot(ref dst1_vec, ref vel1_cross_normal, out diff3);

        float diff4;
        Vector3.Dot(ref dst2_vec, ref vel2_cross_normal, out diff4);

        float jacDiagAB = body1.InvMass + diff3 + body2.InvMass + diff4;
        float jacDiagABInv = 1f / jacDiagAB;


        float diff5;
        Vector3.Dot(ref normal, ref vel, out diff5);


        const float bounceErp = 0.2f;


        float positionalError = diff5 * -bounceErp / timeStep;

        impulse = positionalError;
    }

    public Matrix GetWheelTransformWS(int wheelIndex)
    {
        return GetWheelInfo(wheelIndex).WorldTransform;
    }

    /// <summary>
    /// Spring-damper per contacting wheel: stiffness * (rest - current length) *
    /// ClippedInvContactDotSuspension, minus damping * relative velocity, times chassis mass, never
    /// below 0.
    /// </summary>
    public void UpdateSuspension(float step)
    {
        float chassisMass = 1.0f / chassisBody.InvMass;
        WheelInfo wheel;

        for (int w_it = 0; w_it < WheelNumbers; w_it++)
        {
            wheel = GetWheelInfo(w_it);
            if (wheel.RaycastInfo.IsInContact)
            {
                float force;
                float susp_length = wheel.SuspensionRestLength;
                float length = wheel.RaycastInfo.SuspensionLength;

                float susp_error;

                susp_error = susp_length - length;



                // Example: stiffness 20, rest 0.3, length 0.25 and factor 1 give 1.0 before
                // damping; a longer than rest suspension gives a negative spring term.
                force = (wheel.SuspensionStiffness * susp_error) *
                    wheel.ClippedInvContactDotSuspension;

                float relVel = wheel.SuspensionRelativeVelocity;

                float damping;
                // Negative relative velocity means compressing and uses compression damping;
                // otherwise relaxation damping, and subtracting damping * relVel stiffens
                // compression and softens extension.
                if (relVel < 0f)
                {
                    damping = wheel.WheelsDampingCompression;
                }
                else
                {
                    damping = wheel.WheelsDampingRelaxation;
                }

                force -= damping * relVel;

                // Public field holding half of the unscaled force of the last contacting wheel
                // processed; each wheel overwrites it.
                m_susp_damping = force * 0.5f;

                wheel.WheelsSuspensionForce = force * chassisMass;
                if (wheel.WheelsSuspensionForce < 0)
                {
                    wheel.WheelsSuspensionForce = 0;
                }
            }
            else
            {
                wheel.WheelsSuspensionForce = 0f;
            }
        }

    }

    /// <summary>
    /// Only zero or negative inputs are stored, as their magnitude: -3 sets brake 3, 0 clears it,
    /// positive values leave the brake unchanged.
    /// </summary>
    public void SetBrake(float brake, int wheelIndex)
    {
        if (brake > 0)
            return;
        brake = -brake;

        GetWheelInfo(wheelIndex).Brake = brake;
    }

    public float m_rollingFriction = 0;
    public float m_susp_damping = 0;
    /// <summary>
    /// Casts from 0.2 above the hard point along body up, down the suspension direction for rest
    /// length + radius + 0.2; returns the hit distance from the hard point, or -1 when nothing is
    /// hit.
    /// </summary>
    float RayCast(WheelInfo wheel)
    {
        float depth = -1;

        float raylen = wheel.SuspensionRestLength + wheel.WheelsRadius;

        Vector3 rayvector = wheel.RaycastInfo.WheelDirectionWS * raylen;
        Vector3 source = wheel.RaycastInfo.HardPointWS;

        // Default contact point is the end of the ray, kept when nothing is hit.
        wheel.RaycastInfo.ContactPointWS = source + rayvector;
        var toi = 0.0f;

        var bodyUp = m_simulateData.GetBodyUpVector();

        const float raycastOffset = 0.2f;
        UnityEngine.Vector3 sourceUp = source.ToUnity() + bodyUp * raycastOffset;

        Physics.Raycast(sourceUp, wheel.RaycastInfo.WheelDirectionWS.ToUnity(), out rayCastHitInfo, raylen + raycastOffset);


        wheel.RaycastInfo.GroundObject = null;
        wheel.RaycastInfo.isWall = false;
        if (rayCastHitInfo.collider != null)
        {
            wheel.RaycastInfo.ColliderObj = rayCastHitInfo.collider;

            // Taking off the 0.2 start offset makes depth the distance from the hard point;
            // suspension length is depth minus the radius.
            toi = (rayCastHitInfo.distance - 0.2f) / raylen;


            depth = raylen * toi;

            wheel.RaycastInfo.ContactNormalWS = rayCastHitInfo.normal.ToBullet();
            wheel.RaycastInfo.IsInContact = true;

            // Every hit, whatever the collider, uses the shared static body as ground.
            wheel.RaycastInfo.GroundObject = fixedBody;

            if (rayCastHitInfo.collider.CompareTag("Wall"))
            {
                wheel.RaycastInfo.isWall = true;
            }
            wheel.RaycastInfo.SuspensionLength = depth - wheel.WheelsRadius;

            //clamp on max suspension travel

            float minSuspensionLength = wheel.SuspensionRestLength - wheel.MaxSuspensionTravelCm * 0.01f;
            // Travel is in centimetres: rest 0.3 with 10 cm allows lengths 0.2 to 0.4.
            float maxSuspensionLength = wheel.SuspensionRestLength + wheel.MaxSuspensionTravelCm * 0.01f;
            if (wheel.RaycastInfo.SuspensionLength < minSuspensionLength)
            {
                wheel.RaycastInfo.SuspensionLength = minSuspensionLength;
            }
            if (wheel.RaycastInfo.SuspensionLength > maxSuspensionLength)
            {
                wheel.RaycastInfo.SuspensionLength = maxSuspensionLength;
            }

            wheel.RaycastInfo.ContactPointWS = rayCastHitInfo.point.ToBullet();
            float denominator;
            // The denominator is the cosine between contact normal and suspension direction and is
            // negative on ground facing the wheel; near-perpendicular contacts (>= -0.1) get zero
            // suspension velocity and a fixed factor 10.
            denominator = Vector3.Dot(wheel.RaycastInfo.ContactNormalWS, wheel.RaycastInfo.WheelDirectionWS);
            Vector3 chassisVelocityAtContactPoint;
            Vector3 relpos = wheel.RaycastInfo.ContactPointWS - RigidBody.CenterOfMassPosition;
            chassisVelocityAtContactPoint = RigidBody.GetVelocityInLocalPoint(relpos);
            float projVel = Vector3.Dot(wheel.RaycastInfo.ContactNormalWS, chassisVelocityAtContactPoint);

            if (denominator >= -0.1f)
            {
                wheel.SuspensionRelativeVelocity = 0f;
                wheel.ClippedInvContactDotSuspension = 1f / 0.1f;
            }
            else
            {
                // Dividing by -denominator turns velocity along the normal into velocity along the
                // suspension; flat ground under an upright car gives factor 1.
                float inv = -1f / denominator;
                wheel.SuspensionRelativeVelocity = projVel * inv;
                wheel.ClippedInvContactDotSuspension = inv;
            }
        }
        else
        {
            //put wheel info as in rest position
            wheel.RaycastInfo.SuspensionLength = wheel.SuspensionRestLength;
            // Airborne wheels rest at rest length with a neutral normal and factor, so
            // UpdateSuspension and UpdateFriction see no motion from them.
            wheel.SuspensionRelativeVelocity = 0f;
            wheel.RaycastInfo.ContactNormalWS = -wheel.RaycastInfo.WheelDirectionWS;
            wheel.ClippedInvContactDotSuspension = 1f;
        }

        return depth;
    }

    /// <summary>
    /// 判断是否靠墙
    /// </summary>
    /// <returns></returns>
    public bool IsWall()
    {
        return isWall;
    }

    /// <summary>
    /// True only when every wheel has ground; with no wheels it returns true.
    /// </summary>
    public bool IsFullGround()
    {
        for (int i = 0; i < WheelNumbers; i++)
        {
            if (GetWheelInfo(i).RaycastInfo.GroundObject == null)
                return false;
        }
        return true;
    }

    public bool IsBicyle()
    {
        return m_simulateData.physicState.isBicycle;
    }

    /// <summary>
    /// Applies the impulse.
    /// </summary>
    /// <param name="impulse">施加力.</param>>
    void applyImpulse(Vector3 impulse, Vector3 relpos)
    {
        // Impulses shorter than 0.0001 are skipped.
        if (impulse.Length < 0.0001f)
            return;
        RigidBody.ApplyImpulse(impulse, relpos);
    }

    /// <summary>
    /// Applies the impulse exlosion.
    ///模拟双锤炸弹爆炸效果
    /// </summary>
    /// <param name="dist">Distance.</param><param name="dir">Direction.</param><param name="explosionPos">Explosion position.</param>
    public void ExlosionEffect(float dist, Vector3 dir, Vector3 explosionPos)
    {
        // All motion stops first, so the blast sets the new velocity instead of adding to it.
        RigidBody.LinearVelocity = Vector3.Zero;
        RigidBody.AngularVelocity = Vector3.Zero;

        // Distances below 1 count as 1.
        dist = Mathf.Clamp(dist, 1, dist);

        dir.Normalize();

        float distAB = ELNONEX.Utils.Services.Get<DoorManager>().GetTwoDoorsDistance();

        // Force falls linearly over the distance between the two doors: span 40 and distance 10
        // give 75% of ExplosionForce, and distances past the span make it negative.
        var explosionForce = ELNONEX.Utils.Services.Get<MatchVariablesDataObject>().ExplosionForce * (distAB - dist) / distAB;

        var desForce = dir * chassisMass * explosionForce;
        // Applied 0.05 along world X from the centre of mass, so a small torque comes with the
        // push.
        RigidBody.ApplyImpulse(desForce, Vector3.UnitX * 0.05f);
    }
}
