using UnityEngine;

namespace ELNONEX.Utils
{
	/// <summary>
	/// Hands out the camera the scene is rendered with: the one tagged MainCamera.
	/// </summary>
	public class CameraService
	{
		public Camera MainCamera
		{
			get { return Camera.main; }
		}
	}
}
