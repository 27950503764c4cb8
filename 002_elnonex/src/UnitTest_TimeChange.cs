/*
 * Debug input field that passes its raw text, unparsed, to ScDebugDataManager.CreateMatchTime.
 */
using UnityEngine;
using SimpleUnitTesting;

using ELNONEX.Utils;

public class UnitTest_TimeChange : BaseUnitTesting
{
    public UnitTest_TimeChange()
    {
    }

    [TestInputField()]
    public void ChangeMatchTime(string value)
    {
        Services.Get<ScDebugDataManager>().CreateMatchTime = value;
    }
}
