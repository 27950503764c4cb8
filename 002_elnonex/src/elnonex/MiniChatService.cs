/*
 * Drives a two-slot mini chat preview. It takes messages from ChatManager channels and chat
 * events, formats them and places them in the given MiniChatMessageView array, where slot 0 holds
 * the older line and slot 1 the latest. The constructor subscribes to chat, FTUE, delete and
 * rename events, selects the public live channel and clears the views. AddMessage drops everything
 * until Update has counted down a half-second delay, after which the channel's latest plain
 * messages are replayed. A view whose message id is 0 counts as empty, and the scroll logic moves
 * slot 1 into slot 0 when a new line arrives or when a line is taller than one line. Destroy must
 * be called to release the event subscriptions.
 */
using ELNONEX.Networking.Realtime;
using ELNONEX.UI.Views;
using System.Collections.Generic;
using System;
using UnityEngine;
using ELNONEX.Service;
using static ELNONEX.HTTPRequests.GetProfile;
using ELNONEX.UI;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX;

namespace ELNONEX
{
    public class MiniChatService
    {
        /// <summary>
        /// Id of the channel whose messages are shown: "Live_Public", "Live_Sys" or a value set
        /// through SetChannel.
        /// </summary>
        public string CurrentChannel
        {
            get { return m_currentChannel; }
        }

        /// <summary>
        /// A view taller than this is treated as wrapping past one line, which triggers the scroll
        /// in DoTwoMessagesLogic.
        /// </summary>
        const float ONE_LINE_HEIGHT = 70.0f;

        private GameEventListener m_eventListener;
        /// <summary>
        /// Set once a message passes the rich-message filtering in AddMessage;
        /// OnFtueProgressChanged shows its hint only while this is still false.
        /// </summary>
        private bool m_gotFirstChatMessage;
        private MiniChatMessageView[] m_miniChatMessageViews;
        /// <summary>
        /// Slot indexes into the view array, so the array must hold at least two views.
        /// </summary>
        private const int MESSAGE_OLD = 0;
        private const int MESSAGE_LATEST = 1;

        private string m_currentChannel;
        /// <summary>
        /// While true, HandleMsgReceived also accepts messages from the channel reported by
        /// CreateMatchService.
        /// </summary>
        private bool m_isCustomChannel;
        /// <summary>
        /// While true, AddMessage ignores every message; Update clears it after the countdown in
        /// m_timeUpdateMessage.
        /// </summary>
        private bool m_firstUpdateMessage = true;
        private float m_timeUpdateMessage = 0.5f;

        public MiniChatService(MiniChatMessageView[] miniChatMessageViews)
        {
            // Resets the new-message badge count to zero.
            Services.Get<EventManager>().SendEvent((int)EGameEvents.Event_Badge_ChatNewMessageClean, 0);

            m_miniChatMessageViews = miniChatMessageViews;
            m_eventListener = new GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.Chat_ReceviedDisplayMessage,
                                           new EventListener.EventCallback(HandleMsgReceived));
            m_eventListener.ListenForEvent(EGameEvents.Chat_ServiceInit,
                                           new EventListener.EventCallback(OnChatServiceConnect));
            m_eventListener.ListenForEvent(EGameEvents.FTUE_PROGRESS_CHANGED,
                                           new EventListener.EventCallback(OnFtueProgressChanged));
            m_eventListener.ListenForEvent(EGameEvents.Chat_DeleteChatMessageUI,
                                           new EventListener.EventCallback(OnDeleteMessageUI));
            m_eventListener.ListenForEvent(EGameEvents.Lobby_PlayerNameChanged,
                                           new EventListener.EventCallback(OnPlayerNameChanged));

            m_currentChannel = "Live_Public";
            ClearMessages();

            // The startup delay is still active, so AddMessage drops everything this call passes
            // on; the first real fill happens from Update.
            ShowLatestPlainMessageInChannel();
        }

        public void Destroy()
        {
            if (m_eventListener != null)
            {
                m_eventListener.Destroy();
                m_eventListener = null;
            }
        }

