using UnityEngine;
using UnityEngine.UI;
using ELNONEX;

/// <summary>
/// The UI Text counterpart of TextMeshLocalization: fills the Text on the same object with the
/// localized string of LocalizationID once the table is loaded, then disables itself. Enabling it
/// again (as a language change does) fills the text anew.
/// </summary>
public class TextLocalization : MonoBehaviour
{
	public int LocalizationID = 0;

	private void Start()
	{
		// Fills the text on the first frame if the table is already loaded.
		Update();
	}

	private void Update()
	{
		Text text = GetComponent<Text>();
		if (null == text)
		{
			this.enabled = false;
			return;
		}
		// Polls each frame until loaded, then disables itself so it runs once.
		if (LocalizationManager.getState() != LocalizationManager.State.Loaded)
		{
			return;
		}
		text.text = LocalizationManager.Localize(LocalizationID);
		this.enabled = false;
	}
}
