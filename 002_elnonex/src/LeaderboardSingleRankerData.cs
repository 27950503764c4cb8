/// <summary>
/// One ranker entry; its rank field is the key PostProcess uses to place it in m_Rankers.
/// </summary>
[System.Serializable]
public class LeaderboardSingleRankerData
{
    public long userid;

    public string name;

    public int rank;

    public int score;

    public int won;

    public int lost;

    public int value;

    public LeaderboardSingleRankerData()
    {
    }
}
