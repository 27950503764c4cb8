/*
 * Requests the list of active matchmaking challenges and broadcasts each one as its own
 * MatchmakingChallenge event after its teams are determined. A failed request broadcasts a single
 * MatchmakingChallenge event with null data, so listeners must treat null as failure.
 */
using System;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;

namespace ELNONEX.HTTPRequests
{
    public class GetActiveChallenges
    {
        [Serializable]
        public class ResponseData
        {
            public int code;
            public GetChallengeData.Data[] data;
        }

        private static WebRequest.OnComplete m_webCallback;

        private static HttpRequestError.ErrorCallback m_errorCallback;

        public static int Send()
        {
            return Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.Game, "matchmaker/challenges", Callback);
        }

        private static void Callback(int id, string data, object userData)
        {
            ResponseData dataRoot;
            if (HttpRequestError.HandleError(id, data, out dataRoot, OnErrorHandled))
            {
                return;
            }

            // An empty list sends no event at all, unlike the error path.
            for (int i = 0; i < dataRoot.data.Length; i++)
            {
                GetChallengeData.Data d = dataRoot.data[i];
                // Teams are determined before the event so listeners receive the processed entry.
                GetChallengeData.DetermineTeams(d);

                Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MatchmakingChallenge, d);
            }
        }

        private static void OnErrorHandled(object userData)
        {
            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MatchmakingChallenge, null);
        }
    }
}
