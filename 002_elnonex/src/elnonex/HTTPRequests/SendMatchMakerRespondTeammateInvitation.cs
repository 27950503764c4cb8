/*
 * Accepts or declines a matchmaking team invitation. Send stores the choice and the inviter in a
 * RequestResult, then posts them with player data to the Game backend's mm/team/respond path.
 * Callback runs HandleError, then reads the reply's code with GetErrorCode. STATUS_OK hands the
 * stored RequestResult to the callback. STATUS_INVALID_REQUEST raises
 * FINISH_RESPOND_MATCH_MAKER_TEAMMATE when the reply mentions a known reason. OnErrorHandled calls
 * the callback with null.
 */
using UnityEngine;
using System.Collections.Generic;
using ELNONEX.Utils;
using ri.Data;
using ELNONEX.Event;

namespace ELNONEX.HTTPRequests
{
    /// <summary>
    /// 响应队友添加
    /// </summary>
    public class SendMatchMakerRespondTeammateInvitation
    {
        /// <summary>
        /// Not serializable; it is handed to the callback and is never sent.
        /// </summary>
        public class RequestResult
        {
            public bool Accept;
            public long InvitedBy;
        }

        [System.Serializable]
        public class RequestParams
        {
            public bool accept;
            public long invitedBy;
            public ri.Data.MatchPlayerData playerData;
        }

        private System.Action<RequestResult> m_finishCallBack;
        /// <summary>
        /// One RequestResult object is reused across Sends on the same instance, so a callback that
        /// keeps the reference will see later values.
        /// </summary>
        private RequestResult m_requestResult = new RequestResult();

        public int Send(
            bool accept, long invitedBy, 
            ri.Data.MatchPlayerData playerData,
            System.Action<RequestResult> finishCallBack = null)
        {
            m_finishCallBack = finishCallBack;

            m_requestResult.InvitedBy = invitedBy;
            m_requestResult.Accept = accept;

            RequestParams jsonParams = new RequestParams();
            jsonParams.accept = accept;
            jsonParams.invitedBy = invitedBy;
            jsonParams.playerData = playerData;

            return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, 
                "mm/team/respond", 
                jsonParams, this.Callback);
        }

        private void Callback(int id, string data, object userData)
        {
            // Every reply first raises BUY_ITEM_STATUS with false, before any check.
            Services.Get<EventManager>().SendEvent((int)EGameEvents.BUY_ITEM_STATUS, false);


            List<int> ignoreErrorCode = new List<int>();
            ignoreErrorCode.Add((int)ELNONEX.Net.Protocol.StatusCode.STATUS_INVALID_REQUEST);
            // STATUS_INVALID_REQUEST is in the list given to HandleError. When HandleError returns
            // false for such a reply, the switch below handles it.
            if (HttpRequestError.HandleError(id, data, OnErrorHandled, null, ignoreErrorCode))
            {
                return;
            }

            int statusCode = GetErrorCode(data);
            // Codes other than STATUS_OK and STATUS_INVALID_REQUEST match no case, so neither the
            // callback nor an event fires.
            switch(statusCode)
            {
                case (int)ELNONEX.Net.Protocol.StatusCode.STATUS_OK:
                    if (m_finishCallBack != null)
                    {
                        m_finishCallBack(m_requestResult);
                    }
                    break;
                case (int)ELNONEX.Net.Protocol.StatusCode.STATUS_INVALID_REQUEST:
                    {
                        // This is a plain substring search over the whole reply, and
                        // "bad_invitation" is checked first. If neither word appears, nothing is
                        // raised.
                        if (data.IndexOf("bad_invitation") >= 0)
                        {
                            Services.Get<EventManager>().SendEvent((int)EGameEvents.FINISH_RESPOND_MATCH_MAKER_TEAMMATE, "bad_invitation");
                        }
                        else if (data.IndexOf("team_full") >= 0)
                        {
                            Services.Get<EventManager>().SendEvent((int)EGameEvents.FINISH_RESPOND_MATCH_MAKER_TEAMMATE, "team_full");
                        }
                    }
                    break;
            }
            
        }

        private void OnErrorHandled(object userData)
        {
            if (m_finishCallBack != null)
            {
                m_finishCallBack(null);
            }
        }


        /// <summary>
        /// Returns the code parsed from ErrorCodeJson. It returns STATUS_OK when the parse throws
        /// or yields null, so an unreadable reply counts as success.
        /// </summary>
        private int GetErrorCode(string data)
        {
            ErrorCodeJson errorCode = null;
            try
            {
                errorCode = Tools.Json.FromJson<ErrorCodeJson>(data);
                if (errorCode != null)
                {
                    return errorCode.code;
                }
            }
            catch
            {

            }

            return (int)ELNONEX.Net.Protocol.StatusCode.STATUS_OK;
        }
    }
}
