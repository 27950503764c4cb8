/*
 * Debug toggle, off at start, that sends DEBUG_UNLOCK_ALL_CAR through EventManager with the toggle
 * value and false.
 */
using UnityEngine;
using SimpleUnitTesting;

using ELNONEX.Utils;
using ELNONEX.Event;

public class UnitTest_UnlockAllCar : BaseUnitTesting
{
    public UnitTest_UnlockAllCar()
    {
    }

    [TestToggle(false)]
    public void UnlockAllCar(bool value)
    {
        Services.Get<EventManager>().SendEvent((int)EGameEvents.DEBUG_UNLOCK_ALL_CAR, value, false);
    }
}
