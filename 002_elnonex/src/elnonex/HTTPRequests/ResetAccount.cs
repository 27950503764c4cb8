/*
 * Posts to /accounts/reset with no body and raises MockAccountResetChallengeFinished when the
 * reply comes back.
 */
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.HTTPRequests
{
    public class ResetAccount
    {
        private static WebRequest.OnComplete s_onComplete = Callback;

        public static int Send()
        {
            HttpRequestManager httpRequestManager = Services.Get<HttpRequestManager>();
            return httpRequestManager.SendPost(HttpRequestManager.ServerBackend.General, "/accounts/reset", s_onComplete);
        }

        private static void Callback(int id, string data, object userData)
        {
            // The inline error callback sends the same event as the success path. Listeners get
            // MockAccountResetChallengeFinished whether or not the reset succeeded, and cannot
            // tell the two apart from the event.
            if (HttpRequestError.HandleError(id, data, ud =>
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.MockAccountResetChallengeFinished);
            }))
            {
                return; // Error handled.
            }

            // No error happened.
            Services.Get<EventManager>().SendEvent(EGameEvents.MockAccountResetChallengeFinished);
        }
    }
}
