/*
 * Timeout payload with a match id and a readyStates map that starts empty.
 */
namespace ri.Data
{
	using System.Collections.Generic;
	using UnityEngine;

	public class MatchmakingMatchTimeout
	{
		public string matchId;

		public Dictionary<int, bool> readyStates = new Dictionary<int, bool>();
	}
}
