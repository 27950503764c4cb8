/*
 * References for one achievement entry: a mask, background, info, reward and progress labels, and
 * star images with a progress slider. It also holds a collect button with its effect, tick, reward
 * and badge images, a display checkbox, and a highlight animation with its mask.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SingleAchievementElements : MonoBehaviour
{
    public RectTransform FtueMask;
    public Image BackgroundImage;
    public TextMeshProUGUI InformationText;
    public TextMeshProUGUI RewardAmountText;
    public TextMeshProUGUI ProgessText;
    public GameObject ProgressObject;
    /// <summary>
    /// Lets a parent layout group read this entry's size.
    /// </summary>
    public LayoutElement LayoutElement;

    [Header("New Item")]
    public Image[] StarOnImages;
    public Slider ProgressSlider;

    public Button CollectButton;
    public ScBtnEffect CollectEffect;
    public Image TcikImage;
    public Image RewardIconImage;
    public Image BadgeImage;
    public GameObject DisplayCheckBox;
    public GameObject DisplayCheck;
    public Button DisplayCheckBtn;
    public Animation highlight;
    public Image hightlightMask;
}
