using System;
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX
{
	/// <summary>
	/// Keeps the chat: the messages of each channel as the chat service delivers them, how many
	/// are unread in each channel, the players the local player has muted (kept on the device),
	/// and the rich messages (room codes, match results) sent as JSON text. Messages of muted
	/// players are kept but not passed on for display.
	/// </summary>
	public class ChatManager
	{
		public const string PUBLIC_CHANNEL = "Live_Public";
		/// <summary>
		/// Private messages arrive on the sender's nick channel.
		/// </summary>
		private const string PRIVATE_CHANNEL_PREFIX = "USER_";
		private const int MAX_MESSAGES_PER_CHANNEL = 100;
		private const string MUTED_USERS_KEY = "ChatMutedUsers";

		/// <summary>
		/// The messages of one channel, oldest first.
		/// </summary>
		public class Channel
		{
			private string m_id;
			private List<GameEventTypes.ChatMessage> m_messages = new List<GameEventTypes.ChatMessage>();

			public Channel(string id)
			{
				m_id = id;
			}

			public string GetId()
			{
				return m_id;
			}

			public int GetNumMessages()
			{
				return m_messages.Count;
			}

			public GameEventTypes.ChatMessage GetMessage(int index)
			{
				return index >= 0 && index < m_messages.Count ? m_messages[index] : null;
			}

			public void AddMessage(GameEventTypes.ChatMessage message)
			{
				m_messages.Add(message);
				if (m_messages.Count > MAX_MESSAGES_PER_CHANNEL)
				{
					m_messages.RemoveAt(0);
				}
			}

			public GameEventTypes.ChatMessage GetMessageById(long messageId)
			{
				for (int i = 0; i < m_messages.Count; i++)
				{
					if (m_messages[i].messegeID == messageId)
					{
						return m_messages[i];
					}
				}
				return null;
			}
		}

		private Dictionary<string, Channel> m_channels = new Dictionary<string, Channel>();
		private Dictionary<string, int> m_notifCounts = new Dictionary<string, int>();
		private HashSet<long> m_readMessageIds = new HashSet<long>();
		private Dictionary<long, long> m_shareRoomMessageIds = new Dictionary<long, long>();
		private List<long> m_mutedUsers = new List<long>();
		private GameEventListener m_eventListener;

		public ChatManager()
		{
			LoadMutedUsers();
			m_eventListener = new GameEventListener();
			m_eventListener.ListenForEvent(EGameEvents.Social_ChatMessage, OnChatMessage);
		}

		#region Channels and messages

		/// <summary>
		/// A channel's messages, for showing them: they count as read from now on.
		/// </summary>
		public Channel GetChannel(string channelId)
		{
			Channel channel = GetOrCreateChannel(channelId);
			for (int i = 0; i < channel.GetNumMessages(); i++)
			{
				m_readMessageIds.Add(channel.GetMessage(i).messegeID);
			}
			int count;
			if (m_notifCounts.TryGetValue(channelId, out count) && count > 0)
			{
				m_notifCounts[channelId] = 0;
				Services.Get<EventManager>().SendEvent((int)EGameEvents.Chat_NotificationsUpdate, channelId);
			}
			return channel;
		}

		/// <summary>
		/// Makes sure a channel exists (channels another chat transport opened).
		/// </summary>
		public void SetChannel(string channelId)
		{
			GetOrCreateChannel(channelId);
		}

		private Channel GetOrCreateChannel(string channelId)
		{
			channelId = channelId ?? string.Empty;
			Channel channel;
			if (!m_channels.TryGetValue(channelId, out channel))
			{
				channel = new Channel(channelId);
				m_channels[channelId] = channel;
			}
			return channel;
		}

		public GameEventTypes.ChatMessage GetMessageById(string channelId, long messageId)
		{
			Channel channel;
			return m_channels.TryGetValue(channelId, out channel) ? channel.GetMessageById(messageId) : null;
		}

		/// <summary>
		/// Keeps each message and, unless its sender is muted, passes it on for display; it counts
		/// as unread in its channel until the channel is shown.
		/// </summary>
		private EventResult OnChatMessage(object eventData)
		{
			GameEventTypes.ChatMessage message = eventData as GameEventTypes.ChatMessage;
			if (message == null)
			{
				return null;
			}
			GetOrCreateChannel(message.channelId).AddMessage(message);

			if (IsRichMsgFormat(message.message))
			{
				RichMsg richMsg = ReadRichMsg(message.message);
				if (richMsg != null && richMsg.type == RichMsgType.ShareRoom)
				{
					m_shareRoomMessageIds[message.userId] = message.messegeID;
				}
			}

			if (IsMutedUser(message.userId))
			{
				return null;
			}

			bool ownMessage = message.userId == Services.Get<PlayerManager>().GetLocalPlayerUserID();
			if (ownMessage)
			{
				m_readMessageIds.Add(message.messegeID);
			}
			else
			{
				int count;
				m_notifCounts.TryGetValue(message.channelId, out count);
				m_notifCounts[message.channelId] = count + 1;
				Services.Get<EventManager>().SendEvent((int)EGameEvents.Chat_NotificationsUpdate, message.channelId);
			}
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Chat_ReceviedDisplayMessage, message);
			return null;
		}

		/// <summary>
		/// Id of the last room code the player shared, so older ones can be hidden; 0 if none.
		/// </summary>
		public long GetShareRoomMessageId(long userId)
		{
			long messageId;
			return m_shareRoomMessageIds.TryGetValue(userId, out messageId) ? messageId : 0L;
		}

		/// <summary>
		/// A message that names the local player ("@name").
		/// </summary>
		public bool IsReplyMessage(string message)
		{
			LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer(true);
			if (string.IsNullOrEmpty(message) || localPlayer == null || string.IsNullOrEmpty(localPlayer.Name))
			{
				return false;
			}
			return message.IndexOf("@" + localPlayer.Name, StringComparison.OrdinalIgnoreCase) >= 0;
		}

		public bool HaveReadAlready(long messageId)
		{
			return m_readMessageIds.Contains(messageId);
		}

		/// <summary>
		/// Each "[name]" becomes the emoji image of that name.
		/// </summary>
		public string TransferMessage(string message)
		{
			if (string.IsNullOrEmpty(message))
			{
				return message;
			}
			int start = message.IndexOf("[");
			int end = start >= 0 ? message.IndexOf("]", start) : -1;
			while (start >= 0 && end >= 0)
			{
				string name = message.Substring(start + 1, end - (start + 1));
				message = message.Replace("[" + name + "]", "<quad name=" + name + " />");
				start = message.IndexOf("[");
				end = start >= 0 ? message.IndexOf("]", start) : -1;
			}
			return message;
		}

		#endregion

		#region Notifications

		public int GetChannelNotifCount(string channelId)
		{
			int count;
			return m_notifCounts.TryGetValue(channelId, out count) ? count : 0;
		}

		private static string GetPrivateChannelId(long userId)
		{
			return PRIVATE_CHANNEL_PREFIX + userId;
		}

		/// <summary>
		/// Players whose private messages are unread.
		/// </summary>
		public int GetPrivateChatCount()
		{
			int count = 0;
			foreach (var kvp in m_notifCounts)
			{
				if (kvp.Key.StartsWith(PRIVATE_CHANNEL_PREFIX) && kvp.Value > 0)
				{
					count++;
				}
			}
			return count;
		}

		public bool HavePrivateChatNotificon(long userId)
		{
			return GetChannelNotifCount(GetPrivateChannelId(userId)) > 0;
		}

		public void RemovePrivateChatNotificon(long userId)
		{
			GetChannel(GetPrivateChannelId(userId));
		}

		public int GetTotalNotifCount()
		{
			int count = 0;
			foreach (var kvp in m_notifCounts)
			{
				count += kvp.Value;
			}
			return count;
		}

		#endregion

		#region Muting

		private void LoadMutedUsers()
		{
			m_mutedUsers.Clear();
			string saved = PlayerPrefs.GetString(MUTED_USERS_KEY, string.Empty);
			foreach (string id in saved.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				long userId;
				if (long.TryParse(id, out userId))
				{
					m_mutedUsers.Add(userId);
				}
			}
		}

		private void SaveMutedUsers()
		{
			PlayerPrefs.SetString(MUTED_USERS_KEY, string.Join(",", m_mutedUsers.ConvertAll(id => id.ToString()).ToArray()));
			PlayerPrefs.Save();
		}

		public bool IsMutedUser(long userId)
		{
			return m_mutedUsers.Contains(userId);
		}

		public void MuteUser(long userId)
		{
			if (!m_mutedUsers.Contains(userId))
			{
				m_mutedUsers.Add(userId);
				SaveMutedUsers();
			}
		}

		public void UnmuteUser(long userId)
		{
			if (m_mutedUsers.Remove(userId))
			{
				SaveMutedUsers();
			}
		}

		public List<long> GetMutedUserList()
		{
			return new List<long>(m_mutedUsers);
		}

		#endregion

		#region Rich messages

		public static bool IsRichMsgFormat(string message)
		{
			return !string.IsNullOrEmpty(message) && message.TrimStart().StartsWith("{") && ReadRichMsg(message) != null;
		}

		/// <summary>
		/// The rich message in a chat text, as its own kind; null when the text is not one.
		/// </summary>
		public static RichMsg ReadRichMsg(string message)
		{
			if (string.IsNullOrEmpty(message) || !message.TrimStart().StartsWith("{"))
			{
				return null;
			}
			try
			{
				RichMsg richMsg = Tools.Json.FromJson<RichMsg>(message);
				if (richMsg == null)
				{
					return null;
				}
				switch (richMsg.type)
				{
					case RichMsgType.MatchResult:
						return Tools.Json.FromJson<RichMsgMatchResultAnnouncement>(message);
					case RichMsgType.ShareRoom:
					case RichMsgType.HideShareRoom:
						RichMsgShareRoom shareRoom = Tools.Json.FromJson<RichMsgShareRoom>(message);
						shareRoom.type = richMsg.type;
						return shareRoom;
					case RichMsgType.CreatedRoom:
						return Tools.Json.FromJson<RichMsgCreatedRoom>(message);
					default:
						return null;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// A match result as a line of text, e.g. "Ann 3 - 1 Bob".
		/// </summary>
		public static string MakeMatchResultMessage(RichMsgMatchResultAnnouncement result)
		{
			if (result == null)
			{
				return string.Empty;
			}
			return string.Format("{0} {1} - {2} {3}", result.player1_name, result.score1, result.score2, result.player2_name);
		}

		#endregion
	}
}
