/*
 * Constructing it loads the lobby main screen prefab from the ui_prefabs bundle onto the normal
 * canvas.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
    public class LobbyMainUI : ScreenBase
    {
        public LobbyMainUI()
        {
            LoadScreen("Assets/Bundles/UIPrefabs/Lobby/LobbyMainUI.prefab", CanvasType.Normal, true, "ui_prefabs");
        }
    }
}
