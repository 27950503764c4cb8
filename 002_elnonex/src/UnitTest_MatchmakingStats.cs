/*
 * Debug-panel controls for matchmaking stats. An input field sets a team-size override. Two
 * buttons request stats for the QUICK and EVENT queues and log them with local player details. A
 * third button logs the player's current matchmaking state without sending a request. The override
 * stays at -1 until a valid integer is entered, and the buttons read it when clicked.
 */
using System;
using ELNONEX;
using ELNONEX.HTTPRequests;
using SimpleUnitTesting;
using UnityEngine;
using Utils = ELNONEX.Utils;

public class UnitTest_MatchmakingStats : BaseUnitTesting
{
    /// <summary>
    /// -1 means no override; the stats buttons then use CreateMatchService's team size.
    /// </summary>
    private int m_teamSize = -1;

    public UnitTest_MatchmakingStats()
    {
    }

	[TestInputField]
	public void TeamSize(string value)
	{
	    // Unparsable text keeps the previous value; entering "-1" restores the default, while 0 or
	    // other negatives are passed on as team sizes.
	    int localPort = 0;
	    if (Int32.TryParse(value, out localPort))
	    {
	        m_teamSize = localPort;
	    }
	}

    [TestButton]
    public void GetMatchMakingQuickStats()
    {
        // With no override and a service team size of 3, the request and log use 3; after entering
        // 5, they use 5.
        int teamsize = m_teamSize == -1 ? Utils.Services.Get<CreateMatchService>().GetTeamSize() : m_teamSize;

        new SendMatchMakingStats().Send(NetworkDataManager.MatchMakingType.QUICK, teamsize, delegate(SendMatchMakingStats.MatchMakingStats matchMakingStats)
        {
            // This runs only when Send invokes the callback, so player, domain and server values
            // are read at that moment, not when the button was pressed.
            RiDebug.LogColorFormat("MatchMakingQuickStats", "red", "User Id:{0}, elo:{1}, Current Match Domain:{2}, Type:{3}, PvpServer Location:{4}, Team Size:{5}, Waiting Players:{6}, Avg Wait Time:{7}", Utils.Services.Get<PlayerManager>().GetLocalPlayer().UserId, Utils.Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.elo, Utils.Services.Get<CreateMatchService>().GetPvpServerPendingDomain(), "Quick", ServiceLocator<GameSettingsService>.Instance.Data.PvpServer, teamsize, matchMakingStats.data.waitingPlayers, matchMakingStats.data.avgWaitTime);
        });
    }

    [TestButton]
    public void GetMatchMakingRankedStats()
    {
        int teamsize = m_teamSize == -1 ? Utils.Services.Get<CreateMatchService>().GetTeamSize() : m_teamSize;

        // EVENT is the queue this panel labels "Ranked"; QUICK is "Quick".
        new SendMatchMakingStats().Send(NetworkDataManager.MatchMakingType.EVENT, teamsize, delegate(SendMatchMakingStats.MatchMakingStats matchMakingStats)
        {
            RiDebug.LogColorFormat("MatchMakingRankedStats", "red", "User Id:{0}, elo:{1}, Current Match Domain:{2}, Type:{3}, PvpServer Location:{4}, Team Size:{5}, Waiting Players:{6}, Avg Wait Time:{7}", Utils.Services.Get<PlayerManager>().GetLocalPlayer().UserId, Utils.Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.elo, Utils.Services.Get<CreateMatchService>().GetPvpServerPendingDomain(), "Ranked", ServiceLocator<GameSettingsService>.Instance.Data.PvpServer, teamsize, matchMakingStats.data.waitingPlayers, matchMakingStats.data.avgWaitTime);
        });
    }

    [TestButton]
    public void GetMatchMakingPlayerStats()
    {
        string matchMakingType = string.Empty;
        // Any matchmaking type other than QUICK or EVENT leaves the Type label empty in the log.
        switch (Utils.Services.Get<NetworkDataManager>().CurrentMatchMakingType)
        {
            case NetworkDataManager.MatchMakingType.QUICK:
                matchMakingType = "Quick";
                break;
            case NetworkDataManager.MatchMakingType.EVENT:
                matchMakingType = "Ranked";
                break;
        }

        // An empty pending domain is logged as "None"; team size here comes from the service and
        // ignores the TeamSize override.
        RiDebug.LogColorFormat("MatchMakingPlayerStats", "red", "User Id:{0}, elo:{1}, Current Match Domain:{2}, Type:{3}, PvpServer Location:{4}, Team Size:{5}", Utils.Services.Get<PlayerManager>().GetLocalPlayer().UserId, Utils.Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.elo, Utils.Services.Get<CreateMatchService>().GetPvpServerPendingDomain() == string.Empty ? "None" : Utils.Services.Get<CreateMatchService>().GetPvpServerPendingDomain(), matchMakingType, ServiceLocator<GameSettingsService>.Instance.Data.PvpServer, Utils.Services.Get<CreateMatchService>().GetTeamSize());
    }
}
