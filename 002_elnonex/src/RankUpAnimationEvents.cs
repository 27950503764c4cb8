/*
 * Relays the trans-in and tier-up animation events as game events through EventManager, with no
 * payload.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Utils;

public class RankUpAnimationEvents : MonoBehaviour
{
	// Animation Events:
	public void OnTransInFinished()
	{
		Services.Get<EventManager>().SendEvent(EGameEvents.AnimationTransInFinished, null);
	}

	public void OnTierUpFinished()
	{
		Services.Get<EventManager>().SendEvent(EGameEvents.AnimationTierUpFinished, null);
	}
}
