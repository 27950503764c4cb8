/// <summary>
/// Holds a 64-bit user id and a string name, without the Serializable attribute.
/// </summary>
public class ChangeNameData
{
	public long userId;

	public string userName;
}
