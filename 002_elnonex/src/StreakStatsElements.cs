/*
 * Holds inspector references for one streak stats row: blue and red backgrounds with highlighted
 * variants, the profile image, the name, level and per-player match counts, and a friend-request
 * button; it has no logic of its own.
 */
using UnityEngine;


using TMPro;
public class StreakStatsElements : MonoBehaviour
{
    //Root
    public GameObject Root;

    //template
    public GameObject TemplateRoot;

    //Background
    public GameObject BlueBackground;
    public GameObject RedBackground;
    public GameObject BlueHighlightBackground;
    public GameObject RedHighlightBackground;

    //profileIcon
    public ProfileImageElements ProfileImage;

    //txt
    public TextMeshProUGUI NameText;
    public TextMeshProUGUI LevelText;
    public TextMeshProUGUI ScoreText;
    public TextMeshProUGUI GoalText;
    public TextMeshProUGUI AssistText;
    public TextMeshProUGUI SaveText;
    public TextMeshProUGUI ShotText;
    public RIButtonAction FriendRequestButton;
}
