/*
 * Holds a GarageCarIcon template and the grid object for a collections page.
 */
using UnityEngine;
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine.UI;

public class GarageCollectionsPageElements : MonoBehaviour
{

	public GarageCarIcon m_carIconTemplate;
	public GameObject m_pageGrid;

};
