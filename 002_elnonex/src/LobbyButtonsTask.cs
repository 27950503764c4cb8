/*
 * Shows the main UI's bottom bar when the task resumes and hides it when the task pauses. On
 * destroy, it clears MainUiManager and then runs the base teardown.
 */
using ELNONEX.StateManagement;
using ELNONEX.Event;
using ELNONEX.UI;

public class LobbyButtonsTask : ELNONEX.StateManagement.Task
{
    LobbyButtonsUI m_screen;


    public LobbyButtonsTask(){}

    void CreateScreen ()
    {
        m_screen = new LobbyButtonsUI();
    }

    void DestroyScreen()
    {
        ManagerComponent<MainUiManager>.Instance.Clear();
    }

    public override void Pause ()
    {
        Show(false);
    }

    public override void Resume ()
    {
        Show(true);
    }

    public override void Show(bool show)
    {
        if(show){
            ManagerComponent<MainUiManager>.Instance.ShowBottomBar();
        }else{
            ManagerComponent<MainUiManager>.Instance.HideBottomBar();
        }
    }

    public override void Update(float deltaTime)
    {
    }

    public override void Destroy()
    {
        DestroyScreen();

        base.Destroy();
    }
}
