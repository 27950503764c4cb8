/*
 * Debug toggle, off at start, that copies its value into ScDebugDataManager.RemotePlayerSimulate.
 */
using UnityEngine;
using SimpleUnitTesting;

using ELNONEX.Utils;

public class UnitTest_RemotePlayer : BaseUnitTesting
{
    public UnitTest_RemotePlayer()
    {
    }

    [TestToggle(false)]
    public void RemotePlayerSimulate(bool value)
    {
        Services.Get<ScDebugDataManager>().RemotePlayerSimulate = value;
    }
}
