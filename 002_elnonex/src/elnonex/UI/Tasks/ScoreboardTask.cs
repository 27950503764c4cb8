/*
 * Loads the in-match scoreboard view from a UI bundle, turns on the panels that fit the current
 * game mode, and keeps the view up to date from game events. The constructor starts the load. The
 * result delegate stores the view, and OnLoadFinish then sets up the panels, the button, the
 * round-score images and the listeners. InitView and every handler read m_view, so they rely on
 * the delegate having stored it. Time, score, round, replay and countdown events update texts and
 * images. The button and joystick events toggle a separate MatchScoreboardUI popup, which is
 * created on first use and then reused, and opening or closing it sends ScoreboardUI_Hide or
 * ScoreboardUI_Show.
 */
using UnityEngine;
using ELNONEX.Utils;
using ELNONEX.Event;
using ELNONEX.UI.Views;
using ri.MainGame;
using ELNONEX.StateManagement;

namespace ELNONEX.UI.Tasks
{
    /// <summary>
    /// Task that owns the scoreboard view's lifetime; Pause and Resume just hide and show it.
    /// </summary>
    public class ScoreboardTask : Task
    {
        private const string UI_PREFAB_PATH = "converted/ScoreboardUI.prefab";
        /// <summary>
        /// Null until the bundle load delivers the view; Show and Destroy check for null, but the
        /// event handlers do not.
        /// </summary>
        private ScoreboardView m_view = null;
        private GameMode m_gameMode;
        /// <summary>
        /// Reset-ball time for the current mode, used as the denominator of the ball countdown
        /// fill.
        /// </summary>
        private float m_needTime;

        private MatchScoreboardUI m_matchScoreboardUI = null;
        /// <summary>
        /// Toggle state of the match scoreboard popup; replay start and the close event reset it to
        /// false.
        /// </summary>
        private bool m_showScoreboard = false;
        /// <summary>
        /// Last value passed to Show, kept so a view that finishes loading later gets the requested
        /// visibility.
        /// </summary>
        private bool m_currentActiveState;

        public ScoreboardTask()
        {
            ResourceManager resManager = Services.Get<ResourceManager>();

			resManager.LoadUIFromBundle<ScoreboardView>( UI_PREFAB_PATH, MainUiManager.Instance.UiCanvas, OnLoadFinish, delegate(ScoreboardView result)
			{
				m_view = result;
				// Applies any Show or Pause call made while the load was still pending.
				m_view.gameObject.SetActive(m_currentActiveState);
				// Unity draws this canvas above canvases with a lower sortingOrder.
				m_view.GetComponent<Canvas>().sortingOrder = 10;
			}, "ui_scoreboard", true, null );
        }

        void OnLoadFinish()
        {
            // Panels and images are set up before listeners are registered, so no event reaches a
            // half-configured view.
            this.InitView();

            this.InitScoreboardButton();
            this.InitRoundScoreImages();

            this.InitEvents();
        }

        void InitView()
        {
            // Every panel is hidden first, so only the mode's own panels end up active; a mode
            // missing from the switch leaves all of them hidden.
            m_view.SetMatchModeParentActive(false);
            m_view.SetPracticeModeParentActive(false);
            m_view.SetRoundCenterParentActive(false);
            m_view.SetRoundScoreParentActive(false);
            m_view.SetBallCountdownParentActive(false);

            m_gameMode = Services.Get<NetworkDataManager>().GameMode;
            // Read once per load; OnBallCountdownUpdate divides by it.
            m_needTime = Services.Get<MiniGameService>().GetResetBallTime(m_gameMode);
            switch (m_gameMode)
            {
                case GameMode.Practice_FreePlay:
                case GameMode.Practice_FreePlayWithAI:
                case GameMode.Normal:
                case GameMode.CoinGame_1:
                case GameMode.CoinGame_2:
                case GameMode.CoinGame_3:
                    m_view.SetMatchModeParentActive(true);
                    break;
                case GameMode.Practice_HitBallWithBoost:
                case GameMode.Practice_HitBallWithJump:
                    m_view.SetPracticeModeParentActive(true);
                    m_view.SetRoundCenterParentActive(true);
                    break;
                case GameMode.Practice_HitBall:
                    m_view.SetRoundScoreParentActive(true);
                    break;
                case GameMode.Practice_Shooting:
                case GameMode.Practice_Goalie:
                case GameMode.Practice_HitBallWithBrake:
                    m_view.SetPracticeModeParentActive(true);
                    m_view.SetRoundScoreParentActive(true);
                    break;
                case GameMode.FTUE:
                    m_view.SetPracticeModeParentActive(true);
                    break;
            }

            // Only one team's VFX is switched on; the other is left in its prefab state.
            if (Services.Get<MainGameDataManager>().m_RealPlayerTeamType == TeamType.Blue)
            {
                m_view.SetBlueTeamVFXActive(true);
            }
            else
            {
                m_view.SetRedTeamVFXActive(true);
            }
        }

