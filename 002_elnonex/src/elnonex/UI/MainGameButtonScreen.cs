/*
 * Builds the in-match HUD button layer from a prefab: pause, camera switch, controller picker,
 * emoji chat and a network/frame-rate indicator. The constructor loads the prefab first, because
 * every setup step looks up children of Root, and then wires each group in turn. Game events
 * arrive through one GameEventListener whose handlers show, hide or move these controls. In
 * multiplayer with a DedicatedClient, two self-rescheduling timers sample latency and frame rate
 * into small meter values that UpdatePerformanceMeter turns into an icon, a colour and a pulse.
 * Destroy must run to drop the listener and the pending meter timers.
 */
namespace ELNONEX.UI
{
    using ri;
    using ri.Joystick;
    using ri.MainGame;
    using ELNONEX.Event;
    using ELNONEX.Networking.Client;
    using ELNONEX.Utils;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// HUD screen for the main match; all its controls are looked up by name or path under the
    /// loaded prefab's Root.
    /// </summary>
    public class MainGameButtonScreen : ScreenBase
    {
        #region Fields

        /// <summary>
        /// Hidden in multiplayer and while the first-time tutorial should start; ShowPauseBtn
        /// toggles it later.
        /// </summary>
        private GameObject _pauseButton;

        private GameObject _groupVoice;

        /// <summary>
        /// The talk buttons are assigned only in SetupVoiceButton's multiplayer branch, so
        /// OnShowTalkBtn checks both for null before use.
        /// </summary>
        private GameObject _talkOnButton;

        private GameObject _talkOffButton;

        private Image _cameraImage;

        private GameObject _cameraSwitchButton;

        /// <summary>
        /// Emoji ids passed to SendEmojiRequest; GetEmojiContent draws ids below 505 as an inline
        /// sprite and larger ids, such as the text ones, as localized text.
        /// </summary>
        private const ushort EMOJI_CRY = 501;
        private const ushort EMOJI_ANGRY = 502;
        private const ushort EMOJI_LIKE = 503;
        private const ushort EMOJI_HAPPY = 504;
        private const ushort EMOJI_SPLIT = 505;

        private const ushort EMOJI_TEXT_1 = 1361;
        private const ushort EMOJI_TEXT_2 = 1362;
        private const ushort EMOJI_TEXT_3 = 1363;
        private const ushort EMOJI_TEXT_4 = 1364;
        private const ushort EMOJI_TEXT_5 = 1365;
        private const ushort EMOJI_TEXT_6 = 1366;

        /// <summary>
        /// Parallel arrays with one slot per child of GroupEmojiContents; both stay null in single
        /// player, where the emoji group is hidden.
        /// </summary>
        private EmojiView[] m_emoji = null;
        private Timer[] m_emojiElementsTimer = null;
        private GameObject m_groupEmoji = null;
        private GameObject m_groupEmojiButtons = null;
        private GameObject m_groupEmojiContents = null;
        private GameObject m_emojiOnButton = null;
        private GameObject m_emojiOffButton = null;

        /// <summary>
        /// Ring-buffer cursor over m_emoji; starts at -1 so the first increment in ShowEmojiContent
        /// selects slot 0.
        /// </summary>
        private int m_topIndex = -1;

        private Image _controllerImage;

        private GameObject _controllerButton;

        private GameObject _controllerButton6;

        private GameObject _controllerButton7;

        private GameObject _controllerButton8;

        private GameObject _controllerButton9;



        private GameObject m_imageBackground = null;

        private Text m_textPerformance;

        private Button m_buttonWifi;

        private Image _wifiImage;

        /// <summary>
        /// Colours for the performance text: red and orange pair with a pulsing icon, yellow and
        /// green with a still one.
        /// </summary>
        private readonly Color COLOR_RED = Color.red;

        private readonly Color COLOR_ORANGE = new Color(1f, 0.65f, 0f);

        private readonly Color COLOR_YELLOW = Color.yellow;

        private readonly Color COLOR_GREEN = Color.green;

        /// <summary>
        /// Running TimeframesMissed total seen at the previous lag tick; the difference gives the
        /// frames missed in one interval.
        /// </summary>
        private int _previousPacketLoss = 0;

        private Timer _lagUpdateTimer;

        private Timer m_fpsUpdateTimer;

        /// <summary>
        /// Meter values run from 0 (worst) to 4 (best); -1 means no sample has been taken yet.
        /// </summary>
        private int m_latencyMeter = -1;
        private int m_fpsMeter = -1;

        private const float LAG_UPDATE_DURATION = 0.5f;

        private const float FPS_UPDATE_DURATION = 0.5f;

        private GameEventListener _eventListener;

        /// <summary>
        /// Baseline frame count and real time for the next frame-rate sample; both are reset at
        /// every sample.
        /// </summary>
        private int m_lastFrameCount = 0;

