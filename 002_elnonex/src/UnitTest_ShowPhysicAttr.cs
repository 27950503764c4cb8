/*
 * Debug toggle, off at start, that writes its value to ScDebugDataManager.IsShowPhysic.
 */
using UnityEngine;
using SimpleUnitTesting;

using ELNONEX.Utils;

public class UnitTest_ShowPhysicAttr : BaseUnitTesting
{
    public UnitTest_ShowPhysicAttr()
    {
    }

    [TestToggle(false)]
    public void ShowPhysicAttr(bool value)
    {
        Services.Get<ScDebugDataManager>().IsShowPhysic = value;
    }
}
