/*
 * Subscribes to the challenge identified by key by posting a null body to
 * challenges/subscribed/{key} on the game backend. Callback only logs the reply, and
 * ChallengeUnsubscribe sends a DELETE to the same path.
 */
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class ChallengeSubscribe
    {
        public static int Send(string key)
        {
            RiDebug.Log($"@@@@@@ ChallengeSubscribe.Send. key={key}.");
            return Services.Get<HttpRequestManager>().SendPost(
                HttpRequestManager.ServerBackend.Game, $"challenges/subscribed/{key}", null, Callback, false);
        }

        private static void Callback(int id, string data, object userData)
        {
            RiDebug.Log($"@@@@@@ ChallengeSubscribe.Callback data={data}");
        }
        
        private static void OnHandledError(object userData)
        {
            RiDebug.Log($"@@@@@@ ChallengeSubscribe.OnHandledError");
        }
    }
}
