/*
 * Two toggle components that play the configured sound only when the toggle turns on, and send the
 * configured UI event on both on and off changes. The first sends the bare on or off state. The
 * second wraps that state together with its EventData in a ToggleActionDataObject.
 */
using ELNONEX.Event;
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class RIToggleAction : MonoBehaviour
{
    public UIEvent UIEvent;
    public UIEventMusic UIEventMusic;

    public void Start()
    {
        gameObject.GetComponent<Toggle>().onValueChanged.AddListener(
            (value) =>
            {
                if (value)
                {
                    SoundManager.Instance.PlaySfx(UIEventMusic.GetEnum());
                }
                Services.Get<EventManager>().SendEvent((int)UIEvent.GetEnum(), value, false);
            }
        );
    }
}

[RequireComponent(typeof(Toggle))]
public class RIToggleActionWithEventData : MonoBehaviour
{
    public UIEvent UIEvent;
    public UIEventMusic UIEventMusic;
    [HideInInspector]
    public object EventData;

    public void Start()
    {
        gameObject.GetComponent<Toggle>().onValueChanged.AddListener(
            (value) =>
            {
                if (value)
                {
                    SoundManager.Instance.PlaySfx(UIEventMusic.GetEnum());
                }
                // The receiver gets both the new state and the data other code assigned to this
                // toggle.
                Services.Get<EventManager>().SendEvent((int)UIEvent.GetEnum(), new GameEventTypes.ToggleActionDataObject { isOn = value, eventData = EventData }, false);
            }
        );
    }
}
