/*
 * Popup with a single reminder text that FTUE steps set after loading it.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class FtueReminderUI : MonoBehaviour 
{
	[SerializeField] 
	private TextMeshProUGUI m_textReminder = null;

	public void SetReminderText(string text)
	{
		m_textReminder.text = text;
	}
}
