/*
 * Fetches the player's achievement list with a GET to achievements/list on the general backend. If
 * HttpRequestError.HandleError reports no error, the parsed root goes to PlayerManager and is then
 * broadcast as ACHIEVEMENT_LIST_SUCCESS. The nested serializable classes mirror the reply: a root
 * with a code and an array of achievements, each holding the changes it applies.
 */
using System;

using ELNONEX.Utils;
using ELNONEX.Event;
using ELNONEX.Service;

namespace ELNONEX.HTTPRequests
{
    public class AchievementListRequest
    {
        public enum TrainingMedal
        {
            GOLD = 0,
            SILVER = 1,
            BRONZE = 2,
            NONE = 3,
        }

        [Serializable]
        public class AchievementListDataRoot
        {
            public int code;
            public AchievementData[] data;

            /// <summary>
            /// Searches linearly and returns the first entry whose name matches exactly, or null if
            /// none does.
            /// </summary>
            public AchievementData GetData(string achievementName)
            {
                for (int i = 0; i < data.Length; ++i)
                {
                    if (data[i].name == achievementName)
                    {
                        return data[i];    
                    }
                }

                return null;
            }
        }

        [Serializable]
        public class AchievementData
        {
            public int id;
            public string name;
            public string unlockedTime;
            public AchievementChangeData[] changes;
        }

        [Serializable]
        public class AchievementChangeData
        {
            public string kind;
            public string target;

            public string data;
        }

        /// <summary>
        /// Static and stateless; returns the request id from HttpRequestManager.SendGet.
        /// </summary>
        public static int Send()
        {
            return Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, "achievements/list",
                (id, data, userData) => OnRequestComplete(id, data, userData));
        }

        private static void OnRequestComplete(int id, string data, object userData)
        {
            AchievementListDataRoot root;
            if (HttpRequestError.HandleError<AchievementListDataRoot>(id, data, out root))
                return;

            RiDebug.Log("Get achievement list success.");
            // PlayerManager stores the data before the event fires, so listeners can already read
            // it from there.
            Services.Get<PlayerManager>().InitAchievementListData(root);
            Services.Get<EventManager>().SendEvent(EGameEvents.ACHIEVEMENT_LIST_SUCCESS, root);
        }
    }
}
