/*
 * A debug-panel input field whose text is stored, unparsed, as ScDebugDataManager's local IP.
 */
using ELNONEX;
using SimpleUnitTesting;
using UnityEngine;
using Utils = ELNONEX.Utils;

public class UnitTest_LocalIP : BaseUnitTesting
{
	public UnitTest_LocalIP()
    {
    }
    
	[TestInputField]
	public void ChangeLocalIP(string value)
	{
	    Utils.Services.Get<ScDebugDataManager>().LocalIp = value;
	}
}
