/*
 * Fetches nine app-data entries, named coins_500 through coins_200k, and hands each one to
 * SlotSettingService.SetSlots. It then raises OnGetSlotOrderCompleted with true, or with false on
 * a request error or a rejected entry. The values arrive as strings holding escaped JSON arrays,
 * and strip turns them back into plain JSON text first.
 */
using ELNONEX.Networking;
using ELNONEX.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ELNONEX.HTTPRequests
{
    public class GetSlotOrder
    {
        readonly static string[] slotsName = new string[]{
		"coins_500",
		"coins_1k",
		"coins_2k",
		"coins_5k",
		"coins_10k",
		"coins_20k",
		"coins_50k",
		"coins_100k",
		"coins_200k",
	};

        public class Response
        {
            public int code;
            public Dictionary<string, string> data;
        }

        public static void Send()
        {
            // The string[] is passed as string.Format's argument array, so each name fills one of
            // the nine placeholders. A name added to slotsName without a placeholder is left out
            // of the query. Removing one makes Format throw.
            Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General,
              string.Format("appdata/data?names={0},{1},{2},{3},{4},{5},{6},{7},{8}", slotsName),
                OnGetAppDataCompleted);
        }

        static void OnGetAppDataCompleted(int id, string data, object userData)
        {
            Response result;
            if (HttpRequestError.HandleError<Response>(id, data, out result, OnErrorHandled))
                return;

            // Names absent from the reply are skipped. The first rejected entry ends processing
            // with false, and slots set before it stay set.
            for (int i = 0; i < slotsName.Length; i++)
            {
                if (result.data.ContainsKey(slotsName[i]))
                {
                    string convertedString = strip(result.data[slotsName[i]]);
                    if (!Services.Get<ELNONEX.RB.Data.SlotSettingService>().SetSlots(slotsName[i], convertedString))
                    {
                        OnErrorHandled(null);
                        return;
                    }
                }
            }
            Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.OnGetSlotOrderCompleted, true);
        }

        /// <summary>
        /// Example: "\"[1,2]\"" with a trailing CRLF becomes [1,2]. Line breaks and their escaped
        /// form are removed, \" becomes ", and then the quotes around the array are dropped. The
        /// quote step has to run before the "[ and ]" replacements.
        /// </summary>
        static string strip(string str)
        {
            if (str == null)
                return null;
            str = str.Replace("\r\n", string.Empty);
            str = str.Replace("\\r\\n", string.Empty);
            str = str.Replace("\\\"", "\"");
            str = str.Replace("\"[", "[");
            str = str.Replace("]\"", "]");
            return str;
        }

        private static void OnErrorHandled(object userData)
        {
            RiDebug.LogError("Failed to get slot data");
            Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.OnGetSlotOrderCompleted, false);
        }
    }
}
