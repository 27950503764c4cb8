/*
 * Connection details for a match: host, port, match key and ttl.
 */
namespace ri.Data
{
	using System;
	using UnityEngine;

	[Serializable]
	public class MatchMakingData
	{
		public string host;

		public int port;

		public string matchKey;

		public int ttl;
	}
}
