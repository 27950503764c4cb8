namespace ELNONEX.AI.Utility.Data
{
	/// <summary>
	/// Which targets DecisionContext.GetTargets gives.
	/// </summary>
	public enum Target
	{
		Self,
		Ball,
		BoostNode,
		Opponent,
		Teammate
	}
}
