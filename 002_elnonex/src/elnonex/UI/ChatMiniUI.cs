using System.Collections.Generic;
using UnityEngine;
using ELNONEX.Utils;
using static ELNONEX.HTTPRequests.GetProfile;

namespace ELNONEX.UI
{
    /// <summary>
    /// The bottom bar's mini chat panel: its rows show the latest plain messages of the public
    /// channel, oldest at the top, each with its sender's name.
    /// </summary>
    public class ChatMiniUI : MonoBehaviour
    {
        private const string CHANNEL = "Live_Public";

        [SerializeField]
        private ChatMiniMessageUI[] m_messageUIs;

        /// <summary>
        /// Fills the rows again from the channel; rows with no message are hidden.
        /// </summary>
        public void ReFresh()
        {
            List<GameEventTypes.ChatMessage> messages = new List<GameEventTypes.ChatMessage>();
            ChatManager.Channel channel = Services.Get<ChatManager>().GetChannel(CHANNEL);
            for (int i = (channel != null ? channel.GetNumMessages() : 0) - 1; i >= 0 && messages.Count < m_messageUIs.Length; --i)
            {
                GameEventTypes.ChatMessage message = channel.GetMessage(i);
                if (message != null && !ChatManager.IsRichMsgFormat(message.message))
                {
                    messages.Insert(0, message);
                }
            }

            for (int i = 0; i < m_messageUIs.Length; ++i)
            {
                ChatMiniMessageUI messageUI = m_messageUIs[i];
                messageUI.gameObject.SetActive(i < messages.Count);
                if (i >= messages.Count)
                {
                    continue;
                }

                GameEventTypes.ChatMessage message = messages[i];
                Services.Get<PlayerManager>().GetProfile(message.userId, delegate (ProfileDataRoot profile)
                {
                    messageUI.Setup(profile.appDisplayName, message.message);
                });
            }
        }
    }
}
