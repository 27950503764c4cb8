/*
 * Submits a referral code to the Game backend's players/referral_code path and reports the outcome
 * through SET_INVITE_CODE. The reply is checked with HandleError, then read a second time as
 * ErrorJson so that two named errors map to -2 and -3. Otherwise the parsed InviteCodeRoot is sent
 * as the event value.
 */
using ELNONEX.Utils;
using ELNONEX.Event;
using System.Collections.Generic;

namespace ELNONEX.HTTPRequests
{
    public class SendInviteCode
    {
        [System.Serializable]
        public class RequestParams
        {
            public string code;
        }

        [System.Serializable]
        public class InviteCodeRoot
        {
            public int code;
            public InviteCodeData data;
        }

        [System.Serializable]
        public class InviteCodeData
        {
            public string displayname;
            public long userId;
        }

        public static int Send(string code)
        {
            RequestParams jsonParams = new RequestParams();
            jsonParams.code = code;
            return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game,
                    "players/referral_code",
                    jsonParams, Callback, false);
        }

        private static void Callback(int id, string data, object userData)
        {
            // BUY_ITEM_STATUS with false is raised first on every reply, before any check.
            Services.Get<EventManager>().SendEvent((int)EGameEvents.BUY_ITEM_STATUS, false);

            // STATUS_INVALID_REQUEST is in the list given to HandleError. When HandleError returns
            // false for such a reply, the name checks below decide the result.
            List<int> ignoreErrorCode = new List<int>();
            ignoreErrorCode.Add((int)ELNONEX.Net.Protocol.StatusCode.STATUS_INVALID_REQUEST);

            InviteCodeRoot backData;            
            if (HttpRequestError.HandleError(id, data, out backData, OnHandledError, null, ignoreErrorCode))
            {                
                return;
            }


            // Any exception from the parse or from reading errorData.data.name is swallowed, and
            // the code falls through to send backData.
            try
            {
                ErrorJson errorData = Tools.Json.FromJson<ErrorJson>(data);
                if (errorData != null)
                {
                    // "bad_referral_code" maps to -2, the same value OnHandledError sends, and
                    // "already_referred" maps to -3.
                    if (errorData.data.name == "bad_referral_code")
                    {
                        Services.Get<EventManager>().SendEvent((int)EGameEvents.SET_INVITE_CODE, -2);
                        return;
                    }
                    else if (errorData.data.name == "already_referred")
                    {
                        Services.Get<EventManager>().SendEvent((int)EGameEvents.SET_INVITE_CODE, -3);
                        return;
                    }
                }
            }
            catch
            {
                
            }

            Services.Get<EventManager>().SendEvent((int)EGameEvents.SET_INVITE_CODE, backData);
        }

        private static void OnHandledError(object userData)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.SET_INVITE_CODE, -2);
        }

    }
}
