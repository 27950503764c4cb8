/*
 * A debug-panel test that switches language: the chosen dropdown label names a .lang file under
 * streaming assets, which goes to LocalizationManager.StartLoad, then every TextLocalization found
 * on RiText and Text children of both UI canvases is enabled.
 */
using ELNONEX;
using ELNONEX.HTTPRequests;
using SimpleUnitTesting;
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.UI;

public class UnitTest_Language : BaseUnitTesting
{
	public UnitTest_Language()
    {
    }

	[TestDropdown("en", "zh-cn", "zh", "de", "it", "fr", "pt", "es", "kr")]
	public void ChangeLanguage(Dropdown.OptionData data)
	{
		// Picking "de" gives <streamingAssetsPath>/Localization/de.lang; the label text is used
		// as-is.
		LocalizationManager.StartLoad(string.Format("{0}/Localization/{1}.lang", Application.streamingAssetsPath, data.text));

		// The true argument includes inactive objects, so hidden RiText children are covered too;
		// text without a TextLocalization is skipped.
		var components = ELNONEX.MainUiManager.Instance.UiCanvas.GetComponentsInChildren<RiText>(true);
		TextLocalization textLocalization;

		for (var i = 0; i < components.Length; i++)
		{
			textLocalization = components[i].GetComponent<TextLocalization>();
			if (textLocalization != null)
				textLocalization.enabled = true;
		}

		components = ELNONEX.MainUiManager.Instance.UiPopupCanvas.GetComponentsInChildren<RiText>(true);

		for (var i = 0; i < components.Length; i++)
		{
			textLocalization = components[i].GetComponent<TextLocalization>();
			if (textLocalization != null)
				textLocalization.enabled = true;
		}
		
		// A second pass does the same for plain Text components on both canvases.
		var texts = ELNONEX.MainUiManager.Instance.UiCanvas.GetComponentsInChildren<Text>(true);
		
		for (var i = 0; i < texts.Length; i++)
		{
			textLocalization = texts[i].GetComponent<TextLocalization>();
			if (textLocalization != null)
				textLocalization.enabled = true;
		}

		texts = ELNONEX.MainUiManager.Instance.UiPopupCanvas.GetComponentsInChildren<Text>(true);

		for (var i = 0; i < texts.Length; i++)
		{
			textLocalization = texts[i].GetComponent<TextLocalization>();
			if (textLocalization != null)
				textLocalization.enabled = true;
		}
	}
}
