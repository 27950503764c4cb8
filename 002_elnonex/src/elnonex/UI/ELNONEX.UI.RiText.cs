/*
 * A UI Text that swaps its font for the shared default when it wakes.
 */
using UnityEngine;

namespace ELNONEX.UI
{
	public class RiText : UnityEngine.UI.Text
	{
		protected override void Awake ()
		{
			base.Awake ();
			SetDefaultFont ();
		}

		private void SetDefaultFont ()
		{
			font = GameFont.DefaultFont;
		}
	}
}
