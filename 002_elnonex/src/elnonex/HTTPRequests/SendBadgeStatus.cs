/*
 * Reports the player's badge set to the General backend's accounts/status path as one slash-joined
 * status string. Callback only checks the reply for errors, and OnErrorHandled does nothing.
 */
using ELNONEX.Utils;
using ELNONEX.Event;

namespace ELNONEX.HTTPRequests
{
    public class SendBadgeStatus
    {
        [System.Serializable]
        public class RequestParams
        {
            public string status;
        }

        public static int Send(string[] achievements)
        {
            RequestParams jsonParams = new RequestParams();
            jsonParams.status = "badges";
            // Each entry adds one segment, and null or empty entries are written as "null" so
            // positions are kept. For example, ["a", "", "b"] gives "badges/a/null/b", and an
            // empty array sends just "badges".
            for (int i = 0; i < achievements.Length; ++i)
            {
                if (string.IsNullOrEmpty(achievements[i]))
                {
                    jsonParams.status += "/null";
                }
                else
                {
                    jsonParams.status += "/" + achievements[i];
                }
            }
            return Services.Get<HttpRequestManager>().SendPost(
                (int)HttpRequestManager.ServerBackend.General,
                "accounts/status",
                jsonParams, Callback, false);
        }
        private static void Callback(int id, string data, object userData)
        {
            if (HttpRequestError.HandleError(id, data, OnErrorHandled))
            {
                return;
            }
        }
        private static void OnErrorHandled(object userData)
        {
            
        }
    }
}
