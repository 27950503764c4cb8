/*
 * Holds references for a chat screen, set in the Inspector: the message scroll view and roots,
 * input fields, emoji and sticker boxes, channel tabs, channel mask anchors, an allow-challenge
 * toggle with on and off images, mic buttons and button effects. It has no logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.UI;
using TMPro;

public class ChatUIElements : MonoBehaviour
{
	public ScrollRect m_scrollRect;
	public GameObject m_messages;
	public GameObject m_messagesRoot;
	public MessagesViewSizeHelper m_messagesViewSizeHelper;
	public InputField m_inputField;
	public ChatEmojiBox m_emojiBox;
	public ChatStickerBox m_stickerBox;
	public ChatChannelTabsRootUI m_channelTabsRootUI;
	public GameObject m_bottomGameObj;
	public GameObject m_maskGameObj;
	public GameObject m_publicChannelMaskAnchor;
	public GameObject m_systemChannelMaskAnchor;
	/// <summary>
	/// A newInputField, kept next to the standard InputField m_inputField above; the two are
	/// different component types.
	/// </summary>
	public newInputField m_chatInput;
	public Text m_chatMessage;
	public Scrollbar m_scrollbar;
	public ChatUIEmojiList m_emojiList;
	public Toggle m_allowChallengeToggleRoot;
	public Transform m_allowChallengeTab;
	public Image m_allowChallengeTabImage;
	public TextMeshProUGUI m_allowChallengeToggleText;
	/// <summary>
	/// Mic on and mic off are held as two separate objects, not as one toggle.
	/// </summary>
	public GameObject _micOnButton;
	public GameObject _micOffButton;
	public ScBtnEffect m_sendBtnEffect;
	public ScBtnEffect m_emojiBtnEffect;
	public Image m_imageUIMask;
	public Image m_imageUIMasked;
	public GameObject m_imageBottomLineGameObj;
	public Image m_allowChallengeTabImageOn;
	public Image m_allowChallengeTabImageOff;
}
