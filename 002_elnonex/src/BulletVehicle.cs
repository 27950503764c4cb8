/*
 * Binds one car's Unity object to its Bullet vehicle simulation and drives everything around it:
 * wheel meshes, speed and boost effects, name labels, shadow, arrow and collision reactions. Awake
 * and Start load the visual parts asynchronously from an asset bundle, and each load callback
 * stores its object in a field that later code checks for null, so an effect method does nothing
 * until its asset arrives. SetData must run after CarID and the skill cards are set, because it
 * reads both when it layers the physics settings. Each frame, Update copies the simulated wheel
 * poses onto the wheel transforms and switches the boost, blur and dust effects from the vehicle
 * parameters; LateUpdate then toggles the own car's speed effects and aims its arrow. Bullet
 * collision callbacks update contact flags, the per-car contact table and the crash, hit-ball and
 * car-to-car events, while game events switch the replay, goal and reset state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;
using ri.MainGame;
using ELNONEX;
using ELNONEX.Utils;
using static ELNONEX.RB.Enums;
using ELNONEX.RB.Data;
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Res;
using ELNONEX.Networking.Messages;
using BulletUnity;
using static GameEvents;

public class BulletVehicle : BulletGameObject, ELNONEX.IBulletVehicle
{
    /// <summary>
    /// Format string for a prefab's path inside the asset bundle; each loader below fills {0} with
    /// a prefab name such as "CarShadow" and loads it from the bundle named by BUNDLE_NAME.
    /// </summary>
    private const string BUNDLE_PATH = "Assets/Bundles/Prefabs/BulletVehicle/{0}.prefab";
    private const string BUNDLE_NAME = "assets/bundles/prefabs/bulletvehicle";

    /// <summary>
    /// Simulation data assigned by SetData; nearly every per-frame and collision method reads its
    /// vehicleSimulate, physicState or vehicleParams, and several of them log or return early when
    /// it is null.
    /// </summary>
    [SerializeField]
    private ELNONEX.VehicleSimulationData m_vehicleData = null;

    /// <summary>
    /// Restitution given to the rigid body in Start, so this car's collisions begin with no bounce.
    /// </summary>
    private float NormalResititution = 0f;
    // =============================================================================================
    private Transform[] wheelTransform = new Transform[4];
    /// <summary>
    /// Filled by setUpWheels in the order front right, front left, rear right, rear left, the same
    /// order passed to SetWhellPos, so Update can copy the simulation's wheel info i onto element
    /// i.
    /// </summary>
    public Transform[] WheelTransforms
    {
        get { return wheelTransform; }
    }

    public Transform frontLeftWheel;
    public Transform frontRightWheel;
    public Transform rearLeftWheel;
    public Transform rearRightWheel;

    public float Friction = 1.0f;
    public float RollingFriction = 1.0f;

    public ParticleSystem[] m_SpitfireParticles;

    #region Property

    public ELNONEX.VehicleSimulationData VehicleData
    {
        get { return m_vehicleData; }
    }

    /// <summary>
    /// Reads from m_vehicleData, so it is valid only after SetData; OnCheckCarCrash puts it in
    /// crash events.
    /// </summary>
    public byte playerId { get { return m_vehicleData.playerId; } }

    public GamePlayerStats.PlayerData m_StatsData = new GamePlayerStats.PlayerData();
    public Dictionary<AchievementSettings.AchievementType, int> m_achievementRecorder = new Dictionary<AchievementSettings.AchievementType, int>();

    private int carID = -1;
    /// <summary>
    /// Setting CarID also looks up the car's resource setting, which SetData applies to the physics
    /// and OnCheckCarCrash reads for crashMultiplier, so assign it before SetData.
    /// </summary>
    public int CarID
    {
        get { return carID; }
        set { 
            carID = value;
            _carSetting = ELNONEX.Utils.Services.Get<CarResSettings>().GetSetting(carID);
        }
    }

    private CarResSettings.Setting _carSetting = null;
    public CarResSettings.Setting CarSetting { get { return _carSetting; } }

    private CarName3D m_playerNameObj = null;
    public CarName3D PlayerNameObj
    {
        get { return m_playerNameObj; }
        set { m_playerNameObj = value; }
    }

    private CarNameTag m_playerNameTag = null;
    private bool m_carNameLoading = false;
    /// <summary>
    /// Holds at most one pending request from the public CreateCarName; a second request made
    /// before the label loads replaces the first.
    /// </summary>
    private Action m_onCarNameLoaded = null;

    public ELNONEX.ControllerType CtrlType = ELNONEX.ControllerType.None;

    public ELNONEX.VehicleCtrl CtrlObj = null;
    private TeamType m_teamType = TeamType.team_a;

    public bool isMyCar
    {
        get {
            // Single and SinglePlayer (the player among AI cars) are the player's own car too.
            return CtrlType == ELNONEX.ControllerType.Local || CtrlType == ELNONEX.ControllerType.Single || CtrlType == ELNONEX.ControllerType.SinglePlayer;
        }
    }

    /// <summary>
    /// Reads from the controller, so CtrlObj must be assigned before this is used.
    /// </summary>
    public float BoostValue
    {
        get
        {
            return CtrlObj.BoostValue;
        }
    }

    public TeamType TeamType
    {
        get { return m_teamType; }
        set { m_teamType = value; }
    }

    public Vector3 ExplosionObjPos = Vector3.zero;
    public bool m_isBackHit = false;
    public AchievementSettings.AchievementType m_speHitBeforeGoal = AchievementSettings.AchievementType.NONE;
    private GameEventListener m_eventListener = null;

    private bool m_isReplay = false;
    private bool m_stopUpdate = false;
    private bool m_isOnGoalBomb = false;
    private bool m_showFlash = false;
    private bool m_showTireTrail = false;

    BoostEffectInstaller m_boostEffectInstaller;
    WheelDustEffectInstaller m_wheelDustEffectInstaller;

    private CarShadow m_carShadow;
    private GameObject _explosionObj;
    private GameObject m_JumpFire;
    private GameObject m_SpeedFlash;
    private GameObject m_hitballEffect;
    private GameObject m_SpeedTireTrail_L;
    private GameObject m_SpeedTireTrail_R;
    private GameObject m_CarArrow;
    private Transform m_carArrowTarget;
    private bool m_isSyncTimeFrame;
    private ELNONEX.ERespawnType m_respawnType;
    private bool m_isPlaySound = false;

    /// <summary>
    /// Null until the explosion prefab loads, and it is only created when a car camera existed at
    /// Start.
    /// </summary>
    public GameObject ExplosionObj
    {
        get { return _explosionObj; }
    }

    public bool isReplay
    {
        get { return m_isReplay; }
        set { m_isReplay = value; }
    }

    public bool StopUpdate
    {
        set { m_stopUpdate = value; }
    }

    public GameObject MSpeedTireTrailL
    {
        get { return m_SpeedTireTrail_L; }
        set { m_SpeedTireTrail_L = value; }
    }

    public GameObject MSpeedTireTrailR
    {
        get { return m_SpeedTireTrail_R; }
        set { m_SpeedTireTrail_R = value; }
    }

    public ERespawnType RespawnType
    {
        get { return m_respawnType; }
        private set { m_respawnType = value; }
    }
    // Cards
    private List<PlayerInfo.SkillCardData> m_skillCards = new List<PlayerInfo.SkillCardData>();
    /// <summary>
    /// ApplySkillCards in SetData reads this list, so cards must be assigned before SetData for it
    /// to pass them to the physics.
    /// </summary>
    public List<PlayerInfo.SkillCardData> SkillCards
    {
        get { return m_skillCards; }
        set { m_skillCards = value; }
    }
    #endregion

    /// <summary>
    /// Velocity captured at the start of each Update; the collision sound, the crash test and the
    /// motion blur read it, so they all use the velocity from the frame's Update.
    /// </summary>
    private Vector3 lastFrameVelocity = Vector3.zero;

    // 撞击相关因子
    private float _force = 2.5f;
    private float _minUpRatio = 1.0f;
    private float _maxUpRatio = 0.5f;
    private float _maxSpeed = 10f;

    MeshRenderer vehicleBody = null;
    MeshRenderer[] vehicleTires = null;
    private BulletVehicle _bashInVehicle = null;
    private float _opponentCollisionTime = 0f;

    /// <summary>
    /// Opponent that last separated from this car, as set by SetCollisionCar. The getter forgets it
    /// once more than three seconds have passed since it was set: set at time 10, it is returned at
    /// 12.5 and null at 13.2. Setting null does not reset the time.
    /// </summary>
    public BulletVehicle BashInVehicle
    {
        set {
            _bashInVehicle = value;
            if(_bashInVehicle != null)
            {
                _opponentCollisionTime = Time.time;
            }
        }
        get {
            float collCountTime = Time.time - _opponentCollisionTime;
            if(collCountTime > 3.0f)
            {
                _bashInVehicle = null;
            }
            return _bashInVehicle; 
        }
    }

    /// <summary>
    /// Maps the unique ID of each touching car to the Time.time its current contact began;
    /// SetVehicleCollisions adds an entry on enter and removes it on exit.
    /// </summary>
    public Dictionary<Guid, float> VehicleCollisions = new Dictionary<Guid, float>();

    /// <summary>
    /// One instance is reused for every car-to-car event this car sends, so a listener that keeps
    /// it sees its fields overwritten by the next collision.
    /// </summary>
    private GameEventTypes.CollsionCarData eventCarCollisionData = new GameEventTypes.CollsionCarData();

    /// <summary>
    /// Blend weight between no blur and the full blur targets below, kept in 0..1; Update raises it
    /// while boosting or braking and lowers it by deltaTime otherwise.
    /// </summary>
    private float m_motionBlurLerpValue;
    private float m_motionBlurSampleDist;
    private float m_motionBlurStrength;

    /// <summary>
    /// Full blur targets: boosting uses the larger sample distance and strength, braking uses the
    /// smaller pair.
    /// </summary>
    private float MOTION_BLUR_BOOST_SAMPLEDIST = 0.12f;
    private float MOTION_BLUR_BOOST_STRENGTH = 2f;
    private float MOTION_BLUR_DRIFT_SAMPLEDIST = 0.08f;
    private float MOTION_BLUR_DRIFT_STRENGTH = 1f;

    // ================================================================================
    private void OnDisable()
    {
    }

    /// <summary>
    /// Order matters here. The asset loads start first; then the body renderer and the effect roots
    /// are looked up and the shader property IDs are computed, which SetVehicleTexture,
    /// SetVehicleColor and SetTeamColor need. The services are cached last, and Start and the later
    /// load callbacks read them.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        CreateCarName();
        CreateCarShadow();
        GetHitballEffect();
        CreateCarNameTag();

        Transform t = transform.Find(CarStructureName.BODY_RENDERER);
        if (t != null)
        {
            vehicleBody = t.GetComponentInChildren<MeshRenderer>();
        }

        m_carLightRoot = transform.Find(CarStructureName.LIGHT_ROOT);
        m_pipeFlameRoot = transform.Find(CarStructureName.PIPE_FLAME_ROOT);

        m_StatsData.beDestroyed = 1;

        m_mainTexPropertyID = Shader.PropertyToID(m_mainTexPropertyName);
        m_colorPropertyID = Shader.PropertyToID(m_colorPropertyName);
        m_teamColorPropertyID = Shader.PropertyToID(m_teamColorPropertyName);

        if (!m_stopUpdate)
        {
            // The callback places the car at its start pose when the rigid body enters the physics
            // world.
            m_rigidBody.SetAddInWorldCb(OnBulletAddInWorldCb);
        }

        CacheServices();
    }
    /// <summary>
    /// Caches the two data managers used throughout the class; anything that touches m_mgdmService
    /// or m_ndmService must run after Awake.
    /// </summary>
    private void CacheServices()
    {
        m_mgdmService = Services.Get<MainGameDataManager>();
        m_ndmService = Services.Get<NetworkDataManager>();
    }

    
    //----------------------------------------------------------------------------
    // 显示车辆后面的轮胎印
    //---------------------------------------------------------------------------
    private void CreateWheelTrack()
    {
        // Only the player's own cars draw wheel tracks.
        if (!isMyCar)
            return;

        // The load is asynchronous; OnLoadWheelTrackFinish builds the tracks when the prefab
        // arrives, and EnableWheelTrack does nothing before then.
        Services.Get<ResourceManager>().LoadBundleAssetAsync(string.Format(BUNDLE_PATH, "WheelTracks"), BUNDLE_NAME, OnLoadWheelTrackFinish);
    }

    private void OnLoadWheelTrackFinish(AssetbundleAssets res, string assetName, object userData)
    {
        GameObject prefab = res.asset as GameObject;
        if (prefab == null)
        {
            return;
        }
        GameObject wheelTrackObj = (GameObject)GameObject.Instantiate(prefab);

        m_wheelTrack = wheelTrackObj.GetComponent<WheelTracks>();
        if (m_wheelTrack == null)
        {
            RiDebug.LogError("can't get the WheelTracks component obj");
            return;
        }
        m_wheelTrack.Init(wheelTransform);
        m_wheelTrack.SetScale(new Vector3(0.0f, -0.06f, 0.0f));
    }

    private WheelTracks m_wheelTrack;
    /// <summary>
    /// Turns track drawing on or off; the call is ignored while the track object has not loaded,
    /// and for cars that never load one.
    /// </summary>
    public void EnableWheelTrack(bool enable)
    {
        if(m_wheelTrack != null)
        {
            m_wheelTrack.DrawTrack = enable;
        }
    }

    [NonSerialized]
    public List<LineRenderer> AssistDriveLineObjs;
    // ==========================响应事件&逻辑更新===============================
    private void Start()
    {   
        m_rigidBody.restitution = NormalResititution;
        m_isPlaySound = false;

        // Each handler is registered once per car; DestroyObj destroys this listener so the
        // handlers stop running.
        m_eventListener = new GameEventListener();
        m_eventListener.ListenForEvent(EGameEvents.MainGame_GameReset, OnResetGame);
        m_eventListener.ListenForEvent(EGameEvents.Replay_Start, OnReplayStart);
        m_eventListener.ListenForEvent(EGameEvents.Replay_LoopStart, OnReplayStart);
        m_eventListener.ListenForEvent(EGameEvents.MainGame_Goal, OnGoal);
        m_eventListener.ListenForEvent(EGameEvents.Bullet_IsTimeFrameState, OnPhysicSyncSimulate);
        m_eventListener.ListenForEvent(EGameEvents.MainGame_DebugPhysicsValueChanged, HandleMatchVariablesChanged);
        m_eventListener.ListenForEvent(EGameEvents.MainGame_CameraTypeChanged, OnCameraTypeChanged);
        m_eventListener.ListenForEvent(EGameEvents.MainGame_GameStepChanged, OnGameStepChanged);
        m_eventListener.ListenForEvent(EGameEvents.FTUE_SET_ARROW_TARGET, OnSetArrowTarget);
        m_boostEffectInstaller = GetComponent<BoostEffectInstaller>();
        m_wheelDustEffectInstaller = GetComponent<WheelDustEffectInstaller>();

        // When the explosion loads, its billboard is given the car camera's camera, so the
        // explosion is only created when that camera exists.
        if (m_mgdmService.CarCamera != null)
        {
            CreateCarExplosion();
        }
        CreateAssistDriveLine();

        // The arrow, speed flash, tire trails, jump fire and wheel tracks exist only on the
        // player's own car; other cars keep those fields null, so their toggles do nothing.
        if (isMyCar)
        {
            CreateCarArrow();
            CreateHighSpeedEffect();
            CreateWheelTrack();
        }
    }
    private void OnBulletAddInWorldCb()
    {
        // 避免其他地方直接调用 SetPosition
        if (m_vehicleData != null && m_vehicleData.startPos != Vector3.zero)
        {
            // A zero start position counts as unset and the car keeps its current pose. Otherwise
            // the start pose is applied and pushed into the simulation with UpdatePhysics.
            SetPosition(m_vehicleData.startPos);
            SetRotation(m_vehicleData.startRotate);
            m_vehicleData.UpdatePhysics();
        }
    }

    private void CreateCarExplosion()
    {
        Services.Get<ResourceManager>().LoadBundleAssetAsync(string.Format(BUNDLE_PATH, "MobileExplosion11"), BUNDLE_NAME, OnLoadExplosionFinish);    
    }

    private void OnLoadExplosionFinish(AssetbundleAssets res, string assetName, object userData)
    {
        // The explosion stays hidden after loading; when its Billboard child has an
        // ExplosionsBillboard and the car camera has a camera, that camera is handed to it.
        GameObject prefab = res.asset as GameObject;
        if (prefab == null)
        {
            return;
        }
        var explosionObj = (GameObject)GameObject.Instantiate(prefab);
        _explosionObj = explosionObj;
        _explosionObj.SetActive(false);
        ExplosionsBillboard explosion = GameObjectUtils.FindChildByPath(_explosionObj, "Billboard").GetComponent<ExplosionsBillboard>();
        if (explosion != null)
        {
            if (m_mgdmService.CarCamera.GetCamera() == null)
            {
                return;
            }
            else
            {
                explosion.Setup(m_mgdmService.CarCamera.GetCamera());
            }
        }
    }


    private void CreateAssistDriveLine()
    {
        // Assist lines are made only in single-player matches; elsewhere AssistDriveLineObjs stays
        // null, so code that reads it must check for null.
        if(!m_ndmService.IsSinglePlayer())
        {
            return;
        }

        AssistDriveLineObjs = new List<LineRenderer>();
        // Two thin line renderers are created as inactive children of the car; nothing here sets
        // their points.
        for (int i = 0; i < 2; i++)
        {
            GameObject driveLine = new GameObject();
            driveLine.name = "assistDriveLine";
            driveLine.gameObject.transform.SetParent(gameObject.transform);
            driveLine.SetActive(false);
            LineRenderer lineRender = driveLine.AddComponent<LineRenderer>();
            lineRender.startWidth = 0.1f;
            lineRender.endWidth = 0.1f;
            AssistDriveLineObjs.Add(lineRender);
        }
    }

    //----------------------------------------------------------------------------------
    //显示Player 名字
    //--------------------------------------------------------------------------
    private void CreateCarName()
    {
        // The loading flag stops a second load from starting while the first is in flight, so
        // Awake and the public overload never create two labels.
        if (m_playerNameObj != null || m_carNameLoading)
        {
            return;
        }
        m_carNameLoading = true;
        Services.Get<ResourceManager>().LoadBundleAssetAsync(string.Format(BUNDLE_PATH, "CarName3d"), BUNDLE_NAME, OnLoadCarName3DFinish);
    }

    private void OnLoadCarName3DFinish(AssetbundleAssets res, string assetName, object userData)
    {
        // The flag is cleared before the null check, so a failed load lets a later call try again.
        m_carNameLoading = false;
        GameObject prefab = res.asset as GameObject;
        if (prefab == null)
        {
            return;
        }
        GameObject playerNameObj = (GameObject)GameObject.Instantiate(prefab);
        m_playerNameObj = playerNameObj.GetComponent<CarName3D>();
        m_playerNameObj.gameObject.SetActive(false);
        if (m_onCarNameLoaded != null)
        {
            // The callback is taken out and cleared before it runs, so a request that it registers
            // itself is not wiped afterwards.
            Action onLoaded = m_onCarNameLoaded;
            m_onCarNameLoaded = null;
            onLoaded();
        }
    }

    /// <summary>
    /// Works whether or not the label has loaded. The immediate calls take effect only if it
    /// already exists, though SetPlayerName still records the name in the stats. Otherwise the same
    /// settings are stored and applied by OnLoadCarName3DFinish.
    /// </summary>
    public void CreateCarName(TeamType type, string playerName, float scale, float playerNameOffset, Transform lookAtTarget = null, BulletVehicle followTarget = null)
    {
        CreateCarName();
        SetPlayerName(type, playerName, scale, playerNameOffset, lookAtTarget, followTarget);
        ShowCarName(true);
        if (m_playerNameObj == null)
        {
            m_onCarNameLoaded = () =>
            {
                SetPlayerName(type, playerName, scale, playerNameOffset, lookAtTarget, followTarget);
                ShowCarName(true);
            };
        }
    }

    //----------------------------------------------------------------------------------
    //显示Player labelTag
    //--------------------------------------------------------------------------
    private void CreateCarNameTag()
    {
        // The load is skipped only when a tag already exists; the tag arrives hidden, and
        // SetCarNameTag and the other tag setters below do nothing until it has loaded.
        if (m_playerNameTag != null)
        {
            return;
        }
        Services.Get<ResourceManager>().LoadBundleAssetAsync(string.Format(BUNDLE_PATH, "CarNameTag"), BUNDLE_NAME, OnLoadCarNameTagFinish);
    }

    private void OnLoadCarNameTagFinish(AssetbundleAssets res, string assetName, object userData)
    {
        GameObject prefab = res.asset as GameObject;
        if (prefab == null)
        {
            return;
        }
        GameObject playerNameTagObj = (GameObject)GameObject.Instantiate(prefab);
        m_playerNameTag = playerNameTagObj.GetComponent<CarNameTag>();
        ShowCarNameTag(false);
    }

    /// <summary>
    /// Real players are identified by user ID here, and AI cars by a name in SetAiCarNameTag; both
    /// need the tag to have loaded.
    /// </summary>
    public void SetCarNameTag(long userId, TeamType team)
    {
        if (null == m_playerNameTag)
        {
            return;
        }
        m_playerNameTag.SetUerInfo(userId, team);
    }

    public void SetAiCarNameTag(string playerName, TeamType team)
    {
        if (null == m_playerNameTag)
        {
            return;
        }

        m_playerNameTag.SetAiInfo(playerName, team);


    }
    public void SetCarNameTagSetting(float scale, float playerNameOffset, Transform lookAtTarget = null, BulletVehicle followTarget = null)
    {
        if (null == m_playerNameTag)
        {
            return;
        }

        m_playerNameTag.SetCarNameSetting(scale, playerNameOffset, lookAtTarget, followTarget);
    }

    public void SetCarNameLookAtTarget(Transform lookAtTarget)
    {
        if (null == m_playerNameTag)
        {
            return;
        }
        m_playerNameTag.SetLookAtTarget(lookAtTarget);
    }

    //-------------------------------------------------------------------------
    private void CreateCarShadow()
    {
        Services.Get<ResourceManager>().LoadBundleAssetAsync(string.Format(BUNDLE_PATH, "CarShadow"), BUNDLE_NAME, OnLoadCarShadowFinish);
    }

    private void OnLoadCarShadowFinish(AssetbundleAssets res, string assetName, object userData)
    {
        GameObject prefab = res.asset as GameObject;
        // A car destroyed while its shadow loaded (the platform's show-effect copy) takes none.
        if (prefab == null || this == null)
        {
            return;
        }
        // The shadow is a separate object that follows the car through SetTarget; DestroyShadow
        // removes it.
        GameObject carShadowObj = (GameObject)GameObject.Instantiate(prefab);
        m_carShadow = carShadowObj.GetComponent<CarShadow>();
        m_carShadow.SetTarget(transform);
    }
    //-------------------------------------------------------------------------
    private void CreateCarArrow()
    {
        Services.Get<ResourceManager>().LoadBundleAssetAsync(string.Format(BUNDLE_PATH, "Arrows_new"), BUNDLE_NAME, OnLoadCarArrowFinish);
    }

    private void OnLoadCarArrowFinish(AssetbundleAssets res, string assetName, object userData)
    {
        GameObject prefab = res.asset as GameObject;
        if (prefab == null)
        {
            return;
        }
        GameObject indicatorObj = (GameObject)GameObject.Instantiate(prefab);
        // The arrow is parented at the car's origin with unit scale, aimed at the ball, and shown
        // only while the camera follows the car.
        m_CarArrow = indicatorObj;
        m_CarArrow.transform.SetParent(gameObject.transform);
        m_CarArrow.transform.localPosition = Vector3.zero;
        m_CarArrow.transform.localScale = Vector3.one;

        ApplyShader.ReassignShader(m_CarArrow);

        SetupArrowTarget();

        SwitchCarArrow(m_mgdmService.CameraMode == CarCamera.CameraMode.FollowCar);
    }

    /// <summary>
    /// Points the arrow at the ball's root. When the ball is not there yet, this logs and leaves
    /// the target null, and LateUpdate retries every frame.
    /// </summary>
    private void SetupArrowTarget()
    {
        //input local player bullet car, the follow car is ball
        //target car is bullet car
        Ball ball = m_mgdmService.Ball;
        if (ball == null)
        {
            RiDebug.LogError("The ball could not be found!");
            return;
        }

        if (ball.gameObject == null)
        {
            RiDebug.LogError("The ball's gameobject could not be found!");
            return;
        }

        SetCarArrowTarget(ball.RootTrans);  
    }

    private void CreateHighSpeedEffect()
    {
        // Quality decides which effects load. High loads jump fire, speed flash and tire trails;
        // any quality other than High and Low loads only the flash and trails; Low loads none of
        // them.
        QualityService.QualityType quality = Services.Get<QualityService>().GameQualityType;
        if (quality == QualityService.QualityType.High)
        {
            Services.Get<ResourceManager>().LoadBundleAssetAsync(string.Format(BUNDLE_PATH, "JumpFire"), BUNDLE_NAME, OnLoadJumpFireFinish);
        }
        
        if (quality == QualityService.QualityType.Low)
        {
            return;
        }
        Services.Get<ResourceManager>().LoadBundleAssetAsync(string.Format(BUNDLE_PATH, "SpeedFlash"), BUNDLE_NAME, OnLoadSpeedFlashFinish);
        Services.Get<ResourceManager>().LoadBundleAssetAsync(string.Format(BUNDLE_PATH, "SpeedTireTrail"), BUNDLE_NAME, OnLoadSpeedTireTrailFinish);
    }

    private void OnLoadJumpFireFinish(AssetbundleAssets res, string assetName, object userData)
    {
        GameObject prefab = res.asset as GameObject;
        if (prefab == null)
        {
            return;
        }
        // Jump fire waits hidden at the car's origin until ShowJumpParticle restarts it.
        GameObject jumpObj = (GameObject)GameObject.Instantiate(prefab);
        jumpObj.transform.SetParent(gameObject.transform);
        jumpObj.transform.localPosition = Vector3.zero;
        m_JumpFire = jumpObj;
        m_JumpFire.SetActive(false);
    }

    private void OnLoadSpeedFlashFinish(AssetbundleAssets res, string assetName, object userData)
    {
        GameObject prefab = res.asset as GameObject;
        if (prefab == null)
        {
            return;
        }
        GameObject flashObj = (GameObject)GameObject.Instantiate(prefab);
        flashObj.transform.SetParent(gameObject.transform);
        // Placed slightly up and back from the car's origin in local space.
        flashObj.transform.localPosition = new Vector3(0, 0.2f, -0.15f);
        m_SpeedFlash = flashObj;
        m_SpeedFlash.SetActive(false);
    }

    private void OnLoadSpeedTireTrailFinish(AssetbundleAssets res, string assetName, object userData)
    {
        GameObject prefab = res.asset as GameObject;
        if (prefab == null)
        {
            return;
        }
        // The one prefab is instantiated twice, once for each rear wheel. Each copy is placed in
        // its wheel's parent space at the wheel's local position lowered by 0.042, and takes the
        // wheel's world yaw while keeping its own pitch and roll.
        GameObject Trail_L = (GameObject)GameObject.Instantiate(prefab);
        Trail_L.transform.SetParent(rearLeftWheel.parent);
        Trail_L.transform.localPosition = new Vector3(rearLeftWheel.localPosition.x, rearLeftWheel.localPosition.y - 0.042f, rearLeftWheel.localPosition.z);
        var eulerA = Trail_L.transform.eulerAngles;
        eulerA.y = rearLeftWheel.eulerAngles.y;
        Trail_L.transform.eulerAngles = eulerA;
        m_SpeedTireTrail_L = Trail_L;
        m_SpeedTireTrail_L.SetActive(false);

        GameObject Trail_R = (GameObject)GameObject.Instantiate(prefab);
        Trail_R.transform.SetParent(rearRightWheel.parent);
        Trail_R.transform.localPosition = new Vector3(rearRightWheel.localPosition.x, rearRightWheel.localPosition.y - 0.042f, rearRightWheel.localPosition.z);
        eulerA = Trail_R.transform.eulerAngles;
        eulerA.y = rearRightWheel.eulerAngles.y;
        Trail_R.transform.eulerAngles = eulerA;
        m_SpeedTireTrail_R = Trail_R;
        m_SpeedTireTrail_R.SetActive(false);
    }

    /// <summary>
    /// The hit-ball effect is made only at High quality; without it ShowHitBallEffect does nothing.
    /// </summary>
    private void GetHitballEffect()
    {
        QualityService.QualityType quality = Services.Get<QualityService>().GameQualityType;
        if (quality != QualityService.QualityType.High)
        {
            return;
        }
        Services.Get<ResourceManager>().LoadBundleAssetAsync(string.Format(BUNDLE_PATH, "HitBallfx"), BUNDLE_NAME, OnLoadHitBallfxFinish);
    }

    private void OnLoadHitBallfxFinish(AssetbundleAssets res, string assetName, object userData)
    {
        GameObject prefab = res.asset as GameObject;
        if (prefab == null)
        {
            return;
        }
        GameObject fxObj = (GameObject)GameObject.Instantiate(prefab);
        m_hitballEffect = fxObj;
        m_hitballEffect.SetActive(false);
        // Parented to the car with its world position kept, so it moves with the car after
        // ShowHitBallEffect places it.
        m_hitballEffect.transform.SetParent(transform, true);
    }

    /// <summary>
    /// Pushes the car away from a goal explosion through the simulation. The distance is measured
    /// from the original explosion point, before the point and the car are adjusted below.
    /// </summary>
    public void ExplosionEffect(Vector3 explosionPosition)
    {
        if (this == null || gameObject == null) {
            RiDebug.LogError("THIS instance is null.");
            return;
        }

        if (m_vehicleData == null || m_vehicleData.vehicleSimulate == null)
        {
            RiDebug.LogError("m_vehicleData is null.");
            return;
        }
        float distance = Vector3.Distance(GetTransform().position, explosionPosition);

        // Lowers the point to y = -BallScale * 5 whatever its height, so the push has an upward
        // part: y = 3 with BallScale 1 gives 3 - (3 + 5) = -5.
        explosionPosition -= Vector3.up * (explosionPosition.y + Services.Get<MatchVariablesDataObject>().BallScale * 5);
        // A car beyond z = ±20 is pulled back toward the field and lifted by 0.1: z = 24 moves by
        // (20 - 24) * 1.5 = -6, to z = 18.
        if (transform.position.z > 20)
        {
            transform.position += new Vector3(0, 0.1f, (20 - transform.position.z) * 1.5f);
        }
        else if (transform.position.z < -20)
        {
            transform.position += new Vector3(0, 0.1f, (-20 - transform.position.z) * 1.5f);
        }
        // An explosion beyond z = ±19 is moved further out along z by ExplosionZOffset, which
        // changes the push direction for nearby cars.
        if (explosionPosition.z > 19)
        {
            explosionPosition.z += Services.Get<MatchVariablesDataObject>().ExplosionZOffset;
        }
        else if (explosionPosition.z < -19)
        {
            explosionPosition.z -= Services.Get<MatchVariablesDataObject>().ExplosionZOffset;
        }
        // Passes the distance, the direction from the adjusted point to the car, and the point
        // itself, each converted to a Bullet vector.
        m_vehicleData.vehicleSimulate.ExlosionEffect(distance, (GetTransform().position - explosionPosition).ToBullet(), explosionPosition.ToBullet());

    }

    public void ShowCarName(bool show)
    {
        if (m_playerNameObj != null)
        {
            m_playerNameObj.ShowCarName(show);
        }
    }

    public void ShowCarNameTag(bool show)
    {
        if (m_playerNameTag != null)
        {
            m_playerNameTag.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Both shadow setters require the shadow to have loaded, and they do not check for null.
    /// </summary>
    public void SetEndCarShadow()
    {
        m_carShadow.SetEndShadow();
    }
    public void SetPlayCarShadow()
    {
        m_carShadow.SetPlayShadow();
    }
    /// <summary>
    /// An empty name changes nothing; any other name is stored in the stats even when the 3D label
    /// has not loaded.
    /// </summary>
    public void SetPlayerName(TeamType team, string playerName, float scale, float playerNameOffset, Transform lookAtTarget = null, BulletVehicle followTarget = null)
    {
        if (playerName == string.Empty)
            return;

        if (m_playerNameObj != null)
        {
            m_playerNameObj.SetupCarName(team, playerName, scale, playerNameOffset, lookAtTarget, followTarget);
        }

        m_StatsData.name = playerName;
    }
    public void ShowPlayerName(bool show)
    {
        if (m_playerNameObj != null)
        {
            m_playerNameObj.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Returns the seconds since the newest contact began among cars still touching this one, or -1
    /// when none touch. Contacts begun at times 5 and 8, with now 10, give min(5, 2) = 2. Ended
    /// contacts were removed on exit and do not count.
    /// </summary>
    public float SecsSinceLastVehicleCollision()
    {
        if (VehicleCollisions == null || VehicleCollisions.Count == 0)
            return -1.0f;

        float lastCollision = Single.MaxValue;
        float now = Time.time;

        foreach (var element in VehicleCollisions)
        {
            lastCollision = Mathf.Min(now - element.Value, lastCollision);
        }

        return lastCollision;
    }

    /// <summary>
    /// Order matters. The wheels are wired first so their local positions reach the simulation. The
    /// physics then come from the car's resource setting, then from the server values for this
    /// CarID when present, and the skill cards are applied last. A missing server entry is logged,
    /// and the other two layers still apply.
    /// </summary>
    public void SetData(ELNONEX.VehicleSimulationData data)
    {
        m_vehicleData = data;

        setUpWheels();

        m_vehicleData.PhysicAttr.ApplySettingPhysic(_carSetting);

        m_vehicleData.vehicleSimulate.SetWhellPos(frontRightWheel.localPosition.ToBullet(),
            frontLeftWheel.localPosition.ToBullet(),
            rearRightWheel.localPosition.ToBullet(),
            rearLeftWheel.localPosition.ToBullet());

        var vehiclePhysics = m_ndmService.GetVehiclePhysics(new List<int> { carID });
        if (vehiclePhysics.ContainsKey(carID))
        {
            var ServerData = vehiclePhysics[carID];
            m_vehicleData.PhysicAttr.ApplyServerPhysic(ServerData);
        }
        else
        {
            RiDebug.LogErrorFormat("can't not find server physics setting, id = {0}", carID);
        }

        m_vehicleData.PhysicAttr.ApplySkillCards(m_skillCards);
    }

    /// <summary>
    /// Moves the transform with iTween over p_time seconds, easing out, without going through the
    /// physics.
    /// </summary>
    public void NonePhysicalMoveTo(Vector3 p_des, float p_time)
    {
        Hashtable args = new Hashtable();
        args.Add("position", p_des);
        args.Add("time", p_time);
        args.Add("easetype", iTween.EaseType.easeOutQuad);
        iTween.MoveTo(gameObject, args);
    }

    /// <summary>
    /// True while Bullet is in its time-frame sync state; ShakeCamera sends no shakes then.
    /// </summary>
    private EventResult OnPhysicSyncSimulate(object args)
    {
        m_isSyncTimeFrame = (bool)args;
        return null;
    }

    /// <summary>
    /// Debug physics values apply only in single-player matches, where they are applied to this car
    /// as its server physics.
    /// </summary>
    private EventResult HandleMatchVariablesChanged(object args)
    {
        if (m_vehicleData == null || m_vehicleData.vehicleSimulate == null)
            return null;

        if (m_ndmService.IsSinglePlayer())
        {
            var physicsData = (ModelBasePhysics)args;
            m_vehicleData.PhysicAttr.ApplyServerPhysic(physicsData);
        }
        return null;
    }

    /// <summary>
    /// A payload that is not a GameStep is logged and treated as None, which changes nothing.
    /// Preparing reactivates the car; CountDownToStart turns on collision sounds, and nothing here
    /// turns them off again.
    /// </summary>
    private ELNONEX.Event.EventResult OnGameStepChanged(object eventData)
    {
        if (eventData == null)
        {
            RiDebug.LogError("[Null exception] GameStep data is null.");
            return null;
        }

        GameStep gameStep = GameStep.None;
        try
        {
            gameStep = (GameStep)(eventData);
        }
        catch (Exception e)
        {
            gameStep = GameStep.None;
            RiDebug.LogError(e.ToString());
        }

        switch (gameStep)
        {
            case GameStep.Preparing:
                if (gameObject != null)
                {
                    gameObject.SetActive(true);
                }
                break;
            case GameStep.CountDownToStart:
                m_isPlaySound = true;
                break;
        }

        return null;
    }

    private EventResult OnCameraTypeChanged(object args)
    {
        SwitchCarArrow(m_mgdmService.CameraMode == CarCamera.CameraMode.FollowCar);

        return null;
    }

    /// <summary>
    /// The goal bomb flag keeps LateUpdate from turning on speed effects until OnResetGame clears
    /// it.
    /// </summary>
    private EventResult OnGoal(object args)
    {
        if (this == null)
            return null;

        var data = args as EventGoalData;

        ExplosionEffect(data.ExplosionPosition);
        m_isOnGoalBomb = true;

        return null;
    }

    /// <summary>
    /// Both replay start and replay loop start arrive here; the flag makes Update also refresh the
    /// wheel transforms in the simulation, and it stays set until reset.
    /// </summary>
    private EventResult OnReplayStart(object args)
    {
        m_isReplay = true;

        SwitchCarArrow(false);

        return null;
    }

    /// <summary>
    /// Passing true to SwitchTireTrailEffect turns the trails off, because the switch stores the
    /// inverse of its argument.
    /// </summary>
    private EventResult OnResetGame(object args)
    {
        m_isReplay = false;
        m_isOnGoalBomb = false;

        SwitchTireTrailEffect(true);

        SwitchCarArrow(m_mgdmService.CameraMode == CarCamera.CameraMode.FollowCar);

        return null;
    }

    private EventResult OnSetArrowTarget(object eventData)
    {
        SetCarArrowTarget((Transform)eventData);

        return null;
    }

    private void OnDestroy()
    {
        DestroyObj();
    }

    public void DestroyObj()
    {
        // DestroyObj also runs from OnDestroy. Each step checks for null, so a second call does no
        // harm. The car updates no more until Unity removes it at the frame's end.
        m_stopUpdate = true;
        Destroy();
        DestroyShadow();
        DestroyCarName();

        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
            m_eventListener = null;
        }

        if (_explosionObj != null)
        {
            Destroy(_explosionObj);
            _explosionObj = null;
        }
        if (CtrlObj != null)
        {
            CtrlObj.Destroy();
            CtrlObj = null;
        }
        if(m_vehicleData != null && m_vehicleData.rigidBody != null)
        {
            m_vehicleData.rigidBody.RemoveOnCollisionCallbackEventHandler();
        }
        if (m_wheelTrack != null)
        {
            Destroy(m_wheelTrack.gameObject);
            m_wheelTrack = null;
        }
    }

    /// <summary>
    /// Each destroy helper clears its field after destroying the object, so later calls and the
    /// effect toggles see null and do nothing.
    /// </summary>
    public void DestroyShadow()
    {
        if (m_carShadow != null)
        {
            Destroy(m_carShadow.gameObject);
            m_carShadow = null;
        }
    }

    public void DestroyArrow()
    {
        if (m_CarArrow != null)
        {
            Destroy(m_CarArrow);
            m_CarArrow = null;
        }
    }

    public void DestroyCarName()
    {
        if (null != m_playerNameObj)
        {
            Destroy(m_playerNameObj.gameObject);
            m_playerNameObj = null;
        }
        if (null == m_playerNameTag)
        {
            return;
        }

        Destroy(m_playerNameTag.gameObject);
        m_playerNameTag = null;
    }

    public void SetTireImage(bool active)
    {
        if (m_playerNameTag != null)
        {
            m_playerNameTag.SetTireImage(active);
        }
    }

    private void Update()
    {
        if (m_stopUpdate) return;

        // The velocity is saved before any early return, so collision code has a fresh value even
        // during replays and before SetData.
        lastFrameVelocity = GetVelocity();

        // During a replay nothing past this point runs: no wheel copy, no blur and no boost
        // effects.
        if (m_mgdmService.IsReplay)
            return;

        if (m_vehicleData == null || m_vehicleData.vehicleSimulate == null)
        {
            return;
        }

        m_vehicleData.vehicleSimulate.RotateWheel();

        // Copies each simulated wheel's world position and rotation onto the matching transform;
        // in replay mode each wheel transform is refreshed in the simulation first.
        for (int i = 0; i < 4; i++)
        {
            if (m_isReplay)
            {
                m_vehicleData.vehicleSimulate.UpdateWheelTransform(i);
            }
            var inf = m_vehicleData.vehicleSimulate.GetWheelInfo(i);
            var trn = inf.WorldTransform;
            var p = trn.Origin.ToUnity();
            var q = trn.Orientation.ToUnity();
            wheelTransform[i].position = p;
            wheelTransform[i].rotation = q;
        }

        // Motion blur runs only for the own car on a network client.
        if (isMyCar && m_ndmService.roleType == NetworkDataManager.RoleType.Client)
        {
            if (m_vehicleData.vehicleParams.isBoost || m_vehicleData.vehicleParams.isBrake)
            {
                // Braking wins when both flags are set. Braking raises the weight by deltaTime per
                // frame, so it reaches full in one second.
                if (m_vehicleData.vehicleParams.isBrake)
                {
                    m_motionBlurSampleDist = MOTION_BLUR_DRIFT_SAMPLEDIST;
                    m_motionBlurStrength = MOTION_BLUR_DRIFT_STRENGTH;
                    m_motionBlurLerpValue += Time.deltaTime;

                }
                else
                {
                    m_motionBlurSampleDist = MOTION_BLUR_BOOST_SAMPLEDIST;
                    m_motionBlurStrength = MOTION_BLUR_BOOST_STRENGTH;

                    // Boosting sets the weight from speed as (speed - 6) / 6, clamped below: speed
                    // 9 gives 0.5, and 12 or more gives 1.
                    m_motionBlurLerpValue = (lastFrameVelocity.magnitude - 6) / 6f;
                }
                m_motionBlurLerpValue = Mathf.Clamp01(m_motionBlurLerpValue);
                if (m_motionBlurLerpValue > 0f)
                {
                    m_boostEffectInstaller.EnableMotionBlur(true);
                }
            }
            else
            {
                // With neither flag set, the weight falls by deltaTime each frame and blur is
                // disabled once it reaches 0; from 1, that takes one second.
                m_motionBlurLerpValue -= Time.deltaTime;
                m_motionBlurLerpValue = Mathf.Clamp01(m_motionBlurLerpValue);
                if (m_motionBlurLerpValue <= 0f)
                {
                    m_boostEffectInstaller.EnableMotionBlur(false);
                }
            }

            if (m_motionBlurLerpValue > 0f)
            {
                // Sample distance and strength scale linearly with the weight; braking at weight
                // 0.5 gives 0.04 and 0.5.
                m_boostEffectInstaller.SetMotionBlurSampleDist(Mathf.Lerp(0.0f, m_motionBlurSampleDist, m_motionBlurLerpValue));
                m_boostEffectInstaller.SetMotionBlurStrength(Mathf.Lerp(0.0f, m_motionBlurStrength, m_motionBlurLerpValue));
            }

        }

        // Boost effects follow isBoost every frame, and the own car also gets a fast camera shake
        // while boosting.
        if (m_vehicleData.vehicleParams.isBoost)
        {
            if (null != m_boostEffectInstaller)
            {
                m_boostEffectInstaller.EnableInstalledBoostParticles(true);
                m_boostEffectInstaller.EnableTrail(true);
                m_boostEffectInstaller.EnablePipeflames(true);
            }

            if (isMyCar)
            {
                m_mgdmService.CarCamera.FastShake();
            }

            // Marks a boost while the car is neither fully grounded nor on a wall; the block below
            // clears the mark once it is grounded or on a wall.
            if (!GetIsFullGround() && !GetIsWall() && !ELNONEX.Utils.Services.Get<AccoladeManager>().IsBoostInAir)
            {
                ELNONEX.Utils.Services.Get<AccoladeManager>().IsBoostInAir = true;
            }

        }
        else
        {
            if (null != m_boostEffectInstaller)
            {
                m_boostEffectInstaller.EnableInstalledBoostParticles(false);
                m_boostEffectInstaller.EnableTrail(false);
                m_boostEffectInstaller.EnablePipeflames(false);
            }
            
        }

        if (GetIsFullGround() || GetIsWall())
        {
            if (ELNONEX.Utils.Services.Get<AccoladeManager>().IsBoostInAir)
            {
                ELNONEX.Utils.Services.Get<AccoladeManager>().IsBoostInAir = false;
            }
        }

        if (GetIsFullGround())
        {
            if (m_wheelDustEffectInstaller != null)
            {
                // Dust scales with speed relative to NormalSpeed, clamped to 0..1: speed 5 with
                // NormalSpeed 10 gives 0.5. In the air the dust is set to 0.
                float pitch = Mathf.Clamp(Mathf.Abs(m_vehicleData.vehicleSimulate.GetCurrentSpeed()) / m_vehicleData.PhysicAttr.NormalSpeed, 0, 1);
                m_wheelDustEffectInstaller.SetDustEffect(pitch);
            }
        }
        else
        {
            if (m_wheelDustEffectInstaller != null)
            {
                m_wheelDustEffectInstaller.SetDustEffect(0);
            }
        }

    }

    private void LateUpdate()
    {
        // Only the own car runs this, after Update, so its trails, flash and arrow follow this
        // frame's state.
        if (isMyCar)
        {
            if (m_vehicleData == null)
            {
                RiDebug.LogError("invalid vehicle data!");
                return;
            }

            if (m_vehicleData.vehicleSimulate == null)
            {
                RiDebug.LogError("invalid vehicle simulate data!");
                return;
            }

            // The switches below are toggles: each is passed the current flag and flips it. Above
            // speed 6, unless a goal explosion happened, trails turn on when the car is fully
            // grounded, and the flash turns on at 10 and off below 10. At 6 or below the trails
            // turn off; after a goal explosion, speeds above 6 leave them as they are.
            if (Mathf.Abs(m_vehicleData.vehicleSimulate.GetCurrentSpeed()) > 6f && !m_isOnGoalBomb)
            {
                if (!m_showTireTrail && GetIsFullGround())
                {
                    SwitchTireTrailEffect(m_showTireTrail);
                }

                if (!m_showFlash && Mathf.Abs(m_vehicleData.vehicleSimulate.GetCurrentSpeed()) >= 10f)
                {
                    SwitchSonicFlash(m_showFlash);
                }
                else if (m_showFlash && Mathf.Abs(m_vehicleData.vehicleSimulate.GetCurrentSpeed()) < 10f)
                {
                    SwitchSonicFlash(m_showFlash);
                }
            }
            else if (Mathf.Abs(m_vehicleData.vehicleSimulate.GetCurrentSpeed()) <= 6f)
            {
                if (m_showTireTrail)
                {
                    SwitchTireTrailEffect(m_showTireTrail);
                }
            }
            //不在地面或者墙壁特效消失
            if (m_showTireTrail && !GetIsFullGround())
            {
                // The trails also turn off whenever the car loses full ground contact.
                SwitchTireTrailEffect(m_showTireTrail);
            }

            // While the target is missing, the ball lookup is retried each frame; once found, the
            // arrow faces it.
            if (null != m_CarArrow)
            {
                if (null == m_carArrowTarget)
                {
                    SetupArrowTarget();
                }

                if (null != m_carArrowTarget)
                {
                    m_CarArrow.transform.LookAt(m_carArrowTarget);
                }
            }
        }
    }

    public void ShakeCamera(float _amount, float _time)
    {
        // Only the own car shakes the camera, and not during time-frame sync; the shake goes out
        // as an event with the same amount on all three axes.
        if (!isMyCar)
            return;

        if (m_isSyncTimeFrame)
            return;

        var data = new EventCameraShakeData();
        data.Amount = Vector3.one * _amount;
        data.Time = _time;
        Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.MainGame_CameraShake, data);
    }

    //------------------------------------------------------------
    private void setUpWheels()
    {
        // All four wheels must be assigned. Otherwise the error is logged, Debug.Break pauses the
        // editor, and the array stays as it was.
        if (null == frontLeftWheel || null == frontRightWheel || null == rearLeftWheel || null == rearRightWheel)
        {
            RiDebug.LogError("one of the wheel is null");
            Debug.Break();
            return;
        }
        // This order must match the SetWhellPos argument order in SetData.
        wheelTransform[0] = frontRightWheel;
        wheelTransform[1] = frontLeftWheel;
        wheelTransform[2] = rearRightWheel;
        wheelTransform[3] = rearLeftWheel;
    }

    /// <summary>
    /// Called from the Bullet collision handling. Ground and Wall both set the same ground flag,
    /// and a Ball contact passes its manifold data on for the hit effect.
    /// </summary>
    public void OnCollisoinEnter(BulletUnity.BCollisionObject collisionObj, BulletUnity.BCollisionCallbacksDefault.PersistentManifoldList p_data = null)
    {
        // 地面检测
        if (collisionObj.CompareTag("Ground") || collisionObj.CompareTag("Wall"))
        {
            SetCollisionGround(true);
        }

        // 球检测
        if (collisionObj.CompareTag("Ball"))
        {
            SetCollisionBall(true, p_data); 
        }

        // 车与车碰撞检测
        if (collisionObj.CompareTag("Car"))
        {
            SetCollisionCar(collisionObj,true);
        }
        //车与车碰撞后取消自发性的手动转弯
        if (CtrlType == ELNONEX.ControllerType.Local)
        {
            // Only the local player's controller is told about contacts with cars, ground or
            // walls.
            if (collisionObj.CompareTag("Car")  || collisionObj.CompareTag("Ground") || collisionObj.CompareTag("Wall"))
            {
                ELNONEX.VehicleCtrlLocalPlayer ctrlObj = (ELNONEX.VehicleCtrlLocalPlayer)CtrlObj;
                if (ctrlObj != null)
                {
                    ctrlObj.SetIsCollision(true);
                }
            }
        }
    }

    public void OnCollisoinStay(BulletUnity.BCollisionObject collisionObj)
    {
    }

    /// <summary>
    /// Exit mirrors enter, but it carries no contact data and the local controller is not told.
    /// </summary>
    public void OnCollisoinExit(BulletUnity.BCollisionObject collisionObj)
    {
        // 地面检测
        if (collisionObj.CompareTag("Ground") || collisionObj.CompareTag("Wall"))
        {
            SetCollisionGround(false);
        }

        // 球检测
        if (collisionObj.CompareTag("Ball"))
        {
            SetCollisionBall(false);
        }

        // 车与车碰撞检测
        if (collisionObj.CompareTag("Car"))
        {
            SetCollisionCar(collisionObj,false);
        }
    }

    /// <summary>
    /// The vehicle contact flag is a single bool, so it holds the latest enter or exit with any
    /// car. It is set even when the other object has no BulletVehicle; the steps below run only
    /// when it does.
    /// </summary>
    public void SetCollisionCar(BulletUnity.BCollisionObject collisonObj, bool pIsCollision)
    {
        if (m_vehicleData != null)
        {
            m_vehicleData.physicState.isCollisionVehicle = pIsCollision;
        }
        else
        {
            RiDebug.LogError("There's null data in m_vehicleData.");
        }

        if (collisonObj == null || collisonObj.gameObject == null)
            return;

        BulletVehicle collsionCar = collisonObj.gameObject.GetComponent<BulletVehicle>();
        if (collsionCar == null)
            return;

        SetVehicleCollisions(collsionCar, pIsCollision);

        //Vehicle里面会播放碰撞音效，比较方便
        if (SoundManager.Instance != null && m_isPlaySound && lastFrameVelocity.magnitude > 1 && m_mgdmService.MyBulletCar != null)
        {
            //碰撞音效
            if (collsionCar.isMyCar)
            {
                // Sounds play only after the countdown has begun and when this car moved faster
                // than 1 at the last Update; the vibration plays when the other car is the
                // player's own.
                Services.Get<VibrationService>().PlayVibration(VibrationService.VibrationType.CAR_HIT);
            }
            float hitDistance = Vector3.Distance(m_mgdmService.MyBulletCar.transform.position, collisonObj.transform.position);
            // Volume falls linearly with distance from the player's car and reaches 0 at 12 units:
            // 4 units gives (0.6 - 0.2) * base = 0.4 * base. Hits at or below 0.05 are not played.
            float volume = (0.6f - Mathf.Min(hitDistance / 20f, 0.6f)) * SoundManager.Instance.GetBaseVolume();
            if (volume > 0.05f)
                SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_CAR_COLLISION, false, false, 0.0f, volume, 1.0f);
        }

        
        // Crash checks run only on enter, and OnCheckCarCrash itself limits them to the server.
        if (pIsCollision)
        {
            OnCheckCarCrash(collsionCar);
        }

        //hit and run
        if (pIsCollision == false)
        {        
            // On separating from an opposing car, that car is remembered as BashInVehicle for up
            // to three seconds.
            if (collsionCar.TeamType != TeamType)
            {
                BashInVehicle = collsionCar;
            }
        }

        //Send the collison happened event here

        if (pIsCollision && eventCarCollisionData != null)
        {
            // The event is sent on enter only, reusing the shared data object.
            eventCarCollisionData.collisionSourceObj = this;
            eventCarCollisionData.collsionDestObj = collsionCar;
            Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.MainGame_Car2CarCollision, eventCarCollisionData, false);
        }
    }

    /// <summary>
    /// Keyed by the other car's unique ID, so repeated enters from one car keep a single entry
    /// holding the newest time.
    /// </summary>
    private void SetVehicleCollisions(BulletVehicle bulletVehicle, bool collision)
    {
        Guid collisionId = bulletVehicle.GetUniqueID();
        if (collision)
        {
            VehicleCollisions[collisionId] = Time.time;
        }
        else if (VehicleCollisions.ContainsKey(collisionId))
        {
            VehicleCollisions.Remove(collisionId);
        }
    }


    private void SetCollisionBall(bool pIsCollision, BulletUnity.BCollisionCallbacksDefault.PersistentManifoldList p_data = null)
    {
        // Needs m_vehicleData. On contact, this sends the hit-ball event, tints the ball trail
        // with this car's team, and shows the hit effect at the first contact point of the first
        // manifold.
        m_vehicleData.physicState.isCollisionBall = pIsCollision;
        if (pIsCollision)
        {
            //trigger hit ball event          
            Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.MainGame_OnHitBall, this, false);

            //On hit ball trigger trail
            if (null != m_mgdmService.Ball)
            {
                m_mgdmService.Ball.SetBallTrailsColor(TeamType);
            }

            if (p_data != null)
            {
                BulletSharp.Math.Vector3 hitPos = p_data.manifolds[0].GetContactPoint(0).PositionWorldOnA;
                ShowHitBallEffect(new Vector3(hitPos.X, hitPos.Y, hitPos.Z));
            }
        }
    }

    private void SetCollisionGround(bool pIsCollisionGround)
    {
        m_vehicleData.physicState.isCollisionGround = pIsCollisionGround;
    }

    /// <summary>
    /// A crash is reported only by the server, only between cars of different teams, and only when
    /// this car is boosting.
    /// </summary>
    private void OnCheckCarCrash(BulletVehicle vehicle)
    {
        if(m_ndmService.roleType != NetworkDataManager.RoleType.Server)
            return;

        if (TeamType == vehicle.TeamType)
            return;


        if (!m_vehicleData.vehicleParams.isBoost)
            return;

        //橶基础力在每个对象的m_multiplier进行了配置
        Vector3 vel = lastFrameVelocity * CarSetting.crashMultiplier;
        // Both velocities are scaled by their car's crashMultiplier and projected onto the line
        // from this car to the other. The projection uses the last Update's velocities and the car
        // centres rather than the simulation's forward speed.
        Vector3 velOpponent = vehicle.lastFrameVelocity * vehicle.CarSetting.crashMultiplier;
        Vector3 normal = vehicle.transform.position - transform.position;
        normal.Normalize();

        //forwardVSpeed是内部速度，不好使，会受到碰撞后的速度歪曲，需要用此时的速度plus他们中心点之间的方向求出来
        float vecVer = Vector3.Dot(normal, vel);
        float velVerOpponent = Vector3.Dot(normal, velOpponent);

        // Reports a crash when this car's closing speed exceeds the opponent's by more than
        // CarCrashForce and its scaled speed exceeds NormalSpeed. Projections of 20 and -5 differ
        // by 25, which must exceed CarCrashForce.
        if (vecVer - velVerOpponent > 
            Services.Get<MatchVariablesDataObject>().CarCrashForce 
            && vecVer > velVerOpponent && vel.magnitude > m_vehicleData.PhysicAttr.NormalSpeed)
        {
            GameEventTypes.ServerVehicleCrashData data;
            data = new GameEventTypes.ServerVehicleCrashData();
            // The event names this car as the one crashing and the other car as the one crashed
            // into.
            data.playerId = playerId;
            data.crashPlayerId = vehicle.playerId;
            Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.MainGame_VehicleCrash, data, false);
        }

    }


    private void OnCheckCarCollision(BulletVehicle bulletVehicle)
    {
        GetActiveForce(bulletVehicle);
        GetReactiveForce(bulletVehicle);
    }

    private void GetActiveForce(BulletVehicle bulletVehicle)
    {
        Vector3 s1;

        s1 = transform.position - bulletVehicle.transform.position;
        s1.Normalize();
        float m1 = 1 / bulletVehicle.m_vehicleData.vehicleSimulate.RigidBody.InvMass;
        float v1 = Vector3.Dot(s1, bulletVehicle.GetVelocity().normalized);

        v1 *= bulletVehicle.GetVelocity().magnitude;

        s1 = Vector3.up * GetAdjustUpRatio(v1) + s1;
        GetRigidBody().AddImpulse(m1 * s1 * GetAdjustForce(v1));
    }

    private void GetReactiveForce(BulletVehicle bulletVehicle)
    {
        Vector3 s1;

        s1 = bulletVehicle.transform.position - transform.position;
        s1.Normalize();
        float m1 = 1 / m_vehicleData.vehicleSimulate.RigidBody.InvMass;
        float v1 = Vector3.Dot(s1, GetVelocity().normalized);

        v1 *= GetVelocity().magnitude;

        s1 = Vector3.up * GetAdjustUpRatio(v1) - s1;
        GetRigidBody().AddImpulse(m1 * s1 * GetAdjustForce(v1));
    }

   
    private float GetAdjustForce(float dotForce)
    {
        return Mathf.Lerp(0.3f, _force, dotForce / _maxSpeed);
    }

    private float GetAdjustUpRatio(float dotForce)
    {
        return Mathf.Lerp(_minUpRatio, _maxUpRatio, dotForce / _maxSpeed);
    }

    public void ModifyCollisionForce(float force, float minUpRatio, float maxUpRatio, float maxSpeed)
    {
    }

    private Vector3 GetBounceForceDirection(BulletVehicle bulletVehicle)
    {
        Vector3 direction_normalized;

        direction_normalized = bulletVehicle.transform.position - transform.position;
        direction_normalized.Normalize();
        float m1 = 1 / m_vehicleData.vehicleSimulate.RigidBody.InvMass;
        float v1 = Vector3.Dot(direction_normalized, GetVelocity().normalized);

        v1 *= GetVelocity().magnitude;

        float force = Mathf.Lerp(0f, 2.0f, v1 / 10f);
        float upRatio = Mathf.Lerp(1f, 0.5f, v1 / 10f);

        return m1 * force * (Vector3.up * upRatio + direction_normalized);
    }

    private void SetCarArrowTarget(Transform target)
    {
        m_carArrowTarget = target;
    }

    public void SwitchCarArrow(bool isActive)
    {
        // The arrows of other cars are always hidden, whatever is asked.
        if (null != m_CarArrow)
        {
            if (isMyCar)
            {
                m_CarArrow.SetActive(isActive);
            }
            else
            {
                m_CarArrow.SetActive(false);
            }
        }
    }

    //是否显示加速特效
    private void SwitchSonicFlash(bool isShowFlash)
    {
        if (null == m_SpeedFlash)
        {
            return;
        }

        // A toggle: the flag becomes the inverse of the argument, so callers pass the current flag
        // to flip it. Showing also plays the high-speed vibration.
        m_showFlash = !isShowFlash;
        if (m_showFlash)
        {
            m_SpeedFlash.SetActive(true);
            Services.Get<VibrationService>().PlayVibration(VibrationService.VibrationType.HIGH_SPEED);
        }
        else
        {
            m_SpeedFlash.SetActive(false);
        }


    }

    //是否显示轮胎尾迹特效
    private void SwitchTireTrailEffect(bool isShowTireTrail)
    {
        if (null == m_SpeedTireTrail_L || null == m_SpeedTireTrail_R)
        {
            return;
        }

        // The same toggle: passing true hides both trails, and passing false shows them. Nothing
        // changes unless both trails exist.
        m_showTireTrail = !isShowTireTrail;

        m_SpeedTireTrail_L.SetActive(m_showTireTrail);
        m_SpeedTireTrail_R.SetActive(m_showTireTrail);


    }

    public void ShowJumpParticle(bool DoubleJump)
    {
        if (null == m_JumpFire)
        {
            return;
        }

        // Turning the object off and on restarts its effect; a double jump plays it at half scale.
        if (!DoubleJump)
        {
            m_JumpFire.SetActive(false);
            m_JumpFire.SetActive(true);
            m_JumpFire.transform.localScale = Vector3.one;
        }
        else
        {
            m_JumpFire.SetActive(false);
            m_JumpFire.SetActive(true);
            m_JumpFire.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        }
    }

    private void ShowHitBallEffect(Vector3 p_hitPos)
    {
        if (null != m_hitballEffect)
        {
            // Off then on restarts the effect at the new point, facing the car.
            m_hitballEffect.SetActive(false);
            m_hitballEffect.transform.position = p_hitPos;
            m_hitballEffect.transform.LookAt(transform);
            m_hitballEffect.SetActive(true);
        }
    }

    /// <summary>
    /// These getters read the simulation without checks, so they need SetData first.
    /// </summary>
    public float GetCurrentSpeed()
    {
        return m_vehicleData.vehicleSimulate.GetCurrentSpeed();
    }
    public float GetForwardSpeed()
    {
        return m_vehicleData.vehicleSimulate.GetForwardSpeed();
    }

    public bool GetIsAI()
    {
        return CtrlType == ELNONEX.ControllerType.Ai;
    }

    public bool IsTouchingGround()
    {
        return GetIsFullGround();
    }

    public bool GetIsFullGround()
    {
        return m_vehicleData.vehicleSimulate.IsFullGround();
    }

    public bool GetIsWall()
    {
        return m_vehicleData.vehicleSimulate.IsWall();
    }

    public TeamType GetTeamType()
    {
        return TeamType;
    }

    public bool GetIsBicyle()
    {
        return m_vehicleData.vehicleSimulate.IsBicyle();
    }

    public Transform GetRootTrans()
    {
        return gameObject.transform;
    }

    /// <summary>
    /// The base-class queries are answered from the simulation, so they also need SetData first.
    /// </summary>
    public override VehicleCtrl.eFlipType GetFlipType()
    {
        return m_vehicleData.vehicleSimulate.FlipType;
    }

    public override bool IsGround()
    {
        return GetIsFullGround();
    }

    public override bool IsDrift()
    {
        return m_vehicleData.vehicleSimulate.bDrift;
    }

    public override Vector3 GetGravity()
    {
        return m_vehicleData.vehicleSimulate.RigidBody.Gravity.ToUnity();
    }

    public override float GetSteering()
    {
        return m_vehicleData.vehicleSimulate.GetSteering();
    }

    public void SetRespawn(ERespawnType respawnType)
    {
        RespawnType = respawnType;
        // The type is also passed to a player controller when one is attached.
        if (CtrlObj != null && CtrlObj is ELNONEX.VehicleCtrlPlayer)
        {
            ((ELNONEX.VehicleCtrlPlayer)CtrlObj).RespawnType = respawnType;
        }
    }

    public void Respawn(ERespawnType respawnType)
    {
        SetRespawn(respawnType);

        // Puts the car 0.07 above its start point with the start rotation and no motion, clears
        // its boost state, then pushes the pose into the simulation.
        SetPosition(m_vehicleData.startPos + new Vector3(0.0f, 0.07f, 0.0f));
        SetRotation(m_vehicleData.startRotate);
        SetVelocity(Vector3.zero);
        SetAngularVelocity(Vector3.zero);

        ResetStatus();
        UpdatePhysics();
    }

    public void ResetStatus()
    {
        //reset local player
        if (CtrlType == ELNONEX.ControllerType.Local
            && CtrlObj != null
            && CtrlObj is ELNONEX.VehicleCtrlLocalPlayer)
        {
            // Only a local player's controller is reset here.
            ELNONEX.VehicleCtrlLocalPlayer ctrlObj = (ELNONEX.VehicleCtrlLocalPlayer)CtrlObj;
            if (ctrlObj != null)
            {
                ctrlObj.Reset();
            }
        }

        // Clearing the flags alone would leave boost effects running until the next Update, so
        // they are also switched off here, with the boost particles cleared at once.
        m_vehicleData.vehicleParams.isBoost = false;
        m_vehicleData.vehicleParams.isBicycle = false;
        m_vehicleData.vehicleParams.isJump = false;

        if (null != m_boostEffectInstaller)
        {
            m_boostEffectInstaller.EnableInstalledBoostParticles(false);
            m_boostEffectInstaller.EnableTrail(false);
            m_boostEffectInstaller.EnablePipeflames(false);
            m_boostEffectInstaller.DisableBoostParticleImmediately();
        }
    }

    public void UpdatePhysics()
    {
        if (m_vehicleData != null)
        {
            m_vehicleData.vehicleSimulate.UpdatePhysics();
        }

    }

    public void ReplaySetWheel(Vector3[] _Pos, Quaternion[] _Rota)
    {
        for (int i = 0; i < 4; i++)
        {
            wheelTransform[i].rotation = _Rota[i];
        }
    }

    public void SetVehicleTexture(Texture _tex)
    {
        // Needs the body renderer found in Awake; Renderer.materials gives this renderer its own
        // material copies, so the change affects only this car.
        if(vehicleBody.materials[0].HasProperty(m_mainTexPropertyID))
        {
            vehicleBody.materials[0].SetTexture(m_mainTexPropertyID, _tex);
        }
    }

    public void SetVehicleColor(Color m_color, bool setBody)
    {
        // With setBody false, only the team colour changes on the body; the tires get the colour
        // either way.
        if (vehicleBody != null && vehicleBody.materials[0] != null)
        {
            if(setBody)
            { 
                if (vehicleBody.materials[0].HasProperty(m_colorPropertyID))
                {
                    vehicleBody.materials[0].SetColor(m_colorPropertyID, m_color);    
                }
            }
   

            if(vehicleBody.materials[0].HasProperty(m_teamColorPropertyID))
            {
                vehicleBody.materials[0].SetColor(m_teamColorPropertyID, m_color);
            }
        }

        //逻辑不清晰,有把body颜色逻辑也放进来
        if (vehicleTires == null)
        {
            // The four tire renderers are found on the first call and kept; a missing wheel leaves
            // a null slot that the loop skips. Their order here differs from wheelTransform, which
            // does not matter for colouring.
            vehicleTires = new MeshRenderer[4];
            Transform t = transform.Find(CarStructureName.WHEEL_FL_TRANS);
            if (null != t)
            {
                vehicleTires[0] = t.GetComponentInChildren<MeshRenderer>();
            }
            t = transform.Find(CarStructureName.WHEEL_FR_TRANS);
            if (null != t)
            {
                vehicleTires[1] = t.GetComponentInChildren<MeshRenderer>();
            }
            t = transform.Find(CarStructureName.WHEEL_RL_TRANS);
            if (null != t)
            {
                vehicleTires[2] = t.GetComponentInChildren<MeshRenderer>();
            }
            t = transform.Find(CarStructureName.WHEEL_RR_TRANS);
            if (null != t)
            {
                vehicleTires[3] = t.GetComponentInChildren<MeshRenderer>();
            }
        }
        if(vehicleTires != null)
        {
            for (int i = 0; i < vehicleTires.Length; i++)
            {
                if (null != vehicleTires[i] && vehicleTires[i].materials[0].HasProperty(m_colorPropertyID))
                {
                    vehicleTires[i].materials[0].SetColor(m_colorPropertyID, m_color);
                }
            }
        }
    }

    public void SetTeamColor(Color m_color)
    {
        if (vehicleBody != null && vehicleBody.materials[0] != null && 
            vehicleBody.materials[0].HasProperty(m_teamColorPropertyID))
        {
            vehicleBody.materials[0].SetColor(m_teamColorPropertyID, m_color);
        }
    }

    public Color GetTeamColor()
    {
        // Returns white when the body or its team colour property is missing.
        if (vehicleBody != null && vehicleBody.materials[0] != null &&
            vehicleBody.materials[0].HasProperty(m_teamColorPropertyID))
        {
            return vehicleBody.materials[0].GetColor(m_teamColorPropertyID);
        }
        return Color.white;
    }

    public GameObject VehicleBodyGO
    {
        get
        {
            return vehicleBody.gameObject;
        }
    }


    /// <summary>
    /// Shader property names that Awake turns into the IDs below.
    /// </summary>
    string m_mainTexPropertyName = "_MainTex";
    string m_colorPropertyName = "_Color";
    string m_teamColorPropertyName = "_TeamColor";

    int m_mainTexPropertyID;
    int m_colorPropertyID;
    int m_teamColorPropertyID;

    const float TEAM_INDICATOR_SCALE = 0.12f;
    const float TEAM_INDICATOR_UP_OFFSET = 0.4f;

    /// <summary>
    /// Cached in CacheServices during Awake.
    /// </summary>
    MainGameDataManager m_mgdmService;
    NetworkDataManager m_ndmService;


    Transform m_carLightRoot;
    Transform m_pipeFlameRoot;

    /// <summary>
    /// The light and pipe flame roots are found in Awake; if either is missing, its setter does
    /// nothing.
    /// </summary>
    public void SetCarLightVisible(bool visible)
    {
        if (m_carLightRoot != null)
        {
            m_carLightRoot.gameObject.SetActive(visible);
        }
    }

    public void SetPipeFramesVisible(bool visible)
    {
        if (m_pipeFlameRoot != null)
        {
            m_pipeFlameRoot.gameObject.SetActive(visible);
        }
    }
}
