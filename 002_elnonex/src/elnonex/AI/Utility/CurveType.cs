namespace ELNONEX.AI.Utility
{
	/// <summary>
	/// Response curve kinds of Curve.Compute. Null is the unset value, so an override that does
	/// not name a curve keeps the consideration's own.
	/// </summary>
	public enum CurveType
	{
		Null,
		Linear,
		Logistic,
		Quadrictic,
		Logit,
		Bool
	}
}
