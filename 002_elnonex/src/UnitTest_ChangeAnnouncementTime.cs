/*
 * Debug input that overrides the shared static lobby announcement timer.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX;
using ELNONEX.Tasks;

public class UnitTest_ChangeAnnouncementTime : SimpleUnitTesting.BaseUnitTesting
{


	[SimpleUnitTesting.TestInputField]
	public void ChangeAnnouncementTime(string value)
	{
		float dValue = 0.0f;
		float.TryParse(value, out dValue);

		// A failed parse gives 0, which is skipped, so bad input or "0" keeps the current timer.
		// Negative values pass through.
		if (dValue != 0.0f) {
			LobbyUITask.ANNOUNCEMENT_TIMER = dValue;
		}
	}
}
