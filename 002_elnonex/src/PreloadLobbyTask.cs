/*
 * Runs the start-up tasks needed before the lobby on a StartupTaskManager and shows their progress
 * on the init loading screen. Show(true), reached through Resume, rebuilds and starts the tasks,
 * and Show(false), reached through Pause, destroys the manager. Update ticks the manager until
 * progress passes 0.98, then sends PreloadLobbyFinish once. A restart event re-runs the manager.
 */
using ELNONEX;
using ELNONEX.UI;
using ELNONEX.Utils;
using ELNONEX.Event;

using HUD = ELNONEX.Init;

public class PreloadLobbyTask : ELNONEX.StateManagement.Task {
	HUD.StartupTaskManager			m_startupManager;
	/// <summary>
	/// StartTasks doesn't reset this flag, so PreloadLobbyFinish is sent at most once for each task
	/// object.
	/// </summary>
	bool							m_isLoadingFinish;

	public PreloadLobbyTask () : base () {
		m_startupManager	= new HUD.StartupTaskManager(true);
		ListenForEvent(EGameEvents.UpdateLoadingText, OnUpdateLoadingText);
		ListenForEvent(EGameEvents.UpdateLoadingProgress, OnUpdateLoadingProgress);
		ListenForEvent(EGameEvents.StartupInitFailedRestartRequested, OnRestartInit);
	}

	void StartTasks () {
		OnUpdateLoadingProgress(0f);		
		OnUpdateLoadingText(LocalizationManager.Localize("UI_MainLobby_Loading"));

		// UI input is turned off before the tasks start; this task never turns it back on.
		MainUiManager.Instance.DeactiveEventSystem();

		m_startupManager.Clear();

		// Tasks given this null are not built on any other task. The only task built on another is
		// the match-room cancel task, which is built on the profile task.
		HUD.StartupTask preloadStartup			= null;

		HUD.StartupTask preloadGetProfileTask		= new HUD.PreloadLobbyGetProfileTask(preloadStartup);
		m_startupManager.AddTask(preloadGetProfileTask);
		HUD.StartupTask matchRoomCancelStartupTask	= new HUD.MatchRoomCancelStartupTask(preloadGetProfileTask);
		m_startupManager.AddTask(matchRoomCancelStartupTask);
		HUD.StartupTask getTournamentEventStartup	= new HUD.GetTournamentEventStartupTask(preloadStartup);
		m_startupManager.AddTask(getTournamentEventStartup);
		HUD.StartupTask matchMakingCancelStartupTask = new HUD.MatchMakingCancelStartupTask(preloadStartup);
		m_startupManager.AddTask(matchMakingCancelStartupTask);
        HUD.StartupTask getCalendarDataTask = new HUD.GetCalendarDataTask(preloadStartup);
        m_startupManager.AddTask(getCalendarDataTask);
        HUD.StartupTask preloadStartupTask		= new HUD.PreloadLobbyStartupTask(preloadStartup);
		m_startupManager.AddTask(preloadStartupTask);
        // The announcement request, and the friend profile request below, are sent directly rather
        // than added to the manager.
        ELNONEX.HTTPRequests.AnnouncementRequest.Send(false);

		System.Collections.Generic.List<long> friendIds = Services.Get<FriendsService>().GetFriendIds();
		// Friend profiles are requested only when the list exists and holds at least one id.
		if (friendIds != null && friendIds.Count > 0 )
		{
			ELNONEX.HTTPRequests.GetUserProfile.Send(friendIds);
		}

		m_startupManager.Start();
	}

	EventResult OnUpdateLoadingText (object evtData) {
		MainUiManager.Instance.InitLoadingScreen.SetTextStatus((string)evtData);
		return null;
	}

	EventResult OnUpdateLoadingProgress (object evtData) {
		MainUiManager.Instance.InitLoadingScreen.UpdateTotalLoadingProgress((float)evtData);
		return null;
	}

	EventResult OnRestartInit (object eventData) {
		if (null != m_startupManager)
		{
			m_startupManager.Restart();
		}
		return null;
	}

	public override void Pause () {
		Show(false);
	}

	public override void Resume () {
		Show(true);
	}

	public override void Show (bool show) {
		if (show) {
			StartTasks();
		} else {
			m_startupManager.Destroy();
		}
	}

	public override void Update (float deltaTime) {
		if (null != m_startupManager && !m_isLoadingFinish) {
			m_startupManager.Update();
			// The test is strictly greater than 0.98; once it passes, the flag stops further
			// ticks.
			if (m_startupManager.GetTaskProgress() > 0.98f) {
				Services.Get<EventManager>().SendEvent((int)EGameEvents.PreloadLobbyFinish);
				m_isLoadingFinish = true;
			} 
		}
	}

	public override void Destroy () {
		base.Destroy();
	}
}
