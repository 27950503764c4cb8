/*
 * Shows one search result as a row with the name and profile image, plus a button that sends a
 * friend request. Initial stores the user and hides the button when a request was already sent or
 * the user is already a friend. A click disables the button and starts a single-use listen for
 * FRIEND_REQUEST. When the reply payload is true, a confirmation dialogue names the user.
 */
namespace ELNONEX.UI
{
	using ELNONEX.Event;
	using ELNONEX.HTTPRequests;
	using UnityEngine;
	using UnityEngine.UI;

	public class FriendSearchUnit : MonoBehaviour
	{
		[SerializeField]
		private Text m_friendName;

		[SerializeField]
		private Button m_FriendRequestButton;

		[SerializeField]
		private GameObject m_inMatchCheck;

		[SerializeField]
		private ProfileImageView m_profileImageView;

		private string m_userName = string.Empty;

		private long m_userId;

		public RectTransform root;
		public RectTransform panel;

		EventListener m_eventListener;

		private void Awake()
		{
			// The click handler is wired once here, so rows reused through Initial keep their
			// single listener.
			m_FriendRequestButton.onClick.AddListener(OnButtonFriendRequestClicked);
			m_FriendRequestButton.gameObject.SetActive(true);
		}

		public void OnDestroy()
		{
			if (m_eventListener != null)
			{
				m_eventListener.Destroy();
				m_eventListener = null;
			}
		}

		public void Initial(string userName, long userId)
		{

			// The listener is created on the first Initial only and then reused, because the click
			// handler registers on it.
			if (m_eventListener == null)
			{
				m_eventListener = new EventListener();
			}

			m_userId = userId;
			m_userName = userName;
			m_friendName.text = userName;

			// The button shows only when neither FriendsService check is true.
			m_FriendRequestButton.gameObject.SetActive(!(Utils.Services.Get<FriendsService>().HasSentRequest(userId) || Utils.Services.Get<FriendsService>().IsFriend(userId)));

			LoadProfileImage();
		}

		public long GetUserId()
		{
			return m_userId;
		}

		private void LoadProfileImage()
		{
			Utils.Services.Get<ProfileImageService>().UpdateProfileImage(m_profileImageView, m_userId);
		}

		public float GetHeight()
		{
			return root.sizeDelta.y;
		}

		private void OnButtonFriendRequestClicked()
		{
			m_FriendRequestButton.interactable = false;
			// The listener is registered before the request is sent, so an immediate reply is
			// still caught.
			m_eventListener.ListenForEvent(EGameEvents.FRIEND_REQUEST, OnFriendRequestCallBack);

			SendFriendRequest.Send(m_userId);
		}

		private EventResult OnFriendRequestCallBack(object evtData)
		{
			// Removing the listener first makes the callback single-use: the next click registers
			// it again.
			m_eventListener.StopListeningForEvent(EGameEvents.FRIEND_REQUEST);
			// The button stays non-interactable whatever the result; only a true payload opens the
			// dialogue.
			if (evtData != null && (bool)evtData == true)
			{
				PopupManager.Instance.LoadDialoguePopup((p_popup) =>
				{
					p_popup.transform.SetAsLastSibling();
					p_popup.SetTitleText(LocalizationManager.Localize(184));
					// Localized format 185 receives the stored user name as its argument.
					p_popup.SetBodyText(string.Format(LocalizationManager.Localize(185), m_userName));
				});
			}
			return null;
		}

		public void SetFriendRquestBtnInteractable(bool enable)
        {
			m_FriendRequestButton.interactable = enable;
		}
	}
}
