/*
 * Reports news views to the server by posting a list of news ids to appdata/news. The single-id
 * overload wraps its id in a one-item list. Callback only closes the loading state and passes the
 * reply to HttpRequestError.HandleError, and takes no further step on success.
 */
using System;
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.Service;

namespace ELNONEX.HTTPRequests
{
    public class AnnouncementViewRequest
    {
        [Serializable]
        public class ResponseData
        {
            public int code;
            public bool data;
        }
        [Serializable]
        public class RequestParams
        {
            public RequestItem[] views;
        }
        
        [Serializable]
        public class RequestItem
        {
            public int id;
        }
        
        public static int Send(int viewId)
        {
            return Send(new List<RequestItem>(){new RequestItem(){id = viewId}});
        }
        
        public static int Send(List<RequestItem> items)
        {
            var data = new RequestParams();
            // The list becomes an array for the request body, and each item carries only a news
            // id.
            data.views = items.ToArray();
  
            return Utils.Services.Get<HttpRequestManager>().SendPost(
                HttpRequestManager.ServerBackend.General, "appdata/news", data, Callback);
        }

        private static void Callback(int id, string data, object userData)
        {
            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_OpenApiLoading, false);
            ResponseData serverData;
            if (HttpRequestError.HandleError(id, data, out serverData, OnErrorHandled))
            {
                return;
            }
        }
        
        private static void OnErrorHandled(object userData)
        {
            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_OpenApiLoading, false);
        }
    }
}
