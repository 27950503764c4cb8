/*
 * Relays the open and close animation events from the matchmaking clips as game events, with no
 * payload.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Utils;

public class MatchMakingAnimationEvents : MonoBehaviour
{
	// Animation Events:
	public void OnOpenFinished ()
	{
		Services.Get<EventManager> ().SendEvent (EGameEvents.MatchMakingAnimationFinishOpen, null);
	}

	public void OnCloseFinished ()
	{
		Services.Get<EventManager> ().SendEvent (EGameEvents.MatchMakingAnimationFinishClose, null);
	}
}
