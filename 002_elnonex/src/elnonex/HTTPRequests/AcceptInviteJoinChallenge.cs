/*
 * Accepts a challenge invitation by posting to challenges/joined/{key} on the game backend with
 * ready set to false. The reply handler hides the loading indicator and reads a numeric error code
 * from the reply JSON. Code 0 goes through HttpRequestError.HandleError; on success it calls the
 * caller's callback and then broadcasts CHALLENGE_CREATED. Code 4000 looks for known reason words
 * in the raw reply and broadcasts CHALLENGE_ACCEPT_FAILED with either "over_capacity" or
 * "bad_challenge". Any other code only hides the loading indicator.
 */
using System;

using ELNONEX.Utils;
using ELNONEX.Event;
using ELNONEX.Challenge;


namespace ELNONEX.HTTPRequests
{
    public class AcceptInviteJoinChallenge
    {
        [Serializable]
        public class RequestParams
        {
            public bool ready;
            /// <summary>
            /// Never set by Send.
            /// </summary>
            public string team;
        }



        /// <summary>
        /// Kept on the instance, so each Send replaces the callback of any earlier request made
        /// through the same object.
        /// </summary>
        System.Action<CreateChallenge.ResponseData> OnComplete;

        public AcceptInviteJoinChallenge()
        {
        }

        /// <summary>
        /// Returns the request id given by HttpRequestManager.SendPost.
        /// </summary>
        public int Send(string key, Action<CreateChallenge.ResponseData> OnComplete = null)
        {
            this.OnComplete = OnComplete;

            RiDebug.Log(string.Format("@@@@@@ AcceptInviteJoinChallenge.Send. key={0}.", key));

            RequestParams reqParams = new RequestParams();
            reqParams.ready = false;
            return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, string.Format("challenges/joined/{0}", key), reqParams,
                (id, data, userData) => Callback(id, data, userData), false, null);
        }

        private void Callback(int id, string data, object userData)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.LOADING_SHOW, false);        
            int errorCode = GetErrorCode(data);
            switch (errorCode)
            {
                case 0:
                    CreateChallenge.Response response;
                    // Even with code 0, HandleError can still report an error; in that case
                    // OnHandledError hides the loading indicator and the success path is skipped.
                    if (HttpRequestError.HandleError<CreateChallenge.Response>(id, data, out response, (userData1) => OnHandledError(userData1)))
                        return;

                    if (null != OnComplete)
                        OnComplete(response.data);
                    Services.Get<EventManager>().SendEvent(EGameEvents.CHALLENGE_CREATED, response.data);
                    break;
                case 4000:
                    // Matches substrings in the raw reply text. over_capacity is checked first,
                    // and bad_challenge, challenge_canceled and challenge_started all map to
                    // bad_challenge. A 4000 reply with none of these words broadcasts no failure.
                    if (data.IndexOf("over_capacity") >= 0)
                        Services.Get<EventManager>().SendEvent(EGameEvents.CHALLENGE_ACCEPT_FAILED, "over_capacity");
                    else if (data.IndexOf("bad_challenge") >= 0 || data.IndexOf("challenge_canceled") >= 0 || data.IndexOf("challenge_started") >= 0)
                        Services.Get<EventManager>().SendEvent(EGameEvents.CHALLENGE_ACCEPT_FAILED, "bad_challenge");

					Services.Get<EventManager>().SendEvent(EGameEvents.LOADING_SHOW, false);
                    break;
            }
        }

        private void OnHandledError(object userData)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.LOADING_SHOW, false);        
        }

        private int GetErrorCode(string data)
        {
            ErrorCodeJson jsonError = null;
            try
            {
                jsonError = Tools.Json.FromJson<ErrorCodeJson>(data);
                if (null != jsonError)
                    return jsonError.code;
            }
            catch
            {
            }
            // A reply that doesn't parse as an error object counts as code 0, so it takes the
            // success path.
            return 0;
        }

    }
}
