/*
 * Loads the debug info screen from the prefab bundle, keeps its child text component, and moves
 * the screen to first sibling; SetInfo replaces its text.
 */
using UnityEngine;
using ELNONEX.UI;

public class ServerDebugInfoUI : ScreenBase
{
    private RiText m_info;

    public ServerDebugInfoUI()
    {
        LoadScreen("UI/ServerDebugInfoUI", CanvasType.Normal, false, "ui_prefabs");
        m_info = ELNONEX.Utils.GameObjectUtils.GetChildComponent<RiText>(Root, "Text");
        Root.transform.SetSiblingIndex(0);
    }

    public void SetInfo(string info)
    {
        m_info.text = info;
    }
}
