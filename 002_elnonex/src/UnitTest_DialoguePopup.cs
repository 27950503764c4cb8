/*
 * Debug button that opens the generic dialogue popup. It sets a long filler body and requests
 * three buttons without labelling them.
 */
using UnityEngine;
using SimpleUnitTesting;

public class UnitTest_DialoguePopup : SimpleUnitTesting.BaseUnitTesting
{

	[TestButton]
	public void ShowDialoguePopup() {
	    
        PopupManager.Instance.LoadDialoguePopup(p_popup =>
        {

            p_popup.transform.SetAsLastSibling();
            p_popup.SetTitleText("TestTitle");
            p_popup.SetBodyText("Test body Test body Test body Test body Test body " +
				"Test body Test body Test body Test body Test body Test body " +
				"Test body Test body Test body Test body Test body ");
            // No button texts are set, so the popup's own defaults show.
            p_popup.SetButtonCount(3);

        }, false);

    }
}
