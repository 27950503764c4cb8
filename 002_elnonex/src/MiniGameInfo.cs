/*
 * Shows the entry fee and winner coins that MiniGameService gives for a game mode, and exposes the
 * root rect's position and size. Init must run before the texts show these values.
 */
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;


public class MiniGameInfo : MonoBehaviour
{
    public RectTransform Root;
    public Text EntryText;
    public Text WinCoinText;


    private MiniGameService m_miniGame;


    public void Init(ELNONEX.GameMode gameMode)
    {
        m_miniGame = Services.Get<MiniGameService>();

        EntryText.text = m_miniGame.GetEntryFee(gameMode).ToString();
        WinCoinText.text = m_miniGame.GetWinnerCoin(gameMode).ToString();
    }

    public Vector2 GetRootPos()
    {
        // The world position, with z dropped by the cast to Vector2.
        return (Vector2)Root.position;
    }
    public Vector2 GetRootSize()
    {
        return Root.sizeDelta;
    }
}
