/*
 * Answers a teammate invitation for a robot client. Send remembers the inviter id and the
 * callback, then posts the accept flag, the inviter and the player data to the Game backend's
 * mm/team/respond path. Callback logs the reply and passes the remembered inviter id to the
 * callback.
 */
using System;
using ELNONEX.Utils;
using ri.Data;
using Pathfinding.Serialization.JsonFx;

namespace ELNONEX.HTTPRequests
{
    /// <summary>
    /// 响应队友添加
    /// </summary>
    public class RobotSendMatchMakerRespondTeammateInvitation
    {
        [Serializable]
        public class RequestParams
        {
            public bool accept;
            public long invitedBy;
            public ri.Data.MatchPlayerData playerData;
        }

        /// <summary>
        /// Kept so that Callback can report which invitation was answered; a later Send on the same
        /// instance overwrites it.
        /// </summary>
        private long m_invitedBy;
        private System.Action<long> m_finishRequestCb;

        public int Send(HttpRequestManager requestMgr, bool accept, long invitedBy, ri.Data.MatchPlayerData playerData,
            System.Action<long> finishRequestCb)
        {
            m_invitedBy = invitedBy;
            m_finishRequestCb = finishRequestCb;
            RequestParams jsonParams = new RequestParams();
            jsonParams.accept = accept;
            jsonParams.invitedBy = invitedBy;
            jsonParams.playerData = playerData;

            RiDebug.LogError("1111111111 send = " + JsonWriter.Serialize(jsonParams));


            return requestMgr.SendPost(HttpRequestManager.ServerBackend.Game,
                    "mm/team/respond",
                    jsonParams, this.Callback, false);
        }

        private void Callback(int id, string data, object userData)
        {
            RiDebug.LogErrorFormat("[RobotMatchClient] RobotSendMatchMakerRespondTeammateInvitation data = {0}", data);


            // No error check runs, so the callback fires for any reply, whatever its content.
            if (m_finishRequestCb != null)
            {
                m_finishRequestCb(m_invitedBy);
            }
        }
    }
}
