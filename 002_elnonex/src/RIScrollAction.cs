/*
 * Sends the configured UI event on every scroll change, with the scroll position as the data.
 */
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class RIScrollAction : MonoBehaviour
{
	public UIEvent UIEvent;

	public void Start()
	{		
		gameObject.GetComponent<ScrollRect>().onValueChanged.AddListener(
			(value) => { Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)UIEvent.GetEnum(), value, false); }
		);
	}
}
