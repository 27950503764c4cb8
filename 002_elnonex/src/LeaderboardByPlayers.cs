/// <summary>
/// One player row of a leaderboard listing: identity, rank, score, tier and match tallies.
/// </summary>
[System.Serializable]
public class LeaderboardByPlayers
{
    public long userid;

    public string name;

    public int rank;

    public int score;

    public string tier;

    public int value;

    public int won;

    public int lost;

    public LeaderboardByPlayers()
    {
    }
}
