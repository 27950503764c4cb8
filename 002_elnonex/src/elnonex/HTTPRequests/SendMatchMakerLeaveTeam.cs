/*
 * Leaves a matchmaking team by posting the inviter's id to the Game backend's mm/team/leave path.
 * The outcome is raised as FINISH_LEAVE_MATCH_MAKER.
 */
using ELNONEX.Utils;
using ELNONEX.Event;
using System.Collections.Generic;

namespace ELNONEX.HTTPRequests
{
    public class SendMatchMakerLeaveTeam
    {
        [System.Serializable]
        public class RequestParams
        {
            public long invitedBy;
        }

        public static int Send(long invitedBy)
        {
            RequestParams jsonParams = new RequestParams();
            jsonParams.invitedBy = invitedBy;
            return Services.Get<HttpRequestManager>().SendPost(
                HttpRequestManager.ServerBackend.Game, "mm/team/leave", jsonParams, Callback);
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
            // Success and OnErrorHandled both raise FINISH_LEAVE_MATCH_MAKER with null, so
            // listeners learn that the request ended but not whether it worked.
            Services.Get<EventManager>().SendEvent((int)EGameEvents.FINISH_LEAVE_MATCH_MAKER, null);
        }
        private static void OnErrorHandled(object userData)
		{
            Services.Get<EventManager>().SendEvent((int)EGameEvents.FINISH_LEAVE_MATCH_MAKER, null);
        }
    }
}
