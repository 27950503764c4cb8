/*
 * Holds the main HUD's scene references: an animator plus upper bar, navigation, daily bonus,
 * profile, currency, chat, bottom bar and per-button sections, each headed by a Header label in
 * the Inspector. The class is internal, so only code in the same assembly can name it, while Unity
 * still serializes its public fields.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

internal class MainHudUIElements : MonoBehaviour
{
    public Animator HUDAnimation;

    [Header("UpperBar")]
    public GameObject UpperBarRoot;

    [Header("Top Left Nav")]
    public GameObject BackButtonRoot;
    public GameObject NavBackButton;
    public GameObject NavBackButtonCenter;
    public GameObject SettingButtonRoot;
    public TextMeshProUGUI TitleText;

    [Header("Daily Bonus")]
    public GameObject DailyBonusRoot;
    public TextMeshProUGUI DBTimeText;
    public Image DBFullImage;
    public GameObject BDBackground;

    [Header("Profile")]
    public GameObject ProfileRoot;
    public ProfileImageElements ProfileImage;
    public TextMeshProUGUI ProfileUserName;
    public TextMeshProUGUI ProfileLevel;
    /// <summary>
    /// A UI Slider, so the fill it shows depends on the min and max values set on that Slider.
    /// </summary>
    public Slider ProfileSliderXpBar;

    [Header("Currency")]
    public GameObject SoftCurrencyRoot;
    public GameObject HardCurrencyRoot;
    public TextMeshProUGUI HardCurrencyText;
    public TextMeshProUGUI PartCurrencyText;
    public TextMeshProUGUI SoftCurrencyText;
    /// <summary>
    /// The currency icons are Transforms rather than images, which gives access to each icon's
    /// position, rotation and scale.
    /// </summary>
    public Transform HardCurrencyIcon;
    public Transform SoftCurrencyIcon;
    public Transform PartCurrencyIcon;

    [Header("Chat")]
    public GameObject ChatRoot;
    public RectTransform ChatTrans;
    /// <summary>
    /// One MiniChatMessageElements per chat line, and the array length set in the Inspector fixes
    /// how many entries exist.
    /// </summary>
    public MiniChatMessageElements[] ChatMessages;
    public GameObject GlobalImage;
    public GameObject SystemImage;
    public TextMeshProUGUI MiniChatText;

    [Header("BottomBar")]
    public GameObject BottomBarRoot;

    [Header("Garage")]
    public RectTransform GarageBtnTrans;
    public GameObject GarageNotifIcon;
    public TextMeshProUGUI GarageNotifCountText;

    [Header("Achievements")]
    public GameObject AchievementRoot;
    public RectTransform AchievementBtnTrans;
    public GameObject AchievementsNotifIcon;
    public TextMeshProUGUI AchievementsNotifCountText;

    [Header("Training")]
    public RectTransform TrainingBtnTrans;

    [Header("Shop")]
    public RectTransform ShopBtnTrans;

    [Header("Friend")]
    public RectTransform FriendButtonTrans;
    public GameObject FriendNotification;
    public TextMeshProUGUI FriendNotificationText;

}
