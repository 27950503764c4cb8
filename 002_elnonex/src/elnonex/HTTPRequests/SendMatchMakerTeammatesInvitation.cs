/*
 * Invites teammates to a matchmaking team with a POST to mm/team/invite, building one of two
 * bodies depending on the matchmaking type. Between Send and the response, the instance keeps the
 * caller's finish callback in m_finishCb, and a second Send on the same instance replaces it. On
 * success the callback gets true; on a handled error it gets false. Both outcomes then raise
 * SENDMATCHKERINVITATION_COMPLETE with no payload.
 */
using ri.Data;
using ELNONEX.HTTPRequests;
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine;
using ELNONEX.Event;
using System;

namespace ELNONEX.HTTPRequests
{
	public class SendMatchMakerTeammatesInvitation
	{
		/// <summary>
		/// Set on each Send and read by both Callback and OnErrorHandled. May be null, in which
		/// case only the event is raised.
		/// </summary>
		private Action<bool> m_finishCb;

		[Serializable]
		public class RequestParamsQuick
		{
			public string location;
			public string matchType;
			public int teamSize;
			public long[] teammates;
			public int wager;
			public MatchPlayerData playerData;
		}

		[Serializable]
		public class RequestParamsRank
		{
			public int eventId;
			public string location;
			public string matchType;
			public int teamSize;
			public long[] teammates;
			public MatchPlayerData playerData;
		}

		public int Send(NetworkDataManager.MatchMakingType type, long[] teammates, MatchPlayerData playerData, int teamSize = 3, int wager = 0, Action<bool> finishCallBack = null)
		{
			m_finishCb = finishCallBack;
			// QUICK and WAGER share the quick body with matchType "quick". The wager value is sent
			// only in this body.
			if (type == NetworkDataManager.MatchMakingType.QUICK || type == NetworkDataManager.MatchMakingType.WAGER)
			{
				var sendData = new RequestParamsQuick
				{
					location = ServiceLocator<GameSettingsService>.Instance.Data.PvpServer,
					matchType = "quick",
					teamSize = teamSize,
					teammates = teammates,
					wager = wager,
					playerData = playerData
				};

				return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, "mm/team/invite", sendData, Callback, false);
			}
			else if (type == NetworkDataManager.MatchMakingType.EVENT)
			{
				// EVENT uses the ranked body, which carries the current tournament id from
				// TournamentService and no wager.
				var sendData = new RequestParamsRank
				{
					eventId = Services.Get<TournamentService>().GetCurrentId(),
					location = ServiceLocator<GameSettingsService>.Instance.Data.PvpServer,
					matchType = "ranked",
					teamSize = teamSize,
					teammates = teammates,
					playerData = playerData
				};

				return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, "mm/team/invite", sendData, Callback, false);
			}
			// Any other type sends nothing and returns -1. The finish callback is stored but never
			// called, and no event is raised.
			return -1;

		}

		private void Callback(int id, string data, object userData)
		{
			// HandleError is given OnErrorHandled as its error callback. When it reports a handled
			// error, the early return skips the success notifications.
			if (HttpRequestError.HandleError(id, data, OnErrorHandled, null))
			{
				return;
			}
			if (m_finishCb != null)
			{
				m_finishCb(true);
			}
			Services.Get<EventManager>().SendEvent((int)EGameEvents.SENDMATCHKERINVITATION_COMPLETE, null, false);
		}

		private void OnErrorHandled(object userData)
		{
			if (m_finishCb != null)
			{
				m_finishCb(false);
			}
			Services.Get<EventManager>().SendEvent((int)EGameEvents.SENDMATCHKERINVITATION_COMPLETE,null);
		}
	}
}
