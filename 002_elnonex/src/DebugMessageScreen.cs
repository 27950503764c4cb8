/*
 * Shows a debug message on a screen, visible only while the debug data's message switch is set.
 */
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

public class DebugMessageScreen : ScreenBase {
    private Text m_message;
    private DebugDataManager m_dataManager;

    public DebugMessageScreen() {
        LoadScreen("Assets/Bundles/UIPrefabs/Debug/DebugMessageScreen.prefab", CanvasType.Normal, true, "debug");

        m_message       = Root.GetChildComponent<Text>("MessageText");
        m_dataManager   = Services.Get<DebugDataManager>();

        UpdateData();
    }

    public void SetMessage(string message)
    {
        m_message.text = message;
    }

    public void UpdateData()
    {
        // Only toggles visibility; SetMessage still changes the text while hidden, and the switch
        // is read only when this runs.
        m_message.gameObject.SetActive(m_dataManager.DebugData.DebugMessageSwitch);
    }
}
