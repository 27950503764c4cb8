/*
 * Shows one string in two Text fields at once and closes its own GameObject through PopupManager.
 */
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

public class SuddenDeathUI : MonoBehaviour {
    [SerializeField] private Text m_text;
    [SerializeField] private Text m_text_add;

    public void SetText(string content)
    {
        m_text.text = content;
        m_text_add.text = content;
    }

    public void CloseUI()
    {
        PopupManager.Instance.CloseWindow(gameObject);
    }
}
