/*
 * Result screen set up in its constructor: it loads its prefab, caches the red and blue score
 * texts, and makes the lobby button send a back-to-lobby game event.
 */
using UnityEngine;
using ELNONEX.UI;
using ELNONEX.Utils;
using ELNONEX.Event;
using UnityEngine.UI;
using ri.MainGame;

public class GameResultUI : ScreenBase
{

    Text redScore;
    Text blueScore;
	public GameResultUI() : base(){
        LoadScreen("Assets/Bundles/UIPrefabs/GameResultUI.prefab", CanvasType.Normal, true, "ui_prefabs");
        redScore = ELNONEX.Utils.GameObjectUtils.FindChild(Root, "RedScore").GetComponent<Text>();
        blueScore = ELNONEX.Utils.GameObjectUtils.FindChild(Root, "BlueScore").GetComponent<Text>();
        UIEventListener.Get(ELNONEX.Utils.GameObjectUtils.FindChild(Root, "ButtonLobby")).onClick = OnLobbyClicked;
    }

    void OnPlayAgainClicked()
    {
    }
    void OnLobbyClicked()
    {
        Services.Get<EventManager>().SendEvent(EGameEvents.Game_BackToLobby, null);
    }

    /// <summary>
    /// Only Blue writes the blue score; every other team type writes the red score.
    /// </summary>
    public void SetScore(TeamType teamType, int score)
    {
        if (teamType == TeamType.Blue)
        {
            blueScore.text = score.ToString();
        }
        else
        {
            redScore.text = score.ToString();
        }
    }
}