        /// <summary>
        /// Must be called every frame. Once the summed deltaTime reaches 0.5 seconds (about 30
        /// frames at 60 fps), it opens the gate once and replays the channel.
        /// </summary>
        public void Update()
        {
            if (m_firstUpdateMessage)
            {
                m_timeUpdateMessage -= Time.deltaTime;
                if (m_timeUpdateMessage <= 0)
                {
                    m_firstUpdateMessage = false;
                    ShowLatestPlainMessageInChannel();
                }
            }
        }

        public void SetChannel(string channel)
        {
            m_currentChannel = channel;
            // The custom flag stays set until SwitchChannel moves back to a live channel.
            m_isCustomChannel = true;
            ResetMessage();
            ShowLatestPlainMessageInChannel();
        }

        /// <summary>
        /// Toggles between the two live channels; a custom channel always switches to
        /// "Live_Public".
        /// </summary>
        public void SwitchChannel()
        {
            if (m_currentChannel == "Live_Public")
            {
                m_currentChannel = "Live_Sys";
            }
            else
            {
                m_currentChannel = "Live_Public";
            }

            m_isCustomChannel = false;
            ResetMessage();
            ShowLatestPlainMessageInChannel();
        }

        private void ResetMessage()
        {
            for (int i = 0; i < m_miniChatMessageViews.Length; i++)
            {
                m_miniChatMessageViews[i].Clear();
            }
        }

        /// <summary>
        /// Walks the channel from newest to oldest and collects up to one message per view,
        /// skipping rich messages. It then adds them oldest first, so the newest ends in the latest
        /// slot. For example, with 5 messages and 2 views where message 4 is rich, it collects 3
        /// and 2, then adds 2 and then 3.
        /// </summary>
        private void ShowLatestPlainMessageInChannel()
        {
            ChatManager.Channel micro = Services.Get<ChatManager>().GetChannel(m_currentChannel);


            if (micro != null)
            {
                int numShowed = 0;
                int size = micro.GetNumMessages();
                GameEventTypes.ChatMessage cm = null;

                List<GameEventTypes.ChatMessage> messages = new List<GameEventTypes.ChatMessage>();
                for (int i = 0; i < size; i++)
                {
                    // size - i - 1 reads the channel backwards, starting from its last stored
                    // message.
                    cm = micro.GetMessage(size - i - 1);
                    if (cm != null && !ChatManager.IsRichMsgFormat(cm.message))
                    {
                        messages.Add(cm);
                        numShowed++;
                        if (numShowed >= m_miniChatMessageViews.Length)
                        {
                            break;
                        }
                    }
                }

                // Reuses size for the collected list so the second loop can reverse it.
                size = messages.Count;
                for (int i = 0; i < size; i++)
                {
                    cm = messages[size - i - 1];
                    AddMessage(cm);
                }
            }
        }

