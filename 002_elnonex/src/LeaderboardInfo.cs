/// <summary>
/// Leaderboard header whose RankType casts id straight to RankMode, so an id outside that enum
/// passes through unchecked.
/// </summary>
[System.Serializable]
public class LeaderboardInfo
{
    public int id;

    public string name;

    public string category;

    public string cycle;

    public LeaderboardInfo()
    {
    }

    public RankMode RankType
    {
        get
        {
            return (RankMode)this.id;
        }
    }
}
