/*
 * Fetches news entries in the system language, limited to the event and hotfixes categories, and
 * turns the reply into an AnnouncementData kept by PopupManager. Callback parses the reply and
 * keeps only entries whose version rule matches CurrentBundleVersion.build, sorted by remaining
 * views. It raises AnnouncementStart with whether the kept list is empty, and shows the
 * announcement popup when userData is a true bool and some entry still has views left.
 * AnnouncementData then acts as the in-memory view counter that AddViewCounts and GetViewCounts
 * update and read by news id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNONEX.Event;
using ELNONEX.Service;

namespace ELNONEX.HTTPRequests
{
    public class AnnouncementRequest
    {
        [Serializable]
        public class ResponseData
        {
            public int code;
            public NewsData[] data;
        }

        [Serializable]
        public class NewsData
        {
            public int id;
            public string language;
            public string timestamp;
            public string category;
            public int viewsCount;
            public NewsItemData data;
            public NewsMessage translated;

            /// <summary>
            /// An entry pops up while its view count is below max_views. Entries given default item
            /// data have max_views 0, so they never pop up.
            /// </summary>
            public bool IsShowPopup()
            {
                if (this.data == null)
                {
                    return false;
                }
                return this.data.max_views > this.viewsCount;
            }
            
            public bool IsUnread()
            {
                return this.viewsCount == 0;
            }
        }

        [Serializable]
        public class NewsItemData
        {
            public int max_views;
            public int version;
            public string version_compare;
        }

        [Serializable]
        public class NewsMessage
        {
            public string message;
        }

 
        public class AnnouncementData
        {
            public List<NewsData> m_announcementData = new List<NewsData>();

            /// <summary>
            /// Appends to the existing list instead of replacing it, and skips null entries.
            /// </summary>
            public void ParserAnnouncementServerData(ResponseData tempData)
            {
                if (tempData == null || tempData.data == null)
                {
                    return;
                }
             
                for (int i = 0; i < tempData.data.Length; i++)
                {
                    if(tempData.data[i] == null)
                    {
                        continue;
                    }
                    // Missing item data is filled with zeros so the version check and the sort
                    // below never read a null. Because version is 0, such an entry is always kept.
                    if (tempData.data[i].data == null)
                    {
                        tempData.data[i].data = new NewsItemData()
                        {
                            max_views = 0,
                            version = 0,
                            version_compare = string.Empty
                        };
                    }
                    
                    // Example with build 120: version 100 with "newer" is kept since 100 < 120,
                    // and version 130 with "older" is kept since 130 >= 120. Version 130 with
                    // "newer" is dropped, as is any other version_compare text, unless version is
                    // 0.
                    if ((tempData.data[i].data.version_compare == "newer" && tempData.data[i].data.version < CurrentBundleVersion.build)||
                        (tempData.data[i].data.version_compare == "older" && tempData.data[i].data.version >= CurrentBundleVersion.build) ||
                        tempData.data[i].data.version == 0)
                    {
                        m_announcementData.Add(tempData.data[i]);
                    }
                }

                // Sorts by views remaining, largest first. For example, max_views 5 with 1 view (4
                // left) comes before max_views 3 with 0 views (3 left).
                m_announcementData = m_announcementData.OrderByDescending(x => x.data.max_views - x.viewsCount).ToList();
            }

            public bool IsEmptyAnnouncementData()
            {
               // A null list reports not empty, so callers get false both then and when entries
               // exist.
               return this.m_announcementData != null && m_announcementData.Count <= 0;
            }

            public bool NeedToPopup()
            {
                if (this.m_announcementData != null)
                {
                    for (int i = 0; i < m_announcementData.Count; i++)
                    {
                        if(m_announcementData[i] == null)
                        {
                            continue;
                        }
                        if (m_announcementData[i].IsShowPopup())
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// Only the local copy changes, and only the first entry with that id; an unknown id
            /// does nothing.
            /// </summary>
            public void AddViewCounts(int newsId)
            {
                if (this.m_announcementData == null)
                {
                    return;
                }
              
                for (int i = 0; i < m_announcementData.Count; i++)
                {
                    if (m_announcementData[i] == null)
                    {
                        continue;
                    }
                    if (m_announcementData[i].id == newsId)
                    {
                        m_announcementData[i].viewsCount += 1;
                        break;
                    }
                }
            }

            /// <summary>
            /// Returns 0 both for an unknown id and for a known entry not yet viewed.
            /// </summary>
            public int GetViewCounts(int newsId)
            {
                if (this.m_announcementData == null)
                {
                    return 0;
                }

                for (int i = 0; i < m_announcementData.Count; i++)
                {
                    if (m_announcementData[i] == null)
                    {
                        continue;
                    }
                    if (m_announcementData[i].id == newsId)
                    {
                        return m_announcementData[i].viewsCount;
                    }
                }
                return 0;
            }
        }
        
        public static int Send(bool isShowUI)
        {
            
            return Utils.Services.Get<HttpRequestManager>().SendGet(
                HttpRequestManager.ServerBackend.General, string.Format("appdata/news?lang={0}&catFilter=event,hotfixes"
                , GameUtil.GetSystemLang()), Callback, isShowUI);
        }

        private static void Callback(int id, string data, object userData)
        {
            // The loading state is closed before the error check, so it is also cleared on
            // success; OnErrorHandled closes it again on the error path.
            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_OpenApiLoading, false);
            ResponseData serverData;
            if (HttpRequestError.HandleError(id, data, out serverData, OnErrorHandled))
            {
                return;
            }
            var announcementData = new AnnouncementData();
            announcementData.ParserAnnouncementServerData(serverData);
            // The new data replaces the PopupManager copy before AnnouncementStart is raised, so
            // it is already in place when that event goes out.
            PopupManager.Instance.AnnouncementData = announcementData;
            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.AnnouncementStart, announcementData.IsEmptyAnnouncementData());
            if (userData is bool && (bool)userData && announcementData.NeedToPopup())
            {
                PopupManager.Instance.ShowAnnouncement(announcementData);
            }
        }

        private static void OnErrorHandled(object userData)
        {
            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_OpenApiLoading, false);
        }

    }
}
