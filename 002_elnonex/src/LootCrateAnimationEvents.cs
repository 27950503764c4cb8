/*
 * Forwards the loot crate clips' open and drop animation events as game events through
 * EventManager, with no payload.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Utils;

public class LootCrateAnimationEvents : MonoBehaviour 
{
	// Animation Events:
	public void OnOpenFinished()
	{
		Services.Get<EventManager>().SendEvent(EGameEvents.LootCrateAnimOpenComplete, null);
	}

	public void OnDropFinished()
	{
		Services.Get<EventManager>().SendEvent(EGameEvents.LootCrateAnimDropComplete, null);
	}
}
