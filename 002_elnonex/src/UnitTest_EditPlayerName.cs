/*
 * Debug button that loads the EditPlayerName prefab asynchronously and shows it; nothing happens
 * in the callback after it loads.
 */
using UnityEngine;
using SimpleUnitTesting;
using ELNONEX;

public class UnitTest_EditPlayerName : SimpleUnitTesting.BaseUnitTesting
{

	[TestButton]
	public void ShowEditPlayerNameUI() {

		PopupManager.Instance.LoadFromResThenShowWindowAsync<EditPlayerNameUI> (
			"Assets/Bundles/UIPrefabs/EditPlayerNameUI.prefab", p_popup =>
			{
			},
			"ui_editplayername",
			true, true, false, false);
    }
}