        private float m_lastTime = 0.0f;

        private int m_fps = 0;

        private int m_latency = 0;

        /// <summary>
        /// Keeps the pulse tween from being restarted on every tick while the bad state lasts.
        /// </summary>
        private bool m_isPlayingPerformanceAnim = false;

        /// <summary>
        /// Both top anchors are hidden during replays and in record mode, and shown again when a
        /// replay ends.
        /// </summary>
        private GameObject m_RightAnchor;
        private GameObject m_LeftAnchor;

        #endregion

        #region Constructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="MainGameButtonScreen" /> class.
        /// </summary>
        public MainGameButtonScreen()
        {
            // LoadScreen must run before the setup calls, since each of them reads children of
            // Root.
            this.LoadScreen("Assets/Bundles/UIPrefabs/MainGameButtonScreen.prefab", CanvasType.Normal, true, "ui_maingamebutton");
            this.SetupPauseButton();
            this.SetupEmojiButton();
            this.SetupCameraSwitchButton();
            this.SetupControllerButton();
            this.SetupWifi();
            this.SetupPracticeText();
            this.SetupEvents();
        }

        #endregion

        #region methods

        private void SetupPauseButton()
        {
            // Also caches the two top anchors that the replay and record-mode handlers toggle.
            this._pauseButton = Root.FindChildByPath("Button_Pause");
            m_RightAnchor = Root.FindChildByPath("TopRightAnchor");
            m_LeftAnchor = Root.FindChildByPath("TopLeftAnchor");
            // Either condition hides the button; the click handler is registered in every case.
            if (!Services.Get<NetworkDataManager>().IsSinglePlayer())
            {
                this._pauseButton.SetActive(false);
            }
            if (FtueStatus.ShouldStart())
            {
                this._pauseButton.SetActive(false);
            }
            this.SetEventOnClick(Root, "Button_Pause", this.OnPauseClicked);
           
        }

        private void SetupVoiceButton()
        {
            // In single player only the group is fetched and hidden, so both talk button fields
            // stay null.
            if (Services.Get<NetworkDataManager>().IsSinglePlayer())
            {
                this._groupVoice = Root.FindChildByPath("GroupVoice");
                this._groupVoice.SetActive(false);
                
            }
            else
            {
                this._groupVoice = Root.FindChildByPath("GroupVoice");
                this._talkOnButton = Root.FindChildByPath("Button_TalkOn");
                this._talkOffButton = Root.FindChildByPath("Button_TalkOff");
                this._groupVoice.SetActive(true);
                this._talkOnButton.SetActive(false);
                this._talkOffButton.SetActive(true);
            }

            // Handlers are registered in both modes.
            this.SetEventOnClick(Root, "Button_TalkOn", this.OnTalkOnClicked);
            this.SetEventOnClick(Root, "Button_TalkOff", this.OnTalkOffClicked);
        }

        private void SetupEmojiButton()
        {
            if (Services.Get<NetworkDataManager>().IsSinglePlayer())
            {
                this.m_groupEmoji = Root.FindChildByPath("GroupEmoji");
                this.m_groupEmoji.SetActive(false);
            }
            else
            {
                // Panel starts closed: the choice buttons are hidden and only the opening button
                // is visible.
                this.m_groupEmoji = Root.FindChildByPath("GroupEmoji");
                this.m_groupEmojiButtons = Root.FindChildByPath("GroupEmojiButton");
                this.m_groupEmojiContents = Root.FindChildByPath("GroupEmojiContents");
                this.m_emojiOnButton = Root.FindChildByPath("Button_EmojiOn");
                this.m_emojiOffButton = Root.FindChildByPath("Button_EmojiOff");
                this.m_groupEmoji.SetActive(true);
                this.m_groupEmojiButtons.SetActive(false);
                this.m_emojiOnButton.SetActive(false);
                this.m_emojiOffButton.SetActive(true);

                // Both arrays are sized by the child count; each child is expected to carry an
                // EmojiView, because the loop dereferences it directly.
                this.m_emoji = new EmojiView[this.m_groupEmojiContents.transform.childCount];
                this.m_emojiElementsTimer = new Timer[this.m_groupEmojiContents.transform.childCount];
                for (int i = 0; i < this.m_groupEmojiContents.transform.childCount; i++)
                {
                    this.m_emoji[i] = this.m_groupEmojiContents.transform.GetChild(i).GetComponent<EmojiView>();
                    // Every slot starts hidden and appears only when ShowEmojiContent fills it.
                    this.m_emoji[i].gameObject.SetActive(false);
                }
            }

            // Click handlers are registered whether or not the emoji group is in use.
            this.SetEventOnClick(Root, "Button_EmojiOn", this.OnEmojiOnClicked);
            this.SetEventOnClick(Root, "Button_EmojiOff", this.OnEmojiOffClicked);
            this.SetEventOnClick(Root, "ButtonLike", this.OnEmojiOnLikeClicked);
            this.SetEventOnClick(Root, "ButtonAngry", this.OnEmojiOnAngryClicked);
            this.SetEventOnClick(Root, "ButtonCry", this.OnEmojiOnCryClicked);
            this.SetEventOnClick(Root, "ButtonHappy", this.OnEmojiOnHappyClicked);
            this.SetEventOnClick(Root, "ButtonText1", this.OnEmojiOnText1Clicked);
            this.SetEventOnClick(Root, "ButtonText2", this.OnEmojiOnText2Clicked);
            this.SetEventOnClick(Root, "ButtonText3", this.OnEmojiOnText3Clicked);
            this.SetEventOnClick(Root, "ButtonText4", this.OnEmojiOnText4Clicked);
            this.SetEventOnClick(Root, "ButtonText5", this.OnEmojiOnText5Clicked);
            this.SetEventOnClick(Root, "ButtonText6", this.OnEmojiOnText6Clicked);
        }

