/*
 * Registers or disables the device for push notifications by posting its device id, language,
 * platform and token to push/subscriptions. Send maps the system language to a two-letter code and
 * uses en for any language that is not listed. The reply is only passed to
 * HttpRequestError.HandleError. No event tells the caller whether the subscription took effect.
 */
using ELNONEX.Event;
using ELNONEX.Utils;
using System;
using UnityEngine;

namespace ELNONEX.HTTPRequests
{
    /// <summary>
    /// Responsible for sending the push notification subscription request
    /// </summary>
    public class PushNotification
    {
        [Serializable]
        public class RequestParams
        {
            public string deviceId;
            public bool disabled;
            public string language;
            public string platform;
            public string token;
        }

        private static WebRequest.OnComplete s_onComplete = Callback;

        /// <summary>
        /// Handle Push Notification on server
        /// </summary>
        public static int Send(bool m_disabled, string m_token)
        {
            // For example, ChineseTraditional maps to zh like the other Chinese variants, while
            // Japanese falls to the default and keeps en.
            string lang = "en";
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                    lang = "zh";
                    break;
                case SystemLanguage.German:
                    lang = "de";
                    break;
                case SystemLanguage.Italian:
                    lang = "it";
                    break;
                case SystemLanguage.French:
                    lang = "fr";
                    break;
                case SystemLanguage.Portuguese:
                    lang = "pt";
                    break;
                case SystemLanguage.Spanish:
                    lang = "es";
                    break;
                default:
                    break;
            }

            string platformStr = string.Empty;

            // The empty starting value is overwritten at once, so the platform sent is always
            // android.
            platformStr = "android";

            RequestParams jsonData = new RequestParams();
            // The device is identified by whatever GameUtil.GetGUID returns.
            jsonData.deviceId = GameUtil.GetGUID();
            jsonData.disabled = m_disabled;
            jsonData.language = lang;
            jsonData.platform = platformStr;
            jsonData.token = m_token;

            HttpRequestManager httpRequestManager = Services.Get<HttpRequestManager>();
            return httpRequestManager.SendPost(HttpRequestManager.ServerBackend.General, "push/subscriptions", jsonData, s_onComplete);
        }

        private static void Callback(int id, string data, object userData)
        {
            if (HttpRequestError.HandleError(id, data))
            {
                return;
            }
        }

        private static void NoOp()
        {
        }

        private static void RestartInit()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.OnRestartInit);
        }
    }
}
