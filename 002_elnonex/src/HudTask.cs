/// <summary>
/// A task with no screen of its own: pause, resume and destroy go through Show, whose body is
/// empty, before the base teardown runs.
/// </summary>
public class HudTask : ELNONEX.StateManagement.Task {
	public HudTask () {}

	private void CreateScreen () {}

	private void DestroyScreen () {
		Show(false);
	}

	public override void Pause () {
		Show(false);
	}

	public override void Resume () {
		Show(true);
	}

	public override void Show (bool show) {}

	public override void Update (float deltaTime) {}

	public override void Destroy () {
		DestroyScreen();
		base.Destroy();
	}
}
