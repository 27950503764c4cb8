namespace ELNONEX.Challenge
{
	/// <summary>
	/// Carries the local player's challenges out: ChallengeManager hands it a challenge to send
	/// and the id of one to cancel.
	/// </summary>
	public interface ITransportLayer
	{
		void Send(Data data);

		void Cancel(long challengeId);
	}
}
