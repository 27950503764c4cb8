/*
 * Screen that plays a team-coloured game-start animation. The constructor loads the prefab, finds
 * the red and blue animators and hides them. ShowGoAnimation starts the one matching the real
 * player's team part-way through, based on the remaining seconds, and the OneSecTimeUp event hides
 * both again. Destroy releases the screen before the event listener.
 */
using UnityEngine;
using UnityEngine.UI;

using ri;
using ri.MainGame;

using ELNONEX.UI;
using ELNONEX.Event;
using ELNONEX.Utils;

public class MainGameBeginingUI : ScreenBase
{
    private EventListener m_eventListener;

    // 比賽開始動畫
    private Animator m_red;
    private Animator m_blue;

    public MainGameBeginingUI() : base()
    {
        m_eventListener = new EventListener();
        m_eventListener.ListenForEvent(EGameEvents.OneSecTimeUp, CloseUI);

        LoadScreen("Assets/Bundles/UIPrefabs/MainGameBeginingUI.prefab", CanvasType.Normal, true, "ui_prefabs");

        m_red = GameObjectUtils.FindChild(Root, "Go_Red").GetComponent<Animator>();
        m_blue = GameObjectUtils.FindChild(Root, "Go_Blue").GetComponent<Animator>();

        // 未開始先隱藏遊戲開始動畫
        if (m_red != null)
        {
            m_red.gameObject.SetActive(false);
        }
        if (m_blue != null)
        {
            m_blue.gameObject.SetActive(false);
        }
    }

    public override void Destroy()
    {
        base.Destroy();

        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
            m_eventListener = null;
        }
    }

    private EventResult CloseUI(object data)
    {
        if (null != m_red)
        {
            m_red.gameObject.SetActive(false);
        }
        if (null != m_blue)
        {
            m_blue.gameObject.SetActive(false);
        }

        return null;
    }

    // 顯示GameBegining動畫
    public void ShowGoAnimation(int time)
    {
        Animator animator = null;
        // animator name 字串
        string animatorName = string.Empty;

        // 如果藍隊紅隊的顯示動畫為起始狀態時
        if (m_blue.gameObject.activeSelf || m_red.gameObject.activeSelf)
        {
            return;
        }

        // Blue players get the blue animator; every other team type gets red.
        if (Services.Get<MainGameDataManager>().m_RealPlayerTeamType == TeamType.Blue)
        {
            m_blue.gameObject.SetActive(true);
            animator = m_blue;
            animatorName = "GameBegining";
        }
        else
        {
            m_red.gameObject.SetActive(true);
            animator = m_red;
            animatorName = "GameBegining_RED";
        }
        // 依剩餘秒數決定動畫播放起點
        if (time <= 0)
        {
            animator.Play(animatorName, 0, (0.75f));
        }
        else if (time == 1)
        {
            animator.Play(animatorName, 0, (0.5f));
        }
        else if (time == 2)
        {
            animator.Play(animatorName, 0, (0.25f));
        }
        else if (time == 3)
        {
            animator.Play(animatorName, 0, (0f));
        }
    }
}
