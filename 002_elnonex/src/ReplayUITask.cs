/*
 * Drives the visibility of a ReplayScreen from replay events. The screen is built hidden, shown
 * when playback starts, and hidden again when playback ends or a hide is requested. Starting a
 * recording only turns on its touch buttons and does not show it.
 */
using UnityEngine;

using ELNONEX.Event;
using ELNONEX.Utils;

public class ReplayUITask : ELNONEX.StateManagement.Task
{
	private ReplayScreen	   		m_screen;

	public ReplayUITask()
	{
		m_screen = new ReplayScreen ();
		// Hidden from the start, so nothing appears until Replay_Start arrives.
		m_screen.Visible = false;

		ListenForEvent(EGameEvents.Replay_RecordStart, OnRecordStart);
		ListenForEvent(EGameEvents.Replay_Start, OnReplayStart);
		ListenForEvent(EGameEvents.Replay_End, OnReplayEnd);
		ListenForEvent(EGameEvents.Replay_UI_Hide, OnHideReplayUi);
		ListenForEvent(EGameEvents.Replay_SetNameTag, SetPlayerNameTag);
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
	}

	/// <summary>
	/// Destroy this instance.
	/// </summary>
	public override void Destroy()
	{
		base.Destroy();

		Destroyable.Destroy(m_screen);
	}

	private EventResult OnRecordStart(object eventData)
	{
		// Touch buttons are enabled but Visible is left unchanged, so a recording can start while
		// the screen stays hidden.
		m_screen.SetTouchBtnVisible(true);

		return null;
	}

	private EventResult OnReplayStart(object eventData)
	{
		m_screen.Visible = true;

		return null;
	}

	private EventResult OnReplayEnd(object eventData)
	{
		m_screen.Visible = false;

		return null;
	}

	private EventResult OnHideReplayUi(object p_eventData)
	{
		if (m_screen != null)
		{
			m_screen.Visible = false;
		}

		return null;
	}

	private EventResult SetPlayerNameTag(object eventData)
	{
		if (m_screen != null)
		{
			// The payload is passed on without a cast; the screen decides how to read it.
			m_screen.SetPlayerNameTag(eventData);
		}

		return null;
	}
}
