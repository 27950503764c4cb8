/*
 * Two debug controls write practice match settings into ScDebugDataManager: an AI count from a
 * slider and a practice time from a text field.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleUnitTesting;
using ELNONEX;
using ELNONEX.Utils;

public class UnitTest_AdjustPracticeMatch : SimpleUnitTesting.BaseUnitTesting
{

	[SimpleUnitTesting.TestSlider(1, 5, 1, true)]
	public void AdjustAiNumber(float value)
	{
		Services.Get<ScDebugDataManager>().PracticeAiNumber = (int)value;
	}

	[SimpleUnitTesting.TestInputField]
	public void AdjustPracticeTime(string value)
	{
		int iValue = 0;
		// Text that is not a number parses to 0, which is stored as the practice time.
		int.TryParse(value, out iValue);
		Services.Get<ScDebugDataManager> ().PracticeTime = iValue;
	}

}
