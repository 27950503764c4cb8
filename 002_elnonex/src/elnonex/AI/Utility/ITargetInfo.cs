using ri.MainGame;
using UnityEngine;

namespace ELNONEX.AI.Utility
{
	/// <summary>
	/// What a consideration reads of one target (a car, the ball or a boost node).
	/// </summary>
	public interface ITargetInfo
	{
		float GetBoost();

		Vector3 GetPosition();

		TeamType GetTeam();
	}
}
