/*
 * Holds the cars page's toggle group, its grid transform and its GarageCarIcon template. It has no
 * logic.
 */
using UnityEngine;
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine.UI;

public class GarageCarsPageElements : MonoBehaviour
{
	[Header ("Cars")]
	public UnityEngine.UI.ToggleGroup m_carToggleGroup; 
	public Transform m_carPageGrid;
	public GarageCarIcon m_carIconTemplate;
};