        private void SetupControllerButton()
        {
            // FindChild looks up by name here rather than by path; the names are used exactly as
            // they stand in the prefab.
            this._controllerButton = Root.FindChild("Cotroller");
            this._controllerButton6 = Root.FindChild("Cotroller_6");
            this._controllerButton7 = Root.FindChild("Cotroller_7");
            this._controllerButton8 = Root.FindChild("Cotroller_8");
            this._controllerButton9 = Root.FindChild("Cotroller_9");
            // The icon of the main controller button, refreshed by SetControllerImage.
            this._controllerImage = this._controllerButton.GetComponent<Image>();
            // Every controller button starts hidden; ShowControllerBtn reveals the main one and
            // ShowControllerBtns swaps in the four choices.
            if (this._controllerButton != null)
            {
                this.SetEventOnClick(Root, "Cotroller", this.OnCotrollerClick);
                this._controllerButton.SetActive(false);
            }
            
            if (this._controllerButton6 != null)
            {
                this.SetEventOnClick(Root, "Cotroller_6", this.OnCotroller6Click);
                this._controllerButton6.SetActive(false);
            }
            
            if (this._controllerButton7 != null)
            {
                this.SetEventOnClick(Root, "Cotroller_7", this.OnCotroller7Click);
                this._controllerButton7.SetActive(false);
            }

            if (this._controllerButton8 != null)
            {
                this.SetEventOnClick(Root, "Cotroller_8", this.OnCotroller8Click);
                this._controllerButton8.SetActive(false);
            }

            if (this._controllerButton9 != null)
            {
                this.SetEventOnClick(Root, "Cotroller_9", this.OnCotroller9Click);
                this._controllerButton9.SetActive(false);
            }

            // In Practice_HitBall the main button is hidden again here; ShowControllerBtn also
            // keeps it hidden in all four practice modes.
            if (Services.Get<NetworkDataManager>().GameMode == ELNONEX.GameMode.Practice_HitBall)
            {
                this._controllerButton.gameObject.SetActive(false);
            }
        }

        private void SetupCameraSwitchButton()
        {
            this._cameraSwitchButton = Root.FindChild("Button_CameraSwitch");
            // The camera icon sits under a child named "icon"; SetCameraType swaps its sprite.
            this._cameraImage = this._cameraSwitchButton.transform.Find("icon").GetComponentInChildren<Image>();
            this.SetEventOnClick(Root, "Button_CameraSwitch", this.OnCameraSwitchClicked);
            // Shows the icon for the camera mode already stored in MainGameDataManager.
            this.SetCameraType(Services.Get<MainGameDataManager>().CameraMode);
        }

        private void SetupWifi()
        {
            // The wifi button is shown only in multiplayer; clicking it toggles the latency text.
            this.m_buttonWifi = Root.FindChildByPath("WifiBackground").GetComponent<Button>();
            if (null != this.m_buttonWifi)
            {
                this.m_buttonWifi.onClick.AddListener(this.OnButtonWifiClicked);
                this.m_buttonWifi.gameObject.SetActive(!Services.Get<NetworkDataManager>().IsSinglePlayer());
            }

            this.m_textPerformance = Root.FindChildByPath("TopRightAnchor/TextPerformance").GetComponent<Text>();
            this._wifiImage = Root.FindChildByPath("WifiBackground/WifiImage").GetComponent<Image>();

            // Seeds the frame-rate baseline so the first UpdateFps measures from screen creation.
            this.m_lastFrameCount = Time.frameCount;
            this.m_lastTime = Time.realtimeSinceStartup;

            // Without a DedicatedClient no timer runs, so m_latencyMeter stays -1 and
            // UpdatePerformanceMeter is never reached.
            if (Services.Has<DedicatedClient>())
            {
                // Each callback schedules its own next run, so these fields always hold the latest
                // handle, which Destroy removes.
                this._lagUpdateTimer = Services.Get<TimerManager>().Schedule(LAG_UPDATE_DURATION, UpdateLagMeter);
                this.m_fpsUpdateTimer = Services.Get<TimerManager>().Schedule(FPS_UPDATE_DURATION, UpdateFps);
            }
        }