        void InitScoreboardButton()
        {
            // In single player the button is hidden, but the callback is still attached;
            // OnReplayEnd shows it again only outside single player.
            if (Services.Get<NetworkDataManager>().IsSinglePlayer())
            {
                m_view.SetScoreboardButtonActive(false);
            }
            m_view.SetScoreboardButtonCallback(OnScoreboardClicked);
        }

        void OnScoreboardClicked()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
            // Each click flips between opening and closing the popup.
            m_showScoreboard = !m_showScoreboard;
            this.ShowMatchScoreboardUI(m_showScoreboard);
        }

        void InitRoundScoreImages()
        {
            // The empty-ball sprite is loaded asynchronously and passed to InitRoundScoreImage;
            // OnResetScoreBoard calls this again to clear all round slots.
            Services.Get<ResourceManager>().LoadSprite("UI_ScoreBoard_Ball_Empty", "ScoreboardAtlas", InitRoundScoreImage, "ui_scoreboard");
        }

        void InitRoundScoreImage(Sprite sprite)
        {
            for (int i = 0; i < m_view.GetRoundScoreImageLength(); i++)
            {
                m_view.SetRoundScoreImage(i, sprite);

                // In HitBallWithBrake and HitBall only the first five slots stay visible; with
                // eight images, indices 5 to 7 are hidden.
                if (Services.Get<NetworkDataManager>().GameMode == GameMode.Practice_HitBallWithBrake || Services.Get<NetworkDataManager>().GameMode == GameMode.Practice_HitBall)
                {
                    if (i > 4)
                    {
                        m_view.SetRoundScoreImageActive(i, false);
                    }
                }
            }
        }

        void InitEvents()
        {
            this.ListenForEvent(EGameEvents.MainGame_RemainTimeChanged, OnRemainTimeChanged);

            this.ListenForEvent(EGameEvents.MainGame_ResetScoreBoard, OnResetScoreBoard, true, 99);

            this.ListenForEvent(EGameEvents.MainGame_Goal, OnGoal, false, 98);
            this.ListenForEvent(EGameEvents.MainGame_ScoreChanged, OnScoreChanged);
            this.ListenForEvent(EGameEvents.MainGame_RoundChanged, OnRoundChanged, true);

            this.ListenForEvent(EGameEvents.MainGame_ScoreEnable, OnScoreEnable);
            this.ListenForEvent(EGameEvents.MainGame_ScoreDisable, OnScoreDisable);

            this.ListenForEvent(EGameEvents.Replay_Start, OnReplayStart);
            this.ListenForEvent(EGameEvents.Replay_End, OnReplayEnd);
            this.ListenForEvent(EGameEvents.MainGame_ScoreboardUIClose, OnScoreboardClose);
            this.ListenForEvent(EGameEvents.NetworkClient_OnGameOver, OnClientReceiveGameOver);
            this.ListenForEvent(EGameEvents.FTUE_SET_TIMER_VISIBLE, OnFtueSetTimerVisible);
            this.ListenForEvent(EGameEvents.VirtualJoystick_ShowScoreboard, OnJoystickShowScoreboard);
            this.ListenForEvent(EGameEvents.UI_QuickPlayStreak_RecordModeButtonClicked, OnRecordMode);
            this.ListenForEvent(EGameEvents.MainGame_BallCountdownUpdate, OnBallCountdownUpdate);
        }

        public override void Pause()
        {
            this.Show(false);
        }

        public override void Resume()
        {
            this.Show(true);
        }

        public override void Show(bool show)
        {
            // Stored before the null check so that a call made before loading finishes is not
            // lost.
            m_currentActiveState = show;

            if (null == m_view)
            {
                return;
            }

            m_view.gameObject.SetActive(show);
        }

        public override void Update(float deltaTime)
        {

        }

        public override void Destroy()
        {
            // Base cleanup runs first, then the view's GameObject is destroyed and the reference
            // is cleared so later Show calls do nothing.
            base.Destroy();

            if (null != m_view)
            {
                GameObject.Destroy(m_view.gameObject);
                m_view = null;
            }
        }

