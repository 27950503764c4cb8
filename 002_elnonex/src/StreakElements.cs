/*
 * One streak step: complete and unlock state objects, a title label, and a reward group with a
 * normal reward transform, a reward label, and silver and gold bonus boxes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StreakElements : MonoBehaviour
{
    public GameObject CompleteGameObject;
    public GameObject UnlockGameObject;
    public TextMeshProUGUI TitleText;

    [Header("Rewards")]
    public GameObject RewardParent;
    public RectTransform NormalReward;
    public TextMeshProUGUI RewardText;
    public GameObject BonusSilverBox;
    public GameObject BonusGoldBox;
}