        private void SetupPracticeText()
        {
            this.m_imageBackground = Root.FindChildByPath("ImageBackground");
            if (null != m_imageBackground)
            {
                this.m_imageBackground.SetActive(false);
                // The background starts hidden and is shown only in the four practice modes while
                // the tutorial should start.
                switch(Services.Get<NetworkDataManager>().GameMode)
                {
                    case GameMode.Practice_HitBall:
                    case GameMode.Practice_HitBallWithBoost:
                    case GameMode.Practice_HitBallWithBrake:
                    case GameMode.Practice_HitBallWithJump:
                        // true && ShouldStart() equals ShouldStart(), so the tutorial status alone
                        // decides.
                        this.m_imageBackground.SetActive(true && FtueStatus.ShouldStart());
                        break;
                }
            }
        }

        private void SetupEvents()
        {
            // Every handler here returns null as its EventResult.
            this._eventListener = new GameEventListener();
            if (this._eventListener != null)
            {
                this._eventListener.ListenForEvent(EGameEvents.MainGame_ShowPauseBtn, this.OnShowPauseBtn);
                this._eventListener.ListenForEvent(EGameEvents.MainGame_ShowTalkBtn, this.OnShowTalkBtn);
                this._eventListener.ListenForEvent(EGameEvents.MainGame_CameraTypeChanged, this.OnCameraTypeChanged);
                this._eventListener.ListenForEvent(EGameEvents.Replay_Start, OnReplayStart);
                this._eventListener.ListenForEvent(EGameEvents.Replay_End, OnReplayEnd);
                this._eventListener.ListenForEvent(EGameEvents.VirtualJoystick_SendControllSize, this.OnSendControllSize);
                this._eventListener.ListenForEvent(EGameEvents.FTUE_SET_CAMERA_SWITCH, this.OnFtueSetCameraSwitch);
                this._eventListener.ListenForEvent(EGameEvents.UI_QuickPlayStreak_RecordModeButtonClicked, OnRecordMode);
                this._eventListener.ListenForEvent(EGameEvents.NetworkClient_EmojiResponse, OnEmojiResponse);
            }
        }

        private void OnButtonWifiClicked()
        {
            // Toggles visibility from the current hierarchy state, so each click flips it.
            this.m_textPerformance.gameObject.SetActive(!this.m_textPerformance.gameObject.activeInHierarchy);
        }

        /// <summary>
        /// Removes the listener and both pending meter timers before base.Destroy, so no callback
        /// reaches UI objects after teardown.
        /// </summary>
        public override void Destroy()
        {
            if (this._eventListener != null)
            {
                this._eventListener.Destroy();
                this._eventListener = null;
            }

            if (this._lagUpdateTimer != null)
            {
                Services.Get<TimerManager>().Remove(this._lagUpdateTimer);
                this._lagUpdateTimer = null;
            }

            if (this.m_fpsUpdateTimer != null)
            {
                Services.Get<TimerManager>().Remove(this.m_fpsUpdateTimer);
                this.m_fpsUpdateTimer = null;
            }

            base.Destroy();
        }

        /// <summary>
        /// Controls the pause button and the main controller button together.
        /// </summary>
        public void ShowPauseBtn(bool isShow)
        {
            if (this._pauseButton != null)
            {
                this._pauseButton.SetActive(isShow);
            }

            this.ShowControllerBtn(isShow);
        }

        /// <summary>
        /// In the four practice modes the controller button is forced hidden whatever isShow is;
        /// otherwise it follows isShow.
        /// </summary>
        public void ShowControllerBtn(bool isShow)
        {
            if (this._controllerButton != null)
            {
                if (Services.Get<NetworkDataManager>().GameMode == GameMode.Practice_HitBall ||
                    Services.Get<NetworkDataManager>().GameMode == GameMode.Practice_HitBallWithBoost ||
                    Services.Get<NetworkDataManager>().GameMode == GameMode.Practice_HitBallWithBrake ||
                    Services.Get<NetworkDataManager>().GameMode == GameMode.Practice_HitBallWithJump)
                {
                    this._controllerButton.SetActive(false);
                }
                else
                {
                    this._controllerButton.SetActive(isShow);
                    if (isShow)
                    {
                        // When shown, the icon is refreshed from the local player's current
                        // joystick type.
                        this.SetControllerImage(Services.Get<PlayerManager>().GetLocalPlayer().JoyStickType);
                    }
                }
            }
        }

