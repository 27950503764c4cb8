using UnityEngine;

namespace ELNONEX.UI
{
	/// <summary>
	/// A chat row of ChatUI: the ChatMessageUiView row with what ChatUI adds to it, a tick for rows
	/// of the player list, the challenge a message offers (shown on the local player's own rows),
	/// and the nudge list of an expanded row.
	/// </summary>
	public class ChatMessageUI : ChatMessageUiView
	{
		[SerializeField]
		private GameObject m_tickImage;

		[SerializeField]
		private GameObject m_challengeUI;

		[SerializeField]
		private GameObject m_nudgeDropdownList;

		private bool m_isTicked;
		private long m_challengeId;

		public MessageData srcMessageData
		{
			get { return SrcMessageData; }
		}

		public long userID
		{
			get { return UserId; }
		}

		public long GetMessageId()
		{
			return MessageId;
		}

		public void SetupUI(MessageType type, object data, bool isTicked)
		{
			SetupUI(type, data);
			m_isTicked = isTicked;
			m_tickImage.SetActive(isTicked);
		}

		public bool IsTicked()
		{
			return m_isTicked;
		}

		/// <summary>
		/// 0 means the message offers no challenge.
		/// </summary>
		public void SetChallengeID(long challengeId)
		{
			m_challengeId = challengeId;
			if (m_challengeId == 0)
			{
				m_challengeUI.SetActive(false);
			}
		}

		/// <summary>
		/// Shows the challenge part only while the message offers one.
		/// </summary>
		public void SetChallengeUI(bool show)
		{
			m_challengeUI.SetActive(show && m_challengeId != 0);
		}

		/// <summary>
		/// Loads the sender's picture again, now from Facebook.
		/// </summary>
		public void ShowProfileWhenFBLogin()
		{
			SetProfileImage(UserId);
		}

		public bool IsShowingNudgeDropdownList()
		{
			return m_nudgeDropdownList.activeSelf;
		}

		public void ShowNudgeDropDownList()
		{
			m_nudgeDropdownList.SetActive(true);
		}
	}
}
