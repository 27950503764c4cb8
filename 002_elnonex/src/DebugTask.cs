/*
 * Keeps a debug data screen that the constructor builds and Destroy tears down. Pause and Resume
 * hide and show the screen, and Resume also sends UiFriend_CustomShow with no payload.
 */
using ELNONEX.StateManagement;
using ELNONEX.Event;
using ELNONEX.Utils;

public class DebugTask : Task
{
    private DebugDataScreen m_screen;

    public DebugTask()
    {
        CreateScreen();
    }

    private void CreateScreen()
    {
        m_screen = new DebugDataScreen();
    }

    private void DestroyScreen()
    {
        if (m_screen != null)
        {
            m_screen.Destroy();

            m_screen = null;
        }
    }

    public override void Pause()
    {
        Show(false);
    }

    public override void Resume()
    {
        Show(true);

        Services.Get<EventManager>().SendEvent(EGameEvents.UiFriend_CustomShow, null);
    }

    public override void Show(bool show)
    {
        if (null == m_screen)
            return;

        m_screen.Root.SetActive(show);

        // Each show or hide copies the parent's RectTransform sizeDelta onto the root, so the
        // screen takes its container's current size.
        m_screen.Root.GetComponent<UnityEngine.RectTransform>().sizeDelta = m_screen.Root.transform.parent.GetComponent<UnityEngine.RectTransform>().sizeDelta;
    }

    public override void Update(float deltaTime)
    {

    }

    public override void Destroy()
    {
        base.Destroy();

        DestroyScreen();
    }
}
