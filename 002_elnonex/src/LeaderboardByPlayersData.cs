/*
 * Pairs a leaderboard's header info with its array of player rows.
 */
using System;

[System.Serializable]
public class LeaderboardByPlayersData
{
    public LeaderboardByPlayersInfo leaderboard;

    public LeaderboardByPlayers[] players;

    public LeaderboardByPlayersData()
    {
    }
}
