/*
 * References for one player card on a match loading view: profile picture, name and level labels,
 * tier and car images, and a highlight object.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MatchLoadingPlayerElements : MonoBehaviour
{
    public ProfileImageElements profileImageElements;

    public TextMeshProUGUI nameText;
    public TextMeshProUGUI levelText;

    public Image tierImage;
    public Image carImage;

    public GameObject highlight;
}
