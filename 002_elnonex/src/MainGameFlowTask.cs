/*
 * Runs a match. It builds the score board, the two play screens and the arena instance, counts
 * down the match clock and reacts to game events such as goals, resets, replays and time syncs. In
 * single player, Update turns the elapsed seconds into a remaining time and passes it to
 * SetRemainTime. Otherwise a MainGame_SyncTime event passes it in through OnTimeSync.
 * SetRemainTime stores and shows the time, raises the reminder popups and, at zero, starts extra
 * time on a tie or sends Replay_End. The flags m_onGoal, m_isOverTime and m_isGameOver are shared
 * between the handlers, and OnGameReset clears all three.
 */
using System;
using UnityEngine;
using ELNONEX.UI;
using ELNONEX.StateManagement;
using ELNONEX;
using ELNONEX.Utils;
using ELNONEX.Event;
using ri.MainGame;

public class MainGameFlowTask : Task, IEventListener
{
	/// <summary>
	/// Seconds counted since CreateScreen or the last Show(true). It is a float so that fractional
	/// frame deltas add up.
	/// </summary>
	float m_timeAmount;
	/// <summary>
	/// Game time read when counting started. Remaining time is this value minus the whole seconds
	/// in m_timeAmount.
	/// </summary>
	int m_gameTime;
	ScoreBoardUI m_scoreBoardUI;
	MainGameScreen m_mainGameScreen;
	MainGameButtonScreen m_mainGameButtonScreen;
	int m_lastSyncTime;
	bool m_isOverTime;
	DebugDataManager m_dataManager;
	/// <summary>
	/// Set by OnGoal so that Update stops the clock during the goal ceremony. Only OnGameReset
	/// clears it.
	/// </summary>
	bool m_onGoal = false;
	/// <summary>
	/// SetRemainTime runs every frame, so this holds the last second that raised a popup, and each
	/// second raises a popup at most once.
	/// </summary>
	int m_lastTimeRemainingEffect; // For time reminding effect(30/60 sec, 10~0 sec count down)
	/// <summary>
	/// Set when time ran out with unequal scores while the ball was airborne. OnBallCollisonGround
	/// then sends Replay_End.
	/// </summary>
	bool m_isGameOver;

	// visual
	GameObject m_OrangeGoal = null;
	GameObject m_BlueGoal = null;
	GameObject m_orangeXSymbol = null, m_blueXSymbol = null;
	// end of visual

	public MainGameFlowTask()
	{
		m_dataManager = Services.Get<DebugDataManager>();

		// CreateScreen must run before the arena lookup below, because it instantiates the arena
		// that the lookup finds.
		CreateScreen();
		ListenForEvent(EGameEvents.MainGame_Goal, OnGoal, false, 99);
		ListenForEvent(EGameEvents.MainGame_JoystickSwitchClick, OnSwitchJoyStick, false, 99);
		ListenForEvent(EGameEvents.VirtualJoystick_Camera, OnSwitchCamera, false, 99);
		ListenForEvent(EGameEvents.MainGame_GameReset, OnGameReset, true, 0);
		ListenForEvent(EGameEvents.Replay_Start, OnReplayStart, true, 0);
		ListenForEvent(EGameEvents.Replay_End, OnReplayEnd, true, 0);
		ListenForEvent(EGameEvents.MainGame_SyncTime, OnTimeSync, false, 0);
		ListenForEvent(EGameEvents.MainGame_DebugValueChange, OnDebugValueChange, true, 0);
		ListenForEvent(EGameEvents.MainGame_BallCollisonGround, OnBallCollisonGround, false, 0);
		ListenForEvent(EGameEvents.MainGame_Scoreboard_Hide, OnHideScoreBoard, true, 0);
		ListenForEvent(EGameEvents.MainGame_CloseGoalCelebration, OnCloseGoalCelebration, false, 0);

		// Unity names instantiated objects "<prefab>(Clone)". The arena is loaded by ArenaName but
		// found here by ArenaRealName.
		GameObject l_arenaObj = GameObject.Find(string.Format("{0}(Clone)", Services.Get<MainGameDataManager>().ArenaRealName));
		m_OrangeGoal = GameObjectUtils.FindChildByPath(l_arenaObj, "goal_score_orange");
		m_BlueGoal = GameObjectUtils.FindChildByPath(l_arenaObj, "goal_score_blue");
		m_orangeXSymbol = GameObjectUtils.FindChildByPath(l_arenaObj, "scale/goal_no_orange");
		m_blueXSymbol = GameObjectUtils.FindChildByPath(l_arenaObj, "scale/goal_no_blue");

        
        // Only one X symbol is shown: the orange one when the local real player is on Red,
        // otherwise the blue one. Nothing changes if either symbol is missing.
        if (m_orangeXSymbol != null && m_blueXSymbol != null)
        {
            m_orangeXSymbol.SetActive(Services.Get<MainGameDataManager>().m_RealPlayerTeamType == TeamType.Red);
            m_blueXSymbol.SetActive(Services.Get<MainGameDataManager>().m_RealPlayerTeamType != TeamType.Red);
        }

		Services.Get<MainGameDataManager>().CarCamera.SetCarCamera( Services.Get<MainGameDataManager>().CameraMode );
		// end of visual rendering
	}

