/*
 * Sets up and drives a Bullet-physics match scene. The constructor loads the arena, activates the
 * vehicles the vehicle manager already holds, prepares the goal effects and skybox, then
 * subscribes to game and network events. Update and fixed-update events are forwarded to the
 * shared WorldSimulator service. On a server, each fixed step that the simulator reports as
 * stepped broadcasts a time-frame state, which clients receive and pass back to the same
 * simulator. Match resets place vehicles and the ball using random team slots, stored start data
 * or server-sent initial locations, then clear any buffered time-frame state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;
using ELNONEX.Utils;
using ELNONEX.Event;
using ELNONEX;
using ELNONEX.Networking.Messages;
using ELNONEX.Networking.Client;
using ri.MainGame;
using BulletUnity;
using ELNONEX.Res;

public class BulletPhysWorldMainTask : ELNONEX.StateManagement.Task {
    /// <summary>
    /// Height at which vehicles are placed when single-player AI and coin modes pick random spawn
    /// slots.
    /// </summary>
    static float InitY = 0.04f;
    /// <summary>
    /// Set by the constructor, so the last task built is the one reachable here.
    /// </summary>
    public static BulletPhysWorldMainTask Instance;

    const string PREFAB_PATH_SCENE_CTRL = "Prefabs/BulletVehicleSceneCtrl";
    const string PREFAB_PATH_VEHICLE = "Model/Vehicle/Balrog_Bullet";
    const string PREFAB_PATH_BALL = "Model/Ball_Bullet";
    const string PREFAB_CAMERA = "Prefabs/CameraVehicle";
    GameObject m_OrangeGoal;
    GameObject m_BlueGoal;
    /// <summary>
    /// Becomes true only at the end of the constructor, so a failed stadium load leaves Loaded()
    /// false.
    /// </summary>
    bool m_loaded = false;
    public BulletPhysWorldMainTask() {
        Instance = this;
        m_loaded = false;

        // If the arena cannot be created, the constructor stops here: no vehicles are activated,
        // no goal effects are fetched and no event listeners are registered.
        if (!CreateStadium())
            return;

        // CreateVehicles and InitStadium both run after CreateStadium, because InitStadium reads
        // the Arena object that CreateStadium stores.
        CreateVehicles();
        InitStadium();

        //	call as priority level 99 so this update() is called first
        ListenForEvent(EGameEvents.MainGame_FixedUpdate, HandleFixedUpdate, true, 99);
        ListenForEvent(EGameEvents.MainGame_Update, HandleUpdate, true, 99);
        // Time-frame states arrive from the network and go straight into the simulator. They are
        // discarded on each game reset.
        ListenForEvent(EGameEvents.NetworkClient_ProcessTimeFrameState, this.OnReceiveTimeState,false,0);
        ListenForEvent(EGameEvents.MainGame_BallCreated, this.OnBallCreated, true, 0);
        ListenForEvent(EGameEvents.MainGame_ServerSectionPreparing, this.OnServerSectionPreparing, true, 0);
        ListenForEvent(EGameEvents.MainGame_GameReset, this.OnGameReset, true, 99);
        ListenForEvent(EGameEvents.MainGame_Goal, this.OnGoal, false, 99);
        ListenForEvent(EGameEvents.FTUE_ADD_AI, OnFtueAddAI, false, 0);
        ListenForEvent(EGameEvents.MainGame_OnLoadingTransitionFinish, this.OnLoadingTransitionFinish, false, 0);

		ListenForEvent(EGameEvents.MainGame_MatchVariablesChanged, this.HandleMatchVariablesChanged, false, 0);
        // Reached only when every setup step and subscription has run.
        m_loaded = true;
    }

    public BulletGameObject GetBall()
    {
        return Services.Get<MainGameDataManager>().Ball;
    }

    public bool Loaded()
    {
        return m_loaded;
    }

    private EventResult OnReceiveTimeState(object eventData)
    {
        if (this == null)
        {
            return null;
        }
        // The event payload must be a TimeFrameState.Data, or the cast throws.
        Services.Get<WorldSimulator>().SetTimeFrameState((ELNONEX.Networking.Messages.TimeFrameState.Data)eventData);
        return null;
    }

    private EventResult OnBallCreated(object eventData) {
        if (this == null)
        {
            return null;
        }
        // Hands the newly created ball to the simulator so it is included in the physics steps.
        Services.Get<WorldSimulator>().Ball = (Ball)eventData;
        return null;
    }
    private EventResult OnGoal(object data)
    {
        // Uses an "as" cast, so a payload of the wrong type arrives here as null.
        GameEvents.EventGoalData goal = data as GameEvents.EventGoalData;

        // Only a Blue goal lights the Blue effect. Every other team value lights the Orange one.
        if (goal.GoalTeam == ri.MainGame.TeamType.Blue)
        {
            VisibleGoalCelebrateObj(m_BlueGoal);
        }
        else
        {
            VisibleGoalCelebrateObj(m_OrangeGoal);
        }
        return null;
    }

    private EventResult OnFtueAddAI (object data)
    {
        return null;
    }

    /// <summary>
    /// Shows a goal effect, then schedules it to hide after a delay of 3 in the TimerManager's
    /// units.
    /// </summary>
    private void VisibleGoalCelebrateObj(GameObject goalObj)
    {
        if (null != goalObj)
        {
            goalObj.SetActive(true);
            Services.Get<TimerManager>().Schedule(3, delegate (Timer p_timer)
            {
                // Unity's == treats a destroyed object as null, so this check skips objects
                // destroyed before the timer fires. It also skips objects already hidden.
                if (null != goalObj && goalObj.activeSelf)
                {
                    goalObj.SetActive(false);
                }
            });
        }
    }

    /// <summary>
    /// Resets positions for a new kickoff, with one branch per play type. AI and coin single-player
    /// modes randomise team spawn slots. Other single-player modes, except shooting, goalie and
    /// hit-ball practice, restore each vehicle's stored start pose. Online play restores the stored
    /// start pose of each battle player.
    /// </summary>
    private EventResult OnGameReset(object eventData)
    {
        NetworkDataManager networkDataManager = Services.Get<NetworkDataManager>();
        if (networkDataManager.IsSinglePlayer())
        {
            if (networkDataManager.GameMode == GameMode.Practice_FreePlayWithAI || networkDataManager.GameMode == GameMode.CoinGame_1 || networkDataManager.GameMode == GameMode.CoinGame_2 || networkDataManager.GameMode == GameMode.CoinGame_3)
            {
                //1 vs 1 with ai
                BulletVehicle[] all = Services.Get<GameVehicleManager>().GetAllBulletVehicles();
                int allCount = all.Length;
                // Refills both slot pools before drawing. GetTeamPosIdx removes each slot it hands
                // out, so a slot cannot be given twice in one reset.
                InitTeamPos();
                // Example: with 4 vehicles, the array holds 2 entries, and 2 slot indices are
                // drawn from the Orange pool.
                int[] teamPosIdx = new int[Mathf.CeilToInt(allCount/2.0f)];
                for (int i = 0; i < allCount/2; i++)
                {
                     teamPosIdx[i] = GetTeamPosIdx((int)TeamType.Orange);
                }
                int count1 = 0;
                int count2 = 0;
                for (int i = 0; i < all.Length; i++)
                {
                    BulletVehicle vehicle = all[i];
                    if (vehicle != null)
                    {
                        int posIdx = 0;
                        if (vehicle.TeamType == TeamType.Orange)
                        {
                            // Orange and Blue each keep their own counter into the same index
                            // array. The nth vehicle of each team gets the same slot index, which
                            // GetTeamPos then resolves for that team.
                            posIdx = teamPosIdx[count1];
                            count1++;
                        }
                        if (vehicle.TeamType == TeamType.Blue)
                        {
                            posIdx = teamPosIdx[count2];
                            count2++;
                        }
                        Vector3 initPos = Services.Get<MainGameDataManager>().GetTeamPos(vehicle.TeamType, posIdx);
                        // Keeps the slot's x and z but forces the height to InitY.
                        initPos = new Vector3(initPos.x, InitY, initPos.z);
                        vehicle.SetPosition(initPos);
                        vehicle.SetRotation(GetInitRotate(vehicle.TeamType));
                        // Velocities are zeroed so no motion from the previous play carries over
                        // after the teleport.
                        vehicle.SetVelocity(Vector3.zero);
                        vehicle.SetAngularVelocity(Vector3.zero);
                    }
                }
                Vector3 ballStartPos = new Vector3(0.0f, 0.5f, 0.0f);
                // The ball is launched straight up, with a force chosen at random between the ball
                // physics settings' minimum and maximum.
                float randomStartForce = UnityEngine.Random.Range(networkDataManager.GetBallPhysic().startForceMin, networkDataManager.GetBallPhysic().startForceMax);
                if (Services.Get<MainGameDataManager>().Ball != null)
                {
                    Services.Get<MainGameDataManager>().Ball.StartPos = ballStartPos;
                    Services.Get<MainGameDataManager>().Ball.StartForce = Vector3.up * randomStartForce;
                    Services.Get<MainGameDataManager>().Ball.SetPosition(ballStartPos);
                }

            }
            else if (networkDataManager.GameMode != GameMode.Practice_Shooting && networkDataManager.GameMode != GameMode.Practice_Goalie && networkDataManager.GameMode != GameMode.Practice_HitBall)
            {
                for (int i = 0; i < Services.Get<GameVehicleManager>().GetNumGameVehicles(); i++)
                {
                    BulletVehicle vehicle = Services.Get<GameVehicleManager>().GetBulletVehicleByIdx(i);
                    if (vehicle != null)
                    {
                        if (vehicle.TeamType == TeamType.Orange)
                        {
                            vehicle.SetPosition(vehicle.VehicleData.startPos);
                            vehicle.SetRotation(vehicle.VehicleData.startRotate);
                        }
                        else
                        {
                            vehicle.SetPosition(vehicle.VehicleData.startPos);
                            vehicle.SetRotation(vehicle.VehicleData.startRotate);
                        }

                        vehicle.SetVelocity(Vector3.zero);
                        vehicle.SetAngularVelocity(Vector3.zero);
                    }
                }
                if (networkDataManager.GameMode == GameMode.Practice_FreePlay)
                {
                    // The ball's start height is half of BallScale. For example, a BallScale of 2
                    // gives a start position of (0, 1, 0).
                    Vector3 ballStartPos = Vector3.zero + new Vector3(0, Services.Get<MatchVariablesDataObject>().BallScale * 0.5f, 0.0f);
                    if (Services.Get<MainGameDataManager>().Ball != null)
                    {
                        Services.Get<MainGameDataManager>().Ball.StartPos = ballStartPos;
                        Services.Get<MainGameDataManager>().Ball.SetPosition(ballStartPos);
                    }
                }

            }
        }
        else//online
        {
            // Only vehicles matching a battle player id are reset. Ids with no vehicle are
            // skipped.
            int count = networkDataManager.BattleInfo.players.Length;
            for (int i = 0; i < count; ++i)
            {
                StartBattle.PlayerData player = networkDataManager.BattleInfo.players[i];
                BulletVehicle vehicle = Services.Get<GameVehicleManager>().GetBulletVehicle(player.id);
                if (null == vehicle)
                    continue;

                // The start pose may have been written by OnServerSectionPreparing from
                // server-sent locations.
                vehicle.SetPosition(vehicle.VehicleData.startPos);
                vehicle.SetRotation(vehicle.VehicleData.startRotate);
                vehicle.SetVelocity(Vector3.zero);
                vehicle.SetAngularVelocity(Vector3.zero);
            }
        }

        // Drops any buffered network state so that snapshots from before the reset are not applied
        // afterwards.
        Services.Get<WorldSimulator>().ClearTimeFrameState();
        return null;
    }

    /// <summary>
    /// Orange faces the identity rotation. Every other team is turned 180 degrees about Y, so the
    /// two sides face each other.
    /// </summary>
    private Quaternion GetInitRotate(TeamType team)
    {
        if (team == TeamType.Orange)
        {
            return Quaternion.Euler(Vector3.zero);
        }
        else
        {
            return Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
        }
    }


    public override void Pause() {
    }

    public override void Resume() {
    }

    public override void Show(bool show) {
    }

    public override void Update(float deltaTime) {
    }
    

    /// <summary>
    /// Destroys the arena instance, replaces the WorldSimulator service and empties the vehicle
    /// registry, so the next match task starts without leftover world objects.
    /// </summary>
    public override void Destroy() {
        base.Destroy();
        if (null != Services.Get<MainGameDataManager>().Arena)
        {
            GameObject.Destroy(Services.Get<MainGameDataManager>().Arena);
        }
        Services.Reset<WorldSimulator>();
        Services.Get<GameVehicleManager>().Clear();
    }

    /// <summary>
    /// Returns null when the instantiated object is not a GameObject. Otherwise it returns the
    /// requested component, which is also null if the object lacks that component.
    /// </summary>
    private T CreatePrefabAndGetComponent<T>(string prefabPath, Vector3 pos, Quaternion rotation) where T : Component {
        GameObject go = UnityEngine.Object.Instantiate(Services.Get<ResourceManager>().Load(prefabPath), pos, rotation) as GameObject;
        if (go != null)
            return go.GetComponent<T>();
        return default(T);
    }

    private T CreatePrefabAndGetComponent<T>(string prefabPath) where T : Component {
        GameObject go = UnityEngine.Object.Instantiate(Services.Get<ResourceManager>().Load(prefabPath)) as GameObject;
        if (go != null)
            return go.GetComponent<T>();
        return default(T);
    }

    /// <summary>
    /// Loads the arena prefab from an asset bundle, instantiates and statically batches it, and
    /// derives team spawn data from it. Returns false, after logging, if the arena names are empty
    /// or the prefab fails to load.
    /// </summary>
    public bool CreateStadium() {
        string arena_name = Services.Get<MainGameDataManager>().GetArenaName();
        string arena_short_name = Services.Get<MainGameDataManager>().GetArenaShortName();
        if (string.IsNullOrEmpty(arena_name) || string.IsNullOrEmpty(arena_short_name)) {
            RiDebug.LogError("no arena set!!!");
            return false;
        }
        // Example: an arena name of "Arena1" with a short name of "a1" loads
        // "Arena1_Bullet.prefab" from the "a1_bullet" bundle.
        string prefab_name = arena_name + "_Bullet.prefab";
        string bundle_name = arena_short_name + "_bullet";
        //show last arena on main_game ui (a client's; the dedicated server has no signed-in player)
		if (!arena_name.Contains("training") && Services.Get<NetworkDataManager>().roleType != NetworkDataManager.RoleType.Server) {
            Services.Get<PlayerManager>().GetLocalPlayer(false).SetLastArenaName(arena_name);
		}

        GameObject stadium_prefab = Services.Get<ResourceManager>().Load(prefab_name, bundle_name) as GameObject;
        if (stadium_prefab == null) {
            RiDebug.LogErrorFormat("Failed to load stadium prefab {0} from {1}", prefab_name, bundle_name);
            return false;
        }
        GameObject go = UnityEngine.Object.Instantiate<GameObject>(stadium_prefab);
        ApplyShader.ReassignShader(go);

        // The root is marked static before Combine so its meshes can be batched. Batched meshes
        // should not be moved afterwards.
        go.isStatic = true;
        StaticBatchingUtility.Combine(go);

        // The Arena must be stored first, because SetTeamPosData and RefreshTeamPos derive spawn
        // positions from it.
        Services.Get<MainGameDataManager>().Arena = go;
        Services.Get<MainGameDataManager>().SetTeamPosData(Services.Get<MainGameDataManager>().Arena);
        Services.Get<MainGameDataManager>().RefreshTeamPos();

        return true;
    }

    private void InitStadium()
    {
        // Requires CreateStadium to have stored an Arena that has an ArenaController.
        ArenaController arenaController = Services.Get<MainGameDataManager>().Arena.GetComponent<ArenaController>();
        GameObject orangeOPUnit = arenaController.GetRedNoDoorEffect();
        GameObject blueOPUnit = arenaController.GetBlueNoDoorEffect();
        m_OrangeGoal = arenaController.GetRedGoalEffect();
        m_BlueGoal = arenaController.GetBlueGoalEffect();
        // Only one of the two no-door effects is shown: the Orange one when the real player is on
        // Red, otherwise the Blue one.
        if (null != orangeOPUnit && null != blueOPUnit)
        {
            orangeOPUnit.SetActive(Services.Get<MainGameDataManager>().m_RealPlayerTeamType == ri.MainGame.TeamType.Red);
            blueOPUnit.SetActive(!(Services.Get<MainGameDataManager>().m_RealPlayerTeamType == ri.MainGame.TeamType.Red));
        }

        Services.Get<MainGameDataManager>().SkyboxName = Services.Get<MainGameDataManager>().GetSkyBoxName();
        // Loads the skybox material asynchronously from the "skybox/<name>" bundle.
        // OnLoadSkyboxFinish applies it when the load completes.
        Services.Get<ResourceManager>().LoadBundleAssetAsync(Services.Get<MainGameDataManager>().SkyboxName, string.Format("skybox/{0}", Services.Get<MainGameDataManager>().SkyboxName), OnLoadSkyboxFinish);
    }

    private void OnLoadSkyboxFinish(AssetbundleAssets res, string assetName, object userData)
    {
        // A match setting with no skybox (the dedicated server's) is called back at once with no asset.
        Material skybox = res != null ? res.asset as Material : null;
        if (skybox != null)
        {
            ApplyShader.ReassignShader(skybox);
            RenderSettings.skybox = skybox;
        }
        else
        {
            RiDebug.LogError("Unable to find fkybox : " + Services.Get<MainGameDataManager>().SkyboxName);
        }
    }

    /// <summary>
    /// Activates each pooled vehicle, announces the local car and registers each vehicle for
    /// replay.
    /// </summary>
    public void CreateVehicles() {
        BulletVehicle[] allVehicle = Services.Get<GameVehicleManager>().GetAllBulletVehicles();
        NetworkDataManager networkDataManager = Services.Get<NetworkDataManager>();
        for (int i = 0;i< allVehicle.Length; i ++)
        {
            if (allVehicle[i] == null)
                continue;
            if (networkDataManager.GameMode == GameMode.Online_LadderMatch)
            {
                // In ladder matches, UI-controlled cars are left inactive here. Cars with every
                // other controller type are activated.
                if (allVehicle[i].CtrlType != ControllerType.UI) //l3 load car in startbattery
                {
                    allVehicle[i].gameObject.SetActive(true);
                }
            }
            else//load all cars
            {
                allVehicle[i].gameObject.SetActive(true);
            }
            
            if (allVehicle[i].isMyCar)
            {
                // Listeners for MainGame_MyCarCreated receive the local vehicle as the event
                // payload.
                Services.Get<EventManager>().SendEvent((int)EGameEvents.MainGame_MyCarCreated, allVehicle[i], false);
            }

            // The name tag is hidden on the local player's own car and shown on every other car.
            allVehicle[i].ShowCarName(!(allVehicle[i].isMyCar));
            Services.Get<GameVehicleManager>().RegisterVehicleToReplay(allVehicle[i], true);
        }
    }

    public void CreateCamera() {
        // The camera gets a target only when both the camera prefab and the local vehicle exist.
        // Otherwise it has no target.
        BulletVehicleCamera cameraVehicle = this.CreatePrefabAndGetComponent<BulletVehicleCamera>(PREFAB_CAMERA);
        BulletVehicle local_player_vehicle = GetLocalPlayerVehicle();
        if (cameraVehicle != null && local_player_vehicle != null) {
            cameraVehicle.target = local_player_vehicle.transform;
        }
    }

    public BulletVehicle GetLocalPlayerVehicle() {
        NetworkDataManager networkDataManager = Services.Get<NetworkDataManager>();
        if (networkDataManager.IsSinglePlayer())
        {
            // In single player, the vehicle at index 0 is treated as the local one.
            return Services.Get<GameVehicleManager>().GetBulletVehicleByIdx(0);
        }
        else
        {
            // A negative PlayerId means no local vehicle, so the method falls through to return
            // null.
            if (networkDataManager.PlayerId >= 0)
            {
                return Services.Get<GameVehicleManager>().GetBulletVehicle(networkDataManager.PlayerId);
            }
        }

        return null;
    }

    /// <summary>
    /// In single player, the id is ignored and index 0 is returned. Online, the method scans all
    /// vehicles linearly for a matching playerId and returns null if none matches.
    /// </summary>
    private BulletVehicle GetVehicleById(int playerId)
    {
        NetworkDataManager networkDataManager = Services.Get<NetworkDataManager>();
        if (networkDataManager.IsSinglePlayer())
        {
            return Services.Get<GameVehicleManager>().GetBulletVehicleByIdx(0);
        }
        else
        {
            int count = Services.Get<GameVehicleManager>().GetNumGameVehicles();
            for (int i = 0; i < count; ++i)
            {
                BulletVehicle bulletVehicle = Services.Get<GameVehicleManager>().GetBulletVehicleByIdx(i);
                if (bulletVehicle != null && bulletVehicle.playerId == playerId)
                {
                    return bulletVehicle;
                }
            }
        }
        return null;
    }

    private EventResult HandleUpdate(object eventData) {

        Services.Get<WorldSimulator>().OnUpdate();
        return null;
    }

    private EventResult HandleFixedUpdate(object eventData) {
        //	we need to compare fixed update execution to time so fixed time step dt can match
        if (Services.Get<WorldSimulator>().StepSimulation() && Services.Get<NetworkDataManager>().roleType == NetworkDataManager.RoleType.Server)
        {
            Services.Get<WorldSimulator>().SendTimeFrameState();
        }
        return null;
    }

    /// <summary>
    /// Stores server-sent start locations for the ball and vehicles without moving anything yet.
    /// OnGameReset applies them later, and the prepared event lets listeners continue.
    /// </summary>
    private EventResult OnServerSectionPreparing(object eventData)
    {
        if (eventData == null)
        {
            return null;
        }

        InitialLocations.Data initialLocations = (InitialLocations.Data)eventData;
        if (Services.Get<MainGameDataManager>().Ball != null)
        {
            Services.Get<MainGameDataManager>().Ball.StartPos = initialLocations.ballPos;
            Services.Get<MainGameDataManager>().Ball.StartForce = initialLocations.ballStartForce;
        }

        int count = initialLocations.positions.Length;
        BulletVehicle vehicle = null;
        for (int i = 0; i < count; ++i)
        {
            vehicle = GetVehicleById(initialLocations.positions[i].playerId);
            if (vehicle != null)
            {
                Vector3 initPos = initialLocations.positions[i].position;
                initPos.y = InitY;
                // Stores the received position as it arrived. initPos, with its y forced to InitY,
                // is not what gets saved.
                vehicle.VehicleData.startPos = initialLocations.positions[i].position;
                vehicle.VehicleData.startRotate = initialLocations.positions[i].rotation;
            }
        }

        // Sent even when no vehicle ids match, so whatever waits on the prepared event still
        // proceeds.
        Services.Get<EventManager>().SendEvent((int)EGameEvents.MainGame_ServerSectionPrepared, null, false);
        return null;
    }

    private EventResult OnLoadingTransitionFinish(object data)
    {
        //发送开始战斗
        Services.Get<DedicatedClient>().SendLoadingTransitionFinish();
        return null;
    }


	EventResult HandleMatchVariablesChanged(object data)
	{
		// Only single-player games rescale the local car's collision shape when match variables
		// change.
		if( Services.Get<NetworkDataManager>().IsSinglePlayer() )
		{
			if( Services.Get<MainGameDataManager>().MyBulletCar != null )
			{
				BConvexTriangleMeshShape conCol = Services.Get<MainGameDataManager>().MyBulletCar.gameObject.GetComponent<BConvexTriangleMeshShape>();
                MatchVariablesDataObject matchData = Services.Get<MatchVariablesDataObject>();
                if ( conCol != null )
				{
					// Scales the convex hull by the HitBoxX, HitBoxY and HitBoxZ match variables.
					conCol.LocalScaling = new Vector3(matchData.HitBoxX, matchData.HitBoxY, matchData.HitBoxZ);
				}
			}
		}

		return null;
	}

    /// <summary>
    /// Maps team keys 0 and 1 to the spawn slot indices still free in the current reset.
    /// </summary>
    private Dictionary<int, List<int>> m_teamPos = new Dictionary<int, List<int>>();
    /// <summary>
    /// Fills both team pools with slot indices 0 to TEAM_POS_NUM-1. For example, a TEAM_POS_NUM of
    /// 3 gives each team [0, 1, 2].
    /// </summary>
    public void InitTeamPos()
    {
        m_teamPos.Clear();
        NetworkDataManager networkDataManager = Services.Get<NetworkDataManager>();
        for (int type = 0; type < 2; type++)
        {
            m_teamPos[type] = new List<int>();
            for (int i = 0; i < networkDataManager.TEAM_POS_NUM; i++)
            {
                m_teamPos[type].Add (i);
            }
        }
    }

    /// <summary>
    /// Draws a random free slot index for a team and removes it from the pool. Returns -1, after
    /// logging, if the team key is unknown or its pool is empty.
    /// </summary>
    private int GetTeamPosIdx(int teamType)
    {
        if (!m_teamPos.ContainsKey(teamType))
        {
            RiDebug.LogError(string.Format("no this teamType = {0} can get", teamType));
            return -1;
        }

        if (m_teamPos[teamType].Count == 0)
        {
            RiDebug.LogError(string.Format("teamType = {0} pos is empty!", teamType));
            return -1;
        }
        int RandomInt = UnityEngine.Random.Range(0, m_teamPos[teamType].Count - 1);
        int idx = m_teamPos[teamType][RandomInt];
        m_teamPos[teamType].RemoveAt(RandomInt);
        return idx;
    }
}
