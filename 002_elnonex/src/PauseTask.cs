/*
 * Holds one PauseScreen, created hidden in the constructor. Pause and Resume go through Show,
 * which toggles the screen's root.
 */
using ELNONEX.UI;

public class PauseTask : ELNONEX.StateManagement.Task {
	private PauseScreen m_screen;

	public PauseTask () {
		CreateScreen();
		Visible = false;
	}

	private void CreateScreen () {
		m_screen = new PauseScreen();
	}

	private void DestroyScreen () {
		// The null guard makes a second DestroyScreen call do nothing.
		if (null == m_screen) {
			return;
		}
		m_screen.Destroy();
		m_screen = null;
	}

	public override void Pause () {
		Show(false);
	}

	public override void Resume () {
		Show(true);
	}

	public override void Show (bool show) {
		m_screen.Root.SetActive(show);
		if (show) {
			// In Unity UI the last sibling is drawn over the others, so the pause screen shows on
			// top.
			m_screen.Root.transform.SetAsLastSibling();
		}
	}

	public override void Update (float deltaTime) {}

	public override void Destroy () {
		base.Destroy();
		DestroyScreen();
	}
}
