/*
 * Lists unclaimed gifts in the referral_levelup category from the general backend. The data of the
 * ClaimGift.GiftReferralResult is raised with GetReferralLevelupListCompleted. Errors handled by
 * HttpRequestError raise the same event with null, so listeners treat a null payload as failure.
 */
using EventManager = ELNONEX.Event.EventManager;

namespace ELNONEX.HTTPRequests
{
    public class GetReferralLevelupList
    {
        public static int Send()
        {
            return ELNONEX.Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General,
            "gifts/list?categories=referral_levelup&claimed=false", Callback);
        }

        private static void Callback(int id, string data, object userData)
        {
            ClaimGift.GiftReferralResult responseData;
            if (HttpRequestError.HandleError<ClaimGift.GiftReferralResult>(id, data, out responseData, OnErrorHandled)) { return; }

            // The payload is passed on as deserialized; this class does no filtering or counting.
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GetReferralLevelupListCompleted, responseData.data);
        }

        private static void OnErrorHandled(object userData)
        {
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GetReferralLevelupListCompleted, null);
        }
    }
}
