/*
 * Debug overlay component that, on Start, finds its TextLogs child text and creates an event
 * listener.
 */
using UnityEngine;
using ELNONEX.UI;
using ELNONEX.Utils;
using ELNONEX.Event;
using UnityEngine.UI;

public class ScreenDebugUI : MonoBehaviour
{
	Text textLogs;
	GameEventListener eventListener;

	void Start()
	{
		textLogs = gameObject.GetChildComponent<Text>("TextLogs");
		eventListener = new GameEventListener();
	}
}
