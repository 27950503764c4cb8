/// <summary>
/// Share reward with a reward amount and its daily_limit, both plain integers.
/// </summary>
[System.Serializable]
public class ShareRewardData
{
    public int reward;
    public int daily_limit;
}
