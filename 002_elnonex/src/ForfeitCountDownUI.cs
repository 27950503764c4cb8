/*
 * Shows a forfeit countdown and keeps its background hidden until the remaining whole seconds drop
 * to FORFEIT_SHOW_SEC or below.
 */
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

using ELNONEX.UI;

/// <summary>
/// UI for Forfeit Timer
/// </summary>
public class ForfeitCountDownUI : ScreenBase
{
    private GameObject m_background;
    
    private Text m_countDownTxt;
    
    private const int FORFEIT_SHOW_SEC = 10;

    public ForfeitCountDownUI() 
    {
        LoadScreen("Assets/Bundles/UIPrefabs/ForfeitCountDownUI.prefab", CanvasType.Normal, true, "ui_prefabs");

        m_background = GameObjectUtils.FindChild(Root, "Background");
        m_countDownTxt = GameObjectUtils.GetChildComponent<Text>(Root, "CountDownText");

        //關閉畫面
        m_background.SetActive(false);
    }

    public void SetCountDown(float countDown)
    {
        // The cast truncates toward zero: 10.9 gives 10 and shows the panel, while 11.2 gives 11
        // and keeps it hidden.
        int countSec = (int)countDown;
        m_background.SetActive(countSec <= FORFEIT_SHOW_SEC);
        // The text is refreshed even while the panel is hidden.
        m_countDownTxt.text = string.Format(ELNONEX.LocalizationManager.Localize("lang_forfeit_count_down"), countSec);
    }
}
