using ELNONEX.AI.Parser;
using ELNONEX.AI.Utility;
using ELNONEX.Chest;
using ELNONEX.Countly;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using static ELNONEX.HTTPRequests.GetProfile;
using ELNONEX.Input;
using ELNONEX.RB.Data;
using ELNONEX.SDK;
using ELNONEX.Service;
using ELNONEX.Utils;
using Ri.Social;
using ELNONEX.StateManagement;
using ri;
using System;
using UnityEngine;

namespace ELNONEX {
    public class RiEngine : MonoBehaviour {
        public static RiEngine Instance = null;

        private const int CHECK_NETWORK_EVERY_X_FRAME = 3;

        private static bool m_servicesInited;
        private EventManager m_eventMgr;
        private StateManager m_stateMgr;
        private InputManager m_inputMgr;

        private float m_deltaTime;
        private int m_frame = -1;

        private float m_lastPauseTime = -1f;
        public GameObject Reporter;
        public bool isIgnoreOverTimeRestart = false;

        private GameObject m_CkeckNetworkPopup;

        public StateManager StateMgr {
            get {
                return m_stateMgr;
            }
        }

        private void Awake() {
            CountlyNative.Init();
            SetUpDebug();
        }

        private void SetUpDebug() {
#if (UNITY_EDITOR || DEVELOPMENT_BUILD)
            if (Reporter != null)
                Reporter.SetActive(true);
#else
            if (Reporter != null)
                Reporter.SetActive(false);
#endif
        }

        private void Start() {
            Application.logMessageReceived += OnLogMsgReceived;

            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Application.runInBackground = true;

            Instance = this;
            DontDestroyOnLoad(this);


            if (!m_servicesInited) {
                Services.Set(new CameraService());
                Services.Set(new EventManager());
                Services.Set(new IAPManager());
                Services.Set(new PlayerManager());
                Services.Set(new ResourceManager());
                Services.Set(new MainGameDataManager());
                Services.Set(new StadiumDataService());
                Services.Set(new HttpRequestManager());
                Services.Set(new TimerManager());
                Services.Set(new MatchVariablesDataObject());
                Services.Set(new NetworkDataManager());
                Services.Set(new DebugDataManager()).LoadData();
                Services.Set(new BehaviorParser());
                Services.Set(new CarResSettings());
                Services.Set(new SlotSettingService());
                Services.Set(new CareerModeService());
                Services.Set(new RateMeService());
                Services.Set(new DoorManager());
                
                Services.Set(new BoostTrailService());
                Services.Set(new FlipTrailService());
                Services.Set(new ELNONEX.Challenge.ChallengeManager(new ELNONEX.Challenge.RealTimeTransportLayer()));

                Services.Set(new OnlineStatusChecker());
                Services.Set(new ProfileImageService());

                Services.Set(new ELNONEX.Networking.Realtime.RTAService());

                Services.Set(new QualityService());
                Services.Set(new VibrationService());
                
                Services.Set(new DailyBonusService());
                Services.Set(new GarageService());
                Services.Set(new NewsCenterServices());

                Services.Set(new AchievementService());
                
                Services.Set(new CreateMatchService());
                Services.Set(new AIService());            
                Services.Set(new SocialManager());
                Services.Set(new TournamentService());
                Services.Set(new InviteRewardService());
                Services.Set(new InputProcessor());
                Services.Set(new GameVehicleManager());
                Services.Set(new CubemapService());
                Services.Set(new QRCodeService());
                Services.Set(new CensorService());
                Services.Set(new MiniGameService());
                Services.Set(new SkillCardService());
                Services.Set(new ChestService());
                Services.Set(new GameInventoryServices());
                Services.Set(new CalendarService());
                Services.Set(new DailyDealService());

                QualityService.QualityType qualityType = Services.Get<QualityService>().GetQualityType();
                Services.Get<QualityService>().ApplyQualityType(qualityType);
                m_servicesInited = true;
            }

            m_eventMgr = Services.Get<EventManager>();
            m_stateMgr = new StateManager();

            m_inputMgr = new InputManager();

            Services.Set(new SpeechToText());
            Services.Set(new FriendsService());
            Services.Set<IChatService>(new IRCChat());
            Services.Set(new ELNONEX.Notification.NotificationManager());

            LocalizationManager.LogFunction = RiDebug.Log;
            string sysLang = GameUtil.GetSystemLang();
            LocalizationManager.StartLoad(string.Format("{0}/Localization/{1}.bytes", Application.streamingAssetsPath, sysLang), OnLocalizationLoaded);
        }

        private void OnLogMsgReceived(string condition, string stacktrace, LogType type) {
            if (type == LogType.Exception) {
                CountlyNative.SendException(condition + "\n;;;;\n" + stacktrace);
            }
        }

        private void OnLocalizationLoaded() {
            m_stateMgr.ChangeState(new InitLoadingState(m_stateMgr));
        }

        #region Pause / Unpause

