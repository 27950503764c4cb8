/*
 * One side entry pairing a user id with that player's match data.
 */
namespace ri.Data
{
	using System;
	using UnityEngine;

	[Serializable]
	public class sidesData
	{
		public int userId;

		public MatchPlayerData data;
	}
}
