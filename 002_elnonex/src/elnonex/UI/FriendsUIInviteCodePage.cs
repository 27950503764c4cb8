/*
 * Manages the invite code entry page: it shows how many characters are left and submits the
 * entered code to the server. Editing events from elsewhere focus the input field. A reply whose
 * payload is an InviteCodeRoot broadcasts FRIEND_SHOW_FRIEND to move to the friends view.
 */
namespace ELNONEX.UI
{
	using ELNONEX.Event;
	using ELNONEX.HTTPRequests;
	using ELNONEX.Service;
	using UnityEngine;
	using UnityEngine.UI;

	public class FriendsUiInviteCodePage : MonoBehaviourUi
	{
		[SerializeField]
		private newInputField m_textInputFieldInviteCode;

		[SerializeField]
		private Text m_textLeft;

		GameEventListener m_gameEventListener;

		private void Awake()
		{
			m_gameEventListener = new GameEventListener();
			m_gameEventListener.ListenForEvent(EGameEvents.FRIEND_EDIT_INVITECODE_CLICK, OnEditInviteCodeClicked);
			m_gameEventListener.ListenForEvent(EGameEvents.FRIEND_SENDINVITECODE, OnNetworkSendInviteCode);
		}

		private void OnDestroy()
		{
			if (m_gameEventListener != null)
			{
				m_gameEventListener.Destroy();
				m_gameEventListener = null;
			}
		}

		public override void Show()
		{
			Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.FRIEND_SHOW_TEXTSTATU, new GameEventTypes.FriendShowTextStatus { show = false });

			// The counter is refreshed from the field's current text, so a reopened page shows the
			// right count.
			OnInputCodeValueChanged(m_textInputFieldInviteCode.text);
		}

		public override void Hide()
		{
		}

		public void OnInputCodeValueChanged(string value)
		{
			// Remaining = characterLimit minus the input length; for example, a limit of 8 with
			// "ABC" gives 5.
			m_textLeft.text = string.Format(LocalizationManager.Localize(936), m_textInputFieldInviteCode.characterLimit - value.Length);
		}

		public void OnInputCodeEndEdit(string value)
		{
			if (string.IsNullOrEmpty(m_textInputFieldInviteCode.text))
			{
				// An empty field sends nothing; -1 is not an InviteCodeRoot, so the handler it
				// calls returns without broadcasting.
				OnNetworkSendInviteCode(-1);
				
				return;
			}
				// Interaction is blocked before the request goes out.
				Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.BLOCK_INTERACT, true);
			SendInviteCode.Send(m_textInputFieldInviteCode.text);
		}

		private EventResult OnEditInviteCodeClicked(object args)
		{
			m_textInputFieldInviteCode.Select();
			return null;
		}

		private EventResult OnNetworkSendInviteCode(object evtData)
		{
			// Only an InviteCodeRoot payload triggers the switch; any other payload is ignored.
			if (evtData is SendInviteCode.InviteCodeRoot)
			{
				Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.FRIEND_SHOW_FRIEND, null);
			}
			return null;
		}
	}
}
