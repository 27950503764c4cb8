/*
 * Response wrapper carrying a result code and the match connection data.
 */
namespace ri.Data
{
	using System;
	using UnityEngine;

	[Serializable]
	public class MatchMakingResponse
	{
		public int code;

		public MatchMakingData data;
	}
}
