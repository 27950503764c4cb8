/*
 * Bridges game and UI events to one ReplayManager that this task creates and owns. Each handler
 * casts or ignores the event payload, calls one or two manager methods, and returns null. The
 * manager is advanced every frame from Update and torn down in Destroy before the base task.
 * Recording, playback, registering and unregistering tracked transforms, goal data, loop
 * navigation and record-mode toggles all go through this single instance, so the order in which
 * those events are raised decides the manager's state. Of the accolade-related events, the manager
 * is reached only for save achievements, game over and victory-team notices.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Networking;
using ELNONEX.Utils;
using ELNONEX.Init;
using ELNONEX.Networking.Server;
using static ELNONEX.Networking.Messages.StartBattle;
using ELNONEX.RB.Data;
using static ELNONEX.RB.Enums;
using ELNONEX.HTTPRequests;
using ELNONEX.Replay;

/// <summary>
/// Replay task.
/// </summary>
public class ReplayTask : ELNONEX.StateManagement.Task
{
	/// <summary>
	/// Created in the constructor and never replaced, so every handler below talks to the same
	/// manager.
	/// </summary>
	private ELNONEX.Replay.ReplayManager m_replayManager;

	public ReplayTask()
	{
		m_replayManager = new ELNONEX.Replay.ReplayManager();

		//Listen Event--------------------
		ListenForEvent(EGameEvents.Replay_RecordStart, OnRecordStart);
		ListenForEvent(EGameEvents.Replay_Start, OnReplayStart);
		ListenForEvent(EGameEvents.Replay_End, OnReplayEnd);
		ListenForEvent(EGameEvents.Replay_Register, OnReplayRegister, true, 99);
		ListenForEvent(EGameEvents.Replay_Unregister, OnReplayUnregister);

		ListenForEvent(EGameEvents.Replay_LoopInfoHitData, OnSetLoopHitCar);

		ListenForEvent(EGameEvents.MainGame_Goal, OnGoal, true, 100);
		ListenForEvent(EGameEvents.Replay_LoopStart, OnLoopStart);

		ListenForEvent(EGameEvents.UI_RecordMode_OnNextReplayClicked, OnNextReplayClicked);
		ListenForEvent(EGameEvents.UI_RecordMode_OnPreReplayClicked, OnPreReplayClicked);
		ListenForEvent(EGameEvents.UI_RecordMode_OnRecordFirst, OnRecordInit);
		ListenForEvent(EGameEvents.UI_RecordMode_OnRecordReplay,OnRecordReplay);
		ListenForEvent(EGameEvents.UI_RecordMode_RecordModeBackButtonClicked,OnRecordLeave);

		//Accolade Event
		ListenForEvent(EGameEvents.MainGame_StatusMessage, CheckStatusMessage);

		//GameOver to set accolade 
		ListenForEvent(EGameEvents.NetworkClient_OnGameOver, OnGameOver);


		ListenForEvent (EGameEvents.MainGame_SetVictoryTeam, SetVictoryTeam);
		//Listen Event--------------------
	}

	/// <summary>
	/// Pause this instance.
	/// </summary>
	public override void Pause()
	{
	}

	/// <summary>
	/// Resume this instance.
	/// </summary>
	public override void Resume()
	{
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
		// The manager gets time only through this call, so recording and playback advance only
		// while this task is updated.
		m_replayManager.Update (deltaTime);
	}

	/// <summary>
	/// Destroy this instance.
	/// </summary>
	public override void Destroy()
	{
		// The manager is released first, then the base task is destroyed.
		m_replayManager.OnDestroy ();
		base.Destroy();
	}

	private EventResult OnRecordStart(object eventData)
	{
		m_replayManager.StartRecord ();
		return null;
	}

	private EventResult OnReplayStart(object eventData)
	{
		m_replayManager.StartReplay ();
		return null;
	}

	private EventResult OnLoopStart(object eventData)
	{
		return null;
	}

	private EventResult OnReplayEnd(object eventData)
	{
		m_replayManager.ResetData ();
		return null;
	}

	private EventResult OnReplayRegister(object eventData)
	{
		// The payload must be a UniqueIdTransforms, or the cast throws InvalidCastException.
		// Unregister below has the same requirement.
		m_replayManager.Register ((UniqueIdTransforms)eventData);
		return null;
	}

	private EventResult OnReplayUnregister(object eventData)
	{
		m_replayManager.Unregister ((UniqueIdTransforms)eventData);
		return null;
	}

	/// <summary>
	/// On the goal.
	/// </summary>
	/// <returns>The goal.</returns>
	/// <param name="eventData">Event data.</param>
	private EventResult OnGoal(object eventData)
	{
		// Goal data is passed on as it is; a payload of another type makes the cast throw.
		var data = (GameEvents.EventGoalData)eventData;
		m_replayManager.SetGoalData (data);

		return null;
	}

	private EventResult OnSetLoopHitCar(object eventData)
	{
		// The raw payload is passed through without a cast, and the manager decides how to read
		// it.
		m_replayManager.JoinReplayHitCar (eventData);
		return null;
	}

	private EventResult OnNextReplayClicked(object eventData)
	{
		m_replayManager.DoNextLoopReplay ();
		return null;
	}

	private EventResult OnPreReplayClicked(object eventData)
	{
		m_replayManager.DoPreLoopReplay ();
		return null;
	}

	private EventResult OnRecordReplay(object eventData)
	{
		// Record mode is switched on before RecordReplay runs, so the manager already sees the
		// mode when the recording call starts. OnRecordInit follows the same order with
		// RecordReStart.
		m_replayManager.SetRecordMode (true);
		m_replayManager.RecordReplay ();
		return null;
	}

	private EventResult OnRecordInit(object eventData)
	{
		m_replayManager.SetRecordMode (true);
		m_replayManager.RecordReStart ();
		return null;
	}

	private EventResult OnRecordLeave(object eventData)
	{
		// Only clears the mode flag; no recording call is made here.
		m_replayManager.SetRecordMode (false);
		return null;
	}

	/// <summary>
	/// Checks the status message.
	/// </summary>
	/// <returns>The status message.</returns>
	/// <param name="eventData">Event data.</param>
	private EventResult CheckStatusMessage(object eventData)
	{
		var type = (ELNONEX.RB.Data.AchievementSettings.AchievementType)eventData;
		// Only SAVE and EPIC_SAVE reach the manager; every other achievement type falls to default
		// and is ignored.
		switch(type)
		{
		case ELNONEX.RB.Data.AchievementSettings.AchievementType.EPIC_SAVE:
		case ELNONEX.RB.Data.AchievementSettings.AchievementType.SAVE:
			m_replayManager.CheckStatusMessage ();
			break;

		default:
			break;
		}
		return null;
	}

	/// <summary>
	/// Raises the game over event.
	/// </summary>
	/// <returns>The game over.</returns>
	/// <param name="eventData">Event data.</param>
	private EventResult OnGameOver(object eventData)
	{
		m_replayManager.OnGameOver ();
		return null;
	}

	private EventResult SetVictoryTeam(object eventData)
	{
		m_replayManager.SetVictoryTeam ();
		return null;
	}

	private EventResult ResetAllCar(object eventData)
	{
		m_replayManager.ResetAllCar ();
		return null;
	}
}
