/*
 * Sets a TextMeshPro text from LocalizationID once localization is loaded, polling each frame
 * until then and disabling itself afterwards or when the component is missing.
 */
using UnityEngine;
using TMPro;
using ELNONEX;

public class TextMeshProLocalization : MonoBehaviour
{
	public int LocalizationID = 0;

	private void Start()
	{
		Update();
	}

	private void Update()
	{
		TextMeshPro tm = GetComponent<TextMeshPro>();
		if (null == tm)
		{
			this.enabled = false;
			return;
		}
		if (LocalizationManager.getState() != LocalizationManager.State.Loaded)
		{
			return;
		}
		tm.text = LocalizationManager.Localize(LocalizationID);
		this.enabled = false;
	}
}
