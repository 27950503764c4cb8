/*
 * References for one ranking row: rank background and text, a clickable head icon, player name,
 * value and level labels, online and in-match markers, a tier display, and friend request buttons
 * with their effects.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RankerPlayerElements : MonoBehaviour
{
    [Header("Rank")]
    public Image BackgroundImage;
    public Image RankBackgroundImage;
    public Image RankTextBackgroundImage;
    public TextMeshProUGUI RankText;

    [Header("Profile")]
    public Button HeadIconButton;
    public RawImage ProfileImage;
    public TextMeshProUGUI ValueText;
    public TextMeshProUGUI PlayerNameText;
    public TextMeshProUGUI LevelText;

    public GameObject OnlineTextObject;
    public GameObject InMatchTextObject;
    public GameObject TierObject;
    public Image TierImage;
    public TextMeshProUGUI StarText;

    [Header("Buttons")]
    public TextMeshProUGUI FriendRequestText;
    public Button FriendRequestButton;
    public ScBtnEffect FriendRequestEffect;
    public Button UnFriendRequestButton;
    public ScBtnEffect UnFriendRequestEffect;

    /// <summary>
    /// LayoutElement lets a parent layout group read this row's preferred or fixed size.
    /// </summary>
    public LayoutElement LayoutElement;
    /// <summary>
    /// A Color value stored on the row and set in the Inspector, not a reference to a component.
    /// </summary>
    public Color LocalBackGroundColor;
}
