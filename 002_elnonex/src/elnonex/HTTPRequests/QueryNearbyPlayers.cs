/*
 * Fetches players within a radius and keeps only those who can be challenged right now. Send
 * builds the nearby query from the radius. Callback computes each returned player's status and
 * drops anyone who is not Online or has challenges disabled, then raises OnNearbyUserList with the
 * rest. A request error raises the same event with null, but a reply with no users gives an empty
 * list, so listeners can tell a failure from an empty result.
 */
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.HTTPRequests
{
	/// <summary>
	/// Sends get request on nearby players list.
	/// </summary>
	public class QueryNearbyPlayers
	{
		private static WebRequest.OnComplete s_onComplete = Callback;
        private static HttpRequestError.ErrorCallback s_errorCallback = OnErrorHandled;
		
		public static int Send(float radiusInMiles = 100f, long readyLimitInSecs = 120L)
		{
			HttpRequestManager httpRequestManager = Services.Get<HttpRequestManager>();
            // With the default radius of 100, the path is profiles/query?nearby=100.
            return httpRequestManager.SendGet(HttpRequestManager.ServerBackend.General, string.Format("profiles/query?nearby={0}", radiusInMiles), s_onComplete, readyLimitInSecs);
		}

		private static void Callback(int id, string data, object userData)
		{
            GetOnlineStatus.ResponseRoot jsonReponse;
            if (HttpRequestError.HandleError(id, data, out jsonReponse, s_errorCallback))
			{
				return;
			}

            GetOnlineStatus.UserAccessTimeData[] userList = jsonReponse.data;

            List<GetOnlineStatus.UserAccessTimeData> challengeTargetList = new List<GetOnlineStatus.UserAccessTimeData>();

            if (userList != null)
            {
                GetOnlineStatus.UserAccessTimeData user = null;

                for (int i = 0; i < userList.Length; i++)
                {
                    user = userList[i];
                    // Called before the check below, because that check reads user.status, which
                    // this call is relied on to set.
                    user.CalculateStatus();

                    if (user.status != ELNONEX.Service.OnlineStatusChecker.UserStatus.Online)
                    {
                        RiDebug.LogError("rejecting player because of online status");
                        continue;
                    }

                    // user.data must not be null here, or reading the flag throws.
                    if (user.data.m_DisableChallenges)
                    {
                        RiDebug.LogError("rejecting player because of challenges disabled");
                        continue;
                    }

                    challengeTargetList.Add(user);
                }
            }

            // Sent even when every player was filtered out and the list is empty.
            Services.Get<EventManager>().SendEvent(EGameEvents.OnNearbyUserList, challengeTargetList);
            
		}

        private static void OnErrorHandled(object userData)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.OnNearbyUserList, null);
        }
	}
}
