/// <summary>
/// One leaderboard list entry with its id, language, category, settings and translated title.
/// </summary>
[System.Serializable]
public class LeaderboardListData
{
    public int id;

    public string name;

    public string language;

    public string category;

    public LeaderboardData data;

    public LeaderboardDataTranslated translated;

    public LeaderboardListData()
    {
    }
}
