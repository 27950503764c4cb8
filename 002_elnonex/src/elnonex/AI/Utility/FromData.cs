namespace ELNONEX.AI.Utility
{
	/// <summary>
	/// A runtime definition built from its YAML record D; DataBank creates it and hands it the
	/// record and itself for looking up the records it links to.
	/// </summary>
	public interface FromData<D>
	{
		void FromData(D data, DataBank db);
	}
}
