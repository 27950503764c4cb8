/*
 * On click, plays the configured sound effect and then sends the configured UI event with
 * EventData through EventManager. Other code can set EventData at runtime, as JoinMatchItemView
 * does with a room code.
 */
using ELNONEX.Event;
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class RIButtonAction : MonoBehaviour
{
    public UIEvent UIEvent;
    public UIEventMusic UIEventMusic;

    [HideInInspector]
    public object EventData;

    public void Start()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(
          () => {
                SoundManager.Instance.PlaySfx(UIEventMusic.GetEnum());
                Services.Get<EventManager>().SendEvent((int)UIEvent.GetEnum(), EventData, true);
            }
        );
    }
}
