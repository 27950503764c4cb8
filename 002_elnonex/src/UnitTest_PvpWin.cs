/*
 * Debug buttons that force a PvP win for one team. Each checks that a DedicatedClient service
 * exists, has it send a debug win for Blue or Red, sets that team's local score through
 * ChangeTeamScore with 99, and then closes the PvP debug panel.
 */
using UnityEngine;
using SimpleUnitTesting;

using ELNONEX.Service;
using ELNONEX.Utils;
using ELNONEX.Networking.Client;
using ri.MainGame;

public class UnitTest_PvpWin : BaseUnitTesting
{
    public UnitTest_PvpWin()
    {
    }

    [TestButton()]
    public void BlueWin()
    {
        // With no client registered, the method only logs an error, so neither the score nor the
        // panel changes.
        if (Services.Has<DedicatedClient>() == false)
        {
            RiDebug.LogError("no client connect");
            return;
        }

        Services.Get<DedicatedClient>().SendDebugWin(TeamType.Blue);
        Services.Get<MainGameDataManager>().ChangeTeamScore(TeamType.Blue, 99);

        transform.root.Find("Pvp_DebugUI(Clone)").GetComponent<PvpDebugUI>().OnClose();
    }

    [TestButton()]
    public void RedWin()
    {
        if (Services.Has<DedicatedClient>() == false)
        {
            RiDebug.LogError("no client connect");
            return;
        }

        Services.Get<DedicatedClient>().SendDebugWin(TeamType.Red);
        Services.Get<MainGameDataManager>().ChangeTeamScore(TeamType.Red, 99);

        transform.root.Find("Pvp_DebugUI(Clone)").GetComponent<PvpDebugUI>().OnClose();
    }
}
