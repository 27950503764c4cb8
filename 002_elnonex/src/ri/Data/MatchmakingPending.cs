/*
 * Pending-match payload: a match id and a jagged array of players per side.
 */
namespace ri.Data
{
	using System;
	using UnityEngine;

	[Serializable]
	public class MatchmakingPending
	{
		public string matchId;

		public sidesData[][] sides;
	}
}
