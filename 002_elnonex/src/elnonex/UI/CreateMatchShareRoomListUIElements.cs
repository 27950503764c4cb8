/*
 * Holds three toggles for sharing a room: to chat, to the clipboard and to an app.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
	public class CreateMatchShareRoomListUIElements : MonoBehaviour
	{
		public Toggle ToggleCopyToChat;
		public Toggle ToggleCopyToClipboard;
		public Toggle ToggleCopyToApp;
	}
}
