/*
 * Sends the configured UI event on every input field change, with the current text as the data.
 */
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]
public class RIInputFieldAction : MonoBehaviour
{
    public UIEvent UIEvent;

    public void Start()
    {
        gameObject.GetComponent<InputField>().onValueChanged.AddListener(
            (value) => { Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)UIEvent.GetEnum(), value, false); }
        );
    }
}
