/*
 * Holds inspector references for one full victory stats row. These cover the root and template
 * objects, the profile image, the name and match stat texts including destruction, an expandable
 * section, an info button, friend-request and profile buttons with their effects, the player's car
 * detail and a damage bar.
 */
using UnityEngine;


using TMPro;
using ELNONEX;

public class VictoryFullStatsElements : MonoBehaviour
{
    //Root
    public GameObject Root;

    //template
    public GameObject TemplateRoot;

    //profileIcon
    public ProfileImageElements ProfileImage;

    //txt
    public TextMeshProUGUI NameText;
    public TextMeshProUGUI ScoreText;
    public TextMeshProUGUI GoalText;
    public TextMeshProUGUI AssistText;
    public TextMeshProUGUI SaveText;
    public TextMeshProUGUI ShotText;
    public TextMeshProUGUI DestructText;

    public GameObject Expand;
    public RectTransform ExpandRectTrans;

    public GameObject InfoButton;

    /// <summary>
    /// The friend request is referenced three ways: the Button, a separate GameObject and its
    /// ScBtnEffect.
    /// </summary>
    [Header("Friend Request")]
    public UnityEngine.UI.Button FriendRequestButton;
    public GameObject FriendRequest;
    public ScBtnEffect FriendRequestBtnEffect;

    [Header("Profile")]
    public GameObject ProfileButton;
    public ScBtnEffect ProfileBtnEffect;

    [Header("Car")]
    public GameObject CarDetailRoot;
    public GameObject PlayerCarDetailBg;
    public UnityEngine.UI.Button PlyaerCarImageButton;
    public UnityEngine.UI.Image PlayerCarImage;

    public GameObject PlayerCarDetail;
    public TextMeshProUGUI SubCarNameText;
    public TextMeshProUGUI CarNameText;

    [Header("DamageBar")]
    public UnityEngine.UI.Image DamageBarProgress;
    public TextMeshProUGUI DamageBarText;
}
