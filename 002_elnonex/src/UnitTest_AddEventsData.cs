/*
 * Test toggle that passes its boolean straight to TournamentService.AddTopPlayerTestData.
 */
using UnityEngine;
using SimpleUnitTesting;
using Utils = ELNONEX.Utils;

public class UnitTest_AddEventsData : BaseUnitTesting
{
    [TestToggle(false)]
    public void AddEventsData(bool value)
    {
        Utils.Services.Get<ELNONEX.TournamentService>().AddTopPlayerTestData(value);
    }
}
