/*
 * Holds the quick play streak result screen's references. These cover title and team score labels,
 * streak and stats switches with their contents, a stats row template with red and blue roots,
 * streak entries in a scroll view, action buttons with labels, a toggle, and record-mode preview
 * parts.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class QuickPlayStreakElements : MonoBehaviour
{
    public TextMeshProUGUI TitleText;
    public TextMeshProUGUI RedScoreText;
    public TextMeshProUGUI BlueScoreText;
    public GameObject StreakOnImage;
    public GameObject StatsOnImage;
    public GameObject StreakContents;
    public GameObject StatsContents;
    public TextMeshProUGUI CoinsCollectedText;
    /// <summary>
    /// RedStatsRoot and BlueStatsRoot are Transforms, so they can serve as parents for copies of
    /// StreakStatsTemplate.
    /// </summary>
    public Transform RedStatsRoot;
    public Transform BlueStatsRoot;
    public GameObject StreakStatsTemplate;

    [Header("Streak")]
    public StreakElements[] StreakElement;
    public ScrollRect StreakScrollRect;
    public RectTransform StreakContentRectTransform;

    [Header("Buttons")]
    public GameObject CollectCoinButton;
    public GameObject EndStreakButton;
    public TextMeshProUGUI EndStreakText;
    public GameObject ExtendStreakButton;
    public GameObject TryAgainButton;
    public TextMeshProUGUI TryAgainText;
    public GameObject SaveStreakButton;
    public TextMeshProUGUI SaveStreakText;
    public GameObject CollectBonusButton;
    /// <summary>
    /// ShareButton is typed as a Button, while the other actions are GameObjects, so only it
    /// exposes an onClick event here.
    /// </summary>
    public Button ShareButton;
    public GameObject NormalContinueButton;
    public GameObject NormalQuitButton;

    public GameObject CompleteStreakButton;
    public TextMeshProUGUI CompleteStreakText;


    [Header("Toggle")]
    public Toggle StreakToggle;
    public RectTransform StreakToggleTransform;
    public RectTransform StatusToggleTransform;

    [Header("Record Mode")]
    public TextMeshProUGUI ShareRewardText;
    public GameObject RecapGameObject;
    public Image[] BackgroundImages;
    /// <summary>
    /// A RawImage can show a RenderTexture, which a Camera such as RecordCamera can render into.
    /// </summary>
    public RawImage PreviewRawImage;
    public Camera RecordCamera;

}