        void SetTimeText(int time)
        {
            // The same text goes to both the match and practice labels; whichever panel is active
            // shows it.
            string timeText = this.GenerateTimeText(time);
            m_view.SetMatchTimeText(timeText);
            m_view.SetPracticeTimetext(timeText);
        }

        string GenerateTimeText(int timeSec)
        {
            MainGameDataManager mgDataManager = Services.Get<MainGameDataManager>();
            // Every formatted time is also pushed into the game data as a side effect.
            mgDataManager.ChangeGameTime(timeSec);

            if (timeSec >= 0)
            {
                // For 125 seconds, minutes is 2 and secs is 5, giving "02:05"; d2 pads but does
                // not truncate, so 6000 gives "100:00".
                int minutes = timeSec / 60;
                int secs = timeSec - minutes * 60;
                return string.Format("{0:d2}:{1:d2}", minutes, secs);
            }

            // Negative time: in multiplayer, or in the AI and coin single-player modes, tied
            // scores show localized text 501; every other case shows "00:00".
            NetworkDataManager networkDataManager = Services.Get<NetworkDataManager>();
            if (!networkDataManager.IsSinglePlayer() || networkDataManager.GameMode == GameMode.Practice_FreePlayWithAI || networkDataManager.GameMode == GameMode.CoinGame_1 || networkDataManager.GameMode == GameMode.CoinGame_2 || networkDataManager.GameMode == GameMode.CoinGame_3)
            {
                if (mgDataManager.IsEqualScores())
                {
                    return LocalizationManager.Localize(501);
                }
            }

            return "00:00";
        }

