using SimpleUnitTesting;

/// <summary>
/// The in-match debug panel (Pvp_DebugUI popup, opened by PopupManager.ShowPvpDebugUI): lists the
/// actions of the test components under it.
/// </summary>
public class PvpDebugUI : UnitTestPanel
{
    /// <summary>
    /// Closes the popup window this panel was opened in.
    /// </summary>
    public void OnClose()
    {
        PopupManager.Instance.CloseWindow(gameObject);
    }
}
