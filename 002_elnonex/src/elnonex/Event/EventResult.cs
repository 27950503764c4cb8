/*
 * Holds whether an event was consumed, plus an optional response object.
 */
namespace ELNONEX.Event
{

	public class EventResult
	{
		public readonly bool WasEaten;
		public readonly object Response;
		public EventResult(bool wasEaten, object response = null)
		{
			WasEaten = wasEaten;
			Response = response;
		}
	}
}
