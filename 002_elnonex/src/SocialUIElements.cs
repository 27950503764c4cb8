/*
 * Holds the social screen's references. These include tab roots, buttons, texts and on images with
 * a clicked text colour, pages under an anchor, and friend and chat notification markers. A player
 * popup adds tier, name, type, rank and server labels plus action buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SocialUIElements : MonoBehaviour
{
    public GameObject[] tabsRoot;
    public Button[] tabs;
    public TextMeshProUGUI[] tabsText;
    /// <summary>
    /// A Color value set in the Inspector, not a component reference.
    /// </summary>
    public Color tabsTextClickedColor;
    public Image[] tabsOnImg;
    public GameObject[] pages;
    public Transform pageAnchor;
    public GameObject FriendNotifIconImage;
    public TextMeshProUGUI numOfFriendNotification;
    public GameObject ChatNotifIcon;
    public TextMeshProUGUI textChatNotif;
    public ScBtnEffect m_btnEffect;

    [Header("PlayerPopup")]
    public GameObject PlayerPopupPanel;

    /// <summary>
    /// Header only draws an Inspector label, so this second PlayerPopup heading has no effect on
    /// serialization.
    /// </summary>
    [Header("PlayerPopup")]
    public GameObject TierGameObject;
    public TextMeshProUGUI textPlayerName;
    public TextMeshProUGUI textPlayerType;
    public TextMeshProUGUI textPlayerRank;
    public TextMeshProUGUI textPlayerServer;

    public RIButtonAction buttonChallenge;
    public RIButtonAction buttonAddFriend;
    public RIButtonAction buttonDetails;
    public RIButtonAction buttonBlock;

    public RIButtonAction buttonUnFriend;
    public RIButtonAction buttonUnBlock;

    public Image TierImage;
}
