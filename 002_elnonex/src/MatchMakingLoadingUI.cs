/*
 * Drives the matchmaking loading screen. Init stores the player list, wager and currency,
 * registers event callbacks, and sets up the 3D camera, door effects, number objects, coin texts
 * and particle speeds for the current screen. When the open-animation event arrives, the bottom
 * panel slides up. After a short delay one car is requested per player, and each load callback
 * parks its car in the next free slot of its team and moves it to an end point without physics.
 * Once every load is counted, the team coin counters tween down while the total counts up, and
 * MatchMakingLoading_LoadFinish is sent afterwards; with no wager it is sent at once. Later, the
 * game-created and countdown events slide the panel down, play the close animation, fade the white
 * screen and hide the UI, while DestroyObjs tears down the cars, dust and listener.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Color = UnityEngine.Color;
using ELNONEX;
using ri.MainGame;
using ELNONEX.Event;
using ELNONEX.Res;
using ELNONEX.RB;
using static ELNONEX.RB.Enums;
using ELNONEX.Utils;
using UnityEngine.UI;
using static ELNONEX.RB.Consts;
using ELNONEX.UI;

public class MatchMakingLoadingUI : MonoBehaviour
{
    /// <summary>
    /// Reference aspect ratio (16:9 ≈ 1.7778). CAMERA_SIZE is the vertical field of view in degrees
    /// that Set3DCameraSize gives at exactly this aspect.
    /// </summary>
    private const float SCREEN_RATE = 1.77777f;
    private const float CAMERA_SIZE = 65.0f;
    private const float BOTTOM_UI_SLIDE_TIME = 0.4f;
    private const float COIN_AMOUNT_TIME = 2.0f;
    /// <summary>
    /// Anchored y of the bottom panel: -300 is the hidden start and 115 the shown position. The
    /// panel tweens between the two over BOTTOM_UI_SLIDE_TIME in both directions.
    /// </summary>
    private const float BOTTOM_ROOT_INIT_POS = -300.0f;
    private const float BOTTOM_ROOT_TARGET_POS = 115.0f;
    /// <summary>
    /// Start speeds for the currency particles, chosen by aspect ratio in SetupVisualization: below
    /// 1.7 uses 4, 1.7 up to 2.0 uses 7, and 2.0 or wider uses 9.
    /// </summary>
    private const float PARTICLE_4_3_START_SPEED = 4.0f;
    private const float PARTICLE_16_9_START_SPEED = 7.0f;
    private const float PARTICLE_OTHER_START_SPEED = 9.0f;

    [SerializeField]
    private Animator m_animatorObj = null;
    [SerializeField]
    private GameObject m_car3DRoot = null;
    [SerializeField]
    private GameObject m_car3DCameraObj = null;
    [SerializeField]
    private Camera m_car3DCamera = null;
    /// <summary>
    /// Per-team slot parents, indexed by the order in which that team's cars finish loading. The
    /// start and end transform arrays below are read with the same index.
    /// </summary>
    [SerializeField]
    private List<Transform> m_teamRedRoots = null;
    [SerializeField]
    private List<Transform> m_teamBlueRoots = null;
    [SerializeField]
    private Transform[] m_teamBlueStartTrans = null;
    [SerializeField]
    private Transform[] m_teamBlueEndTrans = null;
    [SerializeField]
    private Transform[] m_teamRedStartTrans = null;
    [SerializeField]
    private Transform[] m_teamRedEndTrans = null;
    /// <summary>
    /// One door effect per team slot. SetupVisualization hides the slots beyond the per-team player
    /// count, and OnCarLoaded turns off looping on the slot its car takes.
    /// </summary>
    [SerializeField]
    private List<ParticleSystem> m_redDoorEffects = null;
    [SerializeField]
    private List<ParticleSystem> m_blueDoorEffects = null;
    /// <summary>
    /// Its alpha is tweened from 1 to 0 when the countdown step begins, and the loading UI is
    /// hidden once that fade ends.
    /// </summary>
    [SerializeField]
    private Image m_whiteScreen = null;

    [SerializeField]
    private List<GameObject> m_blueNumbers = null;
    [SerializeField]
    private List<GameObject> m_redNumbers = null;

    [SerializeField]
    private RectTransform m_bottomRoot = null;

    [SerializeField]
    private GameObject m_blueCoinRoot = null;
    [SerializeField]
    private GameObject m_redCoinRoot = null;
    [SerializeField]
    private GameObject m_totalCoinRoot = null;

    [SerializeField]
    private RiText m_blueCoinText = null;
    [SerializeField]
    private RiText m_redCoinText = null;
    [SerializeField]
    private RiText m_totalCoinText = null;

    [SerializeField]
    private ParticleSystem m_blueCoinParticleSystem = null;
    [SerializeField]
    private ParticleSystem m_redCoinParticleSystem = null;
    [SerializeField]
    private ParticleSystem m_blueGoldParticleSystem = null;
    [SerializeField]
    private ParticleSystem m_redGoldParticleSystem = null;

    [SerializeField]
    private Image m_blueCoinImg = null;
    [SerializeField]
    private Image m_redCoinImg = null;
    [SerializeField]
    private Image m_blueGoldImg = null;
    [SerializeField]
    private Image m_redGoldImg = null;
    [SerializeField]
    private Image m_totalCoinImg = null;
    [SerializeField]
    private Image m_totalGoldImg = null;

    [SerializeField]
    private GameObject m_darkBg = null;

    /// <summary>
    /// WATCH_CAR_MIN_SEC is the wait after the last car is counted before the coin animation, used
    /// only with a non-zero wager. DELAY_CAR_RESPAWN is the wait between the panel finishing its
    /// slide and the car requests.
    /// </summary>
    private float WATCH_CAR_MIN_SEC = 1.5f;
    private float DELAY_CAR_RESPAWN = 0.5f;

    /// <summary>
    /// Next free slot index per team. Each is reset in SetupVisualization and advanced in
    /// OnCarLoaded, so slots follow the order load callbacks arrive, not the order of the player
    /// list.
    /// </summary>
    private int m_tempOrangeTeamCounter = 0;
    private int m_tempBlueTeamCounter = 0;

    /// <summary>
    /// m_carLoadingCount counts finished load attempts, failed ones included. Reaching
    /// m_allCarLoadCount, which ShowAllCars sets, moves the sequence on to the coin step or to the
    /// finish event.
    /// </summary>
    private int m_carLoadingCount = 0;
    private int m_allCarLoadCount = 0;
    /// <summary>
    /// Objects this UI instantiates and owns. DestroyInstantiateObjects destroys every entry and
    /// clears the lists.
    /// </summary>
    private List<GameObject> m_playerCars = new List<GameObject>();
    private List<GameObject> m_carDustParticle = new List<GameObject>();
    private List<MatchMakingLoadingPlayerData> m_playerDatas = new List<MatchMakingLoadingPlayerData>();

    private GameEventListener m_eventListener = null;

    /// <summary>
    /// Wager per player. Zero hides the coin roots in SetupVisualization and makes
    /// OnCarLoadingCounted skip the coin animation. m_totalWager is the end value of the total
    /// counter.
    /// </summary>
    private int m_wager = 0;
    private int m_totalWager = 0;
    private Currency m_currencyType = Currency.Soft;

    /// <summary>
    /// Callbacks are registered only here, so the sequence starts only for events raised after
    /// Init. The player list is kept by reference, not copied, so later changes the caller makes to
    /// it are seen here.
    /// </summary>
    public void Init(List<MatchMakingLoadingPlayerData> playerDatas, Currency type = Currency.Soft, int wager = 0, int totalWager = 0)
    {
        m_playerDatas = playerDatas;
        m_wager = wager;
        m_totalWager = totalWager;
        m_currencyType = type;

        // DestroyObjs sends the same event with false in place of true.
        Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_CreatingStarted, true, false);
        MainUiManager.Instance.ShowMainBg(false);

        // DisableAllEffectsFinished starts the panel slide and the car loading.
        // EnableAllEffectsFinished hides the 3D scene. CreateFinished starts the exit.
        m_eventListener = new ELNONEX.Event.GameEventListener();
        m_eventListener.ListenForEvent(EGameEvents.UI_DisableAllEffectsFinished, OnOpenAnimFinish, 0);
        m_eventListener.ListenForEvent(EGameEvents.UI_EnableAllEffectsFinished, OnCloseAnimFinish, 0);
        m_eventListener.ListenForEvent(EGameEvents.MainGame_CreateFinished, OnMainGameCreateFinish, 0);

        SetupVisualization();
    }

    private void OnDestroy()
    {
        // Tears down even when DestroyObjs was never called. If it was, the cleared lists make
        // this second pass skip the cars and dust.
        DestroyObjs();
    }

    public void DestroyObjs()
    {
        Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_CreatingStarted, false, false);
        DestroyInstantiateObjects();
    }

    // play animation
    private void PlayFinishAnimation()
    {
        PlayAnimator("MatchMakingClose");
    }

    // delete car object
    private void DestroyInstantiateObjects()
    {
        // Entries that Unity already destroyed compare equal to null and are skipped. Cars with a
        // BulletVehicle are released through its DestroyObj, and any other object through Destroy.
        for (int i = 0; i < m_playerCars.Count; ++i)
        {
            if (m_playerCars[i] == null)
            {
                continue;
            }

            BulletVehicle vehicle = m_playerCars[i].GetComponent<BulletVehicle>();
            if (null != vehicle)
            {
                vehicle.DestroyObj();
            }
            else
            {
                Destroy(m_playerCars[i]);
            }
        }
        m_playerCars.Clear();

        if (m_carDustParticle.Count != 0)
        {
            foreach (var particle in m_carDustParticle)
            {
                Destroy(particle);
            }
        }
        m_carDustParticle.Clear();

        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
        }
    }

    #region Visualization
    private void SetupVisualization()
    {
        // Resets the car list and slot counters so a repeated setup starts at slot 0 for both
        // teams.
        m_playerCars.Clear();
        m_tempBlueTeamCounter = 0;
        m_tempOrangeTeamCounter = 0;

        Set3DCameraSize();

        // Integer half of the player list: 4 players give 2, 5 give 2. Slots at that index or
        // above (out of 3) lose their door effects, so 4 players hide slot 2 and 6 players hide
        // none.
        int teamNormalPlayerCount = m_playerDatas.Count / 2;
        const int MAX_VISIBLE_EFFECT = 3;
        for (int i = 0; i < MAX_VISIBLE_EFFECT; i++)
        {
            if (teamNormalPlayerCount < i + 1)
            {
                SetDoorEffectVisible(TeamType.Red, i, false);
                SetDoorEffectVisible(TeamType.Blue, i, false);
            }
        }

        ProcessNumber3dObj();

        // Each team's text starts at wager times the per-team count: a wager of 100 with 4 players
        // shows 200 per team. The total starts at 0.
        SetTeamBlueCoinText(m_wager * teamNormalPlayerCount);
        SetTeamRedCoinText(m_wager * teamNormalPlayerCount);
        SetTeamTotalCoinText(0);

        m_blueCoinRoot.SetActive(m_wager != 0);
        m_redCoinRoot.SetActive(m_wager != 0);
        m_totalCoinRoot.SetActive(m_wager != 0);

        // The panel stays at the hidden position until OnOpenAnimFinish tweens it up.
        SetBottomUIPos(BOTTOM_ROOT_INIT_POS);

        // image
        bool isSoft = m_currencyType == Currency.Soft;

        // Soft currency shows the coin images, and any other currency shows the gold images;
        // exactly one of the two sets is active.
        m_blueCoinImg.gameObject.SetActive(isSoft);
        m_redCoinImg.gameObject.SetActive(isSoft);
        m_totalCoinImg.gameObject.SetActive(isSoft);

        m_blueGoldImg.gameObject.SetActive(!isSoft);
        m_redGoldImg.gameObject.SetActive(!isSoft);
        m_totalGoldImg.gameObject.SetActive(!isSoft);

        // change start speed for currency type
        ParticleSystem blueCurrencyParticleSystem = m_blueCoinParticleSystem;
        ParticleSystem redCurrencyParticleSystem = m_redCoinParticleSystem;
        // Only the particle systems of the active currency get their speed set here.
        if (!isSoft)
        {
            blueCurrencyParticleSystem = m_blueGoldParticleSystem;
            redCurrencyParticleSystem = m_redGoldParticleSystem;
        }
        // MainModule is a struct whose setters write through to its particle system, so one local
        // is reused for both teams. For example, 1920×1080 gives 1.778 and speed 7, 2340×1080
        // gives 2.17 and speed 9, and 1024×768 gives 1.333 and speed 4.
        float ratio = (float)Screen.width / (float)Screen.height;
        ParticleSystem.MainModule blueCurrencyParticleSystemMainModule = new ParticleSystem.MainModule();
        if (ratio >= 2.0f)
        {
            blueCurrencyParticleSystemMainModule = blueCurrencyParticleSystem.main;
            blueCurrencyParticleSystemMainModule.startSpeed = PARTICLE_OTHER_START_SPEED;
            blueCurrencyParticleSystemMainModule = redCurrencyParticleSystem.main;
            blueCurrencyParticleSystemMainModule.startSpeed = PARTICLE_OTHER_START_SPEED;
        }
        else if (ratio >= 1.7f)
        {
            blueCurrencyParticleSystemMainModule = blueCurrencyParticleSystem.main;
            blueCurrencyParticleSystemMainModule.startSpeed = PARTICLE_16_9_START_SPEED;
            blueCurrencyParticleSystemMainModule = redCurrencyParticleSystem.main;
            blueCurrencyParticleSystemMainModule.startSpeed = PARTICLE_16_9_START_SPEED;
        }
        else
        {
            blueCurrencyParticleSystemMainModule = blueCurrencyParticleSystem.main;
            blueCurrencyParticleSystemMainModule.startSpeed = PARTICLE_4_3_START_SPEED;
            blueCurrencyParticleSystemMainModule = redCurrencyParticleSystem.main;
            blueCurrencyParticleSystemMainModule.startSpeed = PARTICLE_4_3_START_SPEED;
        }
    }

    private void Set3DCameraSize()
    {
        if (null == m_car3DCamera)
        {
            return;
        }

        // FOV scales inversely with how wide the screen is relative to 16:9. At 16:9 the ratio is
        // ~1 and FOV ~65. At 4:3 it is 0.75 and FOV ~86.7. At 2:1 it is 1.125 and FOV ~57.8.
        float ratio = (float)Screen.width / (float)Screen.height;
        float cameraRatio = ratio / SCREEN_RATE;
        m_car3DCamera.fieldOfView = CAMERA_SIZE / cameraRatio;
    }

    private void SetDoorEffectVisible(TeamType team, int idx, bool visible)
    {
        if (m_redDoorEffects == null)
        {
            return;
        }

        // Out-of-range slots are logged and ignored. Red goes to the red list and every other team
        // value to the blue list.
        if (idx < 0 || idx >= m_redDoorEffects.Count)
        {
            RiDebug.LogErrorFormat("idx : {0} is out of range: {1}", idx, m_redDoorEffects.Count);
            return;
        }

        if (team == TeamType.Red)
        {
            m_redDoorEffects[idx].gameObject.SetActive(visible);
        }
        else
        {
            m_blueDoorEffects[idx].gameObject.SetActive(visible);
        }
    }

    private void ProcessNumber3dObj()
    {
        int teamOrangeCount = 0;
        int teamBlueCount = 0;
        // Each team count hides the number objects that have no player.
        for (int i = 0; i < m_playerDatas.Count; ++i)
        {
            if (m_playerDatas[i].Team == TeamType.Red)
            {
                teamBlueCount++;
            }
            else
            {
                teamOrangeCount++;
            }
        }

        // Index i-1 is hidden when a count is below i+1. A count of 1 hides indices 0 and 1, a
        // count of 2 hides index 1 only, and a count of 3 hides none.
        for (int i = 1; i < 3; ++i)
        {
            if (teamOrangeCount < i + 1)
            {
                SetBlueNumberVisible(i - 1, false);
            }

            if (teamBlueCount < i + 1)
            {
                SetRedNumberVisible(i - 1, false);
            }
        }
    }

    private void SetBlueNumberVisible(int idx, bool visible)
    {
        // A null list or an out-of-range index is ignored silently, unlike the door-effect
        // helpers, which log.
        if (m_blueNumbers == null)
        {
            return;
        }

        if (idx < 0 || idx >= m_blueNumbers.Count)
        {
            return;
        }
        m_blueNumbers[idx].SetActive(visible);
    }

    private void SetRedNumberVisible(int idx, bool visible)
    {
        if (m_redNumbers == null)
        {
            return;
        }

        if (idx < 0 || idx >= m_redNumbers.Count)
        {
            return;
        }
        m_redNumbers[idx].SetActive(visible);
    }
    #endregion

    #region EventCallback
    private EventResult OnOpenAnimFinish(object eventData)
    {
        // Tweens the panel from -300 to 115 over 0.4 s. iTween calls SetBottomUIPos and
        // SetBottomUIPosComplete on this GameObject by name, so renaming them breaks the tween
        // without any compile error.
        Hashtable initHash = new Hashtable();
        initHash.Add("time", BOTTOM_UI_SLIDE_TIME);
        initHash.Add("from", BOTTOM_ROOT_INIT_POS);
        initHash.Add("to", BOTTOM_ROOT_TARGET_POS);
        initHash.Add("onupdate", "SetBottomUIPos");
        initHash.Add("oncomplete", "SetBottomUIPosComplete");
        iTween.ValueTo(base.gameObject, initHash);

        return null;
    }

    private EventResult OnCloseAnimFinish(object eventData)
    {
        // Only a multiplayer match reports the finished transition to the dedicated client. The 3D
        // car scene and the dark background are then hidden in every mode.
        if (!Services.Get<NetworkDataManager>().IsSinglePlayer())
        {
            Services.Get<ELNONEX.Networking.Client.DedicatedClient>().SendLoadingTransitionFinish();
        }

        m_car3DRoot.SetActive(false);
        m_darkBg.SetActive(false);

        return null;
    }
    #endregion

    // effect
    private void SetBottomUIPos(float amount)
    {
        // anchoredPosition returns a copy, so the changed vector has to be assigned back.
        Vector2 newAnchoredPos = m_bottomRoot.anchoredPosition;
        newAnchoredPos.y = amount;
        m_bottomRoot.anchoredPosition = newAnchoredPos;
    }

    private void SetBottomUIPosComplete()
    {
        // Resets the count before any car is requested, so stale counts cannot end the new batch
        // early.
        m_carLoadingCount = 0;
        Services.Get<TimerManager>().Schedule(DELAY_CAR_RESPAWN, (_) =>
        {
            ShowAllCars();
        });
    }

    private void ShowAllCars()
    {
        // An empty list goes straight to the coin animation. No cars load and the wager is not
        // checked.
        if (m_playerDatas.Count == 0)
        {        // for watch mode
            PlayCoinAnimation();
            return;
        }

        // Set before any request so each load callback compares against the full total.
        m_allCarLoadCount = m_playerDatas.Count;
        for (int i = 0; i < m_playerDatas.Count; ++i)
        {
            CreateCar(m_playerDatas[i]);
        }
    }

    private void CreateCar(MatchMakingLoadingPlayerData playerData)
    {
        // A null entry counts as finished. If it is the last one, the coin animation plays
        // directly, without the WATCH_CAR_MIN_SEC delay or the zero-wager check of
        // OnCarLoadingCounted.
        if (playerData == null)
        {
            RiDebug.LogError("no player data can get, so the vehicle can't show!!!");
            m_carLoadingCount++;
            if (m_carLoadingCount >= m_allCarLoadCount)
            {
                PlayCoinAnimation();
            }
            return;
        }

        // playerData is handed back as the user data argument of OnCarLoaded.
        Services.Get<GameVehicleManager>().CreateVehicle(playerData.SelectCarId, OnCarLoaded, playerData);
    }

    private void OnCarLoaded(GameObject tempObj, object data)
    {
        MatchMakingLoadingPlayerData playerData = (MatchMakingLoadingPlayerData)data;
        // Counted before the null check, so a failed load still counts toward finishing the
        // sequence.
        m_carLoadingCount++;
        // A failed load is logged and still goes through OnCarLoadingCounted, so the sequence can
        // finish.
        if (null == tempObj)
        {
            RiDebug.LogError("Unable to create car id : " + playerData.SelectCarId);
            OnCarLoadingCounted();
            return;
        }

        // Stays at zero if the team root is missing or the team is neither Red nor Blue, and the
        // car is still moved there.
        Vector3 endPosition = Vector3.zero;
        TeamType team = playerData.Team;
        int userId = playerData.UserID;
        string playerName = playerData.PlayerName;

        if (team == TeamType.Red)
        {
            // The first red car to load takes index 0 for root, start and end, the second takes 1,
            // and so on. Blue works the same with its own counter.
            Transform redTeamRoot = GetRedTeamRoot(m_tempOrangeTeamCounter);
            if (redTeamRoot != null)
            {
                tempObj.transform.SetParent(redTeamRoot);
                tempObj.transform.position = GetTeamStartPosition(team, m_tempOrangeTeamCounter);
                tempObj.transform.rotation = GetTeamStartRotation(team, m_tempOrangeTeamCounter);
                // Scaled to 3.5 after parenting, so the scale is local to the slot root.
                tempObj.transform.localScale = Vector3.one * 3.5f;

                endPosition = GetTeamEndPosition(team, m_tempOrangeTeamCounter);
            }

            // With looping off, the slot's door effect plays out and stops instead of repeating.
            SetDoorEffectLoop(TeamType.Red, m_tempOrangeTeamCounter, false);
            SetDoorEffectLifeTime(TeamType.Red, m_tempOrangeTeamCounter, 1.0f);

            // Advances even when the root is missing, so the next red car still gets its own slot.
            m_tempOrangeTeamCounter++;
        }
        else if (team == TeamType.Blue)
        {
            Transform blueTeamRoot = GetBlueTeamRoot(m_tempBlueTeamCounter);
            if (blueTeamRoot != null)
            {
                tempObj.transform.SetParent(blueTeamRoot);
                tempObj.transform.position = GetTeamStartPosition(team, m_tempBlueTeamCounter);
                tempObj.transform.rotation = GetTeamStartRotation(team, m_tempBlueTeamCounter);
                tempObj.transform.localScale = Vector3.one * 3.5f;

                endPosition = GetTeamEndPosition(team, m_tempBlueTeamCounter);
            }

            SetDoorEffectLoop(TeamType.Blue, m_tempBlueTeamCounter, false);
            SetDoorEffectLifeTime(TeamType.Blue, m_tempBlueTeamCounter, 1.0f);
            m_tempBlueTeamCounter++;
        }
        else
        {
            RiDebug.LogError("Unknown team type : " + team);
        }

        tempObj.name = "CarForPlayer" + playerData.UserID;

        BulletVehicle vehicle = tempObj.GetComponent<BulletVehicle>();

        if (null != vehicle)
        {
            // A positive user ID gets a player name tag. Zero or a negative ID is treated as AI
            // and tagged with the player name.
            if (userId > 0)
            {
                vehicle.SetCarNameTag(userId, team);
            }
            else
            {
                vehicle.SetAiCarNameTag(playerName, team);
            }
            vehicle.SetCarNameTagSetting(1.0f, 4.0f, Get3DCameraTrans(), vehicle);
            vehicle.ShowCarNameTag(true);

            // Update and the rigid body are turned off, so the car glides to its end point over
            // 0.8 s without physics acting on it.
            vehicle.StopUpdate = true;
            vehicle.NonePhysicalMoveTo(endPosition, 0.8f);
            vehicle.SetTireImage(false);

            BulletUnity.BRigidBody rigidBody = tempObj.GetComponent<BulletUnity.BRigidBody>();
            if (rigidBody != null)
            {
                rigidBody.enabled = false;
            }
        }
        else
        {
            RiDebug.LogError("Unable to get BulletVehicle from the car game object");
        }

        GameObjectUtils.ChangeLayer(tempObj, "podium_base");
        Services.Get<GarageService>().InstallSelectedCarItem(vehicle, playerData.SelectedTopperSku, playerData.SelectedWheelSku);
        // Tracked before the dust request, so teardown covers the car even if the dust never
        // loads.
        m_playerCars.Add(tempObj);

        AddDust(tempObj);

        OnCarLoadingCounted();
    }

    private void OnCarLoadingCounted()
    {
        // Goes on once the last load callback is counted; with no wager the coin step is skipped and
        // loading ends at once.
        if (m_carLoadingCount >= m_allCarLoadCount)
        {
            if (m_wager != 0)
            {
                Services.Get<TimerManager>().Schedule(WATCH_CAR_MIN_SEC, (_) =>
                {
                    PlayCoinAnimation();
                });
            }
            else
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.MatchMakingLoading_LoadFinish, null);
            }
        }
    }

    private void AddDust(GameObject vehicleObj)
    {
        string prefabPath = "Assets/Bundles/Prefabs/BulletVehicle/CarDustParticles.prefab";
        string loadAssetbundlePath = "assets/bundles/prefabs/bulletvehicle";
        // The load is asynchronous. The car's transform travels as user data so OnLoadCarDust can
        // parent the dust to it.
        Services.Get<ResourceManager>().LoadBundleAssetAsync(prefabPath, loadAssetbundlePath, OnLoadCarDust, vehicleObj.transform);
    }

    private void OnLoadCarDust(AssetbundleAssets res, string assetName, object userData)
    {
        GameObject carDustParticle = res.asset as GameObject;
        // If the loaded asset is not a GameObject, no dust is added and nothing is logged.
        if (carDustParticle == null)
        {
            return;
        }

        GameObject particleObj = Instantiate(carDustParticle);
        // Tracked so DestroyInstantiateObjects destroys it along with the cars.
        m_carDustParticle.Add(particleObj);
        CarDustEffectInstaller tempDust = particleObj.GetComponent<CarDustEffectInstaller>();
        tempDust.transform.SetParent(userData as Transform);
        tempDust.transform.localPosition = Vector3.zero;
        // Sits at the car's origin, turned 180° about Y relative to the car.
        tempDust.transform.localRotation = Quaternion.Euler(0, 180.0f, 0);
        tempDust.transform.localScale = Vector3.one;
        tempDust.Show(true);

        GameObjectUtils.ChangeLayer(particleObj, "podium_base");

        // Hidden after 0.8 s, the same time the car takes to reach its end point.
        Services.Get<TimerManager>().Schedule(0.8f, (_) =>
        {
            tempDust.Show(false);
        });
    }

    // get and setup obj
    private Transform GetBlueTeamRoot(int idx)
    {
        if (m_teamBlueRoots == null)
        {
            return null;
        }

        // Out-of-range indices are logged and give null, and OnCarLoaded then leaves the car
        // unparented.
        if (idx < 0 || idx >= m_teamBlueRoots.Count)
        {
            RiDebug.LogErrorFormat("GetBlueTeamRoot idx = {0} error", idx);
            return null;
        }

        return m_teamBlueRoots[idx];
    }

    private Transform GetRedTeamRoot(int idx)
    {
        if (m_teamRedRoots == null)
        {
            return null;
        }

        if (idx < 0 || idx >= m_teamRedRoots.Count)
        {
            RiDebug.LogErrorFormat("GetRedTeamRoot idx = {0} error", idx);
            return null;
        }

        return m_teamRedRoots[idx];
    }

    private Vector3 GetTeamStartPosition(TeamType teamType, int index)
    {
        if (m_teamBlueStartTrans == null)
        {
            return Vector3.zero;
        }

        Vector3 result = Vector3.zero;

        // An out-of-range index or a team that is neither Blue nor Red is logged and gives
        // Vector3.zero.
        if (teamType == TeamType.Blue)
        {
            if (index < 0 || index >= m_teamBlueStartTrans.Length)
            {
                RiDebug.LogErrorFormat("GetTeamBlueStartPosition index = {0} error", index);
                return result;
            }

            result = m_teamBlueStartTrans[index].position;
        }
        else if (teamType == TeamType.Red)
        {
            if (index < 0 || index >= m_teamRedStartTrans.Length)
            {
                RiDebug.LogErrorFormat("GetTeamRedStartPosition index = {0} error", index);
                return result;
            }

            result = m_teamRedStartTrans[index].position;
        }
        else
        {
            RiDebug.LogError("There isn't none team type start position");
        }

        return result;
    }

    private Quaternion GetTeamStartRotation(TeamType teamType, int index)
    {
        if (m_teamBlueStartTrans == null)
        {
            return Quaternion.identity;
        }

        Quaternion result = Quaternion.identity;

        // Fallbacks match GetTeamStartPosition, with Quaternion.identity in place of zero.
        if (teamType == TeamType.Blue)
        {
            if (index < 0 || index >= m_teamBlueStartTrans.Length)
            {
                RiDebug.LogErrorFormat("GetTeamBlueStartRotation index = {0} error", index);
                return result;
            }

            result = m_teamBlueStartTrans[index].rotation;
        }
        else if (teamType == TeamType.Red)
        {
            if (index < 0 || index >= m_teamRedStartTrans.Length)
            {
                RiDebug.LogErrorFormat("GetTeamRedStartRotation index = {0} error", index);
                return result;
            }

            result = m_teamRedStartTrans[index].rotation;
        }
        else
        {
            RiDebug.LogError("There isn't none team type start rotation");
        }

        return result;
    }

    private Vector3 GetTeamEndPosition(TeamType teamType, int index)
    {
        if (m_teamBlueEndTrans == null)
        {
            return Vector3.zero;
        }

        Vector3 result = Vector3.zero;

        // Reads the end markers with the same slot index; failures give Vector3.zero, which
        // OnCarLoaded still uses as the move target.
        if (teamType == TeamType.Blue)
        {
            if (index < 0 || index >= m_teamBlueEndTrans.Length)
            {
                RiDebug.LogErrorFormat("GetTeamBlueEndPosition index = {0} error", index);
                return result;
            }

            result = m_teamBlueEndTrans[index].position;
        }
        else if (teamType == TeamType.Red)
        {
            if (index < 0 || index >= m_teamRedEndTrans.Length)
            {
                RiDebug.LogErrorFormat("GetTeamRedEndPosition index = {0} error", index);
                return result;
            }

            result = m_teamRedEndTrans[index].position;
        }
        else
        {
            RiDebug.LogError("There isn't none team type end position");
        }

        return result;
    }

    private void SetDoorEffectLoop(TeamType team, int idx, bool isLoop)
    {
        if (m_redDoorEffects == null)
        {
            return;
        }

        if (idx < 0 || idx >= m_redDoorEffects.Count)
        {
            RiDebug.LogErrorFormat("idx : {0} is out of range: {1}", idx, m_redDoorEffects.Count);
            return;
        }

        // The MainModule copy writes through to the particle system, as in SetupVisualization.
        if (team == TeamType.Red)
        {
            ParticleSystem.MainModule redTeamParticle = m_redDoorEffects[idx].main;
            redTeamParticle.loop = isLoop;
        }
        else
        {
            ParticleSystem.MainModule blueTeamParticle = m_blueDoorEffects[idx].main;
            blueTeamParticle.loop = isLoop;
        }
    }

    private void SetDoorEffectLifeTime(TeamType team, int idx, float lifeTime)
    {
        if (m_redDoorEffects == null)
        {
            return;
        }

        if (idx < 0 || idx >= m_redDoorEffects.Count)
        {
            RiDebug.LogErrorFormat("idx : {0} is out of range: {1}", idx, m_redDoorEffects.Count);
            return;
        }

        if (team == TeamType.Red)
        {
            ParticleSystem.MainModule redTeamParticle = m_redDoorEffects[idx].main;
            // Multiplies each particle's start lifetime; OnCarLoaded passes 1.0.
            redTeamParticle.startLifetimeMultiplier = lifeTime;
        }
        else
        {
            ParticleSystem.MainModule blueTeamParticle = m_blueDoorEffects[idx].main;
            blueTeamParticle.startLifetimeMultiplier = lifeTime;
        }
    }

    private Transform Get3DCameraTrans()
    {
        // Gives null when no camera object is set; the result is passed to the name-tag setup.
        if (null == m_car3DCameraObj)
        {
            return null;
        }

        return m_car3DCameraObj.transform;
    }

    // animation
    private void PlayAnimator(string animationName)
    {
        // Without an animator nothing plays. Otherwise the state is started by name.
        if (null == m_animatorObj)
        {
            return;
        }

        m_animatorObj.Play(animationName);
    }

    private void PlayCoinAnimation()
    {
        // coin
        Hashtable initBlueHash = new Hashtable();
        // Team texts count from m_wager down to 0 over 2 s while the total counts from 0 to
        // m_totalWager. With a wager of 100 and a total of 400, the teams go 100→0 and the total
        // 0→400. Only the total tween's completion continues the sequence.
        initBlueHash.Add("time", COIN_AMOUNT_TIME);
        initBlueHash.Add("from", m_wager);
        initBlueHash.Add("to", 0);
        initBlueHash.Add("onupdate", "SetTeamBlueCoinText");
        iTween.ValueTo(base.gameObject, initBlueHash);

        Hashtable initRedHash = new Hashtable();
        initRedHash.Add("time", COIN_AMOUNT_TIME);
        initRedHash.Add("from", m_wager);
        initRedHash.Add("to", 0);
        initRedHash.Add("onupdate", "SetTeamRedCoinText");
        iTween.ValueTo(base.gameObject, initRedHash);

        Hashtable initTotalHash = new Hashtable();
        initTotalHash.Add("time", COIN_AMOUNT_TIME);
        initTotalHash.Add("from", 0);
        initTotalHash.Add("to", m_totalWager);
        initTotalHash.Add("onupdate", "SetTeamTotalCoinText");
        initTotalHash.Add("oncomplete", "SetTeamTotalCoinTextFinish");
        iTween.ValueTo(base.gameObject, initTotalHash);

        bool isSoft = m_currencyType == Currency.Soft;

        // Turns on only the active currency's particle systems, the ones SetupVisualization gave a
        // start speed.
        m_blueCoinParticleSystem.gameObject.SetActive(isSoft);
        m_redCoinParticleSystem.gameObject.SetActive(isSoft);
        m_blueGoldParticleSystem.gameObject.SetActive(!isSoft);
        m_redGoldParticleSystem.gameObject.SetActive(!isSoft);
    }

    private void SetTeamBlueCoinText(int amount)
    {
        // N0 adds group separators and drops decimals using the current culture, so 12345 shows as
        // "12,345" under en-US.
        m_blueCoinText.text = amount.ToString("N0");
    }

    private void SetTeamRedCoinText(int amount)
    {
        m_redCoinText.text = amount.ToString("N0");
    }

    private void SetTeamTotalCoinText(int amount)
    {
        m_totalCoinText.text = amount.ToString("N0");
    }

    private void SetTeamTotalCoinTextFinish()
    {
        // The finish event goes out 1 s after the total counter completes.
        Services.Get<TimerManager>().Schedule(1.0f, (_) =>
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.MatchMakingLoading_LoadFinish, null);
        });
    }

    private EventResult OnMainGameCreateFinish(System.Object data)
    {
        // The reverse slide, 115 back to -300, has no completion callback.
        Hashtable initHash = new Hashtable();
        initHash.Add("time", BOTTOM_UI_SLIDE_TIME);
        initHash.Add("from", BOTTOM_ROOT_TARGET_POS);
        initHash.Add("to", BOTTOM_ROOT_INIT_POS);
        initHash.Add("onupdate", "SetBottomUIPos");
        iTween.ValueTo(base.gameObject, initHash);

        PlayFinishAnimation();

        // Registered here rather than in Init, so game steps before creation finishes are ignored.
        m_eventListener.ListenForEvent(EGameEvents.MainGame_GameStepChanged, OnGameStepChanged);

        return null;
    }

    private EventResult OnGameStepChanged(System.Object eventData)
    {
        // The event data must be a boxed GameStep; any other type throws InvalidCastException on
        // unboxing.
        GameStep newGameStep = (GameStep)eventData;
        switch (newGameStep)
        {
            case GameStep.CountDownToStart:
                m_eventListener.StopListeningForEvent(EGameEvents.MiniMap_PlayerAddRequest);
                m_animatorObj.enabled = false;
                
                // Fades the white screen alpha from 1 to 0 over 0.8 s, then SetWhiteImgAlphaFinish
                // hides the loading UI.
                Hashtable initHash = new Hashtable();
                initHash.Add("time", 0.8f);
                initHash.Add("from", 1.0f);
                initHash.Add("to", 0.0f);
                initHash.Add("onupdate", "SetWhiteImgAlpha");
                initHash.Add("oncomplete", "SetWhiteImgAlphaFinish");
                iTween.ValueTo(base.gameObject, initHash);
                break;
            default:
                break;
        }

        return null;
    }

    private void SetWhiteImgAlpha(float value)
    {
        // color returns a copy, so the changed alpha has to be assigned back.
        Color tempColor = m_whiteScreen.color;
        tempColor.a = value;
        m_whiteScreen.color = tempColor;
    }

    private void SetWhiteImgAlphaFinish()
    {
        MainUiManager.Instance.HideMatchMakingLoadingUI();
    }
}
