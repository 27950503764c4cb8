/*
 * Shows one statistic side by side for the player and a compared profile: both columns get the
 * same title, and each number is written with plain int ToString.
 */
using UnityEngine;
using TMPro;

public class UserProfileCompareUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_myTitle;
    [SerializeField] private TextMeshProUGUI m_myNum;

    [SerializeField] private TextMeshProUGUI m_compareTitle;
    [SerializeField] private TextMeshProUGUI m_compareNum;

    public void Setup(string p_title, int p_num, int p_compareNum)
    {
        //自己的數值
        m_myTitle.text = p_title;
        m_myNum.text = p_num.ToString();

        //要比較的數值
        m_compareTitle.text = p_title;
        m_compareNum.text   = p_compareNum.ToString();
    }
}
