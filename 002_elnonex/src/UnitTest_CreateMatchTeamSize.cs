/*
 * A slider sets team size for created matches and writes the same value to both the debug data and
 * CreateMatchService.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleUnitTesting;
using ELNONEX;
using ELNONEX.Utils;

public class UnitTest_CreateMatchTeamSize : SimpleUnitTesting.BaseUnitTesting
{
	[SimpleUnitTesting.TestSlider(1,3,2, true)]
	public void CreateMatchTeamSize(float value)
	{
		Services.Get<ScDebugDataManager>().PlayerTeamSize = (int)value;
		Services.Get<CreateMatchService>().SetTeamSize((int)value);
	}
}