        /// <summary>
        /// Merges the two meters by taking the first matching band from worst to best. For example,
        /// latency meter 4 and fps meter 2 give 2: sprite "wifi-2", orange text and a pulsing icon.
        /// An fps meter of -1 matches no band, so latency alone decides.
        /// </summary>
        private void UpdatePerformanceMeter()
        {
            // With no latency sample the icon is hidden and the frame rate is not considered.
            if (m_latencyMeter == -1)
            {
                this._wifiImage.enabled = false;
                return;
            }

            int resultIndex = -1;

            if (m_latencyMeter == 0 || m_latencyMeter == 1 || m_fpsMeter == 1)
            {
                resultIndex = 1;
            }
            else if (m_latencyMeter == 2 || m_fpsMeter == 2)
            {
                resultIndex = 2;
            }
            else if (m_latencyMeter == 3 || m_fpsMeter == 3)
            {
                resultIndex = 3;
            }
            else
            {
                resultIndex = 4;
            }

            Services.Get<ResourceManager>().LoadSprite("wifi-" + resultIndex, "JoyStickAtlas", this._wifiImage, "ui_joystick");
            this._wifiImage.enabled = true;

            // Bands 1 and 2 start a looping ping-pong scale from 0.8 to 1.1 over 0.5 s, only once
            // while the flag is set.
            if (resultIndex == 0 || resultIndex == 1 || resultIndex == 2)
            {
                if (!m_isPlayingPerformanceAnim)
                {
                    m_isPlayingPerformanceAnim = true;
                    this._wifiImage.transform.localScale = Vector3.one * 0.8f;
                    iTween.ScaleTo(this._wifiImage.gameObject, iTween.Hash("scale", new Vector3(1.1f, 1.1f, 1.1f), "time", 0.5f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.pingPong));
                }

                if (resultIndex == 2)
                {
                    this.UpdatePerformanceTextColor(COLOR_ORANGE);
                }
                else
                {
                    this.UpdatePerformanceTextColor(COLOR_RED);
                }
            }
            else
            {
                // Bands 3 and 4 stop the pulse and reset the scale to 1.
                if (m_isPlayingPerformanceAnim)
                {
                    m_isPlayingPerformanceAnim = false;
                    this._wifiImage.transform.localScale = Vector3.one;
                    iTween.Stop(this._wifiImage.gameObject);
                }

                if (resultIndex == 3)
                {
                    this.UpdatePerformanceTextColor(COLOR_YELLOW);
                }
                else if (resultIndex == 4)
                {
                    this.UpdatePerformanceTextColor(COLOR_GREEN);
                }
            }
        }

        private void UpdatePerformanceText()
        {
            // Shows only latency, even when called from UpdateFps.
            this.m_textPerformance.text = string.Format("{0} ms", this.m_latency);
        }

        private void UpdatePerformanceTextColor(Color color)
        {
            this.m_textPerformance.color = color;
        }

        /// <summary>
        /// Scores latency in ms together with timeframes missed since the last tick. At or above
        /// 5000 ms gives 0; at least 500 ms or more than 7 missed gives 1; 200 ms or more than 5
        /// gives 2; 100 ms or more than 1 gives 3; anything else gives 4. Example: 150 ms with 3
        /// missed gives 3, yellow.
        /// </summary>
        private void UpdateLagMeter(Timer timer)
        {
            this.m_latency = Services.Get<DedicatedClient>().GetLatency();

            NetworkDataManager networkData = Services.Get<NetworkDataManager>();
            // TimeframesMissed is a running total, so it is differenced against the previous tick
            // and then stored for the next one.
            int packetLoss = networkData.TimeframesMissed - this._previousPacketLoss;
            this._previousPacketLoss = networkData.TimeframesMissed;

            if (this.m_latency >= 5000)
            {
                this.m_latencyMeter = 0;
            }
            else if (this.m_latency >= 500 || packetLoss > 7)
            {
                this.m_latencyMeter = 1;
            }
            else if (this.m_latency >= 200 || packetLoss > 5)
            {
                this.m_latencyMeter = 2;
            }
            else if (this.m_latency >= 100 || packetLoss > 1)
            {
                this.m_latencyMeter = 3;
            }
            else
            {
                this.m_latencyMeter = 4;
            }

            // Reschedules itself and keeps the new handle so Destroy can cancel it.
            this._lagUpdateTimer = Services.Get<TimerManager>().Schedule(LAG_UPDATE_DURATION, this.UpdateLagMeter);
            this.UpdatePerformanceMeter();
            this.UpdatePerformanceText();
        }

