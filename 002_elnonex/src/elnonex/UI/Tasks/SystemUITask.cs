/*
 * Shows the system-message page. Each time the page finishes transitioning in, it reads the
 * "Live_Sys" chat channel, collapses messages with repeated text, and fills a reusable list of
 * item views with a title, a description and a relative age for each message. The view fetched in
 * the constructor may be null, and in that case Show and Destroy leave it alone. Item views are
 * created on demand and never removed, and surplus ones are only deactivated.
 */
using System.Collections.Generic;
using ELNONEX.Networking.Realtime;
using ELNONEX.StateManagement;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.UI.Tasks
{
    public class SystemUITask : Task
    {
        public const string UI_PREFAB_PATH = "SystemUI.prefab";

        #region Member Variables
        private SystemUIView m_view;
        /// <summary>
        /// Grows to the largest message count seen so far. Items past the current count are hidden,
        /// not destroyed.
        /// </summary>
        private List<SystemItemView> m_items;
        private List<GameEventTypes.ChatMessage> m_systemMessages;
        #endregion

        #region Constructors
        public SystemUITask(Transform pageParent)
        {            
            m_view = MainUiManager.Instance.GetView<SystemUIView>(UI_PREFAB_PATH);

            if (null != m_view)
            {
                // Passing false to SetParent keeps the view's local position, rotation and scale
                // under the page anchor instead of preserving its world position.
                m_view.transform.SetParent(pageParent, false);
            }
        }
        #endregion

        #region Task Methods
        public override void Pause()
        {
            this.Show(false);
        }

        public override void Resume()
        {
            this.Show(true);
        }

        public override void Show(bool show)
        {
            if (null == m_view)
            {
                return;
            }

            if (show)
            {
                // The content is refreshed only when the transition-in finishes, not when it
                // starts.
                m_view.TransitionIn(OnTransitionInFinish);
            }
            else
            {
                m_view.TransitionOut();
            }
        }

        public override void Update(float deltaTime)
        {

        }

        public override void Destroy()
        {
            // base.Destroy runs before the view is destroyed.
            base.Destroy();

            if (null != m_view)
            {
                m_view.Destroy();
            }
        }
        #endregion

        #region Event Methods
        /// <summary>
        /// Rebuilds the message list each time, so the page reflects the channel at the moment it
        /// finished appearing. With 3 messages and 5 existing items, items 0 to 2 are filled and 3
        /// and 4 are deactivated. With 7 messages, 2 new items are created first.
        /// </summary>
        private void OnTransitionInFinish()
        {            
            UpdateSystemMessages();

            int length = m_systemMessages.Count;

            if (null == m_items)
            {
                m_items = new List<SystemItemView>();
            }

            if (m_items.Count < length)
            {
                for (int i = m_items.Count; i < length; ++i)
                {
                    m_items.Add(m_view.CreateNewItemView());
                }
            }

            GameEventTypes.ChatMessage message = null;
            RichMsg richMessage = null;

            string title = string.Empty;
            string description = string.Empty;

            for (int i = 0; i < length; ++i)
            {                                
                message = m_systemMessages[i];
                // By default an item gets the match-results title and the raw message text. A rich
                // message of type MatchResultAnnouncement gets the MATCH title and a generated
                // description instead, and other rich types keep the defaults.
                title = LocalizationManager.Localize(LocalizeConsts.Match_Results_Title_ID);
                description = message.message;

                if (ChatManager.IsRichMsgFormat(message.message))
                {
                    richMessage = ChatManager.ReadRichMsg(message.message);

                    if (richMessage.type == RichMsgType.MatchResultAnnouncement)
                    {
                        title = LocalizationManager.Localize(LocalizeConsts.MATCH);
                        description = ChatManager.MakeMatchResultMessage((RichMsgMatchResultAnnouncement)richMessage);
                    }
                }

                m_items[i].SetActive(true);

                m_items[i].SetTitleText(title);
                m_items[i].SetDescriptionText(description);
                m_items[i].SetTimeText(CalculateTimeAgo(message.createdTime));
            }

            if(length < m_items.Count)
            {
                for(int i = length; i < m_items.Count; ++i)
                {
                    m_items[i].SetActive(false);
                }
            }
        }

        private void UpdateSystemMessages()
        {                        
            string channelId = "Live_Sys";
            ChatManager.Channel channel = Services.Get<ChatManager>().GetChannel(channelId);

            // Starts from a fresh empty list on every call. If the channel does not exist the list
            // stays empty, so every item ends up hidden.
            m_systemMessages = new List<GameEventTypes.ChatMessage>();

            if(null == channel)
            {
                return;
            }

            int size = channel.GetNumMessages();

            for(int i = 0; i < size; ++i)
            {                
                AddSystemMessage(channel.GetMessage(i));
            }
        }

        /// <summary>
        /// Messages with identical text count as duplicates. The later one replaces the earlier one
        /// in place, so the list keeps the order of first appearance but holds the data, such as
        /// createdTime, of the last occurrence. The empty-list shortcut gives the same result the
        /// loop would.
        /// </summary>
        private void AddSystemMessage(GameEventTypes.ChatMessage message)
        {            
            if (m_systemMessages.Count == 0)
            {
                m_systemMessages.Add(message);
                return;
            }

            bool isDuplicatedMessage = false;

            for(int i = 0; i < m_systemMessages.Count; ++i)
            {
                if(m_systemMessages[i].message == message.message)
                {
                    isDuplicatedMessage = true;
                    m_systemMessages[i] = message;                    
                    break;
                }
            }

            if (!isDuplicatedMessage)
            {
                m_systemMessages.Add(message);
            }
        }

        private string CalculateTimeAgo(long createdTime)
        {
            string formatedString = string.Empty;
            // The time difference is treated as milliseconds and integer-divided by 1000 before
            // the TimeSpan is built, which drops any fraction of a second.
            System.TimeSpan timeSpan = System.TimeSpan.FromSeconds((double)((Services.Get<RTAService>().GetServerEpocTime() - createdTime) / 1000));

            // Only the largest nonzero unit is shown, followed by "+" when the next smaller unit
            // is nonzero. For example, 3,725,000 ms becomes 3725 s, which is 1 h 2 min 5 s, so the
            // result is "1H+". A zero or negative difference fails every earlier test and yields
            // "0S".
            if (timeSpan.Days > 0)
            {
                formatedString += timeSpan.Days + "D";

                if (timeSpan.Hours > 0)
                {
                    formatedString += "+";
                }
            }
            else if (timeSpan.Hours > 0)
            {
                formatedString += timeSpan.Hours + "H";

                if (timeSpan.Minutes > 0)
                {
                    formatedString += "+";
                }
            }
            else if (timeSpan.Minutes > 0)
            {
                formatedString += timeSpan.Minutes + "M";

                if (timeSpan.Seconds > 0)
                {
                    formatedString += "+";
                }
            }
            else if(timeSpan.Seconds > 0)
            {
                formatedString += timeSpan.Seconds + "S";
            }
            else if(timeSpan.Seconds <= 0)
            {
                formatedString = "0S";
            }

            return formatedString;
        }
        #endregion
    }
}
