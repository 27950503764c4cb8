/*
 * Requests matchmaking queue statistics (waiting players and average wait time) for the player's
 * PvP server and team size. QUICK and WAGER query mm/quick/stats, and EVENT queries
 * mm/ranked/stats. Callback parses the body into MatchMakingStats, passes it to the OnComplete
 * action stored by Send, and raises SEND_MM_STATS_COMPLETE. A handled error raises the event
 * without calling OnComplete.
 */
using System;
using ELNONEX.Utils;
using UnityEngine;
using ELNONEX.Event;

namespace ELNONEX.HTTPRequests
{
	public class SendMatchMakingStats
	{
		[System.Serializable]
		public class MatchMakingStats
		{
			public int code;
			public Data data;
		}

		[System.Serializable]
		public class Data
		{
			public int waitingPlayers;
			public int avgWaitTime;
		}

		/// <summary>
		/// Set by each Send before the type check and may be null.
		/// </summary>
		private Action<MatchMakingStats> OnComplete;

		public int Send(NetworkDataManager.MatchMakingType type, int teamSize,Action<MatchMakingStats> OnComplete = null)
		{
			this.OnComplete = OnComplete;
			if (type == NetworkDataManager.MatchMakingType.QUICK || type == NetworkDataManager.MatchMakingType.WAGER)
			{
				// The wager query value is 0 even for WAGER. With server eu and team size 3, the
				// path is mm/quick/stats?loc=eu&tsize=3&wager=0.
				return Services.Get<HttpRequestManager>().SendGet(
						HttpRequestManager.ServerBackend.Game,
						string.Format("mm/quick/stats?loc={0}&tsize={1}&wager={2}", ServiceLocator<GameSettingsService>.Instance.Data.PvpServer, teamSize, 0),
						new WebRequest.OnComplete(Callback)
						);
			}
			else if (type == NetworkDataManager.MatchMakingType.EVENT)
			{
				return Services.Get<HttpRequestManager>().SendGet(
						HttpRequestManager.ServerBackend.Game,
						string.Format("mm/ranked/stats?loc={0}&tsize={1}&wager={2}", ServiceLocator<GameSettingsService>.Instance.Data.PvpServer, teamSize, 0),
						new WebRequest.OnComplete(Callback)
						);
			}
			// Other types send nothing and return -1. OnComplete has already been stored and is
			// not called.
			return -1;
		}

		private void Callback(int id, string data, object userData)
		{
			MatchMakingStats outData;
			if (HttpRequestError.HandleError(id, data, out outData,new HttpRequestError.ErrorCallback(OnErrorHandled), null))
			{
				return;
			}

			// The parsed stats go only to OnComplete; the event carries a null payload.
			if (OnComplete != null) OnComplete(outData);
			Services.Get<EventManager>().SendEvent((int)EGameEvents.SEND_MM_STATS_COMPLETE, null, false);
		}

		private void OnErrorHandled(object userData)
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.SEND_MM_STATS_COMPLETE, null, false);
		}
	}
}
