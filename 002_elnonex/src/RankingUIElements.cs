/*
 * Collects the ranking screen's references. These include a scroll view, tab and sub-tab buttons
 * with their on-state images, a list area with a row template and a separate local-player row, a
 * player popup, and award labels.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RankingUIElements : MonoBehaviour
{
    public ScrollRect m_scrollRect;

    [Header("Tabs")]
    public Button[] TabButtons;
    public Image[] TabOnImages;

    [Header("SubTabs")]
    public GameObject[] SubTabGroupObject;
    public Button[] SubTabButtons;
    public Image[] SubTabOnImages;


    [Header("Content")]
    public GameObject ListObject;
    public TextMeshProUGUI TotalScoreText;
    public GameObject PlayerListGridObject;
    public GameObject NoDataMessageObject;
    public RankerPlayerElements RankerPlayerElementsTemplete;
    /// <summary>
    /// MyRankerPlayer is a second RankerPlayerElements, kept apart from the template so that it can
    /// be filled on its own.
    /// </summary>
    public RankerPlayerElements MyRankerPlayer;

    [Header("Popup")]
    public GameObject PopupWindow;
    public RectTransform PopupWindowTransfrom;
    public TextMeshProUGUI PlayerNameText;
    public TextMeshProUGUI ValueText;
    public TextMeshProUGUI ServerText;

    public GameObject TierObject;
    public Image TierImage;
    public TextMeshProUGUI StarText;

    public GameObject OnlineTextObject;
    public GameObject InMatchTextObject;

    public TextMeshProUGUI FriendRequestText;
    public Button FriendRequestButton;
    public Button UnFriendRequestButton;
    public Button ViewProfileButton;

    [Header("Awards")]
    public TextMeshProUGUI AwardText;
    public TextMeshProUGUI PriceText;
}
