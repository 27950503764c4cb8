/*
 * Unsubscribes from the challenge identified by key by sending a DELETE to
 * /challenges/subscribed/{key}, the path ChallengeSubscribe posts to. Send returns no request id,
 * and Callback receives only the reply text, which it logs.
 */
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class ChallengeUnsubscribe
    {
        public static void Send(string key)
        {
            RiDebug.Log($"@@@@@@ ChallengeUnsubscribe.Send. key={key}.");
            Services.Get<HttpRequestManager>().SendDeleteRequest(
                $"/challenges/subscribed/{key}", Callback, false);
        }

        private static void Callback(string data)
        {
            RiDebug.Log($"@@@@@@ ChallengeUnsubscribe.Callback data={data}");
        }
        
        private static void OnHandledError(object userData)
        {
            RiDebug.Log($"@@@@@@ ChallengeUnsubscribe.OnHandledError");
        }
    }
}
