/*
 * References for one training selection card: a stadium image and lock icon, a go button, and
 * match info texts with a prize icon and practice count. A rules section adds the best time plus
 * gold, silver and bronze prize and reward objects.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SingleTrainingSelectionElements : MonoBehaviour
{ 
    public GameObject StadiumImgGo;
    public Button GoBtn;
    public RectTransform BackgroundImage;

    [Header("MatchInfo")]
    public GameObject MatchInfoRootGo;
    public TextMeshProUGUI MatchInfoText;
    public TextMeshProUGUI TrainingNameText;
    public TextMeshProUGUI RecordText;
    public Image PrizeIcon;

    public TextMeshProUGUI TimePracticeTitle;
    public TextMeshProUGUI TimePracticeCountTxt;
    public Image PracticeCountlockIcon;


    [Header("MatchInfo2")]
    public GameObject MatchRuleRootGo;
    public TextMeshProUGUI BestTimeText;
    /// <summary>
    /// Prizes and rewards are six separate GameObjects, one per medal for each kind, so each can be
    /// shown or hidden on its own.
    /// </summary>
    public GameObject GoldPrizes;
    public GameObject SilverPrizes;
    public GameObject BronzePrizes;
    public GameObject GoldRewrd;
    public GameObject SilverRewrd;
    public GameObject BronzeRewrd;

    [Header("StadiumImg")]
    public Image StadiumImg;
    public Image LockIcon;
}
