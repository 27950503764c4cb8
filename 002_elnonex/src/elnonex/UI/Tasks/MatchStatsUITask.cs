/*
 * Fills a list panel with recent public-chat posts of two kinds: match-result announcements and
 * shared rooms. When the view finishes transitioning in, messages from the Live_Public channel are
 * filtered: non-rich and other rich types are dropped, as are shared rooms from muted users,
 * shares that are no longer the sender's current one, and shares 10 minutes old or more. Bracketed
 * numeric challenge ids are forwarded as an event instead of being listed. The surviving messages
 * are written into a pool of item views that is reused across shows, and leftover items are
 * hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNONEX.Event;
using static ELNONEX.HTTPRequests.GetProfile;
using ELNONEX.Networking.Realtime;
using ELNONEX.StateManagement;
using ELNONEX.UI;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.UI.Tasks
{
    public class MatchStatsUITask : Task
    {
        //// CONSTANT ////////////////////////////////////////////////////////////////////////////////
        public const string UI_PREFAB_PATH = "MatchStatsUI.prefab";


        //// FIELDS //////////////////////////////////////////////////////////////////////////////////
        private MatchStatsUIView    m_view;
        /// <summary>
        /// Grows when more messages than items exist and is kept between shows. Spare items are
        /// deactivated, not removed.
        /// </summary>
        private List<MatchStatsItemView> m_items;
        List<GameEventTypes.ChatMessage> m_messages;

        public MatchStatsUITask(Transform pageParent)
        {
            // If the view isn't found, Show returns early and nothing else runs.
            m_view = MainUiManager.Instance.GetView<MatchStatsUIView>(UI_PREFAB_PATH);
            if (null != m_view)
            {
                m_view.transform.SetParent(pageParent, false);
            }
        }

        public override void Pause()
        {
            Show(false);
        }

        public override void Resume()
        {
            Show(true);
        }

        public override void Show(bool show)
        {
            if (null == m_view)
            {
                return;
            }
            if (show)
            {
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

        private void OnTransitionInFinish()
        {
            UpdateMessages();
            // UpdateMessages always assigns a new list, so count is 0 rather than a null error
            // when the channel is missing.
            int count = m_messages.Count;

            if (m_items == null)
            {
                m_items = new List<MatchStatsItemView>();
            }

            if (m_items.Count < count)
            {
                for (int i = 0; i < count; i++)
                {
                    m_items.Add(m_view.CreateNewItemView());
                }
            }

			GameEventTypes.ChatMessage data = null;
            for (int i = 0; i < count; i++)
            {
                data = m_messages[i];
                // Items are reused, so the profile image and play button are switched off before
                // the type-specific setup turns on what it needs.
                m_items[i].SetActive(true);
                m_items[i].SetProfleImageActive(false);
                m_items[i].SetPlayButtonActive(false);
                RichMsg rField = ChatManager.ReadRichMsg(data.message);
                switch (rField.type)
                {
                    case RichMsgType.MatchResult:
                        m_items[i].SetTitleText(string.Format("{0}:", LocalizationManager.Localize(263)));
                        m_items[i].SetDescriptionText(ChatManager.MakeMatchResultMessage((RichMsgMatchResultAnnouncement)rField));
                        break;
                    case RichMsgType.ShareRoom:
                        m_items[i].SetProfileImage(data.userId);
                        // The play button appears only on rooms shared by other players, not the
                        // local player.
                        if (data.userId != Services.Get<PlayerManager>().GetLocalPlayerUserID())
                        {
                            m_items[i].SetPlayButtonActive(true);
                        }
                        // The callback captures this local instead of m_items[i], because a
                        // for-loop variable is shared across iterations and would hold a later
                        // index when the profile arrives.
                        MatchStatsItemView itemView = m_items[i];
                        Services.Get<PlayerManager>().GetProfile(data.userId, (item) => {
                            itemView.SetTitleText(string.Format("{0}:", item.appDisplayName));
                            });
                        RichMsgShareRoom rField2 = (RichMsgShareRoom)rField;
                        m_items[i].SetMatchKey(rField2.matchKey);
                        m_items[i].SetDescriptionText(LocalizationManager.LocalizeFormat(1410, rField2.matchKey));
                        break;
                }
                m_items[i].SetTimeText(CalculateTimeAgo(data.createdTime));
            }

            // Items beyond the current message count are hidden so stale entries from an earlier
            // show don't linger.
            if (count < m_items.Count)
            {
                for (int i = count; i < m_items.Count; ++i)
                {
                    m_items[i].SetActive(false);
                }
            }
        }

        private void UpdateMessages()
        {
            string channel = "Live_Public";
            ChatManager.Channel liveRoom = Services.Get<ChatManager>().GetChannel(channel);
            // A fresh list is made before the null check, so a missing channel leaves an empty
            // list.
            m_messages = new List<GameEventTypes.ChatMessage>();
            if (liveRoom == null)
            {
                return;
            }
            int count = liveRoom.GetNumMessages();
            for (int i = 0; i < count; i++)
            {
                AddMessages(liveRoom.GetMessage(i));
            }
        }

        private void AddMessages(GameEventTypes.ChatMessage data)
        {
            bool richFormat = ChatManager.IsRichMsgFormat(data.message);
            if (!richFormat)
            {
                return;
            }
            RichMsg rField = null;
            rField = ChatManager.ReadRichMsg(data.message);
            if (rField.type != RichMsgType.MatchResult && rField.type != RichMsgType.ShareRoom)
            {
                return;
            }
            switch (rField.type)
            {
                case RichMsgType.ShareRoom:
                    // filter out muted users
                    if (Services.Get<ChatManager>().IsMutedUser(data.userId))
                    {
                        return;
                    }
                    // check if the shared room is canceled
                    if (Services.Get<ChatManager>().GetShareRoomMessageId(data.userId) != data.messegeID)
                    {
                        return;
                    }
                    // filter out the room links older than 10 minutes.
                    TimeSpan time = TimeSpan.FromSeconds((Services.Get<RTAService>().GetServerEpocTime() - data.createdTime) / 1000);
                    if (time.Days > 0 || time.Hours > 0 || time.Minutes >= 10)
                    {
                        return;
                    }
                    break;
            }
            // A message whose text is a bracketed numeric challenge id is announced through the
            // challenge event and left out of the list.
            long challengeId = GetGroupMatchChallengeID(data.message);
            if (challengeId != 0)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_Challenge_SetFbGroupMatchChallengeId, challengeId);
                return;
            }

            m_messages.Add(data);
        }

        private long GetGroupMatchChallengeID(string text)
        {
            // Example: "[12345]" yields 12345. "[]" fails the length test, and "[abc]" fails to
            // parse, so both return 0, which callers treat as no challenge.
            if (text.IndexOf("[") != 0 || text.LastIndexOf("]") != text.Length - 1 || text.Length <= 2)
            {
                return 0;
            }
            string sChId = text.Substring(1, text.Length - 2);
            long challengeId = 0;
            if (Int64.TryParse(sChId, out challengeId))
            {
                return challengeId;
            }

            return 0;
        }

        /// <summary>
        /// Shows only the largest nonzero unit, with "+" when the next smaller unit is nonzero.
        /// Example: 1 hour 5 minutes gives "1H+", 45 seconds gives "45S", and zero or negative
        /// elapsed time gives "0S".
        /// </summary>
        private string CalculateTimeAgo(long createdTime)
        {
            string ret = string.Empty;
            TimeSpan passedTime = TimeSpan.FromSeconds((Services.Get<RTAService>().GetServerEpocTime() - createdTime) / 1000);
            if (passedTime.Days > 0)
            {
                ret += passedTime.Days + "D";
                if (passedTime.Hours > 0)
                {
                    ret += "+";
                }
                return ret;
            }
            if (passedTime.Hours > 0)
            {
                ret += passedTime.Hours + "H";
                if (passedTime.Minutes > 0)
                {
                    ret += "+";
                }
                return ret;
            }
            if (passedTime.Minutes > 0)
            {
                ret += passedTime.Minutes + "M";
                if (passedTime.Seconds > 0)
                {
                    ret += "+";
                }
                return ret;
            }
            if (passedTime.Seconds > 0)
            {
                ret += passedTime.Seconds + "S";
            }
            else
                if (passedTime.Seconds <= 0)
                {
                    ret = "0S";
                }

            return ret;
        }
    }
}
