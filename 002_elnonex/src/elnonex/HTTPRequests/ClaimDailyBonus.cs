using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
	/// <summary>
	/// Claims the daily bonus. The reply says how much hard currency was given and when the next
	/// bonus can be claimed (server epoch seconds); PlayerManager books both into the profile.
	/// </summary>
	public class ClaimDailyBonus
	{
		[System.Serializable]
		public class BonusData
		{
			public int rewarded_hard_currency;
			public long next_reward;
		}

		[System.Serializable]
		public class Response
		{
			public int code;
			public BonusData data;
		}

		public static int Send()
		{
			return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.General, "economy/daily_reward/claim", null, Callback, false);
		}

		private static void Callback(int id, string data, object userData)
		{
			Response response;
			if (HttpRequestError.HandleError(id, data, out response, OnErrorHandled))
			{
				return;
			}

			Services.Get<EventManager>().SendEvent((int)EGameEvents.Network_ClaimedDailyBonus, response.data);
		}

		private static void OnErrorHandled(object userData)
		{
			// A null payload leaves the widget in its claiming state; PlayerManager ignores it.
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Network_ClaimedDailyBonus, null);
		}
	}
}
