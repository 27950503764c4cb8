/// <summary>
/// Holds the localized title string of a leaderboard list entry.
/// </summary>
[System.Serializable]
public class LeaderboardDataTranslated
{
    public string title;

    public LeaderboardDataTranslated()
    {
    }
}
