namespace ELNONEX.Challenge
{
	/// <summary>
	/// Where ChallengeManager stands with the selected challenge; Idle, the default, means none is
	/// in progress.
	/// </summary>
	public enum State
	{
		Idle,
		RequestingChallenge,
		AcceptingChallenge,
		InvitedToMatch,
		WaitingForMatchReady,
		WaitingForPlayers
	}
}
