/*
 * Spins this object about its local z axis every frame at RotateSpeed degrees per second.
 */
using UnityEngine;

public class StreakRankFX_RadiatingLightSpinControl : MonoBehaviour 
{
	public float RotateSpeed;

	// Update is called once per frame
	void Update () 
	{
		if(transform.localEulerAngles.z >= 360)
		{
			float newEulerValz = transform.localEulerAngles.z - 360;
			transform.localEulerAngles.Set(0,0,newEulerValz);

		}
		else if(transform.localEulerAngles.z <= -360)
		{
			float newEulerValz = transform.localEulerAngles.z + 360;
			transform.localEulerAngles.Set(0,0,newEulerValz);
		}


		Vector3 rotVector = Vector3.zero;

		// Scaled by deltaTime for frame-rate independence: RotateSpeed 90 at 0.02 s per frame
		// gives 1.8 degrees.
		rotVector.z = Time.deltaTime * RotateSpeed;

		transform.Rotate(rotVector);
	}
}
