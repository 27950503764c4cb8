/*
 * Sends the configured UI event on every slider change, with the new value as the data.
 */
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class RISliderAction : MonoBehaviour        
{
	public UIEvent UIEvent;

	public void Start()
	{		
		gameObject.GetComponent<Slider>().onValueChanged.AddListener(
			(value) => { Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)UIEvent.GetEnum(), value, false); }
		);
	}
}
