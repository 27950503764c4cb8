/*
 * Rejects a challenge invite with a DELETE for its key and passes the parsed reply to an optional
 * callback. The callback lives in an instance field. If Send is called again before the reply
 * arrives, the new callback replaces the stored one.
 */
using System;
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    /// <summary>
    /// Sends a reject for JoinChallenge passing the challenge key.
    /// </summary>
    public class RejectInviteJoinChallenge
    {
        private System.Action<CreateChallenge.Response> OnComplete;

        public void Send(string key, System.Action<CreateChallenge.Response> OnComplete = null)
        {
            this.OnComplete = OnComplete;
            HttpRequestManager httpRequestManager = Services.Get<HttpRequestManager>();
            httpRequestManager.SendDeleteRequest(string.Format("/challenges/invites/{0}", key), Callback,false);
        }

        private void Callback(string data)
        {
            // Runs first, before any error check, so the cover is lowered even when the reply
            // fails.
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.ShowLoadingCover, false);

            CreateChallenge.Response response;

            // There is no request id here, so 0 is passed, and no error callback is given. On an
            // error the stored callback is not invoked.
            if (HttpRequestError.HandleError(0, data, out response, null))
            {
                return;
            }

            if (OnComplete != null)
            {
                OnComplete.Invoke(response);
            }
        }
    }
}
