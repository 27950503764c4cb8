/// <summary>
/// Leaderboard kinds, by the leaderboard id the server lists (leaderboards/list): top winners are
/// ranked by wins, weekly won coins by the coin value.
/// </summary>
public enum RankMode
{
    TopWinners = 1,
    WeeklyWonCoins = 2
}
