/*
 * Reads the current friend-code invite totals with a GET to players/invites, the same path
 * SharedFriendCodeReward posts to. It reports them through
 * EVENT_HTTP_SHARED_FRIENDCODE_REWARD_STATE: the event carries the SharedStateData on success and
 * null when HandleError reports a failure.
 */
using UnityEngine;

using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests {
	public class SharedFriendCodeRewardState : MonoBehaviour {

		[System.Serializable]
		public class SharedStateResult
		{
			public int code;
			public SharedStateData data;
		}

		[System.Serializable]
		public class SharedStateData
		{
			public int daily_limit;
			public int earned_bonus;
			public int earned_reward;
			public int total_invites;
		}

		/// callbacks
		static WebRequest.OnComplete mOnSuccessState = Callback;
		static HttpRequestError.ErrorCallback mOnStateError = OnErrorHandled;

		/// <summary>
		/// Sends no body, only a read of the invite state; the reply arrives in Callback.
		/// </summary>
		public static int Send()
		{
			HttpRequestManager mgr = Services.Get<HttpRequestManager>();
			return mgr.SendGet(HttpRequestManager.ServerBackend.Game, "players/invites", mOnSuccessState);
		}


		private static void Callback(int id, string data, object userData)
		{
			SharedStateResult stateData = null;
			if (HttpRequestError.HandleError(id, data, out stateData, mOnStateError, null))
			{
				return;
			}

			EventManager em = Services.Get<EventManager>();
			em.SendEvent((int)EGameEvents.EVENT_HTTP_SHARED_FRIENDCODE_REWARD_STATE, stateData.data);
		}

		/// <summary>
		/// Listeners must treat a null payload as failure, since no other failure signal is sent.
		/// </summary>
		static void OnErrorHandled(object userData)
		{
			EventManager em = Services.Get<EventManager>();
			em.SendEvent((int)EGameEvents.EVENT_HTTP_SHARED_FRIENDCODE_REWARD_STATE, null);
		}
	}
}
