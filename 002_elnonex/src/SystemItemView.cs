/*
 * Sets the title, description and time texts of one system message item and shows or hides the
 * whole item.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.UI;

public class SystemItemView : MonoBehaviour
{
    [SerializeField] RiText m_titleText;
    [SerializeField] RiText m_descriptionText;
    [SerializeField] RiText m_timeText;

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    public void SetTitleText(string text)
    {
        m_titleText.text = text;
    }

    public void SetDescriptionText(string text)
    {
        m_descriptionText.text = text;
    }

    public void SetTimeText(string text)
    {
        m_timeText.text = text;
    }
}
