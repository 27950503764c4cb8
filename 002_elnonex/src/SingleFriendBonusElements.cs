/*
 * One friend bonus entry: a head icon, name and reward labels, a progress group with text and
 * slider, and a claim button object with its action.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SingleFriendBonusElements : MonoBehaviour
{
    public HeadIconUI HeadIconUI;
    public TextMeshProUGUI TextPlayerName;
    public TextMeshProUGUI TextRewardAmount;
    public GameObject GoProgress;
    public TextMeshProUGUI TextProcess;
    public Slider SliderProgress;
    public GameObject GoClaimButton;
    public RIButtonAction ClaimButton; 
}
