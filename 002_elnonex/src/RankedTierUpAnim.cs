/*
 * Plays the ranked tier-up popup. StartPlay sets the tier images and hides star slots the target
 * tier does not use, then a coroutine reveals the stars, the badge layers and the tier-up trigger
 * on a fixed timer. When it ends, it runs the optional callback and closes its own window through
 * PopupManager. If no TournamentService is registered, the images and star layout are left as they
 * are.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.UI;
using System;
using System.Collections;

public class RankedTierUpAnim : MonoBehaviour {

    public GameObject Underlay;
    public GameObject OuterRings;
    public GameObject RankBadge;
    public GameObject BlackUnderlay;

    public GameObject[] Stars;

    public Image OriTierImg;
    public Image TargetTierImg;
    public Image TargetTierImgBg; 
    
    /// <summary>
    /// Invoked once at the end of the coroutine, just before the window closes.
    /// </summary>
    Action m_animFinishCb;


    public void StartPlay(int oriTier, int targetTier,Action cb=null)
    {
        m_animFinishCb =  cb;
        Init(oriTier,targetTier);
        InitStarPos(targetTier);
        StartCoroutine(starPlayProcess());
    }

    void Init(int oriTier, int targetTier)
    {
        if (!ELNONEX.Utils.Services.Has<ELNONEX.TournamentService>())
            return;
        var tournamentService = ELNONEX.Utils.Services.Get<ELNONEX.TournamentService>();
        tournamentService.SetTierImg(oriTier, OriTierImg, 1);
        tournamentService.SetTierImg(targetTier, TargetTierImg, 1);
        tournamentService.SetTierImg(targetTier, TargetTierImgBg, 1);
    }

     
    /// <summary>
    /// A three-star tier hides the outer slots 0 and 4, and a four-star tier hides the middle slot
    /// 2; any other count leaves every slot shown. Stars needs at least five entries for these
    /// cases.
    /// </summary>
    void InitStarPos(int targetTier)
    {
        if (!ELNONEX.Utils.Services.Has<ELNONEX.TournamentService>())
            return;
        var tournamentService = ELNONEX.Utils.Services.Get<ELNONEX.TournamentService>();
        int starMaxNum = tournamentService.GetStarMaxNum(targetTier);
        if (starMaxNum == 3)
        {
            Stars[0].gameObject.SetActive(false);
            Stars[4].gameObject.SetActive(false);
        }
        else if (starMaxNum == 4)
        {
            Stars[2].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The waits are 0.4, 0.3, 0.4 and 2.5 seconds, so the callback fires about 3.6 seconds after
    /// StartPlay.
    /// </summary>
    IEnumerator starPlayProcess()
    {
        yield return new WaitForSeconds(0.4f);
        ShowStar();
        yield return new WaitForSeconds(0.3f); 
        ShowOriginalTier();
        yield return new WaitForSeconds(0.4f);
        ShowTierUp();

        yield return new WaitForSeconds(2.5f);

        if (m_animFinishCb != null)
            m_animFinishCb();

        PopupManager.Instance.CloseWindow(gameObject); 
    }


    void ShowOriginalTier()
    {
        BlackUnderlay.gameObject.SetActive(true);
        Underlay.gameObject.SetActive(true);
        OuterRings.gameObject.SetActive(true);
        RankBadge.gameObject.SetActive(true);
    }

    void ShowStar()
    {
        for (int i = 0; i < Stars.Length; i++)
        {
            Stars[i].GetComponent<Animator>().SetTrigger("StarAppear");
        }
    }
    
    void ShowTierUp()
    {
        RankBadge.GetComponent<Animator>().SetTrigger("PlayTierUp");
    }
}
