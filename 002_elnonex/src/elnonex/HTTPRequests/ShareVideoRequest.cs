/*
 * Wraps the player's shared-replay endpoint on the game backend in two requests: GetStatus reads
 * players/replays and GetRewards posts to the same path. Each request has its own completion
 * callback. On success the callback takes the ReplaysData from the parsed response and raises an
 * EventManager event: EVENT_HTTP_CHECK_SHARE for the status read, EVENT_HTTP_SHARE_REWARDS for the
 * post. On failure both requests only log through OnErrorHandled, so no event reaches listeners.
 */
using System;

using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class ShareVideoRequest
    {
        /// <summary>
        /// Response envelope for both calls; HandleError fills it through its out parameter, and
        /// its data member is the payload sent with the events.
        /// </summary>
        [Serializable]
        public class ReplaysRoot
        {
            public int code = 0;
            public ReplaysData data = null;
        }

        [Serializable]
        public class ReplaysData
        {
            public int daily_limit = 0;
            public int earned_bonus = 0;
            public int earned_reward = 0;
            public int total_shared = 0;
        }

        /// <summary>
        /// Keeping the delegates in static fields reuses one instance per callback instead of
        /// building a new delegate from the method group on every send.
        /// </summary>
        private static WebRequest.OnComplete mOnStatus = StatusCallback;
        private static WebRequest.OnComplete mOnSendRewards = RewardsCallback;
        private static HttpRequestError.ErrorCallback mOnStatusErrored = OnErrorHandled;
        private static HttpRequestError.ErrorCallback mOnRewardsErrored = OnErrorHandled;

        /// <summary>
        /// Returns the int that HttpRequestManager.SendGet hands back; the matching StatusCallback
        /// later receives a request id along with the response text.
        /// </summary>
        public static int GetStatus()
        {
            HttpRequestManager mgr = Services.Get<HttpRequestManager>();
            return mgr.SendGet(HttpRequestManager.ServerBackend.Game, "players/replays", mOnStatus);
        }

        public static int GetRewards()
        {
            HttpRequestManager mgr = Services.Get<HttpRequestManager>();
            return mgr.SendPost(HttpRequestManager.ServerBackend.Game, "players/replays", mOnSendRewards, null);
        }

        private static void StatusCallback(int id, string data, object userData)
        {
            RiDebug.LogFormat("Share Status: {0}", data);
            ReplaysRoot root = null;
            // When HandleError returns true, the error callback given here has dealt with the
            // failure and root is not read; otherwise root.data becomes the event payload.
            if (HttpRequestError.HandleError(id, data, out root, mOnStatusErrored, null))
            {
                return;
            }

            EventManager em = Services.Get<EventManager>();
            em.SendEvent((int)EGameEvents.EVENT_HTTP_CHECK_SHARE, root.data);
        }

        private static void RewardsCallback(int id, string data, object userData)
        {
            RiDebug.LogFormat("Rewards: {0}", data);
            ReplaysRoot root = null;
            if (HttpRequestError.HandleError(id, data, out root, mOnRewardsErrored, null))
            {
                return;
            }

            EventManager em = Services.Get<EventManager>();
            em.SendEvent((int)EGameEvents.EVENT_HTTP_SHARE_REWARDS, root.data);
        }

        /// <summary>
        /// Both requests share this handler, so the logged message does not say which of the two
        /// failed.
        /// </summary>
        static void OnErrorHandled(object userData)
        {
            RiDebug.LogError("Failed to respond to ShareVideoRequest");
        }
    }
}
