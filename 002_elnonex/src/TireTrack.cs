/*
 * Component with empty Start and Update; it adds no behavior.
 */
using UnityEngine;

public class TireTrack : MonoBehaviour
{
	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}

	
}
