/*
 * Requests the most recent messages of a named chat channel, uncached, and broadcasts the channel
 * name plus its message array through GOT_CHAT_HISTORY. A failure raises GOT_CHAT_HISTORY_ERROR
 * with null.
 */
using System;

namespace ELNONEX.HTTPRequests
{
    public class GetChatChannelHistory
    {
        [Serializable]
        public class MessageData
        {
            public string sender;
            public string text;
            public long Timestamp;
        }

        [Serializable]
        public class Data
        {
            public string channel;
            public MessageData[] history;
        }

        [Serializable]
        public class RootData
        {
            public Data data;
        }

        /// <summary>
        /// count becomes the max query parameter, and channelName is formatted into the path
        /// exactly as passed.
        /// </summary>
        public static int Send(string channelName, int count)
        {
            // Retrieve chat history of last X messages
            return ELNONEX.Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General, string.Format("chat/{0}?max={1}", channelName, count), callback, null, useCache: false);
        }

        private static void callback(int id, string data, object userData)
        {
            RootData rootData;
            if (HttpRequestError.HandleError(id, data, out rootData, OnErrorHandled))
            {
                return;
            }

            // Only the inner Data is sent, not RootData, so listeners get the channel and history
            // directly.
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.GOT_CHAT_HISTORY, rootData.data);
        }

        private static void OnErrorHandled(object userData)
        {
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.GOT_CHAT_HISTORY_ERROR, null);
        }
    }
}
