/*
 * Response wrapper carrying a result code and the ranker data.
 */
using System;

[System.Serializable]
public class LeaderboardRankerDataRoot
{
    public int code;

    public LeaderboardRankerData data;

    public LeaderboardRankerDataRoot()
    {
    }
}
