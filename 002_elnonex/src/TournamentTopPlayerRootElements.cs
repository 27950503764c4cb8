/*
 * Holds inspector references for a tournament top-player block. These cover the layout grid, the
 * rank image and gold text, car and trail reward displays with their root objects, and a top-three
 * player section with rank, head icon, tier image, name and star count.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TournamentTopPlayerRootElements : MonoBehaviour
{
    public VerticalLayoutGroup Grid;
    public RectTransform GridTrans;

    public Image RankImg;
    public TextMeshProUGUI GoldTxt;

    public Image CarImg;
    public TextMeshProUGUI CarSubNameTxt;
    public TextMeshProUGUI CarNameTxt;

    public Image TrailImg;
    public TextMeshProUGUI TrialNameTxt;
    public TextMeshProUGUI TrialCountTxt;

    public GameObject CarRewardRoot;
    public GameObject TrailRewardRoot;

    [Header("Top3PlayerInfo")]
    public GameObject TopPlayerRoot;
    public TextMeshProUGUI RankText;
    public HeadIconUI HeadIcon;
    public Image TierImg;
    public TextMeshProUGUI PlayerName;
    public TextMeshProUGUI StarCount;
}
