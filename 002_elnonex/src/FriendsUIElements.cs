/*
 * Holds references for a friends screen with tabbed pages and a one-to-one chat room: tab buttons,
 * pages, on and off toggle images, tab texts, an invite page, chat input and emoji widgets, and
 * action buttons. It contains no logic.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FriendsUIElements : MonoBehaviour
{
	public GameObject m_notifIcon;
	public TextMeshProUGUI m_textStatus;
	public RectTransform[] _pageRoots;
	/// <summary>
	/// A plain integer set in the Inspector; nothing here checks it against the length of the tab
	/// or page arrays.
	/// </summary>
	public int _initialIndex;
	public Button[] _tabs;
	public GameObject[] _pages;
	public Image[] _toggleOns;
	public Image[] _toggleOffs;
	public TextMeshProUGUI[] _texts;
	public GameObject InvitePage;
	public GameObject InvitePageArrow;

	[Header ("1v1ChatRoom")]
	public GameObject ChatPage;
	public TextMeshProUGUI ChatRoomName;
	public Transform ChatRoot;
	public Text m_chatMessage;
	public InputField m_inputField;
	public ChatUIEmojiList m_emojiList;
	public ChatEmojiBox m_emojiBox;
	public RIButtonAction _ButtonMicOn;
	public RIButtonAction _ButtonMicOff;
	public RIButtonAction _ButtonEmoji;
	public RIButtonAction _ButtonSend;
	public RIButtonAction _ButtonInfo;
	public RIButtonAction _ButtonBlock;
	public GameObject _ChatBG;
	public RectTransform _LeftPageRect;
	public RectTransform _ChatPageRect;
	public RectTransform _InvitePageRext;
}
