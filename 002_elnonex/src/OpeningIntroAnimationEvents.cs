/*
 * Relays three points of the opening intro animation as game events: the start of the second clip,
 * the start of the third clip and the end of the intro, each with no payload.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Utils;

public class OpeningIntroAnimationEvents : MonoBehaviour {

	public void OnSecondAnimationPlay()
    {
        Services.Get<EventManager>().SendEvent(EGameEvents.InstantQueueEntered, null);
    }

    public void OnThirdAnimationPlay()
    {
        Services.Get<EventManager>().SendEvent(EGameEvents.TransitionedToMatchmaking, null);
    }

    public void OnAnimationFinish()
    {
        Services.Get<EventManager>().SendEvent(EGameEvents.OpeningIntroFinished, null);
    }
}
