/*
 * Debug button that sets NetworkDataManager.IsSpectator to true; nothing in this class sets it
 * back.
 */
using UnityEngine;
using SimpleUnitTesting;

using ELNONEX.Utils;

public class UnitTest_Spectator : BaseUnitTesting
{
    public UnitTest_Spectator()
    {
    }

    [TestButton]
    public void ToBeSpectator()
    {
        Services.Get<NetworkDataManager>().IsSpectator = true;
    }
}
