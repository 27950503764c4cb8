namespace ELNONEX
{
	/// <summary>
	/// A platform game service (sign-in and leaderboards) as the game's components see it.
	/// </summary>
	public interface IGameCenterManager
	{
		void Init();

		void ReportLeaderboardScore(long score, string boardId);

		void ShowLeaderboard(string boardId);
	}
}
