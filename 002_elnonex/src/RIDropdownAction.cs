/*
 * On every dropdown value change, sends the configured UI event with EventData and plays the
 * configured sound effect. The selected index itself is not sent.
 */
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Dropdown))]
public class RIDropdownAction : MonoBehaviour
{
    public UIEvent UIEvent;
    public UIEventMusic UIEventMusic;

    [HideInInspector]
    public object EventData;

    public void Start()
    {
        Dropdown dropDown = gameObject.GetComponent<Dropdown>();
        // Listeners run in the order added, so the event goes out before the sound plays.
        dropDown.onValueChanged.AddListener((value) =>
        {
            Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)UIEvent.GetEnum(), EventData, false);
        });

        dropDown.onValueChanged.AddListener((number) =>
        {
            SoundManager.Instance.PlaySfx(UIEventMusic.GetEnum());
        });
    }
}
