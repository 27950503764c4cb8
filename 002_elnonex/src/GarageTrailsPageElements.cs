/*
 * Holds the trails page's grid transform and grid object, plus a BoostEffectItem template.
 */
using UnityEngine;
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine.UI;

public class GarageTrailsPageElements : MonoBehaviour
{
	[Header ("Trails")]
	public Transform m_trailsPageGrid;
	public GameObject m_pageGrid;
	public BoostEffectItem m_trailsItemTemplate;
};
