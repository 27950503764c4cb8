using UnityEngine;

using ELNONEX.UI;

/// <summary>
/// Title task.
/// </summary>
public class TitleTask : ELNONEX.StateManagement.Task
{
	private TitleScreen			m_screen;

	/// <summary>
	/// Initializes a new instance of the <see cref="TitleTask"/> class.
	/// </summary>
	public TitleTask()
	{
		CreateScreen();
	}

	/// <summary>
	/// Creates the screen.
	/// </summary>
	private void CreateScreen()
	{
		m_screen = new TitleScreen();
	}
	
	/// <summary>
	/// Destroys the screen.
	/// </summary>
	private void DestroyScreen()
	{
		m_screen.Destroy();
		m_screen = null;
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
		// Pressing G shows the network buttons on the title screen.
		if (Input.GetKeyDown(KeyCode.G))
		{
			m_screen.VisibleNetworkBtns(true);
		}
	}
	
	/// <summary>
	/// Destroy this instance.
	/// </summary>
	public override void Destroy()
	{
		// The base teardown runs before the screen is destroyed; DestroyScreen expects the screen
		// to still exist.
		base.Destroy();
		
		DestroyScreen ();
	}
}
