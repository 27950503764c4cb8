/*
 * Per-row references for a ranking list entry with an expandable button area. It holds rank,
 * picture, name and score labels, an arrow transform, and friend, unfriend and view-profile
 * buttons with their effects.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RankingSinglePlayerElements : MonoBehaviour
{
    public Image BackgroundImage;
    public TextMeshProUGUI RankText;
    public RawImage ProfileImage;
    public TextMeshProUGUI PlayerNameText;
    public TextMeshProUGUI TotalScoreText;
    public RectTransform ExpandArrowTransform;

    public TextMeshProUGUI FriendRequestText;
    public Button FriendRequestButton;
    public Button UnFriendRequestButton;
    public Button ViewProfileButton;
    public ScBtnEffect FriendRequestEffect;
    public ScBtnEffect UnFriendRequestEffect;
    public ScBtnEffect ViewProfileEffect;
    public GameObject ExpandButtonsObject;

    /// <summary>
    /// LayoutElement exposes this row's size to a parent layout group. LocalBackGroundColor is a
    /// serialized colour value, not a component.
    /// </summary>
    public LayoutElement LayoutElement;
    public Color LocalBackGroundColor;
}
