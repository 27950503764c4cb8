/*
 * Holds a message popup's parent object, its text and its OK button.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.UI;
using TMPro;

public class FtueMessageElements : MonoBehaviour
{
	public GameObject MessageParent;
	public TextMeshProUGUI MessageText;
	public GameObject OkButton;
}