        void RefreshScore()
        {
            // Totals are read from the data manager rather than from the event payload.
            m_view.SetBlueScoreText(Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Blue).ToString());
            m_view.SetRedScoreText(Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Red).ToString());
        }

        void SetTrainingScroe(ScoreInfo info)
        {
            // Rounds beyond the image count are ignored; with 10 images, round 10 leaves the board
            // unchanged.
            if (info.round >= m_view.GetRoundScoreImageLength())
            {
                return;
            }

            // A score by the default player team loads the goal sprite straight into that round's
            // image, and any other team loads the missed sprite.
            if (info.team == MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE)
            {
                Services.Get<ResourceManager>().LoadSprite("UI_ScoreBoard_Ball_Goal", "ScoreboardAtlas", m_view.GetRoundScoreImage(info.round), "ui_scoreboard", false);
            }
            else
            {
                Services.Get<ResourceManager>().LoadSprite("UI_ScoreBoard_Ball_Missed", "ScoreboardAtlas", m_view.GetRoundScoreImage(info.round), "ui_scoreboard", false);
            }
        }

        void ShowRound(int round)
        {
            if (m_view == null)
            {
                return;
            }
            // Localized string 500 is used as a format with the round number as its first
            // argument.
            string roundString = string.Format(LocalizationManager.Localize(500), round);
            m_view.SetRoundCenterText(roundString);
            m_view.SetRoundScoreText(roundString);
        }

        /// <summary>
        /// fromReplay suppresses the ScoreboardUI_Show event when hiding, so a replay does not
        /// bring the normal scoreboard back.
        /// </summary>
        void ShowMatchScoreboardUI(bool show, bool fromReplay = false)
        {
            if (show)
            {
                if (null == m_matchScoreboardUI)
                {
					// First open: the popup is loaded, and its callback runs Setup and announces
					// readiness; the component is cached only if the load returned an object.
					GameObject scoreboardObj = PopupManager.Instance.LoadFromResThenShowPopup<MatchScoreboardUI>("Assets/Bundles/UIPrefabs/MatchScoreboardUI.prefab", delegate ( MatchScoreboardUI p_popup )
					{
						p_popup.Setup();
						Services.Get<EventManager>().SendEvent( (int)EGameEvents.MatchScoreboardUI_Ready, null, false );
					}, "ui_prefabs", false );

					if ( null != scoreboardObj )
						m_matchScoreboardUI = scoreboardObj.GetComponent<MatchScoreboardUI>();
                }
                else
                {
                    // Later opens reuse the cached popup, re-running Setup and sending the same
                    // ready event.
                    m_matchScoreboardUI.gameObject.SetActive(true);
                    m_matchScoreboardUI.Setup();
                    Services.Get<EventManager>().SendEvent((int)EGameEvents.MatchScoreboardUI_Ready, null, false);
                }

                // Sent on every open, even if the popup load returned null.
                Services.Get<EventManager>().SendEvent((int)EGameEvents.ScoreboardUI_Hide, null, false);
            }
            else if (null != m_matchScoreboardUI)
            {
                m_matchScoreboardUI.gameObject.SetActive(false);
                if (!fromReplay)
                {
                    Services.Get<EventManager>().SendEvent((int)EGameEvents.ScoreboardUI_Show, null, false);
                }
            }
        }

        EventResult OnRemainTimeChanged(object eventData)
        {
            // The payload must be a boxed int, or the cast throws.
            SetTimeText((int)eventData);
            return null;
        }

        EventResult OnResetScoreBoard(object eventData)
        {
            // The reset payload supplies the starting time; both scores go back to "0" and the
            // round images return to the empty sprite.
            GameEventTypes.ResetScoreBoard resetData = (GameEventTypes.ResetScoreBoard)eventData;
            SetTimeText(resetData.gameTime);
            m_view.SetRedScoreText("0");
            m_view.SetBlueScoreText("0");
            InitRoundScoreImages();
            return null;
        }

        EventResult OnGoal(object eventData)
        {
            this.RefreshScore();
            return null;
        }

        EventResult OnScoreChanged(object eventData)
        {
            this.RefreshScore();

            // A null payload only refreshes the team totals; a ScoreInfo also marks that round's
            // ball image.
            if (eventData != null)
            {
                this.SetTrainingScroe((ScoreInfo)eventData);
            }
            return null;
        }

        EventResult OnRoundChanged(object eventData)
        {
            this.ShowRound((int)eventData);
            return null;
        }

        EventResult OnScoreEnable(object p_data)
        {
            m_view.SetMatchModeParentActive(true);
            return null;
        }

        EventResult OnScoreDisable(object p_data)
        {
            m_view.SetMatchModeParentActive(false);
            return null;
        }

        EventResult OnReplayStart(object eventData)
        {
            // During a replay the button is hidden and the popup is closed without sending
            // ScoreboardUI_Show.
            m_view.SetScoreboardButtonActive(false);
            m_showScoreboard = false;
            this.ShowMatchScoreboardUI(false, true);
            return null;
        }

        EventResult OnReplayEnd(object eventData)
        {
            // Mirrors InitScoreboardButton: the button returns only outside single player.
            if (!Services.Get<NetworkDataManager>().IsSinglePlayer())
            {
                m_view.SetScoreboardButtonActive(true);
            }
            return null;
        }

        EventResult OnScoreboardClose(object data)
        {
            if (null != m_matchScoreboardUI)
            {
                m_matchScoreboardUI.gameObject.SetActive(false);
            }
            m_showScoreboard = false;
            // Sent whether or not the popup existed, so the normal scoreboard reappears.
            Services.Get<EventManager>().SendEvent((int)EGameEvents.ScoreboardUI_Show, null, false);
            return null;
        }

        EventResult OnClientReceiveGameOver(object data)
        {
            // The popup is closed by its instance name, and the button is hidden so it cannot be
            // reopened after game over.
            PopupManager.Instance.ClosePopupByName("MatchScoreboardUI(Clone)");
            m_view.SetScoreboardButtonActive(false);
            return null;
        }

        EventResult OnFtueSetTimerVisible(object data)
        {
            // FTUE controls timer visibility through the match-mode panel using a bool payload.
            m_view.SetMatchModeParentActive((bool)data);
            return null;
        }

        EventResult OnJoystickShowScoreboard(object data)
        {
            // The bool payload opens or closes the popup without changing m_showScoreboard.
            this.ShowMatchScoreboardUI((bool)data);
            return null;
        }

        EventResult OnRecordMode(object eventData)
        {
            // Record mode hides the match panel, which holds the timer and scores.
            m_view.SetMatchModeParentActive(false);
            return null;
        }

        EventResult OnBallCountdownUpdate(object eventData)
        {
            float timeLeft = (float)eventData;
            // Zero or negative time left hides the countdown.
            if (timeLeft <= 0)
            {
                m_view.SetBallCountdownParentActive(false);
            }
            else
            {
                m_view.SetBallCountdownParentActive(true);

                // Guards against dividing by zero when the mode's reset time is 0.
                if (m_needTime == 0)
                {
                    m_needTime = 1;
                }
                // With m_needTime 5 and timeLeft 2.3, the fill is 0.46 and the text rounds up to
                // "3 s".
                m_view.SetBallCoutdownFillAmount(timeLeft / m_needTime);
                m_view.SetBallCountdownText(string.Format("{0} s", Mathf.CeilToInt(timeLeft)));
            }

            return null;
        }
    }
}
