/*
 * Removes one teammate from the matchmaking team by posting their user id to the Game backend's
 * mm/team/remove path. The outcome is raised as FINISH_REMOVE_TEAMMATE.
 */
using ELNONEX.Utils;
using ELNONEX.Event;
using System.Collections.Generic;

namespace ELNONEX.HTTPRequests
{
    public class SendMatchMakerRemoveTeammate     
    {
        [System.Serializable]
        public class RequestParams
        {
            public long userId;
        }

        public static int Send(long userId)
        {
            RequestParams jsonParams = new RequestParams();
            jsonParams.userId = userId;
            return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, "mm/team/remove", jsonParams, Callback);
        }
        private static void Callback(int id, string data, object userData)
        {
            // STATUS_INVALID_REQUEST goes into the list handed to HandleError with each reply.
            List<int> ignoreErrorCode = new List<int>();
            ignoreErrorCode.Add((int)ELNONEX.Net.Protocol.StatusCode.STATUS_INVALID_REQUEST);
            if (HttpRequestError.HandleError(id, data, OnErrorHandled, null, ignoreErrorCode))
            {
                return;
            }
            // Success and OnErrorHandled both raise FINISH_REMOVE_TEAMMATE with null, so the event
            // carries no result.
            Services.Get<EventManager>().SendEvent((int)EGameEvents.FINISH_REMOVE_TEAMMATE, null);
        }
        private static void OnErrorHandled(object userData)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.FINISH_REMOVE_TEAMMATE, null);
        }
    }
}