	public override void Destroy() 
	{
		base.Destroy();
		DestroyScreen();
	}

	public override void Pause()
	{
		Show(false);
	}

	public override void Resume()
	{
		Show(true);
	}

	public override void Show( bool show )
	{
		if (show)
		{
			// Reloads both scores and the stored game time, and restarts the elapsed count, so the
			// clock continues from the time MainGameDataManager holds.
			m_scoreBoardUI.SetBlueScoreTxt(Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Blue));
			m_scoreBoardUI.SetRedScoreTxt(Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Red));
			m_gameTime = Services.Get<MainGameDataManager>().GetGameTime();
			m_lastTimeRemainingEffect = m_gameTime;
			m_timeAmount = 0f;
		}
	}

	public override void Update(float deltaTime)
	{
		if (m_onGoal)
		{ // Goal ceremony does not update timer
			return;
		}

		if (Services.Get<MainGameDataManager>().NumTeamRedMember == 0)
		{ // special case due to dummy player
			return;
		}

		// With the debug timer switch off, m_timeAmount stops growing and the remaining time stays
		// frozen.
		if (m_dataManager.DebugData.TimerSwitch)
		{
			m_timeAmount += deltaTime;
		}
		// The cast truncates the elapsed time, for example 180 - (int)12.7 = 168.
		int remainTime = m_gameTime - (int)m_timeAmount;

		// Only single player drives the clock here. Otherwise OnTimeSync supplies the time.
		if (Services.Get<NetworkDataManager>().IsSinglePlayer())
		{
			SetRemainTime(remainTime);
		}
	}

	void SetRemainTime(int remainTime)
	{
		Services.Get<MainGameDataManager>().ChangeGameTime(remainTime);
		// Shows the value read back from MainGameDataManager after ChangeGameTime, not the
		// argument.
		m_scoreBoardUI.SetTime(GetTimeStr(Services.Get<MainGameDataManager>().GetGameTime()));

		DoTimeRemainingEffect(remainTime);

		// This branch runs on every call once the time reaches zero, so the text is rewritten each
		// frame. m_isOverTime keeps the extra time popup to one showing.
		if (remainTime <= 0)
		{
			if (Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Blue) == Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Red))
			{
				m_scoreBoardUI.SetTime("EXTRA TIME");

				if (!m_isOverTime)
				{
					m_isOverTime = true;
					// display ui for "overtime"
					ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<SuddenDeathUI>("Assets/Bundles/UIPrefabs/SuddenDeathUI.prefab", delegate(SuddenDeathUI p_popup)
					{
						p_popup.DelayCloseSelf();
					});
				}
			}
			else
			{
                if (Services.Get<MainGameDataManager>().Ball.CheckIsOnGround()) // Check if the ball is still in the air!
                {
    				// Send game end event
					Services.Get<EventManager>().SendEvent(EGameEvents.Replay_End, null);
                }
                else
                {
                    // Ending is deferred until OnBallCollisonGround sees the ball land.
                    m_isGameOver = true;
                }
			}
		}
	}
	
	void CreateScreen()
	{
		m_scoreBoardUI = new ScoreBoardUI();
		m_scoreBoardUI.SetBlueScoreTxt(0);
		m_scoreBoardUI.SetRedScoreTxt(0);
		m_gameTime = Services.Get<MainGameDataManager>().GetGameTime();
		m_timeAmount=0f;

		m_mainGameScreen = new MainGameScreen();
		m_mainGameButtonScreen = new MainGameButtonScreen();

		string l_arenaName = Services.Get<MainGameDataManager>().ArenaName;
		// A missing arena name falls back to the default prefab path.
		if(string.IsNullOrEmpty(l_arenaName)){
			RiDebug.LogError("Arena prefab name is null or empty, use default name : \"Arena/Arena2\"");
			l_arenaName = "Arena/Arena2";
		}
		// The instance is kept in MainGameDataManager. DestroyScreen destroys it and clears the
		// reference.
		Services.Get<MainGameDataManager>().Arena = UnityEngine.Object.Instantiate(Services.Get<ResourceManager>().Load(l_arenaName) as GameObject) as GameObject;
		// The arena scale depends on the Arena set on the line above.
		SetArenaGroundTrans();
		SetSkybox();
		ServiceLocator<CarManager>.Instance.MatchTeam(Services.Get<MainGameDataManager>().Arena);
	}
	
	void DestroyScreen()
	{
		m_scoreBoardUI.Destroy();
		m_mainGameScreen.Destroy();
		m_mainGameButtonScreen.Destroy();
		UnityEngine.Object.Destroy(Services.Get<MainGameDataManager>().Arena);
		Services.Get<MainGameDataManager>().Arena = null;
	}

	string GetTimeStr(int timeSec)
	{
		// Splits seconds into minutes and seconds, for example 125 gives "02:05".
		int nMin = timeSec / 60;
		int nSec = timeSec - nMin * 60;
		return string.Format("{0:d2}:{1:d2}", nMin, nSec);
	}

	void DoTimeRemainingEffect(int remainTime)
	{
		// A popup fires only when the remaining time drops below the last value that raised one.
		// For example, with the last value at 61 and 60 remaining, it fires and the last value
		// becomes 60, so later frames at 60 stay silent.
		if (m_lastTimeRemainingEffect > remainTime)
		{ // Remaining time decreased!
			// Only exact hits count, so a skipped second raises no popup.
			if (remainTime == 60 || remainTime == 30)
			{ // Display "%2 sec remaining" message
				m_lastTimeRemainingEffect = remainTime;
				ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<MainGameTimeRemainingUI>("Assets/Bundles/UIPrefabs/MainGameTimeRemainingUI.prefab", delegate(MainGameTimeRemainingUI p_popup)
				{
					p_popup.SetupContents(string.Format("{0} sec remaining !", remainTime.ToString()));
				});
			}
			else if (remainTime <= 10 && remainTime > 0)
			{ // display %2 on screen (final countdown)
				m_lastTimeRemainingEffect = remainTime;
				ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<MainGameTimeFinalCountDownUI>("Assets/Bundles/UIPrefabs/MainGameTimeFinalCountDownUI.prefab", delegate(MainGameTimeFinalCountDownUI p_popup)
				{
					p_popup.SetupContents(remainTime.ToString());
				});
			}
		}
	}

	EventResult OnSwitchCamera(object data)
	{
		int l_cameraType = (int)Services.Get<MainGameDataManager>().CameraMode;
		// Cycles to the next mode and wraps the last back to 0, for example mode 2 of 3 becomes 0.
		// This holds only while the enum values run from 0 to n-1.
		l_cameraType = (l_cameraType + 1) % Enum.GetNames(typeof(CarCamera.CameraMode)).Length;
		Services.Get<MainGameDataManager>().CameraMode = (CarCamera.CameraMode)l_cameraType;
		m_mainGameButtonScreen.SetCameraType(Services.Get<MainGameDataManager>().CameraMode);
		Services.Get<MainGameDataManager>().CarCamera.SetCarCamera( Services.Get<MainGameDataManager>().CameraMode );
		return null;
	}

	EventResult OnSwitchJoyStick(object data)
	{
		ManagerComponent<SoundManager>.Instance.PlaySfx(2, false);
		int type = (int)Services.Get<PlayerManager>().GetLocalPlayer().JoyStickType;
		// The joystick type cycles the same way as the camera mode, wrapping at the enum's name
		// count.
		type = (type + 1) % Enum.GetNames(typeof(ri.Joystick.JoyStickType)).Length;
		Services.Get<PlayerManager>().GetLocalPlayer().SetJoystickType((ri.Joystick.JoyStickType)type);
		return null;
	}

	EventResult OnGoal(object data) 
	{
		// Freezes the clock until the next game reset.
		m_onGoal = true;

		// data must be an EventGoalData; otherwise goalData is null and the next line throws.
		GameEvents.EventGoalData goalData = data as GameEvents.EventGoalData;
		Services.Get<MainGameDataManager>().ChangeTeamScore(goalData.GoalTeam, goalData.EarnScore);

		// visualize goal
	    if(goalData.GoalTeam == TeamType.Blue)
	    {
	        m_scoreBoardUI.SetBlueScoreTxt(Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Blue));		
			if(m_BlueGoal != null)
			{
				m_BlueGoal.SetActive(true);
				// Hides the banner after 5 seconds unless OnCloseGoalCelebration has already
				// hidden it.
				Services.Get<TimerManager>().Schedule(5f, delegate(Timer p_timer)
				{
					if (m_BlueGoal != null && m_BlueGoal.activeSelf)
					{ // Close blue goal score message!
						m_BlueGoal.SetActive(false);
					}
				});
			}
	    }
	    else
	    {
	        m_scoreBoardUI.SetRedScoreTxt(Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Red));
			if (m_OrangeGoal != null)
			{
				m_OrangeGoal.SetActive(true);
				Services.Get<TimerManager>().Schedule(5f, delegate(Timer p_timer)
				{
					if (m_OrangeGoal != null && m_OrangeGoal.activeSelf)
					{ // Close orange goal score message!
						m_OrangeGoal.SetActive(false);
					}
				});
			}
	    }

		// During extra time, any goal ends the match at once.
		if (m_isOverTime)
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.Replay_End, null);
		}

		return null;
	}

	EventResult OnGameReset(object eventData)
	{
		// Clearing the flags restarts the clock and allows a new extra time popup.
		m_onGoal = false;
		m_isOverTime = false;
		m_isGameOver = false;
		ServiceLocator<CarManager>.Instance.MatchTeam(Services.Get<MainGameDataManager>().Arena);
		return null;
	}

	EventResult OnReplayStart(object eventData)
	{
		// Only the play screens are hidden during replays. The score board stays.
		m_mainGameScreen.Visible = false;
		m_mainGameButtonScreen.Visible = false;
		return null;
	}

	EventResult OnReplayEnd(object eventData)
	{
		m_mainGameScreen.Visible = true;
		m_mainGameButtonScreen.Visible = true;
		return null;
	}

	EventResult OnTimeSync(object eventData)
	{
		// eventData must be a boxed int; otherwise the unboxing throws.
		int remainTime = (int)eventData;
		SetRemainTime(remainTime);
		return null;
	}

	EventResult OnDebugValueChange(object eventData)
	{
		SetArenaGroundTrans();
		return null;
	}

	EventResult OnBallCollisonGround(object eventData)
	{
		if (m_isGameOver)
		{ // Fire Replay_End!
			// Completes the match end that SetRemainTime deferred while the ball was in the air.
			Services.Get<EventManager>().SendEvent(EGameEvents.Replay_End, null);
		}
		return null;
	}

	EventResult OnHideScoreBoard(object eventData)
	{
		if (m_scoreBoardUI != null)
		{
			m_scoreBoardUI.Root.SetActive(false);
		}
		return null;
	}

	EventResult OnCloseGoalCelebration(object eventData)
	{
		// Hides a banner early. The pending 5 second timer then finds it inactive and does
		// nothing.
		if (m_OrangeGoal != null && m_OrangeGoal.activeSelf)
		{
			m_OrangeGoal.SetActive(false);
		}
		if (m_BlueGoal != null && m_BlueGoal.activeSelf)
		{
			m_BlueGoal.SetActive(false);
		}
		return null;
	}

	void SetArenaGroundTrans()
	{
		// Applies the debug X, Y and Z values as the arena's local scale. Arena must already
		// exist.
		Services.Get<MainGameDataManager>().Arena.transform.localScale = new Vector3(m_dataManager.DebugData.ArenaScaleX, m_dataManager.DebugData.ArenaScaleY, m_dataManager.DebugData.ArenaScaleZ);
	}

	void SetSkybox()
	{
		Material l_skyBoxMat = Services.Get<ResourceManager>().Load("skybox/" + Services.Get<MainGameDataManager>().SkyboxName) as Material;
		// If the material fails to load, the current skybox is kept.
		if(l_skyBoxMat != null){
			RenderSettings.skybox = l_skyBoxMat;
		}
	}
}
