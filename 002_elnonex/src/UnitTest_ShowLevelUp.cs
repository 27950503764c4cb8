/*
 * A debug button sends the TASK game event, with its id cast to int, carrying LobbyState's LEVELUP
 * task through EventManager.
 */
using UnityEngine;
using SimpleUnitTesting;

using ELNONEX.Event;
using ELNONEX.StateManagement;
using ELNONEX.Utils;

public class UnitTest_ShowLevelUp : BaseUnitTesting
{
    public UnitTest_ShowLevelUp()
    {
    }

    [TestButton]
    public void ShowLevelUpUI()
    {
        Services.Get<EventManager>().SendEvent((int)EGameEvents.TASK, LobbyState.ETask.LEVELUP);
    }
}
