/*
 * Drives one row of a chat list, which shows either a chat message or a player-list entry. SetupUI
 * is the entry point: it records the row type, clears the expanded flag and fills the name, text
 * and age from the data passed in. For message rows it also sets the popup button's event data and
 * sizes the bubble to the text. The expanded flag and the text's preferred height feed
 * CalcAndSetBackgroundSize, whose result GetHeight reads back. Unexpand compares heights before
 * and after a resize and reports any change through the event manager. ResetMessage and
 * UpdateTimeAgo refresh the shown age from the server clock without rebuilding the row.
 */
using System;
using System.Collections;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Networking.Realtime;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

public class ChatMessageUiView : MonoBehaviour
{

	public class PlayerListItemData
	{
		public string userId;

		public string displayName;
	}

	/// <summary>
	/// Payload for a message row; time is subtracted from the server epoch time and the difference
	/// divided by 1000 before being read as seconds.
	/// </summary>
	public class MessageData
	{
		public long userId;

		public long id;

		public string channel;

		public string title;

		public string msg;

		public long time;
	}

	public enum MessageType
	{
		None,
		Message,
		PlayerListItem
	}

	[SerializeField]
	private GameObject m_bg;

	[Header("Player Icon")]
	[SerializeField]
	private ProfileImageView m_profileImageView;

	[SerializeField]
	private GameObject m_challengeImageTip;

	[SerializeField]
	private RIButtonAction m_ButtonPopupAction;

	[Header("Chat Message")]
	[SerializeField]
	private Text m_textPlayerName;

	[SerializeField]
	private RectTransform m_rectTextPanel;

	[SerializeField]
	private RectTransform m_rectMessageBackground;

	[SerializeField]
	private InlieText m_inlieTextMessage;

	[SerializeField]
	private Text m_textMessageTime;

	/// <summary>
	/// Floor for the background height computed in CalcAndSetBackgroundSize.
	/// </summary>
	private const float MIN_TOTAL_H = 176f;

	private const float TEXT_MSG_MIN_H = 49f;

	/// <summary>
	/// Extra background height added on top of the computed height while the row is expanded.
	/// </summary>
	private const float EXPAND_H = 100f;

	private const float PRESS_TIME = 2f;

	/// <summary>
	/// Read only by GetHeight; stays None until SetupUI is first called.
	/// </summary>
	private MessageType m_curMessageType;

	private bool m_expanded;

	private long m_messageId;

	private long m_userId;

	private MessageData m_srcMessageData;

	public long MessageId => m_messageId;

	public long UserId => m_userId;

	public MessageData SrcMessageData => m_srcMessageData;

	public void SetProfileImage(long userId)
	{
		Services.Get<ProfileImageService>().UpdateProfileImage(m_profileImageView, userId);
	}

	public void SetTitle(string title)
	{
		m_textPlayerName.text = title;
	}

	/// <summary>
	/// The data object must be a MessageData for Message and a PlayerListItemData for
	/// PlayerListItem, or the cast throws; a None type leaves m_userId at its previous value for
	/// the local-player check below.
	/// </summary>
	public void SetupUI(MessageType type, object data)
	{
		m_curMessageType = type;
		SetExpandStatus(expand: false);
		switch (type)
		{
		case MessageType.Message:
		{
			m_srcMessageData = (MessageData)data;
			m_userId = m_srcMessageData.userId;
			// The popup button receives the sender's id and this row's transform as its event
			// data.
			Hashtable hashtable = new Hashtable();
			hashtable.Add("userID", m_userId);
			hashtable.Add("transform", base.transform);
			m_ButtonPopupAction.EventData = hashtable;
			m_messageId = m_srcMessageData.id;
			string p_text = m_srcMessageData.msg;
			// Muted senders keep their row, but the localized string replaces their message text.
			if (Services.Get<ChatManager>().IsMutedUser(m_userId))
			{
				p_text = LocalizationManager.Localize(444);
			}
			SetTitle(m_srcMessageData.title);
			SetText(p_text);
			UpdateTimeAgo();
			SetAlignedAndColor();
			UpdateRegionUI();
			break;
		}
		case MessageType.PlayerListItem:
		{
			PlayerListItemData playerListItemData = (PlayerListItemData)data;
			// The TryParse result is overwritten on the next lines, and long.Parse throws a
			// FormatException on a non-numeric id.
			long.TryParse(playerListItemData.userId, out m_userId);
			m_inlieTextMessage.text = " ";
			m_userId = long.Parse(playerListItemData.userId);
			SetTitle(playerListItemData.displayName);
			Services.Get<PlayerManager>().GetOrUpdateProfile(m_userId);
			break;
		}
		}
		// For the local player's own row, the grandparent RectTransform is moved back to zero
		// anchored position.
		if (m_userId == Services.Get<PlayerManager>().GetLocalPlayerUserID())
		{
			base.transform.parent.parent.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		}
	}

	public void Reset()
	{
		SetExpandStatus(expand: false);
	}

	public void ResetMessage(object data)
	{
		MessageData messageData = (MessageData)data;
		m_srcMessageData = messageData;
		m_messageId = messageData.id;
		UpdateTimeAgo();
	}

	public void UpdateTimeAgo()
	{
		if (null != m_textMessageTime && m_srcMessageData != null)
		{
			m_textMessageTime.text = CalculateTimeAgo(m_srcMessageData.time);
		}
	}