        private void AddMessage(GameEventTypes.ChatMessage data)
        {
            if (m_firstUpdateMessage)
            {
                return;
            }

            // Everything below runs in the profile callback, which supplies the display name.
            Services.Get<PlayerManager>().GetProfile(data.userId, delegate(ProfileDataRoot profile)
            {
                string name = profile.appDisplayName;
                string chat = data.message;

                //Show other info if rich message
                RichMsg richMsg = ChatManager.ReadRichMsg(data.message);
                // A non-null result switches on the rich type. Match results and hidden share-room
                // messages are dropped, and types not listed keep the raw message text.
                if (richMsg != null)
                {
                    switch (richMsg.type)
                    {
                        case RichMsgType.MatchResult:
                        {
                            return;
                        }
                        case RichMsgType.ShareRoom:
                        {
                            //Hide 10 minutes
                            TimeSpan timeSpan =
                                TimeSpan.FromSeconds(
                                                     (Services.Get<RTAService>().GetServerEpocTime() -
                                                      data.createdTime) / 1000);
                            if (timeSpan.Days > 0 || timeSpan.Hours > 0 || timeSpan.Minutes >= 10)
                            {
                                return;
                            }

                            RichMsgShareRoom msg = (RichMsgShareRoom)richMsg;
                            chat = string.Format(LocalizationManager.Localize(785), msg.matchKey);
                            break;
                        }
                        case RichMsgType.HideShareRoom:
                        {
                            return;
                        }
                        case RichMsgType.CreatedRoom:
                        {
                            RichMsgCreatedRoom msg = (RichMsgCreatedRoom)richMsg;
                            chat = string.Format(LocalizationManager.Localize(772), profile.appDisplayName, msg.matchKey);
                            break;
                        }
                    }
                }

                // Set before the empty, mute and duplicate checks, so a message that is then
                // dropped still counts as received.
                m_gotFirstChatMessage = true;

                if (chat == string.Empty)
                {
                    return;
                }

                // Messages from muted users still take a slot but show the deleted-message text.
                if (Services.Get<ChatManager>().IsMutedUser(data.userId))
                {
                    chat = LocalizationManager.Localize(444); //"MESSAGE DELETED"
                }

                // In the system channel, a message whose user and text match any visible view is
                // dropped.
                for (int i = 0; i < m_miniChatMessageViews.Length; i++)
                {
                    MiniChatMessageView miniMsg = m_miniChatMessageViews[i];
                    if (data.channelId == "Live_Sys")
                    {
                        if (data.userId == miniMsg.GetUserId() && chat == miniMsg.GetText())
                        {
                            return; //Dont show same message in sys channel
                        }
                    }
                }

                //Check old message
                MiniChatMessageView msg1 = m_miniChatMessageViews[MESSAGE_LATEST];
                // If the latest slot is occupied, its content moves to the old slot first, so the
                // new message lands in slot 1.
                if (msg1 != null && msg1.GetMessageId() != 0)
                {
                    ScrollUpMessage();
                }

                // Takes the first empty view: slot 0 when both were empty, otherwise slot 1 after
                // the scroll above.
                MiniChatMessageView messageView = FindBlankMessageUI();
                if (messageView != null)
                {
                    messageView.SetValues(name + ": ", chat, data.messegeID, data.userId);
                }

                // Runs after placement so a wrapping message can take over the old slot.
                DoTwoMessagesLogic();
            });
        }

        /// <summary>
        /// Message id 0 marks an empty view; returns null when every view is filled.
        /// </summary>
        private MiniChatMessageView FindBlankMessageUI()
        {
            for (int i = 0; i < m_miniChatMessageViews.Length; i++)
            {
                if (m_miniChatMessageViews[i].GetMessageId() == 0)
                {
                    return m_miniChatMessageViews[i];
                }
            }

            return null;
        }

        private void DoTwoMessagesLogic()
        {
            MiniChatMessageView msg0 = m_miniChatMessageViews[MESSAGE_OLD];
            MiniChatMessageView msg1 = m_miniChatMessageViews[MESSAGE_LATEST];

            if (msg0 != null && msg1 != null)
            {
                bool needScrollUp = false;
                if (msg0.GetMessageId() != 0 && msg0.GetHeight() > ONE_LINE_HEIGHT && msg1.GetMessageId() != 0)
                {
                    needScrollUp = true;
                }
                else if (msg1.GetMessageId() != 0 && msg1.GetHeight() > ONE_LINE_HEIGHT)
                {
                    needScrollUp = true;
                }

                if (needScrollUp)
                {
                    msg0.SetValues(msg1.GetName(), msg1.GetText(), msg1.GetMessageId(), msg1.GetUserId()); //After scroll up
                    msg1.Clear();
                }
            }
        }

        /// <summary>
        /// Unconditionally overwrites slot 0 with slot 1 and empties slot 1.
        /// </summary>
        private void ScrollUpMessage()
        {
            MiniChatMessageView msg0 = m_miniChatMessageViews[MESSAGE_OLD];
            MiniChatMessageView msg1 = m_miniChatMessageViews[MESSAGE_LATEST];

            if (msg0 != null && msg1 != null)
            {
                msg0.SetValues(msg1.GetName(), msg1.GetText(), msg1.GetMessageId(), msg1.GetUserId()); //After scroll up
                msg1.Clear();
            }
        }

