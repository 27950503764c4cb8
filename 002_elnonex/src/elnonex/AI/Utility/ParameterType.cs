namespace ELNONEX.AI.Utility
{
	/// <summary>
	/// How Parameter.ConvertValue reads a parameter value from the YAML.
	/// </summary>
	public enum ParameterType
	{
		Bool,
		Float,
		Int,
		Role,
		Target,
		Zone,
		String
	}
}
