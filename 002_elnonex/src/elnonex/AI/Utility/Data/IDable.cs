namespace ELNONEX.AI.Utility.Data
{
	/// <summary>
	/// A YAML record with an id; DataBank keys its dictionaries by it.
	/// </summary>
	public interface IDable
	{
		int getId();
	}
}
