/*
 * Drives the first loading screen. A StartupTaskManager runs a set of start-up tasks while events
 * feed the screen's status text and progress bar. Resume shows the screen, rebuilds and starts the
 * tasks, and turns off UI input. Update then ticks the manager each frame until its progress
 * passes 0.98, and sends one event asking to wait for the main game asset bundle. Pause and
 * Destroy hide the screen and destroy the manager, and a restart event re-runs the manager's
 * tasks.
 */
using ELNONEX;
using ELNONEX.UI;
using ELNONEX.Event;
using ELNONEX.Tasks;

using HUD = ELNONEX.Init;

public class InitLoadingTask : ELNONEX.StateManagement.Task {
	/// <summary>
	/// Created once in the constructor and reused; StartStartupManager clears and refills it on
	/// every Resume.
	/// </summary>
	HUD.StartupTaskManager			m_startupManager;
	/// <summary>
	/// Set once the completion event has been sent, so Update stops ticking; StartStartupManager
	/// resets it for a new run.
	/// </summary>
	bool							m_isLoadingFinish;

	public InitLoadingTask () : base () {
		m_startupManager	= new HUD.StartupTaskManager(true);
		ListenForEvent(EGameEvents.StartupInitFailedRestartRequested, OnRestartInit);
		ListenForEvent(EGameEvents.UpdateLoadingText, OnUpdateLoadingText);
		ListenForEvent(EGameEvents.UpdateLoadingProgress, OnUpdateLoadingProgress);
		// Puts initial text on the loading screen before any task runs; StartStartupManager
		// replaces it when the tasks start.
		OnUpdateLoadingText(ELNONEX.LocalizationManager.Localize("UI_Init_LoadingTotalBar"));
	}

	private ELNONEX.Event.EventResult OnRestartInit (object eventData) {
		if (null != m_startupManager)
		{
			m_startupManager.Restart();
		}
		return null;
	}

	void CreateScreen () {
		ELNONEX.MainUiManager.Instance.ShowInitLoadingScreen(true);
	}

	void DestroyScreen () {
		// The screen is hidden only when FTUE progress is past None (0). For a player still at
		// None, the init loading screen stays up after this task hides.
		if (FtueStatus.GetProgress() != (int)FtueTask.FtueStep.None) {
			ELNONEX.MainUiManager.Instance.ShowInitLoadingScreen(false);
		}
	}

	void StartStartupManager () {
		// Progress goes back to zero on each start. The handler unboxes its argument as float, so
		// the literal must be 0f; an int or double would throw InvalidCastException.
		OnUpdateLoadingProgress(0f);		
		OnUpdateLoadingText(ELNONEX.LocalizationManager.Localize("UI_Init_LoadingStart"));

		// Clear drops the tasks of an earlier run, so a second Resume doesn't add them twice. The
		// finish flag is reset so Update can send the completion event again.
		m_startupManager.Clear();
		m_isLoadingFinish = false;
		// Each task is constructed with the task or tasks it is built on. The asset-bundle task
		// gets null, and the Facebook, auth, app data and profile tasks each take the one created
		// just before.
		HUD.StartupTask cdnStartupTask	= new HUD.AssetBundleStartupTask((HUD.StartupTask)null);
		m_startupManager.AddTask(cdnStartupTask);
		HUD.StartupTask fbTask = new HUD.FacebookStartupTask(cdnStartupTask);
		m_startupManager.AddTask(fbTask);
		HUD.StartupTask authTask = new HUD.AuthStartupTask(fbTask);
		m_startupManager.AddTask(authTask);
		HUD.StartupTask appDataTask			= new HUD.GetAppDataStartupTask(authTask);
		m_startupManager.AddTask(appDataTask);
		HUD.StartupTask serverProfileStartupTask		= new HUD.GetProfileStartupTask(appDataTask);
		m_startupManager.AddTask(serverProfileStartupTask);
		HUD.StartupTask serverGarageDataStartupTask		= new HUD.GetGarageDataStartupTask(serverProfileStartupTask);
		m_startupManager.AddTask(serverGarageDataStartupTask);
		// Garage, stadium, achievement list, closest server, friends, AI and censor tasks are all
		// built on the profile task, not on each other.
		HUD.StartupTask stadiumStartupTask		= new HUD.UpdateStadiumDataStartupTask(serverProfileStartupTask);
		m_startupManager.AddTask(stadiumStartupTask);
		HUD.StartupTask getAchievementListStartupTask = new HUD.GetAchievementListStartupTask(serverProfileStartupTask);
		m_startupManager.AddTask(getAchievementListStartupTask);
		HUD.StartupTask selectServerStartupTask	= new HUD.SelectClosestServerStartupTask(serverProfileStartupTask);
		m_startupManager.AddTask(selectServerStartupTask);

		HUD.StartupTask friendsStartupTask = new HUD.FriendsStartupTask(serverProfileStartupTask);
		m_startupManager.AddTask(friendsStartupTask);
		HUD.StartupTask aiStartupTask = new HUD.AIStartupTask(serverProfileStartupTask);
		m_startupManager.AddTask(aiStartupTask);
		HUD.StartupTask censorStartupTask = new HUD.CensorStartupTask(serverProfileStartupTask);
		m_startupManager.AddTask(censorStartupTask);

		// The RTA wait task takes the profile task and all seven tasks built on it, eight in all.
		HUD.StartupTask waitForRTATask = new HUD.WaitForRTAStartupTask(new[] { serverProfileStartupTask, serverGarageDataStartupTask, stadiumStartupTask, getAchievementListStartupTask, selectServerStartupTask, friendsStartupTask, aiStartupTask, censorStartupTask });
		m_startupManager.AddTask(waitForRTATask);

		m_startupManager.Start();
	}

	EventResult OnUpdateLoadingText (object evtData) {
		// The event data is cast to string, so a payload of any other type throws.
		MainUiManager.Instance.InitLoadingScreen.SetTextStatus((string)evtData);
		return null;
	}

	EventResult OnUpdateLoadingProgress (object evtData) {
		MainUiManager.Instance.InitLoadingScreen.UpdateTotalLoadingProgress((float)evtData);
		return null;
	}

	// =====================================================================================

	public override void Pause () {
		Show(false);
		m_startupManager.Destroy();
	}

	public override void Resume () {
		Show(true);
		StartStartupManager();
		// UI input is switched off after the tasks start; nothing in this task switches it back
		// on.
		MainUiManager.Instance.DeactiveEventSystem();
	}

	public override void Show (bool show) {
		if (show) {
			CreateScreen();
		}
		else {
			DestroyScreen();
		}
	}

	public override void Update (float deltaTime) {
		if (null != m_startupManager && !m_isLoadingFinish) {
			m_startupManager.Update();
			// The test is strictly greater than 0.98: at 0.98 nothing is sent, at 0.99 the event
			// goes out and the flag stops all further ticks for this run.
			if (m_startupManager.GetTaskProgress() > 0.98f) {
                ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent( (int)EGameEvents.Init_MainGameAssetBundleWaitRequested);                
				m_isLoadingFinish = true;
			} 
		}
	}

	public override void Destroy () {
		base.Destroy();
		DestroyScreen();
		// The start-up tasks stop listening with the screen, as on Pause.
		m_startupManager.Destroy();
	}
}
