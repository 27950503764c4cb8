/*
 * Drives the in-match HUD: a countdown timer, blue and red team scores, a round label and a row of
 * ten round-result icons, plus a button that toggles a separate match scoreboard popup. The
 * constructor loads the prefab, caches child widgets and subscribes to game events. After that,
 * changes arrive through the event handlers, which read scores from MainGameDataManager and the
 * game mode from NetworkDataManager. The game mode at construction decides which widgets are
 * visible. The popup is created on first show, then kept and toggled with SetActive, and Destroy
 * closes it along with the event subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Event;
using ELNONEX;
using ELNONEX.Utils;
using TMPro;
using ri.MainGame;

public class ScoreBoardUI : ELNONEX.UI.ScreenBase
{
	GameObject m_panel;
	private TextMeshProUGUI m_timeTxt;
	private TextMeshProUGUI m_blueScoreTxt;
	private TextMeshProUGUI m_redScoreTxt;
	private TextMeshProUGUI m_roundTxt;
	private TextMeshProUGUI m_roundCenterTxt;
	GameObject m_roundCenter;
	GameObject m_Score;
	GameObject m_RoundWithScore;

	GameObject m_scoreboardButton;
	/// <summary>
	/// Toggle state for the scoreboard button; flipped on each click and reset to false when the
	/// popup is closed by event or when a replay starts.
	/// </summary>
	bool m_showScoreboard = false;
	/// <summary>
	/// Popup instance cached after its first successful load so later shows reactivate it instead
	/// of loading again; stays null if the load returned nothing, so the next show tries loading
	/// again.
	/// </summary>
	MatchScoreboardUI m_matchScoreboardUI = null;
	private GameEventListener m_eventListener;
	/// <summary>
	/// One icon per round, found as children named round0 to round9; the round index in a ScoreInfo
	/// selects its slot.
	/// </summary>
	private Image[] roundScores = new Image[10];	

	public ScoreBoardUI() {
		// Must run first: Root and every child lookup below depend on the loaded prefab.
		LoadScreen( "Assets/Bundles/UIPrefabs/ScoreBoardUI.prefab", ELNONEX.UI.CanvasType.Normal, true, "ui_prefabs");
		m_panel = Root.FindChildByPath("Panel");
		m_timeTxt = Root.GetChildComponent<TextMeshProUGUI>("Time");
		m_blueScoreTxt = Root.GetChildComponent<TextMeshProUGUI>("BlueScore");
		m_redScoreTxt = Root.GetChildComponent<TextMeshProUGUI>("RedScore");
		m_roundTxt     = Root.GetChildComponent<TextMeshProUGUI>("RoundText");
		m_roundCenterTxt = Root.GetChildComponent<TextMeshProUGUI>("RoundsCenterText");
		m_roundCenter = Root.FindChild("RoundsCenter");
		m_Score		   = Root.FindChild("Score");
		m_RoundWithScore = Root.FindChild("Rounds");
		for (int i = 0; i < roundScores.Length; i++)
		{
			roundScores[i] = Root.GetChildComponent<Image>("round" + i.ToString());
			Services.Get<ELNONEX.ResourceManager>().LoadSprite("Ball_Empty", "JoyStickAtlas", roundScores[i], "ui_joystick");
			// In the two hit-ball modes only slots 0 to 4 stay visible, so five rounds are shown.
			if (Services.Get<NetworkDataManager>().GameMode == ELNONEX.GameMode.Practice_HitBall
			|| Services.Get<NetworkDataManager>().GameMode == ELNONEX.GameMode.Practice_HitBallWithBrake)
			{
				if (i > 4)
				{
					roundScores[i].gameObject.SetActive(false);				
				}
			}
		}

		m_scoreboardButton = Root.FindChildByPath("Panel/ButtonScoreBoard");
		// The popup button is offered only in Normal mode; OnReplayEnd re-enables it under the
		// same check.
		if (ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode != GameMode.Normal)
		{
			m_scoreboardButton.SetActive(false);
		}

		SetEventOnClick(Root, "ButtonScoreBoard", OnScoreboardClicked);

		m_eventListener = new GameEventListener();
		m_eventListener.ListenForEvent(EGameEvents.MainGame_RemainTimeChanged, OnRemainTimeChanged);
		m_eventListener.ListenForEvent(EGameEvents.MainGame_ResetScoreBoard, OnResetScoreBoard);
		m_eventListener.ListenForEvent(EGameEvents.MainGame_Goal, OnGoal, 98);
		m_eventListener.ListenForEvent(EGameEvents.MainGame_ScoreChanged, OnScoreChanged);
		m_eventListener.ListenForEvent(EGameEvents.MainGame_RoundChanged, OnRoundChanged);
		m_eventListener.ListenForEvent(EGameEvents.MainGame_ScoreEnable, OnScoreEnable);
		m_eventListener.ListenForEvent(EGameEvents.MainGame_ScoreDisable, OnScoreDisable);

		m_eventListener.ListenForEvent(EGameEvents.Replay_Start, OnReplayStart);
		m_eventListener.ListenForEvent(EGameEvents.Replay_End, OnReplayEnd);
		m_eventListener.ListenForEvent(EGameEvents.MainGame_ScoreboardUIClose, OnScoreboardClose);

		m_eventListener.ListenForEvent(EGameEvents.NetworkClient_OnGameOver, OnClientReceiveGameOver);
		m_eventListener.ListenForEvent(EGameEvents.FTUE_SET_TIMER_VISIBLE, OnFtueSetTimerVisible);
		m_eventListener.ListenForEvent(EGameEvents.VirtualJoystick_ShowScoreboard, OnJoystickShowScoreboard);
		m_eventListener.ListenForEvent(EGameEvents.UI_QuickPlayStreak_RecordModeButtonClicked, OnRecordMode);

		// Chooses which score widgets show for each mode; modes without a case keep whatever state
		// the prefab set. Practice_HitBall also hides the panel that holds the scoreboard button.
		switch (Services.Get<NetworkDataManager>().GameMode)
		{
			case GameMode.Normal:
			case GameMode.Practice_FreePlay:
			case GameMode.Practice_FreePlayWithAI:
				m_Score.SetActive(true);
				m_RoundWithScore.SetActive(false);
				m_roundCenter.SetActive(false);
				break;
			case GameMode.Practice_HitBallWithJump:
			case GameMode.Practice_HitBallWithBoost:
				m_Score.SetActive(false);
				m_RoundWithScore.SetActive(false);
				m_roundCenter.SetActive(true);
				break;
			case GameMode.Practice_HitBall:
				m_panel.SetActive(false);
				m_Score.SetActive(false);
				m_RoundWithScore.SetActive(true);
				m_roundCenter.SetActive(false);
				break;
			case GameMode.Practice_Shooting:
			case GameMode.Practice_Goalie:
			case GameMode.Practice_HitBallWithBrake:
				m_Score.SetActive(false);
				m_RoundWithScore.SetActive(true);
				m_roundCenter.SetActive(false);
				break;
			case GameMode.FTUE:
				m_Score.SetActive(false);
				m_RoundWithScore.SetActive(false);
				m_roundCenter.SetActive(false);
				break;
		}
	}

	/// <summary>
	/// Stops the event handlers and closes the popup by its instantiated clone name.
	/// </summary>
	public override void Destroy()
	{
		base.Destroy();
		if (m_eventListener != null)
		{
			m_eventListener.Destroy();
		}
		PopupManager.Instance.ClosePopupByName("MatchScoreboardUI(Clone)");
	}

	public void SetTime(string timeStr)
	{
		m_timeTxt.text = timeStr;
	}

	public void SetBlueScoreTxt(int score)
	{
		m_blueScoreTxt.text = score.ToString();
	}

	public void SetRedScoreTxt(int score)
	{
		m_redScoreTxt.text = score.ToString();
	}

	/// <summary>
	/// Inserts the round number into the localized format string and writes it to both the corner
	/// and centre labels; either label may be missing from the prefab, hence the null checks.
	/// </summary>
	public void ShowRound(int round)
	{
		string roundText = string.Format(LocalizationManager.Localize((int)LocalizeID.UI_Screen_Main_Rounds), round);
		if (m_roundTxt != null)
		{
			m_roundTxt.text = roundText;
		}

		if (m_roundCenterTxt != null)
		{
			m_roundCenterTxt.text = roundText;
		}
	}

	private EventResult OnRemainTimeChanged(object eventData)
	{
		SetTime(GenerateTimeText((int)eventData));
		return null;
	}

	private EventResult OnRoundChanged(object eventData)
	{
		ShowRound((int)eventData);
		return null;
	}

	/// <summary>
	/// Resets the timer to the new game time, both scores to zero and all ten round icons to empty,
	/// including the ones hidden in hit-ball modes.
	/// </summary>
	private EventResult OnResetScoreBoard(object eventData)
	{
		GameEventTypes.ResetScoreBoard param = (GameEventTypes.ResetScoreBoard)eventData;

		SetTime(GenerateTimeText(param.gameTime));
		SetBlueScoreTxt(0);
		SetRedScoreTxt(0);
		for (int i = 0; i < roundScores.Length; i++)
		{
			Services.Get<ELNONEX.ResourceManager>().LoadSprite("Ball_Empty", "JoyStickAtlas", roundScores[i], "ui_joystick");
		}
		return null;
	}

	private EventResult OnGoal(object eventData)
	{
		RefreshScore();
		return null;
	}

	/// <summary>
	/// Team scores are always reread from MainGameDataManager; an optional ScoreInfo payload also
	/// marks one round icon.
	/// </summary>
	private EventResult OnScoreChanged(object eventData)
	{
		RefreshScore();
		if (eventData != null)
			SetTrainingScroe((ScoreInfo)eventData);
		return null;
	}

	private EventResult OnScoreEnable(object p_data)
	{
		ScoreEnable(true);
		return null;
	}

	private EventResult OnScoreDisable(object p_data)
	{
		ScoreEnable(false);
		return null;
	}

	/// <summary>
	/// Hides the popup with fromReplay set, so no open-state-changed event is sent from here, and
	/// clears the toggle so the next click opens the popup again.
	/// </summary>
	private EventResult OnReplayStart(object eventData)
	{
		m_scoreboardButton.SetActive(false);
		m_showScoreboard = false;
		ShowScoreboardUI(false, true);
		return null;
	}

	private EventResult OnReplayEnd(object eventData)
	{
		if (ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode == GameMode.Normal)
		{
			m_scoreboardButton.SetActive(true);
		}
		return null;
	}

	/// <summary>
	/// Clears the toggle so that the button's next click reopens the popup instead of trying to
	/// hide it again.
	/// </summary>
	private EventResult OnScoreboardClose(object data)
	{
		if (m_matchScoreboardUI != null)
		{
			m_matchScoreboardUI.gameObject.SetActive(false);
		}

		m_showScoreboard = false;
		Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ScoreboardUIIOpenStateChanged, null);
		return null;
	}

	private EventResult OnClientReceiveGameOver(object data)
	{
		PopupManager.Instance.ClosePopupByName("MatchScoreboardUI(Clone)");
		m_scoreboardButton.SetActive(false);
		return null;
	}

	private EventResult OnFtueSetTimerVisible(object data)
	{
		m_panel.SetActive((bool)data);
		return null;
	}

	/// <summary>
	/// Shows or hides the popup directly from the payload flag without changing m_showScoreboard.
	/// </summary>
	private EventResult OnJoystickShowScoreboard(object data)
	{
		ShowScoreboardUI((bool)data);
		return null;
	}

	void ScoreEnable(bool p_enable)
	{
		if (m_Score != null)
			m_Score.SetActive(p_enable);
	}

	void RefreshScore()
	{
		SetBlueScoreTxt(Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Blue));
		SetRedScoreTxt(Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Red));
	}

	/// <summary>
	/// Rounds at index 10 or above are ignored. A blue-team entry shows the goal icon; any other
	/// team shows the missed icon.
	/// </summary>
	void SetTrainingScroe(ScoreInfo info)
	{
		if (info.round >= roundScores.Length)
			return;
		if (info.team == TeamType.Blue)
		{
			Services.Get<ELNONEX.ResourceManager>().LoadSprite("Ball_Goal", "JoyStickAtlas", roundScores[info.round], "ui_joystick");
		}
		else 
		{
			Services.Get<ELNONEX.ResourceManager>().LoadSprite("Ball_Missed", "JoyStickAtlas", roundScores[info.round], "ui_joystick");
		}
	}

	/// <summary>
	/// Non-negative seconds become mm:ss, e.g. 125 gives mins 2 and seconds 5, so "02:05". A
	/// negative value shows the localized overtime text only in Normal or Practice_FreePlayWithAI
	/// when blue and red are tied; otherwise it shows "00:00".
	/// </summary>
	string GenerateTimeText(int timeSec)
	{
		if (timeSec >= 0)
		{
			int mins = timeSec / 60;
			int seconds = timeSec - mins * 60;
			return string.Format("{0:d2}:{1:d2}", mins, seconds);
		}

		MainGameDataManager match = Services.Get<MainGameDataManager>();

		if (Services.Get<NetworkDataManager>().GameMode == GameMode.Normal || Services.Get<NetworkDataManager>().GameMode== GameMode.Practice_FreePlayWithAI)
		{
			if (match.GetTeamScore(TeamType.Blue) == match.GetTeamScore(TeamType.Red))
				return LocalizationManager.Localize((int)LocalizeID.UI_Screen_Common_Over_Time);
		}

		return "00:00";
	}

	private void OnScoreboardClicked()
	{
		SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false);
		m_showScoreboard = !m_showScoreboard;
		ShowScoreboardUI(m_showScoreboard);
	}

	/// <summary>
	/// The first show loads the prefab through PopupManager, whose callback runs Setup and
	/// announces the opening. Later shows reactivate the cached instance, rerun Setup and send the
	/// announcement directly. Hiding acts only on a cached instance, and the open-state-changed
	/// event is skipped when a replay caused the hide.
	/// </summary>
	private void ShowScoreboardUI(bool show, bool fromReplay = false)
	{
		if (show)
		{
			if (m_matchScoreboardUI == null)
			{
				var prefab = PopupManager.Instance.LoadFromResThenShowPopup<MatchScoreboardUI>("Assets/Bundles/UIPrefabs/MatchScoreboardUI.prefab", (MatchScoreboardUI p_popup) => {
					p_popup.Setup();
					Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ScoreboardUIIOpen, null);
				}, "ui_prefabs", false);
				if (prefab != null)
				{
					m_matchScoreboardUI = prefab.GetComponent<MatchScoreboardUI>();
				}
			}
			else
			{
				m_matchScoreboardUI.gameObject.SetActive(true);
				m_matchScoreboardUI.Setup();
				Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ScoreboardUIIOpen, null);
			}

			// Sent on every show, whether the popup was newly loaded or reused.
			Services.Get<EventManager>().SendEvent(EGameEvents.VirtualJoystick_NotReadyStateChanged, null);
		}
		else
		{
			if (m_matchScoreboardUI != null)
			{
				m_matchScoreboardUI.gameObject.SetActive(false);
				if (!fromReplay)
				{
					Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ScoreboardUIIOpenStateChanged, null);
				}
			}
		}
	}

	/// <summary>
	/// Record mode hides the top panel, including the scoreboard button inside it.
	/// </summary>
	EventResult OnRecordMode(object eventData)
	{
		m_panel.SetActive(false);
		return null;
	}
}
