using System.Collections.Generic;
using UnityEngine;

namespace ELNONEX.Input
{
	/// <summary>
	/// Receives the player's presses, taps and swipes on the screen, with the objects under the
	/// finger. A listener answers true to OnPress or OnSwipeStarted to take that gesture.
	/// </summary>
	public interface IInputListener
	{
		bool OnPress(Vector2 position, List<GameObject> hitObjects);

		bool OnTap(Vector2 position, List<GameObject> hitObjects);

		bool OnSwipeStarted(Vector2 startPosition, Vector2 currentPosition, List<GameObject> hitObjects);

		void OnSwipeMoved(Vector2 startPosition, Vector2 currentPosition, List<GameObject> hitObjects);

		void OnSwipeReleased(Vector2 startPosition, Vector2 endPosition, List<GameObject> hitObjects);
	}
}
