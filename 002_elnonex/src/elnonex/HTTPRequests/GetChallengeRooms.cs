/*
 * Lists challenge rooms for a location from the game backend, uncached, and broadcasts the whole
 * ChallengeRoomsResponse, code included, through GOT_CHALLENGE_ROOMS. A failed request raises
 * ERROR_RESPONSE with false instead of a rooms event.
 */
using System;
using ELNONEX.Utils;
using ELNONEX.Event;

namespace ELNONEX.HTTPRequests
{
    public class GetChallengeRooms
    {
        [Serializable]
        public class ChallengeRoomsResponse
        {
            public int code;
            public CreateChallenge.ResponseData[] data;
        }

        public static int Send(string location)
        {
            // location is formatted into the query string exactly as passed.
            return Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.Game, string.Format("challenges/?location={0}", location), Callback, null, useCache: false);
        }

        private static void Callback(int id, string data, object userData)
        {
            ChallengeRoomsResponse response;
            if (HttpRequestError.HandleError(id, data, out response, OnErrorHandled))
            {
                return;
            }

            Services.Get<EventManager>().SendEvent((int)EGameEvents.GOT_CHALLENGE_ROOMS, response);
        }

        private static void OnErrorHandled(object userData)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.ERROR_RESPONSE, false);
        }
    }
}
