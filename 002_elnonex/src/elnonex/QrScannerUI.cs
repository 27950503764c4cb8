/*
 * Wires the back button in Awake, so a click sends the Debug_HandleQrScannerResult event with no
 * data through EventManager.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;
using ELNONEX.Event;

namespace ELNONEX
{
	public class QRScannerUI : MonoBehaviour
	{
        [SerializeField]
        Button m_buttonBack;

		void Awake()
		{
			UIEventListener.Get( m_buttonBack.gameObject).onClick = this.OnBackClicked;
        }
		
		void OnBackClicked()
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.Debug_HandleQrScannerResult, null);
		}
	}
}
