/*
 * Debug button that shows the connection-warning dialogue. It uses localized texts and two
 * buttons, and starts ping updates on the popup.
 */
using UnityEngine;
using SimpleUnitTesting;
using ELNONEX;

public class UnitTest_ConnectionWarning : SimpleUnitTesting.BaseUnitTesting
{

	[TestButton]
	public void ShowConnectionWarningDialog() {
	    
        // Load the error dialogue
        PopupManager.Instance.LoadDialoguePopup(p_popup =>
        {

            // Moving the popup to the last sibling draws it above its siblings.
            p_popup.transform.SetAsLastSibling();
            p_popup.SetTitleText(LocalizationManager.Localize(137));
            p_popup.SetBodyText(LocalizationManager.Localize (138));
            p_popup.SetButtonCount(2);
            p_popup.SetLeftButtonText(LocalizationManager.Localize(1316));
            p_popup.SetRightButtonText(LocalizationManager.Localize(170));
            // Starts the popup's ping display after its contents are set.
            p_popup.StartUpdatePingInformation();

        }, false);

    }
}