        public void OnApplicationPause(bool pauseStatus) {
            RiDebug.LogColor("RiEngine", "red", "OnApplicationPause: " + pauseStatus);
            // unpause.
            if (!pauseStatus && m_lastPauseTime > 0f) {
                CountlyNative.OnStart();

                if (m_eventMgr != null) {
                    m_eventMgr.SendEvent(207);
                }

                // Timeout.
                if (Time.realtimeSinceStartup - m_lastPauseTime > 20f && !isIgnoreOverTimeRestart) {
                    Services.Get<EventManager>().SendEvent(593);
                    m_lastPauseTime = -1f;
                    return;
                }

                if (Services.Has<ELNONEX.Networking.Realtime.RTAService>()) {
                    Services.Get<ELNONEX.Networking.Realtime.RTAService>().Reconnect();
                }

                if (Time.realtimeSinceStartup - m_lastPauseTime > 15f &&
                   m_stateMgr != null && m_stateMgr.CurrentState != null && m_stateMgr.CurrentState is BulletPhysWorldState &&
                    Services.Get<MainGameDataManager>().EntryFee > 0) {
                    BulletPhysWorldState bps = m_stateMgr.CurrentState as BulletPhysWorldState;
                    IGameFlowManager gameFlowMgr = bps.GetFlowManager();
                    if (gameFlowMgr != null &&
                        (gameFlowMgr.GetCurrentStep() == RB.Enums.GameStep.CountDownToStart
                            || gameFlowMgr.GetCurrentStep() == RB.Enums.GameStep.Playing
                            || gameFlowMgr.GetCurrentStep() == RB.Enums.GameStep.Replay
                            || gameFlowMgr.GetCurrentStep() == RB.Enums.GameStep.Scored))
                    {
                        m_eventMgr.SendEvent(609);
                        Services.Get<MainGameDataManager>().m_teamRedNames = null;
                        Services.Get<MainGameDataManager>().m_teamBlueNames = null;
                        m_eventMgr.SendEvent(752);
                        PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) => {
                            p_popup.transform.SetAsLastSibling();
                            p_popup.SetTitleText(LocalizationManager.Localize(52));
                            p_popup.SetBodyText(LocalizationManager.Localize(91));
                        });
                    }
                }
                m_lastPauseTime = -1f;
            }
            else if (pauseStatus) {
                if (m_eventMgr != null) m_eventMgr.SendEvent(206);
                CountlyNative.OnStop();

                if (Services.Has<ELNONEX.Networking.Realtime.RTAService>()) {
                    Services.Get<ELNONEX.Networking.Realtime.RTAService>().Disconnect(true);
                }

                m_lastPauseTime = Time.realtimeSinceStartup;
            }

            if (Services.Has<CreateMatchService>()) {
                Services.Get<CreateMatchService>().OnAppPause(pauseStatus);
            }
        }

        #endregion

        private void OnApplicationQuit() {
            if (m_eventMgr != null) m_eventMgr.SendEvent(208);
        }

        public void Initialize(ProfileDataRoot p_data) {

            if (ServiceLocator<TenjinSDKManager>.Instance != null) {
                ServiceLocator<TenjinSDKManager>.Instance.Initialize();
            }

            InitServices(p_data);
        }

        private void InitServices(ProfileDataRoot p_data) {

        }

        private void Update() {
            LocalizationManager.Update();

            m_frame++;
            if (m_frame % CHECK_NETWORK_EVERY_X_FRAME == 0) {
                CkeckNetwork();
            }

            m_deltaTime = Time.deltaTime;

            if (m_stateMgr != null)
                m_stateMgr.Update(m_deltaTime);

            if (m_inputMgr != null) {
                m_inputMgr.Update(m_deltaTime);
            }

            if (m_eventMgr != null) m_eventMgr.SendEvent(621, Time.deltaTime);
        }

        private void FixedUpdate() {
            if (m_eventMgr != null) m_eventMgr.SendEvent(622, Time.deltaTime);
        }

        private void LateUpdate() {
            if (m_eventMgr != null) m_eventMgr.SendEvent(623, Time.deltaTime);
        }

        private void CkeckNetwork() {

            if (RiEngine.Instance.StateMgr == null || RiEngine.Instance.StateMgr.CurrentState == null)
                return;
            if (RiEngine.Instance.StateMgr.CurrentState is BulletPhysWorldState)
                return;

            if (!Tools.Network.CheckNetwork()) {
                if (m_CkeckNetworkPopup == null) {
                    PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) => {
                        m_CkeckNetworkPopup = p_popup.gameObject;
                        p_popup.transform.SetAsLastSibling();
                        p_popup.SetTitleText(LocalizationManager.Localize(11));
                        p_popup.SetBodyText(LocalizationManager.Localize(12));
                        p_popup.SetButtonCount(0);
                        p_popup.SetClosable(false);
                        p_popup.ShowLoadingSpinner(true);
                    }, true);

                }
            } else
            {
                if (m_CkeckNetworkPopup != null) {
                 
                    PopupManager.Instance.CloseWindow(m_CkeckNetworkPopup);
                 
                    ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(593);
                }
            }
        }
    }
}
