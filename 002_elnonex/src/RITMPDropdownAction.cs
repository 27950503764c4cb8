/*
 * Turns dropdown interaction into app events. A value change sends the configured UI event with
 * EventData through the event manager, and opening or closing the list plays the configured sound.
 * The listeners are attached in Start.
 */
using ELNONEX.Event;
using ELNONEX.UI;
using ELNONEX.Utils;

using UnityEngine;

using TMPro;

[RequireComponent(typeof(TMP_Dropdown))]
public class RITMPDropdownAction : MonoBehaviour
{
    public UIEvent UIEvent;
    public UIEventMusic UIEventMusic;
    [HideInInspector] public object EventData;

    public void Start()
    {
        var tmpDropdownMenu = this.gameObject.GetComponent<TMP_Dropdown>();
        tmpDropdownMenu.onValueChanged.AddListener(delegate (int value)
        {
            // The selected index is not sent; only EventData travels with the event.
            Services.Get<EventManager>().SendEvent((int)UIEvent.GetEnum(), EventData);
        });
        tmpDropdownMenu.onShow.AddListener(delegate () 
        {
            SoundManager.Instance.PlaySfx(UIEventMusic.GetEnum());
        });
        tmpDropdownMenu.onHide.AddListener(delegate () 
        {
            SoundManager.Instance.PlaySfx(UIEventMusic.GetEnum());
        });
    }
}
