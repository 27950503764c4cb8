/*
 * Runs the server's startup chain. ServerInitLoadingTask builds four StartupTasks, each depending
 * on the one before: app data, garage data, stadium data, then ServerFinishLoadnigTask. It hands
 * them to a StartupTaskManager on Resume and drives that manager from Update. The last task
 * completes as soon as it starts and raises Networking_ServerFinishLoadnig to mark the end of
 * loading. Pause destroys the manager, and a restart request asks it to restart.
 */
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using static ELNONEX.Networking.Messages.StartBattle;
using ELNONEX.RB.Data;
using ELNONEX.StateManagement;
using ELNONEX.Tasks;
using ELNONEX.Utils;
using ELNONEX.Init;
using ELNONEX.Networking.Server;
using static ELNONEX.RB.Enums;
using ELNONEX;
using ELNONEX.Networking;

namespace ELNONEX.Init
{
public class ServerFinishLoadnigTask : ELNONEX.Init.StartupTask 
{
    public ServerFinishLoadnigTask(ELNONEX.Init.StartupTask[] depends = null) : base(depends) {}
    public ServerFinishLoadnigTask(ELNONEX.Init.StartupTask depend = null) : base(depend) {}
    
    protected override void OnStart() 
    {
        // Marked Completed before the event is sent, so OnUpdate reports done from its first call.
        ChangeState(TaskState.Completed);

		Services.Get<EventManager> ().SendEvent (EGameEvents.Networking_ServerFinishLoadnig, null);
    }

    protected override void OnReset() 
    {
        //nothing...
    }

    protected override bool OnUpdate() 
    {
        return state == TaskState.Completed;
    }

    protected override void OnDestroy() {}
}
}

/// <summary>
/// Server init task.
/// </summary>
public class ServerInitLoadingTask : ELNONEX.StateManagement.Task
{
	ELNONEX.Init.StartupTaskManager m_startupManager;

	public ServerInitLoadingTask() 
	{
		m_startupManager = new ELNONEX.Init.StartupTaskManager (false);
		ListenForEvent(EGameEvents.StartupInitFailedRestartRequested, OnRestartInit);
	}

	private EventResult OnRestartInit(object eventData)
	{
		if (m_startupManager != null)
		{
			m_startupManager.Restart();
		}

		return null;
	}

	private void StartTasks()
	{
		// Clears tasks from any earlier Resume, so the chain is not added twice.
		m_startupManager.Clear();

		// The null is cast to StartupTask to pick the single-dependency constructor, since this
		// first task waits on nothing.
		ELNONEX.Init.GetAppDataStartupTask getAppData = new ELNONEX.Init.GetAppDataStartupTask((ELNONEX.Init.StartupTask)null);
		m_startupManager.AddTask (getAppData);

		ELNONEX.Init.GetGarageDataStartupTask getGarageData = new ELNONEX.Init.GetGarageDataStartupTask (getAppData);
		m_startupManager.AddTask(getGarageData);

		ELNONEX.Init.UpdateStadiumDataStartupTask getStadiumData = new ELNONEX.Init.UpdateStadiumDataStartupTask (getGarageData);
		m_startupManager.AddTask(getStadiumData);

		ELNONEX.Init.ServerFinishLoadnigTask finishLoadingData = new ELNONEX.Init.ServerFinishLoadnigTask (getStadiumData);
		m_startupManager.AddTask(finishLoadingData);

		m_startupManager.Start();
	}

	/// <summary>
	/// Pause this instance.
	/// </summary>
	public override void Pause()
	{
		Show(false);

		m_startupManager.Destroy();
	}

	/// <summary>
	/// Resume this instance.
	/// </summary>
	public override void Resume()
	{
		Show(true);

		// Each Resume rebuilds and restarts the whole chain, starting from app data.
		StartTasks();

	}

	/// <summary>
	/// Show the specified show.
	/// </summary>
	/// <param name="show">Show.</param>
	public override void Show(bool show)
	{
	}

	/// <summary>
	/// Update the specified deltaTime.
	/// </summary>
	/// <param name="deltaTime">Delta time.</param>
	public override void Update(float deltaTime)
	{
		if (m_startupManager != null)
		{
			m_startupManager.Update();
		}
	}

	/// <summary>
	/// Destroy this instance.
	/// </summary>
	public override void Destroy()
	{
		base.Destroy();
	}
}
