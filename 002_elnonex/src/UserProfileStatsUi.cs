/*
 * Shows a title and a number in two serialized Text fields, filled by Setup.
 */
using UnityEngine;

using UnityEngine.UI;

public class UserProfileStatsUi : MonoBehaviour
{
    [SerializeField]
    private Text m_title;

    [SerializeField]
    private Text m_num;

    public void Setup(string p_title, int p_num)
    {
        m_title.text = p_title;
        m_num.text = p_num.ToString();
    }
}
