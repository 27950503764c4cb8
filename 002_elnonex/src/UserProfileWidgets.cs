/*
 * Profile popup widget: Hide closes it through PopupManager, Show and Clear do nothing, and losing
 * focus on the name field submits the typed name through ChangeUserName when its character check
 * passes.
 */
using UnityEngine;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;
using TMPro;

public class UserProfileWidgets : CommonUiBase
{
    public TextMeshProUGUI m_playerName;
    public TMP_InputField m_playerNameInput;
    public TextMeshProUGUI m_bottomTabPlayerName;

    public override void Show()
    {
    }

    public override void Hide()
    {
        ManagerComponent<PopupManager>.Instance.ClosePopup(this.gameObject);
    }

    public override void Clear()
    {
    }

    /// <summary>
    /// Called by UIEventListener.
    /// </summary>
    public void OnPlayerNameInputFocusLost()
    {
        string tempString = m_playerNameInput.text;

        // A name that fails the check is dropped with no message.
        if(ChangeUserName.HasInvalidCharacters(tempString, true)) // Check invalid
        {
            return;
        }
        ChangeUserName.Send(tempString); // Send
    }
}
