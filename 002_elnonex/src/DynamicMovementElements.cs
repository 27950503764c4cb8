/*
 * Stores transforms to move, their speeds and a move range; it has no logic.
 */
using UnityEngine;

public class DynamicMovementElements : MonoBehaviour
{
	public Transform[] MoveableObjects;
	public float[] MoveableSpeeds;

	public Vector2 MoveRange;
}
