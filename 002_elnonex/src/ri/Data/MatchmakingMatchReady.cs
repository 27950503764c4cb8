/*
 * Match-ready payload with the host, port, per-side player arrays and session ids.
 */
namespace ri.Data
{
	using UnityEngine;

	public class MatchmakingMatchReady
	{
		public string host;

		public int port;

		public sidesData[][] sides;

		public string gameSessionId;

		public string playerSessionId;
	}
}
