/*
 * Popup shown when another player invites the local player into a room. Init stores the match
 * type, key, inviter id and wager id, fills in the avatar, name, ranking and body text, and sends
 * Message_IsShowInviteUI as false. Both buttons hide the popup, send that event as true again, and
 * answer through CreateMatchService.InviteJoinRoom, where true accepts and false declines. The
 * block toggle only matters when the invite is declined.
 */
using ELNONEX;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;
using ri.MainGame;

public class InviteRoomPopup : MonoBehaviour
{
	[SerializeField]
	private ProfileImageView m_profileIamgeView;

	public Text ProfileUserName;

	public Image TierImage;
	public Text StarNumberText;

	public Text BlockUserText;

	public Text BodyText;

	private NetworkDataManager.MatchMakingType m_matchType;
	private long m_inviterId;
	/// <summary>
	/// Set by the "don't invite me" toggle and read only by OnClickCancel.
	/// </summary>
	private bool m_isBlock;
	private string m_matchKey = string.Empty;
	private int m_wagerId;

	public void Init(NetworkDataManager.MatchMakingType matchType, string matchKey, long inviterId, string inviterName, int wagerId)
	{
		this.m_matchType = matchType;
		this.m_matchKey = matchKey;
		this.m_inviterId = inviterId;
		this.m_wagerId = wagerId;

		Services.Get<ProfileImageService>().UpdateProfileImage(m_profileIamgeView, inviterId);

		ProfileUserName.text = inviterName;

		// The tier image and star count are filled in later by the SetRankedData callback, not
		// here.
		Services.Get<ELNONEX.PlayerManager>().GetPlayerRankedData(inviterId, SetRankedData);

		int blockTime = (int)Services.Get<CreateMatchService>().GetBlockInviterTime();

		// The block time is treated as milliseconds, and integer division truncates to whole
		// minutes: 150000 becomes 2.
		int displayTime = blockTime / 60000;

		BlockUserText.text = string.Format(LocalizationManager.Localize((int)ETextLocalizeIndex.TEXT_INDEX_INVITE_ROOM_DONT_INVITE_ME_FOR), displayTime);
		SetBodyText(matchType);

		Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Message_IsShowInviteUI, false);
	}

	void SetRankedData(GetRankedDataRequest.RankedPlayerItem tempRankedData)
	{
		// With no data or an empty tier, the tier image and star text keep whatever they already
		// show.
		if (tempRankedData != null && !string.IsNullOrEmpty(tempRankedData.tier))
		{
			int tierNum = Services.Get<TournamentService>().GetTierNumByServerFormat(tempRankedData.tier);
			Services.Get<TournamentService>().SetTierImg(tierNum, TierImage, 0.3f);

			// The star label shows the inviter's won count.
			StarNumberText.text = tempRankedData.won.ToString();
		}
	}

	private void SetBodyText(NetworkDataManager.MatchMakingType matchType)
	{
		if (BodyText == null) return;

		// Match types other than these four leave the body text unchanged.
		switch (matchType)
		{
			case NetworkDataManager.MatchMakingType.NORMAL:
				BodyText.text = LocalizationManager.Localize((int)ETextLocalizeIndex.TEXT_INDEX_INVITE_ROOM_YOUR_INVITE_TO_MATCH_IS_WAITING);
				break;

			case NetworkDataManager.MatchMakingType.EVENT:

				BodyText.text = LocalizationManager.Localize((int)ETextLocalizeIndex.TEXT_INDEX_INVITE_ROOM_YOUR_INVITE_TO_EVENT_IS_WAITING);
				break;

			case NetworkDataManager.MatchMakingType.WAGER:
				BodyText.text = LocalizationManager.Localize((int)ETextLocalizeIndex.TEXT_INDEX_INVITE_ROOM_YOUR_INVITE_TO_WAGER_IS_WAITING);
				break;

			case NetworkDataManager.MatchMakingType.PRIVATE:
				BodyText.text = LocalizationManager.Localize((int)ETextLocalizeIndex.TEXT_INDEX_INVITE_ROOM_YOUR_INVITE_TO_FRIENDS_IS_WAITING);
				break;

		}
	}

	public void OnClickCancel()
	{
		// The inviter is added to the blocker before the decline is sent.
		if (m_isBlock == true)
		{
			Services.Get<CreateMatchService>().AddInviteRoomBlocker(m_inviterId);
		}

		Services.Get<CreateMatchService>().InviteJoinRoom(m_matchType, false, m_inviterId, m_matchKey);
		ELNONEX.MainUiManager.Instance.HideRoomInviteUI();

		Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Message_IsShowInviteUI, true);
	}

	public void OnClickOK()
	{
		// 예, 참석합니다 버튼 클릭
		PopupManager.Instance.CloseWindowByName("DialoguePopup(Clone)");

		ELNONEX.MainUiManager.Instance.HideRoomInviteUI();

		Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Message_IsShowInviteUI, true);

		// A wager invite is accepted only when IsPopupEnoughEntryFee passes for its wager id;
		// otherwise it is declined with false. WagerId is stored before the join call so the
		// accept can use it.
		if (m_matchType == NetworkDataManager.MatchMakingType.WAGER)
		{
			var stadiumService = Services.Get<ri.StadiumDataService>();
			if (stadiumService.IsPopupEnoughEntryFee(m_wagerId))
			{
				Services.Get<CreateMatchService>().WagerId = m_wagerId;
				Services.Get<CreateMatchService>().InviteJoinRoom(m_matchType, true, m_inviterId, m_matchKey);
			}
			else
			{
				Services.Get<CreateMatchService>().InviteJoinRoom(m_matchType, false, m_inviterId, m_matchKey);
			}
		}
		else
		{
			Services.Get<CreateMatchService>().InviteJoinRoom(m_matchType, true, m_inviterId, m_matchKey);
		}
	}

	public void OnInviteToogleChange(bool value)
	{
		m_isBlock = value;
	}
}
