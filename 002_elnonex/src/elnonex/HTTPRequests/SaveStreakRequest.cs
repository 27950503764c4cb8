/*
 * Asks the Game backend to save the player's match streak by posting to /matches/streak/save. On
 * success it raises BANK_STREAK with true. OnErrorHandled, handed to HandleError, raises
 * BANK_STREAK with false.
 */
using ELNONEX.Utils;
using ELNONEX.Event;
namespace ELNONEX.HTTPRequests
{
    public class SaveStreakRequest
    {
        public static int Send()
        {
            // No parameters object is passed with this post.
            return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, "/matches/streak/save", OnSaveStreakFinished);
        }

        private static void OnSaveStreakFinished(int id, string data, object userData)
        {
            ErrorCodeJson backData;
            if (HttpRequestError.HandleError(id, data, out backData, OnErrorHandled))
            {
                return;
            }
            Services.Get<EventManager>().SendEvent((int)EGameEvents.BANK_STREAK, true);
        }

        private static void OnErrorHandled(object userData)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.BANK_STREAK, false);
        }
    }
}
