using ELNONEX;
using ELNONEX.StateManagement;
using ELNONEX.UI;

/// <summary>
/// Base UI task that handles management of a screen.
/// </summary>
/// <typeparam name="T">Screen type that this task manages.</typeparam>
public class UITask<T> : Task where T : ScreenBase, new()
{
    /// <summary>
    /// Instance of the screen being managed by this task.
    /// </summary>
    T m_screen;

    /// <summary>
    /// Creates a UI task and initializes the screen that it manages.
    /// </summary>
    public UITask()
    {
        // The screen exists as soon as the task is constructed, so Show, Pause and Resume can rely
        // on it without a null check until Destroy runs.
        CreateScreen();
    }

    /// <summary>
    /// Creates the screen that this task will manage.
    /// </summary>
    void CreateScreen()
    {
        m_screen = new T();
    }

    /// <summary>
    /// Destroys the screen that this task manages.
    /// </summary>
    void DestroyScreen()
    {
        // The screen is destroyed before the base task, and the field is cleared so the destroyed
        // screen is not reused; calling Show after Destroy would then throw.
        m_screen.Destroy();
        m_screen = null;
    }

    /// <summary>
    /// Called by the <see cref="TaskMaster" /> when this task is being paused even if it is not the running task.
    /// </summary>
    /// <remarks>
    /// 	<para>Generic behavior for pausing a UI task involves hiding the screen.</para>
    /// </remarks>
    public override void Pause()
    {
        // Pausing only hides the screen and keeps it alive, so Resume can show the same instance
        // again without rebuilding it.
        Show(false);
    }

    /// <summary>
    /// Called by the <see cref="TaskMaster" /> when this task should resume because it was paused at some point in time.
    /// </summary>
    /// <remarks>
    /// 	<para>Generic behavior for resuming a UI task involves showing the screen.</para>
    /// </remarks>
    public override void Resume()
    {
        Show(true);
    }

    /// <summary>
    /// Shows or hides the screen by setting its visibility.
    /// </summary>
    public override void Show(bool show)
    {
        // Visibility is the only state a show or hide changes here; derived tasks that need
        // transitions override Show.
        m_screen.Visible = show;
    }

    /// <summary>
    /// Called by the <see cref="TaskMaster" /> so that the task can update with time.
    /// </summary>
    public override void Update(float deltaTime)
    {
    }

    /// <summary>
    /// Destroys the instance and frees any resources that it used.
    /// </summary>
    public override void Destroy()
    {
        DestroyScreen();
        base.Destroy();
    }
}
