/*
 * References for one leaderboard rank entry: its root transform, rank and name labels, and a
 * profile picture holder.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LeaderboardPlayerRankUIElements : MonoBehaviour
{
    public RectTransform RootTransform;
    public TextMeshProUGUI Rank;
    public TextMeshProUGUI Name;
    public ProfileImageElements ProfileImage;
}
