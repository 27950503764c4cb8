/*
 * Turns achievement names into server ids, posts them to the achievement unlock endpoint and
 * handles the reply. Send matches the names against the local player's achievement list, so names
 * missing from that list are dropped without notice. OnRequestComplete raises one of two success
 * events, and on the normal path it then calls AchievementListRequest.Send so the list is fetched
 * again after an unlock.
 */
using System.Collections.Generic;
using ELNONEX.Event;

namespace ELNONEX.HTTPRequests
{
    public class AchievementUnlockRequest
    {
        [System.Serializable]
        public class RequestParams
        {
            public int[] ids;
        }

        public static int Send(List<string> achievementNames)
        {
            var allAchievement = Utils.Services.Get<PlayerManager>().GetLocalPlayer().GetAchievementListData();
            var targetIds = new List<int>();
            // Each list entry is compared with every requested name. A name repeated in
            // achievementNames therefore adds the same id twice, and when nothing matches a post
            // is still sent with an empty ids array.
            for (var i = 0; i < allAchievement.data.Length; i++)
            {
                for (var j = 0; j < achievementNames.Count; j++)
                {
                    if (allAchievement.data[i].name == achievementNames[j])
                    {
                        targetIds.Add(allAchievement.data[i].id);
                    }
                }
            }
            var req = new RequestParams();
            req.ids = targetIds.ToArray();
            return Utils.Services.Get<HttpRequestManager>().SendPost(
                HttpRequestManager.ServerBackend.General, "achievements/unlock", req, OnRequestComplete);
        }

        private static void OnRequestComplete(int id, string data, object userData)
        {
            RiDebug.LogWarning("AchievementUnlockRequest callback = " + data);
            var excludeList = new List<int>();
            // The excluded code goes to HandleError and is checked again below. A reply carrying
            // code 4000 ends in AchievementUnlockSuccessOption and skips the normal success event
            // and the list refresh.
            excludeList.Add(4000);
            if (HttpRequestError.HandleError(id, data, null, null, excludeList))
            {
                return;
            }

            try
            {
                // A body that fails to parse is ignored and falls through to the normal success
                // path.
                var dataBack = Tools.Json.FromJson<ErrorCodeJson>(data);
                if (dataBack != null && excludeList.Contains(dataBack.code))
                {
                    Utils.Services.Get<EventManager>().SendEvent(EGameEvents.AchievementUnlockSuccessOption);
                    return;
                }
            }
            catch
            {
                // Ignored
            }

            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.AchievementUnlockSuccess, data);
            RiDebug.Log("AchievementUnlockRequest = " + data);
            AchievementListRequest.Send();
        }
    }
}
