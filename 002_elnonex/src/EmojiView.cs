/*
 * Shows one text label whose content SetText replaces.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmojiView : MonoBehaviour
{
    [SerializeField]
    private Text m_text;

    public void SetText(string text)
    {
        m_text.text = text;
    }

}
