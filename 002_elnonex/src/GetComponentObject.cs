/*
 * Adds a "Get Component Info" entry to this component's inspector context menu; the method it runs
 * has an empty body.
 */
using UnityEngine;

public class GetComponentObject : MonoBehaviour
{
	[ContextMenu("Get Component Info")]
	private void GetComponentInfo()
	{
	}
}