        /// <summary>
        /// Frame rate is the number of frames over real seconds since the previous sample. For
        /// example, 9 frames in 0.5 s gives 18, so meter 2; 14 frames gives 28, so meter 4. Bands:
        /// up to 15 is 1, up to 20 is 2, up to 25 is 3.
        /// </summary>
        private void UpdateFps(Timer timer)
        {
            float timeSpan = (Time.realtimeSinceStartup - this.m_lastTime);
            int frameCount = (Time.frameCount - this.m_lastFrameCount);
            this.m_lastFrameCount = Time.frameCount;
            this.m_lastTime = Time.realtimeSinceStartup;

            this.m_fps = Mathf.RoundToInt(frameCount / timeSpan);

            if (this.m_fps <= 15)
            {
                this.m_fpsMeter = 1;
            }
            else if (this.m_fps <= 20)
            {
                this.m_fpsMeter = 2;
            }
            else if (this.m_fps <= 25)
            {
                this.m_fpsMeter = 3;
            }
            else
            {
                this.m_fpsMeter = 4;
            }

            // UpdatePerformanceMeter is not called here, so a new fps meter shows up at the next
            // lag tick.
            this.UpdatePerformanceText();
            this.m_fpsUpdateTimer = Services.Get<TimerManager>().Schedule(FPS_UPDATE_DURATION, this.UpdateFps);
        }

        private EventResult OnCameraTypeChanged(object data)
        {
            // The event payload must be a CarCamera.CameraMode; the cast throws otherwise.
            this.SetCameraType((CarCamera.CameraMode)data);
            return null;
        }

        private EventResult OnReplayStart(object eventData)
        {
            if (null != m_RightAnchor)
            {
                m_RightAnchor.SetActive(false);
            }
            if (null != m_LeftAnchor)
            {
                m_LeftAnchor.SetActive(false);
            }
            return null;
        }

        private EventResult OnReplayEnd(object eventData)
        {
            if (null != m_RightAnchor)
            {
                m_RightAnchor.SetActive(true);
            }
            if (null != m_LeftAnchor)
            {
                m_LeftAnchor.SetActive(true);
            }
            return null;
        }

        /// <summary>
        /// Ignored while the tutorial should start and in multiplayer, which are the same cases in
        /// which SetupPauseButton hid the button.
        /// </summary>
        private EventResult OnShowPauseBtn(object eventData)
        {
            if (FtueStatus.ShouldStart())
            {
                return null;
            }
            if (!Services.Get<NetworkDataManager>().IsSinglePlayer())
            {
                return null;
            }
            // The payload must be a boxed bool.
            bool isShow = (bool)eventData;
            this.ShowPauseBtn(isShow);
            return null;
        }

        private EventResult OnShowTalkBtn(object eventData)
        {
            // The two talk buttons always show opposite states.
            bool isShow = (bool)eventData;
            if (this._talkOnButton != null)
            {
                this._talkOnButton.SetActive(isShow);
            }
            if (this._talkOffButton != null)
            {
                this._talkOffButton.SetActive(!isShow);
            }
            return null;
        }


        /// <summary>
        /// Moves the camera switch button relative to the controller size sent by the joystick.
        /// Example: canvas height 1080, controller height 400, button height 100, anchor y -20
        /// gives y = 560, so the button lands at -540. In left-handed play x is the canvas width
        /// minus the button width plus the anchor x; otherwise x is 0.
        /// </summary>
        private EventResult OnSendControllSize(object eventData)
        {
            Vector2 ctSize = (Vector2)eventData;
            RectTransform lfAnchor = ELNONEX.Utils.GameObjectUtils.GetChildComponentByPath<RectTransform>(Root, "TopLeftAnchor");
            RectTransform cameraSwitch = ELNONEX.Utils.GameObjectUtils.GetChildComponentByPath<RectTransform>(Root, "TopLeftAnchor/Button_CameraSwitch");
            float x = ServiceLocator<GameSettingsService>.Instance.Data.PlayLeftHanded ? MainUiManager.Instance.GetCanvasSize().x - cameraSwitch.sizeDelta.x + lfAnchor.anchoredPosition.x : 0;
            float y = (MainUiManager.Instance.GetCanvasSize().y - ctSize.y - cameraSwitch.sizeDelta.y) + lfAnchor.anchoredPosition.y;
            cameraSwitch.anchoredPosition = new Vector2(x, -y + 20);
            
            return null;
        }

        private EventResult OnFtueSetCameraSwitch(object eventData)
        {
            // The payload is a bool that directly sets the button's visibility.
            this._cameraSwitchButton.SetActive((bool)eventData);
            return null;
        }

