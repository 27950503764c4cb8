using UnityEngine;

namespace ELNONEX.Input
{
	/// <summary>
	/// The left mouse button as a single finger: pressing, dragging and releasing it gives the
	/// listeners the same press, tap and swipe calls as TouchInput.
	/// </summary>
	public class MouseInput : TouchInput
	{
		public override void Update(float deltaTime)
		{
			Vector2 position = UnityEngine.Input.mousePosition;

			if (UnityEngine.Input.GetMouseButtonDown(0))
			{
				Press(position);
			}
			else if (UnityEngine.Input.GetMouseButtonUp(0))
			{
				Release(position);
			}
			else if (UnityEngine.Input.GetMouseButton(0))
			{
				Move(position);
			}
		}
	}
}
