using System;
using Pathfinding.Serialization.JsonFx;
using ELNONEX.Countly;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class InviteJoinChallenge
    {
        [Serializable]
        public class Response
        {
            public int                      code;
        }

        [Serializable]
        public class RequestParams
        {
            public long[] userIds;
        }

        /// <summary>
        /// Shows the sent message once the server accepts the invite; a server error goes to
        /// OnHandledError instead.
        /// </summary>
        static private void Callback(int id, string data, object userData)
        {
            if (HttpRequestError.HandleError(id, data, OnHandledError))
            {
                return;
            }
            PopupManager.Instance.ShowStatusMessagePopup(LocalizationManager.Localize((int)TextId.MSG_INVITE_SENT));
            RiDebug.Log("@@@@@@ InviteJoinChallenge.Callback data=" + data);
        }

        /// <summary>
        /// Runs when the server answers the invite with an error.
        /// </summary>
        static private void OnHandledError(object userData)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.ChallengeCreateGameResult, null);
        }

        static public int Send(string key, RequestParams data)
        {
            RiDebug.Log(string.Format("@@@@@@ InviteJoinChallenge.Send. key={0}. json={1}.", key, Tools.Json.ToJson(data)));
            // The key is inserted into the path without escaping and goes to the Game backend.
            return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, string.Format("challenges/invites/{0}", key), data, Callback);
        }
    }
}
