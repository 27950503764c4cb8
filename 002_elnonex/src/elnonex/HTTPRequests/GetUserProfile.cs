/*
 * Loads profile stats for a list of user ids in one GET and hands each profile to listeners one at
 * a time. Send checks the ids and joins them into a comma-separated query. Callback post-processes
 * each profile, raises GetProfileReady for each one and then raises GetMultipleProfileReady once.
 * Empty input and a negative id raise GetMultipleProfileReady at once without sending a request,
 * and a handled server error reaches it through OnErrorHandled.
 */
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    public class GetUserProfile
    {
        static private void Callback(int id, string data, object userData)
        {
            GetProfile.GetMultipleProfileData resultData;
            // PROFILE_NOT_EXISTED is not treated as an error, so that reply is parsed like a
            // normal one instead of raising an error popup.
            var ignoredErrorCodes = new List<int>();
            ignoredErrorCodes.Add((int)RB.Application.ReturnValue.PROFILE_NOT_EXISTED);
            if (HttpRequestError.HandleError(id, data, out resultData, OnErrorHandled, ignoredErrorCodes: ignoredErrorCodes))
            {
                return;
            }

            // A reply with no data array is handled as an error, which still raises
            // GetMultipleProfileReady.
            if (resultData.data == null)
            {
                OnErrorHandled(null);
                return;
            }
            for (int i = 0; i < resultData.data.Length; i++)
            {
                var characterItem = resultData.data[i];
                // Null entries and entries without profile data are skipped, so fewer
                // GetProfileReady events may arrive than ids were sent.
                if (characterItem == null || characterItem.data == null)
                {
                    continue;
                }
                characterItem.data.PostProcess();
                Services.Get<EventManager>().SendEvent((int)EGameEvents.GetProfileReady, characterItem);
            }
            Services.Get<EventManager>().SendEvent((int)EGameEvents.GetMultipleProfileReady, null);
        }

        static private void OnErrorHandled(object userData)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.GetMultipleProfileReady, null);
        }
        
        static public int Send(List<long> userIds)
        {
            if (userIds == null || userIds.Count <= 0)
            {
                Services.Get<EventManager>().SendEvent((int)EGameEvents.GetMultipleProfileReady, null);
                return 0;
            }

            for (int i = 0; i < userIds.Count; i++)
            {
                // One negative id rejects the whole list: nothing is sent and 0 is returned, the
                // same id SendGet gives for a request it could not build.
                if (userIds[i] < 0)
                {
                    RiDebug.LogError("[GetUserProfile] The id is negative.");
                    Services.Get<EventManager>().SendEvent((int)EGameEvents.GetMultipleProfileReady, null);
                    return 0;
                }
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The first id follows ids= and each later one is appended with a leading comma, so
            // ids 12, 34 and 56 end the query with ids=12,34,56.
            sb.AppendFormat("profiles/users?fields=won,lost,level,score,client__Country,matchmaking_region,time_played&ids={0}", userIds[0]);

            for (int i = 1; i < userIds.Count; i++)
            {
                sb.AppendFormat(",{0}", userIds[i]);
            }
            // With needResend false, a timed-out request is not requeued; the manager shows its
            // timeout popup instead.
            return Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, sb.ToString(), Callback, needResend: false);

        }
    }
}