        /// <summary>
        /// Routes a message by channel. The match channel is accepted only in custom mode,
        /// "Live_Sys" only when it is the current channel, and "Live_Public" only when it is the
        /// current channel; a null payload is ignored.
        /// </summary>
        private EventResult HandleMsgReceived(object eventData)
        {
            GameEventTypes.ChatMessage data = (GameEventTypes.ChatMessage)eventData;

            if (data != null)
            {
                if (m_isCustomChannel && data.channelId.Equals(Services.Get<CreateMatchService>().GetChannelId()))
                {
                    AddMessage(data);
                }
                else if (data.channelId.Equals("Live_Sys"))
                {
                    if (m_currentChannel == "Live_Sys")
                    {
                        AddMessage(data);
                    }
                }
                else if (data.channelId.Equals("Live_Public") && m_currentChannel == "Live_Public")
                {
                    AddMessage(data);
                }
            }

            return null;
        }

        /// <summary>
        /// The replay still goes through AddMessage, so it has no effect before the startup delay
        /// ends.
        /// </summary>
        private EventResult OnChatServiceConnect(object data)
        {
            ShowLatestPlainMessageInChannel();
            return null;
        }

        /// <summary>
        /// When the FTUE no longer needs to start and no real message has been shown, it routes a
        /// fixed hint message on the current channel through the normal handling.
        /// </summary>
        private EventResult OnFtueProgressChanged(object eventData)
        {
            if (!m_gotFirstChatMessage && !FtueStatus.ShouldStart())
                //No true chat received, but ftue finished, then display the first fake message
            {
                ClearMessages();
                HandleMsgReceived(new GameEventTypes.ChatMessage()
                {
                    channelId = m_currentChannel,
                    message = "Tap here to Chat with and Challenge other players!"
                });
            }

            return null;
        }

        private EventResult OnDeleteMessageUI(object eventData)
        {
            // The payload must be a boxed long message id; only the first view with that id is
            // deleted.
            long messageId = (long)eventData;
            for (int i = 0; i < m_miniChatMessageViews.Length; i++)
            {
                if (m_miniChatMessageViews[i].GetMessageId() == messageId)
                {
                    DeleteMessage(i);
                    break;
                }
            }

            return null;
        }

        private EventResult OnPlayerNameChanged(object evtData)
        {
            ChangeNameData data = evtData as ChangeNameData;
            if (data != null)
            {
                UpdateMessageName(data.userId, data.userName);
            }

            return null;
        }

        private void ClearMessages()
        {
            for (int i = 0; i < m_miniChatMessageViews.Length; i++)
            {
                m_miniChatMessageViews[i].Clear();
            }
        }

        /// <summary>
        /// Deleting the old line clears both slots and re-adds the latest message, fetched by id
        /// from "Live_Public", through HandleMsgReceived. With slot 1 empty after the clear, it
        /// lands in slot 0. A null lookup result is ignored by HandleMsgReceived.
        /// </summary>
        private void DeleteMessage(int index)
        {
            if (index == MESSAGE_OLD) //There is OldMessage above
            {
                //Scroll Up Message
                MiniChatMessageView msgOld = m_miniChatMessageViews[index];
                MiniChatMessageView msgNew = m_miniChatMessageViews[index + 1];

                long lastMessageId = msgNew.GetMessageId();
                msgOld.Clear();
                msgNew.Clear();

                GameEventTypes.ChatMessage cm =
                    Services.Get<ChatManager>().GetMessageById("Live_Public", lastMessageId);
                HandleMsgReceived(cm);
            }
            else
            {
                m_miniChatMessageViews[index].Clear();
            }
        }

        /// <summary>
        /// Rewrites the displayed name of every view from that user and keeps its text, message id
        /// and user id.
        /// </summary>
        private void UpdateMessageName(long userID, string name)
        {
            for (int i = 0; i < m_miniChatMessageViews.Length; i++)
            {
                if (null != m_miniChatMessageViews[i] && m_miniChatMessageViews[i].GetUserId() == userID)
                {
                    m_miniChatMessageViews[i].SetValues(name,
                                                        m_miniChatMessageViews[i].GetText(),
                                                        m_miniChatMessageViews[i].GetMessageId(),
                                                        m_miniChatMessageViews[i].GetUserId());
                }
            }
        }
    }
}
