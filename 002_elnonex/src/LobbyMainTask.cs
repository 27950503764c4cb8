/*
 * Owns one LobbyMainUI, built in the constructor and destroyed on Destroy; pause, resume, show and
 * update do nothing, so the screen lives as long as the task.
 */
using ELNONEX.UI;

public class LobbyMainTask : ELNONEX.StateManagement.Task {
	private LobbyMainUI m_screen;

	public LobbyMainTask () {
		CreateScreen();
	}

	private void CreateScreen () {
		m_screen = new LobbyMainUI();
	}

	private void DestroyScreen () {
		m_screen.Destroy();
		m_screen = null;
	}

	public override void Pause () {
	}

	public override void Resume () {
	}

	public override void Show (bool show) {}

	public override void Update (float deltaTime) {}

	public override void Destroy () {
		DestroyScreen();
		base.Destroy();
	}
}
