namespace ELNONEX.AI.Utility
{
	/// <summary>
	/// Ids of the parameters in the YAML "parameters" list that considerations and actions read.
	/// </summary>
	public enum ParamIds
	{
		TARGET = 1,
		OTHER_TARGET = 2,
		ZONE = 3
	}
}
