namespace ELNONEX.Input
{
	/// <summary>
	/// Registered at start-up as the input processing service; nothing asks it for anything yet.
	/// </summary>
	public class InputProcessor
	{
	}
}