        /// <summary>
        /// Hides both anchors; this handler never shows them again, but OnReplayEnd does.
        /// </summary>
        private EventResult OnRecordMode(object eventData)
        {
            this.m_RightAnchor.SetActive(false);
            this.m_LeftAnchor.SetActive(false);
            return null;
        }

        private EventResult OnEmojiResponse(object eventData)
        {
            // A null payload is ignored; anything else must be an EmojiResponse.Data.
            if (eventData is null)
            {
                return null;
            }
            ELNONEX.Networking.Messages.EmojiResponse.Data data = (ELNONEX.Networking.Messages.EmojiResponse.Data)eventData;
            this.ShowEmojiContent(data);
            return null;
        }

        /// <summary>
        /// Reuses the views as a ring: with 3 slots the cursor runs 0, 1, 2 and then 0 again,
        /// overwriting the oldest message. It needs at least one slot and a non-null m_emoji, which
        /// only the multiplayer setup creates.
        /// </summary>
        private void ShowEmojiContent(ELNONEX.Networking.Messages.EmojiResponse.Data data)
        {
            this.m_topIndex++;
            if (this.m_topIndex >= this.m_emoji.Length)
            {
                this.m_topIndex = 0;
            }
            EmojiView obj = this.m_emoji[this.m_topIndex];
            // Moving the view to the last sibling places the newest message at the end of its
            // parent's order.
            obj.transform.SetAsLastSibling();
            obj.SetText(this.GetEmojiContent(data));
            obj.gameObject.SetActive(true);
            // Cancels the slot's earlier hide timer so it cannot cut the new message short.
            if (null != m_emojiElementsTimer[this.m_topIndex])
            {
                Services.Get<TimerManager>().Remove(this.m_emojiElementsTimer[this.m_topIndex]);
            }
            // The lambda captures this slot's view, so the timer hides exactly the view it was set
            // for.
            this.m_emojiElementsTimer[this.m_topIndex] = Services.Get<TimerManager>().Schedule(5, (Timer p_timer) =>
            {
                obj.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Colours the sender's name by team, using one colour for Blue and another for every other
        /// team. An id below 505, such as 503, becomes an inline quad "&lt;quad name=503 /&gt;". A
        /// larger id, such as 1361, is looked up through LocalizationManager instead.
        /// </summary>
        private string GetEmojiContent(ELNONEX.Networking.Messages.EmojiResponse.Data data)
        {
            if (data.index < 505)
            {
                return string.Format("<color=#{0}>{1}:</color>  <quad name={2} />", data.teamType == TeamType.Blue ? "4FA4FEFF" : "FD6664FF", data.playerName, data.index);
            }
            return string.Format("<color=#{0}>{1}: {2}</color>", data.teamType == TeamType.Blue ? "4FA4FEFF" : "FD6664FF", data.playerName, LocalizationManager.Localize(data.index));
        }

        private void OnPauseClicked()
        {
            // Every button handler plays the same UI sound before doing its work.
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1f);
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_Pause);
        }

        private void OnTalkOnClicked()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1f);
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_TalkOn);
        }

        private void OnTalkOffClicked()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1f);
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_TalkOff);
        }

        private void OnJoyStickSwitchClicked()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1f);
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ButtonClick_ClickJoyStickChange);
        }

        private void OnCameraSwitchClicked()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1f);
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ButtonClick_ChangeCamera);
        }
        private void OnEmojiOnClicked()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1f);
            // The "On" button closes the panel and the "Off" button opens it, as OnShowEmojiBtn's
            // mapping shows.
            this.OnShowEmojiBtn(false);
        }

        private void OnEmojiOffClicked()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1f);
            this.OnShowEmojiBtn(true);
        }

        /// <summary>
        /// Takes an object and unboxes it to a bool. True shows the "On" button and the choice
        /// panel and hides the "Off" button; false does the reverse.
        /// </summary>
        private void OnShowEmojiBtn(object eventData)
        {
            bool isShow = (bool)eventData;
            this.m_emojiOnButton.SetActive(isShow);
            this.m_emojiOffButton.SetActive(!isShow);
            this.m_groupEmojiButtons.SetActive(isShow);
        }

        private void OnEmojiOnLikeClicked()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1f);
            this.SendEmojiRequest(EMOJI_LIKE);
        }

        private void OnEmojiOnAngryClicked()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1f);
            this.SendEmojiRequest(EMOJI_ANGRY);
        }

        private void OnEmojiOnCryClicked()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1f);
            this.SendEmojiRequest(EMOJI_CRY);
        }

        private void OnEmojiOnHappyClicked()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1f);
            this.SendEmojiRequest(EMOJI_HAPPY);
        }

        private void OnEmojiOnText1Clicked()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1f);
            this.SendEmojiRequest(EMOJI_TEXT_1);
        }

        private void OnEmojiOnText2Clicked()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1f);
            this.SendEmojiRequest(EMOJI_TEXT_2);
        }

        private void OnEmojiOnText3Clicked()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1f);
            this.SendEmojiRequest(EMOJI_TEXT_3);
        }

        private void OnEmojiOnText4Clicked()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1f);
            this.SendEmojiRequest(EMOJI_TEXT_4);
        }

        private void OnEmojiOnText5Clicked()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1f);
            this.SendEmojiRequest(EMOJI_TEXT_5);
        }

        private void OnEmojiOnText6Clicked()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1f);
            this.SendEmojiRequest(EMOJI_TEXT_6);
        }

        /// <summary>
        /// The request goes out only when a DedicatedClient exists, but the panel closes in every
        /// case. A sent emoji is displayed only when a NetworkClient_EmojiResponse event arrives,
        /// never directly from here.
        /// </summary>
        private void SendEmojiRequest(ushort index)
        {
            if (Services.Has<DedicatedClient>())
            {
                Services.Get<DedicatedClient>().SendEmojiRequest(index);
            }
            this.OnShowEmojiBtn(false);
        }

        private void OnCotrollerClick()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f, 1f);
            // Opens the picker: the main button is hidden and the four choice buttons are shown.
            this.ShowControllerBtns(true);
        }

        /// <summary>
        /// True shows the four choices and hides the main button; false does the reverse.
        /// </summary>
        private void ShowControllerBtns(bool isShow)
        {
            this._controllerButton.SetActive(!isShow);
            this._controllerButton6.SetActive(isShow);
            this._controllerButton7.SetActive(isShow);
            this._controllerButton8.SetActive(isShow);
            this._controllerButton9.SetActive(isShow);
        }

        private void OnCotroller1Click()
        {
            this.SwitchController(JoyStickType.DPad);
        }

        private void OnCotroller2Click()
        {
            this.SwitchController(JoyStickType.DPad2);
        }

        private void OnCotroller3Click()
        {
            this.SwitchController(JoyStickType.JoyStick);
        }

        private void OnCotroller4Click()
        {
            this.SwitchController(JoyStickType.SimpleControl);
        }

        private void OnCotroller6Click()
        {
            this.SwitchController(JoyStickType.DpadMoba);
        }

        private void OnCotroller7Click()
        {
            this.SwitchController(JoyStickType.Dpad2Moba);
        }

        private void OnCotroller8Click()
        {
            this.SwitchController(JoyStickType.JoyStickMoba);
        }

        private void OnCotroller9Click()
        {
            this.SwitchController(JoyStickType.AutoDrive);
        }

        /// <summary>
        /// Applies the choice to the local player, updates the icon, collapses the picker and then
        /// sends the joystick-change event with its sound.
        /// </summary>
        private void SwitchController(JoyStickType type)
        {
            Services.Get<PlayerManager>().GetLocalPlayer().SetJoystickType(type);
            this.SetControllerImage(type);
            this.ShowControllerBtns(false);
            this.OnJoyStickSwitchClicked();
        }

        /// <summary>
        /// Maps joystick types to icons 1 to 3, with several types sharing one. Example:
        /// JoyStickMoba gives "HUD_Controller_03". Any type not listed keeps index 0 and loads
        /// "HUD_Controller_00".
        /// </summary>
        private void SetControllerImage(JoyStickType type)
        {
            int index = 0;
            switch (type)
            {
                case JoyStickType.DPad:
                    index = 1;
                    break;

                case JoyStickType.DPad2:
                    index = 2;
                    break;

                case JoyStickType.JoyStick:
                    index = 3;
                    break;

                case JoyStickType.SimpleControl:
                    index = 2;
                    break;

                case JoyStickType.DpadMoba:
                    index = 1;
                    break;

                case JoyStickType.Dpad2Moba:
                    index = 2;
                    break;

                case JoyStickType.JoyStickMoba:
                    index = 3;
                    break;
                case JoyStickType.AutoDrive:
                    index = 2;
                    break;
            }
            Services.Get<ResourceManager>().LoadSprite($"HUD_Controller_0{index}", "JoyStickAtlas", this._controllerImage, "ui_joystick");
        }

        /// <summary>
        /// FollowBall shows the ball icon; every other camera mode shows the car icon.
        /// </summary>
        public void SetCameraType(CarCamera.CameraMode mode)
        {
            if (mode == CarCamera.CameraMode.FollowBall)
            {
                Services.Get<ResourceManager>().LoadSprite("HUD_Camera_Ball", "JoyStickAtlas", this._cameraImage, "ui_joystick");
            }
            else
            {
                Services.Get<ResourceManager>().LoadSprite("HUD_Camera_Car", "JoyStickAtlas", this._cameraImage, "ui_joystick");
            }
        }

        #endregion
    }
}
