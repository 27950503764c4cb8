/*
 * Forwards the side-in animation event as LobbyPageSideExpandDone through EventManager.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Utils;

public class MainHudAnimationEvents : MonoBehaviour 
{
	// Animation Events:
	public void OnAnimationSideInFinished()
	{
		Services.Get<EventManager>().SendEvent(EGameEvents.LobbyPageSideExpandDone, null);
	}
}
