/*
 * Debug buttons send car-crash events, then close the PvP debug panel.
 */
using SimpleUnitTesting;
using ELNONEX;
using ELNONEX.Utils;
using ELNONEX.Event;

public class UnitTest_CarCrash : BaseUnitTesting
{
    [TestButton]
    public void SendCarCrash()
    {
        Services.Get<EventManager>().SendEvent(EGameEvents.Debug_CarCrashed);
		// Find looks only at direct children of the root, so the cloned PvpDebugUI panel must sit
		// there.
		transform.root.Find ("Pvp_DebugUI(Clone)").GetComponent<PvpDebugUI>().OnClose();
    }

	[TestButton]
    public void SendDestroyOtherCar()
    {
        Services.Get<EventManager>().SendEvent(EGameEvents.Debug_DestroyOtherCar);
		transform.root.Find ("Pvp_DebugUI(Clone)").GetComponent<PvpDebugUI>().OnClose();
    }
}
