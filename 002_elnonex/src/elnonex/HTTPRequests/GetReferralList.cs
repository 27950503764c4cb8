/*
 * Lists gifts in the new_referral category that are already claimed, parsing them with
 * ClaimGift.GiftReferralResult. The payload's data goes out with GetReferralListCompleted.
 * Failures handled by HttpRequestError produce the same event carrying null.
 */
using EventManager = ELNONEX.Event.EventManager;

namespace ELNONEX.HTTPRequests
{
    public class GetReferralList
    {
        public static int Send()
        {
            // This list filters on claimed=true, the opposite of the level-up list's
            // claimed=false.
            return ELNONEX.Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General,
            "gifts/list?categories=new_referral&claimed=true", Callback);
        }

        private static void Callback(int id, string data, object userData)
        {
            ClaimGift.GiftReferralResult responseData;
            if (HttpRequestError.HandleError<ClaimGift.GiftReferralResult>(id, data, out responseData, OnErrorHandled)) { return; }

            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GetReferralListCompleted, responseData.data);
        }

        private static void OnErrorHandled(object userData)
        {
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GetReferralListCompleted, null);
        }
    }
}
