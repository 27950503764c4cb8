namespace ELNONEX.Chest
{
	/// <summary>
	/// How a lobby chest slot is shown.
	/// </summary>
	public enum ChestState
	{
		Empty,
		Locked,
		Unlocking,
		Open
	}
}
