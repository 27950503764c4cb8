/*
 * Uploads the player's latitude and longitude as floats with a POST to /accounts/location/me on
 * the General backend. Callback raises SENDLOCATION_COMPLETE with true on success. OnError, given
 * to HandleError, raises the same event with false.
 */
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.HTTPRequests
{
	public class SetUserLocation
	{
		[System.Serializable]
		public class LocationParams
		{
			public float latitude;
			public float longitude;
		}

		private static void Callback(int id, string data, object userData)
		{
			if (HttpRequestError.HandleError(id, data, OnError, null))
				return;
			
			Services.Get<EventManager>().SendEvent((int)EGameEvents.SENDLOCATION_COMPLETE, true);
		}

		private static void OnError(object userData)
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.SENDLOCATION_COMPLETE, false);
		}

		public static int Send(float latitude, float longitude)
		{
			LocationParams locationData = new LocationParams {
				latitude = latitude,
				longitude = longitude
			};

			// Unlike the matchmaking requests, this goes to the General backend rather than the
			// Game backend.
			return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.General, "/accounts/location/me", locationData, Callback, false);
		}
	}
}
