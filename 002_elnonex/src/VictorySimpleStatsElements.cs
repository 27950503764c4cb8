/*
 * Holds inspector references for one simple victory stats row: the root object, profile image,
 * name, goal and own-goal counts with their parents, and friend-request button parts.
 */
using UnityEngine;

using TMPro;

public class VictorySimpleStatsElements : MonoBehaviour
{
    public GameObject Toot;
    public ProfileImageElements ProfileImage;
    public TextMeshProUGUI NameText;

    public GameObject GoalParent;
    public TextMeshProUGUI GoalText;

    public GameObject OwnGoalParent;
    public TextMeshProUGUI OwnGoalText;

    public UnityEngine.UI.Button FriendRequest;
    public GameObject FriendRequestButton;
    public ScBtnEffect FriendRequestBtnEffect;
}
