/*
 * Starts matchmaking as team host. Send saves the team to CreateMatchService, then POSTs a quick
 * body to mm/quick or a ranked body to mm/ranked. Callback first lets HttpRequestError handle
 * failures, then reads the response code itself through GetErrorCode. Code 0 raises
 * SEND_MM_START_COMPLETE, and code 4000 with already_matchmaking in the body raises
 * SEND_MM_START_FAILED. All members are static, so no state is kept here between calls.
 */
using System;
using System.Collections.Generic;
using ri.Data;
using ELNONEX.Event;
using ELNONEX.UI;
using ELNONEX.Utils;
using Tools;
using UnityEngine;
using UnityEngine.Purchasing;

namespace ELNONEX.HTTPRequests
{
	public class SendMatchMakingStart
	{
		[Serializable]
		public class RequestParamsQuick
		{
			public string location;
			public int teamSize;
			public long[] teammates;
			public int wager;
			public MatchPlayerData hostData;
		}

		[Serializable]
		public class RequestParamsRank
		{
			public int eventId;
			public string location;
			public int teamSize;
			public long[] teammates;
			public MatchPlayerData hostData;
		}

		public static int Send(NetworkDataManager.MatchMakingType type, long[] teammates, MatchPlayerData playerData, int teamSize = 2, int wager = 0)
		{
			// The team is saved before the type check, so it is stored even when the type is
			// unsupported and nothing is sent.
			Services.Get<CreateMatchService>().SaveTempMatchData(teammates, playerData, teamSize);

			if (type == NetworkDataManager.MatchMakingType.QUICK || type == NetworkDataManager.MatchMakingType.WAGER)
			{
				var sendData = new RequestParamsQuick
				{
					location = ServiceLocator<GameSettingsService>.Instance.Data.PvpServer,
					teamSize = teamSize,
					teammates = teammates,
					wager = wager,
					hostData = playerData
				};

				return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, "mm/quick", sendData, Callback, false);
			}
			else if (type == NetworkDataManager.MatchMakingType.EVENT)
			{
				var sendData = new RequestParamsRank
				{
					eventId = Services.Get<TournamentService>().GetCurrentId(),
					location = ServiceLocator<GameSettingsService>.Instance.Data.PvpServer,
					teamSize = teamSize,
					teammates = teammates,
					hostData = playerData
				};

				return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, "mm/ranked", sendData, Callback, false);
			}
			// Unsupported types return -1 and raise no event.
			return -1;
		}

		private static void Callback(int id, string data, object userData)
		{
			// 4000 is listed for HandleError. When HandleError returns false, the switch below can
			// still see code 4000.
			List<int> errorList = new List<int>();
			errorList.Add(4000);
			HttpRequestError.ErrorCallback errorCallback = new HttpRequestError.ErrorCallback(OnErrorHandled);
			if (HttpRequestError.HandleError(id, data, errorCallback, null, errorList)) {
				return;
			}

			// Any code other than 0 and 4000 matches no case and raises nothing.
			int errorCode = GetErrorCode(data);
			switch (errorCode) {
			case 0: 
				{
					Services.Get<EventManager>().SendEvent((int)EGameEvents.SEND_MM_START_COMPLETE, null, false);
					break;
				}
			case 4000:
				{
					// A 4000 body without already_matchmaking raises no event either.
					if (data.IndexOf("already_matchmaking") >= 0)
					{
						Services.Get<EventManager>().SendEvent((int)EGameEvents.SEND_MM_START_FAILED, "already_matchmaking");
					}
					break;
				}
			}
		}

		/// <summary>
		/// A handled error raises the same COMPLETE event as success, with a null payload just like
		/// the success case.
		/// </summary>
		private static void OnErrorHandled(object userData)
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.SEND_MM_START_COMPLETE, null);
		}

		/// <summary>
		/// Parses the body as ErrorCodeJson and returns its code; for example, a body whose code
		/// field is 4000 returns 4000.
		/// </summary>
		private static int GetErrorCode(string data)
		{
			ErrorCodeJson errorInfo = null;
			try {
				errorInfo = Tools.Json.FromJson<ErrorCodeJson>(data);
				if (errorInfo != null) {
					return errorInfo.code;
				}
			} catch { }
			// A null parse result or a parse exception both yield 0, which Callback treats as
			// success.
			return 0;
		}
	}
}
