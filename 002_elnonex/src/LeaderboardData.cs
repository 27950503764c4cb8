/// <summary>
/// Per-leaderboard settings holding an amount, a currency name and a day count.
/// </summary>
[System.Serializable]
public class LeaderboardData
{
    public int amount;

    public string currency;

    public int days;

    public LeaderboardData()
    {
    }
}
