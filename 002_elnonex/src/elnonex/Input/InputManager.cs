/*
 * Picks one input source by platform: touch on Android and iOS players, mouse everywhere else. It
 * then forwards each frame's delta time to that source.
 */
using UnityEngine;

namespace ELNONEX.Input
{
	public class InputManager
	{
		public TouchInput Touch { get; private set; }

		public MouseInput Mouse { get; private set; }

		public InputManager()
		{
			// Check if mobile
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				Touch = new TouchInput();
				Mouse = null;
			}
			else // Use Mouse
			{
				Mouse = new MouseInput();
				Touch = null;
			}

		}

		/// <summary>
		/// The source not chosen in the constructor stays null, so each call is guarded.
		/// </summary>
		public void Update(float deltaTime)
		{
			if (Touch != null) Touch.Update(deltaTime);
			if (Mouse != null) Mouse.Update(deltaTime);
		}
	}

}
