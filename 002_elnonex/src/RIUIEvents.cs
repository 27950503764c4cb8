/*
 * Four components, each holding one UI event and a data object that is hidden in the Inspector.
 * Each one's single public, parameterless method sends that event with that data through
 * EventManager. Nothing here calls those methods, so whatever calls them sets when the open,
 * close, transition-in or transition-out event goes out. The data stays null unless other code
 * assigns it.
 */
using UnityEngine;
using ELNONEX.UI;
using ELNONEX.Event;
using ELNONEX.Utils;

public class RIUIOpenEndAction : MonoBehaviour
{
    public UIEvent OpenEvent;
    [HideInInspector]
    public object OpenEventData;

    public void OnOpenEndEvent()
    {
        Services.Get<EventManager>().SendEvent((int)OpenEvent.GetEnum(), OpenEventData, false);
    }
}

public class RIUICloseEndAction : MonoBehaviour
{
    public UIEvent CloseEvent;
    [HideInInspector]
    public object CloseEventData;

    public void OnCloseEndEvent()
    {
        Services.Get<EventManager>().SendEvent((int)CloseEvent.GetEnum(), CloseEventData, false);
    }
}

public class RIUITransitionInEndAction : MonoBehaviour
{
    public UIEvent TransitionInEvent;
    [HideInInspector]
    public object TransitionInEventData;

    public void OnTransitionInEndEvent()
    {
        Services.Get<EventManager>().SendEvent((int)TransitionInEvent.GetEnum(), TransitionInEventData, false);
    }
}

public class RIUITransitionOutEndAction : MonoBehaviour
{
    public UIEvent TransitionOutEvent;
    [HideInInspector]
    public object TransitionOutEventData;

    public void OnTransitionOutEndEvent()
    {
        Services.Get<EventManager>().SendEvent((int)TransitionOutEvent.GetEnum(), TransitionOutEventData, false);
    }
}
