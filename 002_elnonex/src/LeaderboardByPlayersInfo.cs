/// <summary>
/// Header naming a leaderboard by its category, id and name.
/// </summary>
[System.Serializable]
public class LeaderboardByPlayersInfo
{
    public string category;

    public int id;

    public string name;

    public LeaderboardByPlayersInfo()
    {
    }
}
