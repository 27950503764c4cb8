/*
 * Holds references for an invite friends list: the scroll view, title and invite count texts, a go
 * button, three list roots, a friend template, an object for when no friends are available, and
 * Facebook and game toggles.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.UI;
using TMPro;

namespace ELNONEX.UI
{
	public class CreateMatchInviteFriendListUIElements : MonoBehaviour
	{
		public ScrollRect m_scrollRect;
		public TextMeshProUGUI TextTitle;
		public TextMeshProUGUI TextInviteCount;
		public Button ButtonGo;
		public RectTransform FBListRoot;
		public RectTransform GameListRoot;
		public RectTransform LocalListRoot;
		public GameObject FriendTemplate;
		public GameObject NoFriendsAvaliable;

		public GameObject Facebook;
		public Toggle ToggleFacebook;
		public Toggle ToggleGame;
	}
}
