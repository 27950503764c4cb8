/*
 * A debug-panel input field that parses its text as ScDebugDataManager's local port.
 */
using System;
using ELNONEX;
using SimpleUnitTesting;
using UnityEngine;
using Utils = ELNONEX.Utils;

public class UnitTest_LocalPort : BaseUnitTesting
{
	public UnitTest_LocalPort()
    {
    }
    
	[TestInputField]
	public void ChangeLocalPort(string value)
	{
	    int localPort = 0;
	    // Non-numeric or out-of-range text fails TryParse and leaves the stored port unchanged.
	    if (Int32.TryParse(value, out localPort))
	    {
	        Utils.Services.Get<ScDebugDataManager>().LocalPort = localPort;
	    }
	}
}