	/// <summary>
	/// Example: a preferred text height of 30 gives 127 + 30 = 157, which is raised to 176, and
	/// becomes 276 when expanded; the row's own RectTransform then copies that height.
	/// </summary>
	public void CalcAndSetBackgroundSize()
	{
		m_rectTextPanel.sizeDelta = new Vector2(m_rectTextPanel.sizeDelta.x, m_inlieTextMessage.preferredHeight);
		RectTransform component = m_bg.GetComponent<RectTransform>();
		if (null != component)
		{
			float num = 127f + m_inlieTextMessage.preferredHeight;
			if (num < MIN_TOTAL_H)
			{
				num = MIN_TOTAL_H;
			}
			if (m_expanded)
			{
				num += EXPAND_H;
			}
			component.sizeDelta = new Vector2(component.sizeDelta.x, num);
			RectTransform component2 = GetComponent<RectTransform>();
			component2.sizeDelta = new Vector2(component2.sizeDelta.x, component.sizeDelta.y);
		}
	}

	public void Unexpand()
	{
		SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_5, false, false, 0f, 0.5f, 1f);
		SetExpandStatus(expand: false);
		float height = GetHeight();
		CalcAndSetBackgroundSize();
		float height2 = GetHeight();
		// Collapsing a row sized with the expand bonus gives, for example, 176 - 276 = -100; a
		// zero difference sends no event.
		float num = height2 - height;
		if (num != 0f)
		{
			GameEventTypes.ChatMessageHeightChanged chatMessageHeightChanged = new GameEventTypes.ChatMessageHeightChanged();
			chatMessageHeightChanged.messageId = m_messageId;
			chatMessageHeightChanged.changedHeight = num;
			GameEventTypes.ChatMessageHeightChanged eventData = chatMessageHeightChanged;
			Services.Get<EventManager>().SendEvent(EGameEvents.ChatMessageHeightChanged, eventData);
		}
	}

	/// <summary>
	/// Requests a profile load only for other players whose profile is not loaded yet.
	/// </summary>
	public void UpdateRegionUI()
	{
		if (m_userId != Services.Get<PlayerManager>().GetLocalPlayerUserID())
		{
			PlayerManager playerManager = Services.Get<PlayerManager>();
			if (!playerManager.HasLoadedUserProfile(m_userId))
			{
				playerManager.UpdateProfile(m_userId);
			}
		}
	}

	/// <summary>
	/// Both branches return the background height, so the result does not depend on the row type.
	/// </summary>
	public float GetHeight()
	{
		MessageType curMessageType = m_curMessageType;
		if (curMessageType != MessageType.None && curMessageType == MessageType.Message)
		{
			return m_bg.GetComponent<RectTransform>().sizeDelta.y;
		}
		return m_bg.GetComponent<RectTransform>().sizeDelta.y;
	}

	public bool CheckExpanded()
	{
		return m_expanded;
	}

	private void SetText(string text)
	{
		m_inlieTextMessage.text = text;
	}

	private void SetExpandStatus(bool expand)
	{
		m_expanded = expand;
	}

	/// <summary>
	/// The text's preferred width plus 80 of padding is capped by the row width. Example: a
	/// 1000-wide row with 500 of text gives 580 for the bubble and 500 for the panel. Text 900 wide
	/// gives 980, which is capped to 700 and 620.
	/// </summary>
	private void SetAlignedAndColor()
	{
		RectTransform rectTransform = null;
		float width = base.gameObject.GetComponent<RectTransform>().rect.width;
		int num = ((!(width > 1200f)) ? 700 : 1160);
		int num2 = ((!(width > 1200f)) ? 620 : 1080);
		if (null != m_rectMessageBackground)
		{
			rectTransform = m_inlieTextMessage.transform as RectTransform;
			float num3 = LayoutUtility.GetPreferredWidth(rectTransform) + 80f;
			m_rectMessageBackground.sizeDelta = new Vector2((!(num3 >= num)) ? num3 : num, m_rectMessageBackground.sizeDelta.y);
			m_rectTextPanel.sizeDelta = new Vector2((!(num3 >= num2)) ? (num3 - 80f) : num2, m_rectTextPanel.sizeDelta.y);
		}
	}

	/// <summary>
	/// Only the largest nonzero unit is shown, followed by "+" when the next smaller unit is
	/// nonzero. For example, 90061 seconds is 1 day, 1 hour, 1 minute and 1 second, giving "1D+";
	/// 3660 seconds gives "1H+". A zero or negative difference leaves every unit at zero or below
	/// and gives "0S".
	/// </summary>
	private string CalculateTimeAgo(long p_pastTime)
	{
		string text = string.Empty;
		long serverEpocTime = Services.Get<RTAService>().GetServerEpocTime();
		TimeSpan timeSpan = TimeSpan.FromSeconds((double)((serverEpocTime - p_pastTime) / 1000));
		if (timeSpan.Days > 0)
		{
			text = text + timeSpan.Days + "D";
			if (timeSpan.Hours > 0)
			{
				text += "+";
			}
		}
		else if (timeSpan.Hours > 0)
		{
			text = text + timeSpan.Hours + "H";
			if (timeSpan.Minutes > 0)
			{
				text += "+";
			}
		}
		else if (timeSpan.Minutes > 0)
		{
			text = text + timeSpan.Minutes + "M";
			if (timeSpan.Seconds > 0)
			{
				text += "+";
			}
		}
		else if (timeSpan.Seconds > 0)
		{
			text = text + timeSpan.Seconds + "S";
		}
		else if (timeSpan.Seconds <= 0)
		{
			text = "0S";
		}
		return text;
	}
}
