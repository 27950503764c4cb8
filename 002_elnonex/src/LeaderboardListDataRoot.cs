/// <summary>
/// Response wrapper carrying a result code and the leaderboard list entries.
/// </summary>
[System.Serializable]
public class LeaderboardListDataRoot
{
    public int code;

    public LeaderboardListData[] data;

    public LeaderboardListDataRoot()
    {
    }
}
