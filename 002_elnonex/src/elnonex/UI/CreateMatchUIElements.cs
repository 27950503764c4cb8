/*
 * Holds references for the create match screen in three groups. Chat has the input, emoji list and
 * box, and the message area and loading anchors. Settings has the team anchors, templates, start,
 * ready and not ready buttons, and cost text. The rest covers the room code, back, share and
 * invite buttons, mic buttons and the share countdown. HandleMessageChange is its only logic.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;
using ELNONEX.Event;
using TMPro;

namespace ELNONEX.UI
{
	public class CreateMatchUIElements : MonoBehaviour
	{
		[Header ("Chat")]
		public RectTransform ChatRectTransform;
		public GameObject AnchorChatMessageAreaUI;
		public InputField ChatInput;
		public Text ChatMsgTxt;
		public ChatUIEmojiList EmojiList;
		public ChatEmojiBox EmojiBox;
		public GameObject AnchorLoadingUI;
		public GameObject MoreButton;
		public Image ChatBG;

		[Header ("Settings")]
		public RectTransform MatchRectTransform;
		public GameObject TeamTemplate;
		public GameObject AnchorRed;
		public GameObject AnchorBlue;
		public GameObject AnchorNoTeam;
		public GameObject OptionTemplate;
		public GameObject ButtonQuit;
		public Button ButtonStart;
		public TextMeshProUGUI CostText;
		public Button ButtonReady;
		public Button ButtonNotReady;

		[Header ("Others")]
		public TextMeshProUGUI TextMatchIdTitle;
		public Text TextRoomCode;
		public Button ButtonBack;
		public GameObject ButtonShareRoom;
		public GameObject ButtonInviteFriends;
		public GameObject MicOnButton;
		public GameObject MicOffButton;
		public GameObject ShareRoomText;
		public GameObject ShareRoomCountdown;
		public TextMeshProUGUI ShareRoomCountdownText;
		public Image VSFX;

		/// <summary>
		/// Takes no arguments and sends CreateMatchChatMessageChanged through the EventManager
		/// service, without any message text.
		/// </summary>
		public void HandleMessageChange()
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.CreateMatchChatMessageChanged);
		}
	}
}
