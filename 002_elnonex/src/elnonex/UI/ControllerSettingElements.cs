/*
 * Holds the button size text, a SwitchUiCtrl and the size slider for controller settings.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ELNONEX.UI
{
	public class ControllerSettingElements : MonoBehaviour
	{
		public TextMeshProUGUI BtnSizeTxt;
		public SwitchUiCtrl SwitchUI;
		public Slider SizeSlider;
	}
}
