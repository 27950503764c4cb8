/*
 * Loads the current month's calendar from app data and hands it to a caller-supplied callback as a
 * dictionary mapping each key inside the calendar object to a list of CalendarData entries. Send
 * stores the callback in an instance field and issues a cached GET. Callback parses the raw JSON
 * by hand with JsonFx instead of going through HttpRequestError, so it logs its own errors.
 * Because the callback lives on the instance, a second Send on the same object replaces the
 * callback that any pending reply will use.
 */
using System;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using ELNONEX.Event;
using ELNONEX.Utils;
using Tools;

namespace ELNONEX.HTTPRequests
{
    [Serializable]
    public class CalendarProcessDataRoot
    {
        public CalendarProcessData lastCheckin;
        public int checkinCounter;
    }

    [Serializable]
    public class CalendarProcessData
    {
        public int year;
        public int month;
        public int day;
    }

    public class GetCalendarDataRequest
    {
        [Serializable]
        public class CalendarData
        {
            public string kind;
            public string target;
            public int    data;
        }

        /// <summary>
        /// Set by Send and read only in Callback; when it is null, results are built and then
        /// dropped.
        /// </summary>
        private Action<Dictionary<string, List<CalendarData> > > m_finishCb;

        public GetCalendarDataRequest()
        {
        }

        public int Send(Action<Dictionary<string, List<CalendarData>>> finishCallBack)
        {
            m_finishCb = finishCallBack;

            // DateTime.Now is local time, so the month requested follows the device clock. The
            // format gives a two-digit month, an underscore, then a four-digit year.
            string name = "calendar_" + DateTime.Now.ToString("MM_yyyy");

            return ELNONEX.Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, string.Format("appdata/data?names={0}", name), Callback, null, true);
        }

        private void Callback(int id, string data, object userData)
        {
            Dictionary<string, List<CalendarData>> result = new Dictionary<string, List<CalendarData>>();

            var Json = JsonReader.Deserialize<Dictionary<string, object>>(data);
            // A missing code key logs and returns without calling m_finishCb. A nonzero or
            // unparsable code only logs, and parsing of data still goes on.
            if (Json.ContainsKey("code"))
            {
                int code = -1;
                if (Int32.TryParse(Json["code"].ToString(), out code))
                {
                    if (code != 0)
                    {
                        RiDebug.LogError("Get CalendarData Error");
                    }
                }
                else
                {
                    RiDebug.LogError("Get CalendarData Error");
                }

            }
            else
            {
                RiDebug.LogError("Get CalendarData Error");
                return;
            }

            if (Json.ContainsKey("data"))
            {
                Dictionary<string, object> Jsondata = (Dictionary<string, object>) Json["data"];
                foreach (KeyValuePair<string, object> Element in Jsondata)
                {
                    // Only entries whose key contains calendar_ are read. Their value is itself a
                    // JSON string, so it is deserialized a second time.
                    if (Element.Key.Contains("calendar_"))
                    {
                        string DataString = Element.Value.ToString();
                        var Data = JsonReader.Deserialize<Dictionary<string, object>>(DataString);
                        foreach (KeyValuePair<string, object> year in Data)
                        {
                            // Each value under the calendar object is cast to an array of
                            // dictionaries, one dictionary per entry.
                            var months = (Dictionary<string, object>[]) year.Value;
                            for (int k = 0; k < months.Length; k++)
                            {
                                CalendarData info = new CalendarData();
                                // Keys other than kind, target and data are ignored. A missing key
                                // leaves that field at its default, null or 0.
                                foreach (KeyValuePair<string, object> thing in months[k])
                                {
                                    if (thing.Key.Equals("kind"))
                                    {
                                        info.kind = (string) thing.Value;
                                    }
                                    else if (thing.Key.Equals("target"))
                                    {
                                        info.target = (string) thing.Value;
                                    }
                                    else if (thing.Key.Equals("data"))
                                    {
                                        info.data = (int) thing.Value;
                                    }
                                }

                                // Entries under the same outer key accumulate in array order, so a
                                // key whose array has three elements yields a list of three
                                // CalendarData.
                                if (result.ContainsKey(year.Key))
                                {
                                    result[year.Key].Add(info);
                                }
                                else
                                {
                                    List<CalendarData> conyaynar = new List<CalendarData>()
                                    {
                                        info
                                    };
                                    result.Add(year.Key, conyaynar);
                                }
                            }
                        }
                    }
                }
            }

            // On success the dictionary is empty when no calendar_ entry was present.
            if (m_finishCb != null)
            {
                m_finishCb(result);
            }
        }
    }
}
