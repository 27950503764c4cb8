/*
 * Response wrapper carrying a result code and the leaderboard player data.
 */
using System;

[System.Serializable]
public class LeaderboardByPlayersRoot
{
    public int code;

    public LeaderboardByPlayersData data;

    public LeaderboardByPlayersRoot()
    {
    }
}
