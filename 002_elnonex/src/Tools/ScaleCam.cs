using System;
using UnityEngine;

namespace Tools
{
	/// <summary>
	/// Runs the camera setting that fits the screen's aspect ratio.
	/// </summary>
	public static class ScaleCam
	{
		/// <summary>
		/// Wide screens (16:9 and wider, above 1.7) run the first action, 16:10 and 3:2 (1.5 to 1.7)
		/// the second, 4:3 (below 1.5) the third.
		/// </summary>
		public static void CamScaleAction(Action p_wide, Action p_medium, Action p_narrow)
		{
			float ratio = (float)Screen.width / (float)Screen.height;
			Action action = ratio > 1.7f ? p_wide : (ratio >= 1.5f ? p_medium : p_narrow);
			if (action != null)
			{
				action();
			}
		}
	}
}
