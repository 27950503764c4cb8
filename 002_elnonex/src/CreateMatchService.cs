using System;
using System.Collections.Generic;
using ELNONEX;
using ELNONEX.CreateMatch;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Networking.Messages;
using ELNONEX.RB.Data;
using ELNONEX.Utils;
using ri.Data;
using ri.MainGame;
using Ri.Social;

/// <summary>
/// The room the local player plays from: a private room (a challenge on the game server, with a
/// room code, invited players, AI seats, options, ready states and a chat channel) or, for quick,
/// ranked and wager play, the player's party before it queues. It starts the match (a private
/// match on the server, or matchmaking) and, once a game server is assigned, hands its address
/// on to the match loading. It also keeps the PvP server regions the player can ping.
/// </summary>
public class CreateMatchService
{
	public enum LobbyStatus
	{
		Idle,
		InRoom,
		InMatchmakingQueue,
	}

	/// <summary>
	/// Seconds a shared room code stays the latest in the public chat before it can be shared
	/// again.
	/// </summary>
	private const float SHARE_ROOM_INTERVAL = 60f;
	/// <summary>
	/// Seconds invitations from a blocked inviter are ignored.
	/// </summary>
	private const float BLOCK_INVITER_TIME = 600f;
	private const string PRIVATE_ROOM_CATEGORY = "private";
	private const string PUBLIC_CHANNEL = "Live_Public";
	/// <summary>
	/// Round lengths of the duration option, in seconds.
	/// </summary>
	private static readonly int[] MATCH_DURATIONS = { 60, 180, 300 };
	/// <summary>
	/// Text ids of the names of the maps of the map option.
	/// </summary>
	private static readonly int[] MAP_NAME_TEXT_IDS = { 714, 715, 716 };

	public int WagerId;

	private LobbyStatus m_status = LobbyStatus.Idle;
	private string m_matchKey = string.Empty;
	private long m_ownerId;
	private Members m_members = new Members();
	private int m_teamSize = 1;
	private int m_mapIndex;
	private int m_durationIndex = 1;
	private int m_numRedAIs;
	private int m_numBlueAIs;
	private List<long> m_inviteFriendIds = new List<long>();
	private Dictionary<long, DateTime> m_blockedInviters = new Dictionary<long, DateTime>();
	private DateTime m_shareRoomAvailableTime = DateTime.MinValue;

	private SinglePvpServerData[] m_pvpServers = new SinglePvpServerData[0];
	private string m_pendingDomain = string.Empty;

	private long[] m_tempTeammates;
	private MatchPlayerData m_tempPlayerData;
	private int m_tempTeamSize;

	private GameEventListener m_eventListener;

	public CreateMatchService()
	{
		m_eventListener = new GameEventListener();
		m_eventListener.ListenForEvent(EGameEvents.MatchMaking_UpdatePing, OnUpdatePvpServers);
		m_eventListener.ListenForEvent(EGameEvents.QUICK_PLAY_MATCHMAKING_STARTED, OnMatchmakingStarted);
		m_eventListener.ListenForEvent(EGameEvents.QUICK_PLAY_MATCHMAKING_MATCH_PENDING, OnMatchmakingMatchPending);
		m_eventListener.ListenForEvent(EGameEvents.QUICK_PLAY_MATCHMAKING_MATCH_READY, OnMatchmakingMatchReady);
		m_eventListener.ListenForEvent(EGameEvents.QUICK_PLAY_MATCHMAKING_MATCH_CANCELED, OnMatchmakingEnded);
		m_eventListener.ListenForEvent(EGameEvents.QUICK_PLAY_MATCHMAKING_MATCH_TIMEOUT, OnMatchmakingEnded);
		m_eventListener.ListenForEvent(EGameEvents.SERVER_CONNECT_REQUEST, OnServerConnectRequest);
		m_eventListener.ListenForEvent(EGameEvents.CHALLENGE_PLAYER_JOINED, OnChallengePlayerJoined);
		m_eventListener.ListenForEvent(EGameEvents.CHALLENGE_PLAYER_LEFT, OnChallengePlayerLeft);
		m_eventListener.ListenForEvent(EGameEvents.CHALLENGE_PLAYER_TEAM_CHANGED, OnChallengePlayerTeamChanged);
		m_eventListener.ListenForEvent(EGameEvents.CHALLENGE_READY_STATE_UPDATED, OnChallengeReadyStateUpdated);
		m_eventListener.ListenForEvent(EGameEvents.CHALLENGE_TEAM_SIZE_UPDATED, OnChallengeTeamSizeUpdated);
		m_eventListener.ListenForEvent(EGameEvents.CHALLENGE_MAP_ID_UPDATED, OnChallengeMapUpdated);
		m_eventListener.ListenForEvent(EGameEvents.CHALLENGE_DURATION_UPDATED, OnChallengeDurationUpdated);
		m_eventListener.ListenForEvent(EGameEvents.CHALLENGE_TEAM_BOTS_UPDATED, OnChallengeTeamBotsUpdated);
		m_eventListener.ListenForEvent(EGameEvents.CHALLENGE_CANCELED, OnChallengeCanceled);
		m_eventListener.ListenForEvent((int)EGameEvents.ChallengeFindComplete, OnChallengeFound);
		m_eventListener.ListenForEvent(EGameEvents.CAREER_SelectChallenge, OnWagerMatchSelected);
		m_eventListener.ListenForEvent(EGameEvents.Network_CheckJoinRoom, OnJoinRoomByCode);
	}

	private static long LocalUserId
	{
		get { return Services.Get<PlayerManager>().GetLocalPlayerUserID(); }
	}

	private static bool IsPrivate
	{
		get { return Services.Get<NetworkDataManager>().CurrentMatchMakingType == NetworkDataManager.MatchMakingType.PRIVATE; }
	}

	#region Room

	/// <summary>
	/// Opens a private-match room owned by the local player, with the current options; the
	/// room browser lists it (public access) and its code joins it. The player sits on Blue and
	/// the room's chat channel is joined.
	/// </summary>
	public void CreateRoom(Action<bool> callback)
	{
		CreateChallenge.RequestParams request = new CreateChallenge.RequestParams();
		request.teamSize = m_teamSize;
		request.mapId = m_mapIndex;
		request.arenaId = GetMapStadiumId(m_mapIndex);
		request.matchDuration = MATCH_DURATIONS[m_durationIndex];
		request.access = "public";
		request.location = ServiceLocator<GameSettingsService>.Instance.Data.PvpServer;
		CreateChallenge.Send(request, (ELNONEX.HTTPRequests.CreateChallenge.ResponseData room) =>
		{
			if (room == null)
			{
				if (callback != null) callback(false);
				return;
			}
			ResetRoom();
			m_status = LobbyStatus.InRoom;
			m_matchKey = room.key;
			m_ownerId = LocalUserId;
			Member me = m_members.Add(TeamType.Blue, m_ownerId);
			me.ready = true;
			// Kept in the profile, so a room left open by a crash is closed at the next start.
			Services.Get<PlayerManager>().GetLocalPlayer().SetMatchKey(m_matchKey);
			Services.Get<IChatService>().JoinChannel(GetChannelId());
			if (callback != null) callback(true);
		});
	}

	/// <summary>
	/// Brings the room up to date before its screen shows (the screen reads the members as it
	/// shows, and again when the room read back changes them).
	/// </summary>
	public void BeforeShowUI(Action callback)
	{
		if (!string.IsNullOrEmpty(m_matchKey))
		{
			FindChallenge.Send(m_matchKey);
		}
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// Quick, ranked and wager play start from a party led by the local player.
	/// </summary>
	public void CreateRoomForOthers()
	{
		if (m_status == LobbyStatus.InRoom && m_ownerId == LocalUserId && string.IsNullOrEmpty(m_matchKey))
		{
			SendRoomChanged();
			return;
		}
		ResetRoom();
		m_status = LobbyStatus.InRoom;
		m_ownerId = LocalUserId;
		Member me = m_members.Add(TeamType.Blue, m_ownerId);
		me.ready = true;
	}

	private void ResetRoom()
	{
		m_members = new Members();
		m_matchKey = string.Empty;
		m_ownerId = 0;
		m_numRedAIs = 0;
		m_numBlueAIs = 0;
		m_inviteFriendIds.Clear();
	}

	private void SendRoomChanged()
	{
		Services.Get<EventManager>().SendEvent((int)EGameEvents.CreateMatch_MemberChanged, null);
		Services.Get<EventManager>().SendEvent((int)EGameEvents.CreateMatch_OptionsChanged, null);
	}

	/// <summary>
	/// Leaves the room: the owner of a private room closes it, a guest leaves it; a party
	/// breaks up. Quit(false) leaves without telling the server (it has already ended the room).
	/// </summary>
	public void Quit(bool notifyServer = true)
	{
		if (notifyServer && !string.IsNullOrEmpty(m_matchKey))
		{
			if (IsMatchOwner())
			{
				CancelPrivateMatch.Send(m_matchKey);
			}
			else
			{
				LeaveChallenge.Send(m_matchKey);
			}
		}
		LeaveChannel();
		ResetRoom();
		m_status = LobbyStatus.Idle;
		Services.Get<EventManager>().SendEvent((int)EGameEvents.CreateMatch_CloseUI, null);
	}

	public bool IsInMatchRoom()
	{
		return m_status == LobbyStatus.InRoom && !string.IsNullOrEmpty(m_matchKey);
	}

	/// <summary>
	/// Set while the match search screen is up, i.e. while the player waits in the queue.
	/// </summary>
	public bool IsInMatchmakingQueue
	{
		get { return m_status == LobbyStatus.InMatchmakingQueue; }
		set
		{
			if (value)
			{
				m_status = LobbyStatus.InMatchmakingQueue;
			}
			else if (m_status == LobbyStatus.InMatchmakingQueue)
			{
				m_status = m_ownerId != 0 ? LobbyStatus.InRoom : LobbyStatus.Idle;
			}
		}
	}

	public bool IsMatchOwner()
	{
		return m_status != LobbyStatus.Idle && m_ownerId != 0 && m_ownerId == LocalUserId;
	}

	public long GetMatchOwnerId()
	{
		return m_ownerId;
	}

	public string GetMatchKey()
	{
		return m_matchKey;
	}

	public Members GetMembers()
	{
		return m_members;
	}

	public bool IsPlayerInRoom(long userId)
	{
		return m_members.IsMember(userId);
	}

	/// <summary>
	/// A member's team; a user not in the room has none, and with no room or for the local player the team is the
	/// player's.
	/// </summary>
	public TeamType GetPlayerTeamType(long userId)
	{
		TeamType team;
		return m_members.Get(userId, out team) != null || userId != LocalUserId && m_members.GetNumMembers() > 0 ? team : MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE;
	}

	/// <summary>
	/// While the player sits in a room or queue, other modes are closed to them; they are told so.
	/// </summary>
	public bool IsPopupPlayerInMatch()
	{
		if (m_status == LobbyStatus.Idle || (m_status == LobbyStatus.InRoom && !IsInMatchRoom()))
		{
			return false;
		}
		PopupManager.Instance.ShowStatusMessagePopup(LocalizationManager.Localize("gui_creatematch_leave_room_first"));
		return true;
	}

	public void ShowConfirmLeaveDialog(UIEventListener.VoidDelegate onConfirm)
	{
		PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) =>
		{
			p_popup.transform.SetAsLastSibling();
			p_popup.SetTitleText(LocalizationManager.Localize("gui_creatematch_title_leave_room"));
			p_popup.SetBodyText(LocalizationManager.Localize("gui_creatematch_body_leave_room"));
			p_popup.SetRightButtonCallback(onConfirm);
		});
	}

	public void ShowConfirmRemovePlayer(UIEventListener.VoidDelegate onConfirm, long userId)
	{
		PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) =>
		{
			p_popup.transform.SetAsLastSibling();
			p_popup.SetTitleText(LocalizationManager.Localize("gui_creatematch_title_remove_player"));
			p_popup.SetBodyText(LocalizationManager.Localize("gui_creatematch_body_remove_player"));
			p_popup.SetRightButtonCallback(onConfirm);
		});
	}

	#endregion

	#region Teams

	public int GetTeamSize()
	{
		return m_teamSize;
	}

	/// <summary>
	/// The owner of a private room changes it for everyone.
	/// </summary>
	public void SetTeamSize(int teamSize)
	{
		m_teamSize = Math.Max(1, Math.Min(3, teamSize));
		m_numRedAIs = Math.Min(m_numRedAIs, m_teamSize);
		m_numBlueAIs = Math.Min(m_numBlueAIs, m_teamSize);
		if (IsInMatchRoom() && IsMatchOwner())
		{
			UpdateChallenge.SendTeamSizeAndTeamBots(m_matchKey, m_teamSize, m_numBlueAIs, m_numRedAIs);
		}
		SendRoomChanged();
	}

	public int GetNumRedAIs()
	{
		return m_numRedAIs;
	}

	public int GetNumBlueAIs()
	{
		return m_numBlueAIs;
	}

	public int GetNumRedPlayers()
	{
		return m_members.GetNumMembers(TeamType.Red) + m_numRedAIs;
	}

	public int GetNumBluePlayers()
	{
		return m_members.GetNumMembers(TeamType.Blue) + m_numBlueAIs;
	}

	public bool IsBlueTeamFull()
	{
		return GetNumBluePlayers() >= m_teamSize;
	}

	public bool IsRoomFull()
	{
		return GetNumBluePlayers() + GetNumRedPlayers() >= m_teamSize * 2;
	}

	public void AddRedAI()
	{
		if (GetNumRedPlayers() >= m_teamSize)
		{
			return;
		}
		m_numRedAIs++;
		SendBotsChanged();
	}

	public void AddBlueAI()
	{
		if (GetNumBluePlayers() >= m_teamSize)
		{
			return;
		}
		m_numBlueAIs++;
		SendBotsChanged();
	}

	private void SendBotsChanged()
	{
		if (IsInMatchRoom() && IsMatchOwner())
		{
			UpdateChallenge.SendTeamSizeAndTeamBots(m_matchKey, m_teamSize, m_numBlueAIs, m_numRedAIs);
		}
		Services.Get<EventManager>().SendEvent((int)EGameEvents.CreateMatch_MemberChanged, null);
	}

	/// <summary>
	/// An opponent (human or AI) is needed before a private match starts.
	/// </summary>
	public bool IsHasOpponent()
	{
		return GetNumBluePlayers() + GetNumRedPlayers() >= 2;
	}

	/// <summary>
	/// Every player in the room has said they are ready.
	/// </summary>
	public bool IsReadyToStart()
	{
		foreach (TeamType team in new[] { TeamType.Red, TeamType.Blue })
		{
			List<Member> members = m_members.GetMembersByTeam(team);
			if (members == null) continue;
			for (int i = 0; i < members.Count; i++)
			{
				if (!members[i].ready) return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Moves a member to a team (in this room only; UploadTeamData tells the server).
	/// </summary>
	public void SwapMember(TeamType team, long userId)
	{
		TeamType current;
		Member member = m_members.Get(userId, out current);
		if (member == null || current == team)
		{
			return;
		}
		m_members.Remove(userId);
		Member moved = m_members.Add(team, userId);
		moved.ready = member.ready;
	}

	/// <summary>
	/// Sends the teams of the given members to the room on the server.
	/// </summary>
	public void UploadTeamData(List<long> userIds)
	{
		if (!IsInMatchRoom())
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.CreateMatch_MemberChanged, null);
			return;
		}
		var updates = new List<ChallengeChangeTeam.RequestUpdate>();
		for (int i = 0; i < userIds.Count; i++)
		{
			TeamType team;
			if (m_members.Get(userIds[i], out team) == null) continue;
			ChallengeChangeTeam.RequestUpdate update = new ChallengeChangeTeam.RequestUpdate();
			update.userId = userIds[i];
			update.team = TeamToServer(team);
			updates.Add(update);
		}
		ChallengeChangeTeam.RequestParams request = new ChallengeChangeTeam.RequestParams();
		request.updates = updates.ToArray();
		ChallengeChangeTeam.Send(m_matchKey, request);
		Services.Get<EventManager>().SendEvent((int)EGameEvents.CreateMatch_MemberChanged, null);
	}

	/// <summary>
	/// The local player moves to the other team, if it has a free seat.
	/// </summary>
	public void SendChangeTeam()
	{
		TeamType current;
		if (m_members.Get(LocalUserId, out current) == null)
		{
			return;
		}
		TeamType other = current == TeamType.Blue ? TeamType.Red : TeamType.Blue;
		int otherCount = other == TeamType.Blue ? GetNumBluePlayers() : GetNumRedPlayers();
		if (otherCount >= m_teamSize)
		{
			return;
		}
		SwapMember(other, LocalUserId);
		UploadTeamData(new List<long> { LocalUserId });
	}

	/// <summary>
	/// Removes a player from the room, or one AI seat when the id is an AI's.
	/// </summary>
	public void RemovePlayer(long userId)
	{
		if (userId == Member.ID_RED_AI)
		{
			m_numRedAIs = Math.Max(0, m_numRedAIs - 1);
			SendBotsChanged();
			return;
		}
		if (userId == Member.ID_BLUE_AI)
		{
			m_numBlueAIs = Math.Max(0, m_numBlueAIs - 1);
			SendBotsChanged();
			return;
		}
		if (IsInMatchRoom())
		{
			ChallengeRemovePlayer.Send(m_matchKey, userId);
		}
		m_members.Remove(userId);
		m_inviteFriendIds.Remove(userId);
		Services.Get<EventManager>().SendEvent((int)EGameEvents.CreateMatch_MemberChanged, null);
	}

	public void SetImReady()
	{
		SetReady(true);
	}

	public void SetNotReady()
	{
		SetReady(false);
	}

	private void SetReady(bool ready)
	{
		TeamType team;
		Member me = m_members.Get(LocalUserId, out team);
		if (me == null)
		{
			return;
		}
		me.ready = ready;
		if (IsInMatchRoom())
		{
			SetChallengeReady.Send(m_matchKey, ready);
		}
		Services.Get<EventManager>().SendEvent((int)EGameEvents.CreateMatch_MemberChanged, null);
	}

	private static string TeamToServer(TeamType team)
	{
		return team == TeamType.Red ? "1" : "2";
	}

	private static TeamType TeamFromServer(string team)
	{
		return team == "1" ? TeamType.Red : TeamType.Blue;
	}

	#endregion

	#region Options

	public int GetOptionTeamSizeIndex()
	{
		return m_teamSize - 1;
	}

	public void SetOptionTeamSizeIndex(int index)
	{
		SetTeamSize(index + 1);
	}

	public int GetOptionMapIndex()
	{
		return m_mapIndex;
	}

	public void SetOptionMapIndex(int index)
	{
		m_mapIndex = Math.Max(0, Math.Min(MAP_NAME_TEXT_IDS.Length - 1, index));
		if (IsInMatchRoom() && IsMatchOwner())
		{
			UpdateChallenge.SendMap(m_matchKey, m_mapIndex);
		}
		Services.Get<EventManager>().SendEvent((int)EGameEvents.CreateMatch_OptionsChanged, null);
	}

	public int GetOptionDurationIndex()
	{
		return m_durationIndex;
	}

	public void SetOptionDurationIndex(int index)
	{
		m_durationIndex = Math.Max(0, Math.Min(MATCH_DURATIONS.Length - 1, index));
		if (IsInMatchRoom() && IsMatchOwner())
		{
			UpdateChallenge.SendDuration(m_matchKey, MATCH_DURATIONS[m_durationIndex]);
		}
		Services.Get<EventManager>().SendEvent((int)EGameEvents.CreateMatch_OptionsChanged, null);
	}

	/// <summary>
	/// The private-room arenas, in the order of the map option.
	/// </summary>
	private static List<StadiumResData> GetPrivateStadiums()
	{
		var result = new List<StadiumResData>();
		StadiumResDataRoot stadiums = Services.Get<ri.StadiumDataService>().stadiumData;
		if (stadiums == null || stadiums.stadiums == null)
		{
			return result;
		}
		for (int i = 0; i < stadiums.stadiums.Length; i++)
		{
			if (stadiums.stadiums[i].m_serverData != null && stadiums.stadiums[i].m_serverData.category == PRIVATE_ROOM_CATEGORY)
			{
				result.Add(stadiums.stadiums[i]);
			}
		}
		return result;
	}

	private static int GetMapStadiumId(int mapIndex)
	{
		List<StadiumResData> stadiums = GetPrivateStadiums();
		return mapIndex >= 0 && mapIndex < stadiums.Count ? stadiums[mapIndex].id : 0;
	}

	/// <summary>
	/// What a group match of the room's size costs.
	/// </summary>
	public int GetCost()
	{
		GroupMatchCostDataArray costs = Services.Get<MainGameDataManager>().m_GroupMatchCostData;
		if (costs == null)
		{
			return 0;
		}
		var cost = costs.GetDataByTeamNum(m_teamSize * 2);
		return cost != null ? cost.cost : 0;
	}

	public static string GetVSTextByTeamSize(int teamSize)
	{
		return string.Format("{0} VS {0}", teamSize);
	}

	public static string GetArenaNameByMapId(int mapId)
	{
		if (mapId < 0 || mapId >= MAP_NAME_TEXT_IDS.Length)
		{
			return string.Empty;
		}
		return LocalizationManager.Localize(MAP_NAME_TEXT_IDS[mapId]);
	}

	/// <summary>
	/// Seconds as minutes and seconds, e.g. 180 as "3:00".
	/// </summary>
	public static string ConvertMatchDurationToMins(int matchDuration)
	{
		return string.Format("{0}:{1:00}", matchDuration / 60, matchDuration % 60);
	}

	#endregion

	#region Invitations

	public void AddInviteFriendId(long userId)
	{
		if (!m_inviteFriendIds.Contains(userId))
		{
			m_inviteFriendIds.Add(userId);
		}
	}

	public void RemoveInviteFriendId(long userId)
	{
		m_inviteFriendIds.Remove(userId);
	}

	/// <summary>
	/// Invites a player into the local player's private room.
	/// </summary>
	public void InvitePlayerInMyRoom(long userId)
	{
		if (!IsInMatchRoom() || IsRoomFull())
		{
			return;
		}
		InviteJoinChallenge.RequestParams request = new InviteJoinChallenge.RequestParams();
		request.userIds = new long[] { userId };
		InviteJoinChallenge.Send(m_matchKey, request);
		AddInviteFriendId(userId);
	}

	/// <summary>
	/// An invitation from another player's room arrives: shown unless the inviter is blocked or
	/// the player is already in a room.
	/// </summary>
	public void InviteJoinRoomRecevied(NetworkDataManager.MatchMakingType matchType, string matchKey, long inviterId, string inviterName)
	{
		if (GetBlockInviterTime(inviterId) > 0f || m_status != LobbyStatus.Idle)
		{
			return;
		}
		MainUiManager.Instance.ShowRoomInviteUI(matchType, matchKey, inviterId, inviterName, WagerId);
	}

	/// <summary>
	/// Answers an invitation: accepting joins the room and opens it, declining tells the inviter.
	/// </summary>
	public void InviteJoinRoom(NetworkDataManager.MatchMakingType matchType, bool accept, long inviterId, string matchKey)
	{
		MainUiManager.Instance.HideRoomInviteUI();
		if (!accept)
		{
			new RejectInviteJoinChallenge().Send(matchKey);
			return;
		}
		new AcceptInviteJoinChallenge().Send(matchKey, (ELNONEX.HTTPRequests.CreateChallenge.ResponseData room) =>
		{
			if (room == null)
			{
				return;
			}
			SetRoom(room);
			Services.Get<IChatService>().JoinChannel(GetChannelId());
			Services.Get<NetworkDataManager>().CurrentMatchMakingType = matchType;
			Services.Get<EventManager>().SendEvent((int)EGameEvents.CreateMatch_InviteeJoinedRoom, null);
		});
	}

	/// <summary>
	/// A room code typed in or picked in the room browser, or a room link: the player joins
	/// that room and it opens.
	/// </summary>
	private EventResult OnJoinRoomByCode(object eventData)
	{
		InviteJoinRoom(NetworkDataManager.MatchMakingType.PRIVATE, true, 0L, (string)eventData);
		return null;
	}

	/// <summary>
	/// Makes the room the server describes the current room; the room screen reads it as it
	/// shows (its team panels are built then).
	/// </summary>
	private void SetRoom(ELNONEX.HTTPRequests.CreateChallenge.ResponseData room)
	{
		ResetRoom();
		m_status = LobbyStatus.InRoom;
		m_matchKey = room.key;
		m_teamSize = Math.Max(1, room.teamSize);
		m_mapIndex = room.mapId;
		m_durationIndex = Math.Max(0, Array.IndexOf(MATCH_DURATIONS, room.matchDuration));
		m_numRedAIs = room.team1Bots;
		m_numBlueAIs = room.team2Bots;
		if (room.creator != null)
		{
			m_ownerId = room.creator.userId;
			Member creator = m_members.Add(TeamFromServer(room.creator.team), room.creator.userId);
			creator.ready = room.creator.ready;
		}
		if (room.invitees != null)
		{
			for (int i = 0; i < room.invitees.Length; i++)
			{
				Member member = m_members.Add(TeamFromServer(room.invitees[i].team), room.invitees[i].userId);
				if (member != null)
				{
					member.ready = room.invitees[i].ready;
				}
			}
		}
	}

	public void AddInviteRoomBlocker(long inviterId)
	{
		m_blockedInviters[inviterId] = DateTime.UtcNow.AddSeconds(BLOCK_INVITER_TIME);
	}

	/// <summary>
	/// Seconds invitations from this inviter stay ignored.
	/// </summary>
	public float GetBlockInviterTime(long inviterId)
	{
		DateTime until;
		if (!m_blockedInviters.TryGetValue(inviterId, out until))
		{
			return 0f;
		}
		return Math.Max(0f, (float)(until - DateTime.UtcNow).TotalSeconds);
	}

	/// <summary>
	/// How long the block of an inviter lasts.
	/// </summary>
	public float GetBlockInviterTime()
	{
		return BLOCK_INVITER_TIME;
	}

	public void ChallengeAcceptClicked(GameEventTypes.MatchRoomChallengeUI invitation)
	{
		InviteJoinRoom(NetworkDataManager.MatchMakingType.PRIVATE, true, 0L, invitation.matchKey);
	}

	public void ChallengeDismissClicked(GameEventTypes.MatchRoomChallengeUI invitation)
	{
		InviteJoinRoom(NetworkDataManager.MatchMakingType.PRIVATE, false, 0L, invitation.matchKey);
	}

	/// <summary>
	/// An invited player said no.
	/// </summary>
	public void ChallengeDeclined(long userId)
	{
		RemoveInviteFriendId(userId);
		Services.Get<EventManager>().SendEvent((int)EGameEvents.CreateMatch_MemberChanged, null);
	}

	/// <summary>
	/// Challenges a player: a private room is opened and the player invited into it.
	/// </summary>
	public void ChallengePlayer(long userId)
	{
		Services.Get<NetworkDataManager>().CurrentMatchMakingType = NetworkDataManager.MatchMakingType.PRIVATE;
		Action invite = () =>
		{
			InvitePlayerInMyRoom(userId);
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Lobby_EnterCreateMatch, NetworkDataManager.MatchMakingType.PRIVATE);
		};
		if (IsInMatchRoom() && IsMatchOwner())
		{
			invite();
			return;
		}
		CreateRoom((success) =>
		{
			if (success)
			{
				invite();
			}
		});
	}

	#endregion

	#region Chat and sharing

	/// <summary>
	/// The room's chat channel; empty without a room.
	/// </summary>
	public string GetChannelId()
	{
		return string.IsNullOrEmpty(m_matchKey) ? string.Empty : ChatChannel.getNameForCreateMatchForRoomKey(m_matchKey);
	}

	public void LeaveChannel()
	{
		string channelId = GetChannelId();
		if (!string.IsNullOrEmpty(channelId))
		{
			Services.Get<IChatService>().LeaveChannel(channelId);
		}
	}

	public void SendChatMsg(string message)
	{
		if (string.IsNullOrEmpty(message) || string.IsNullOrEmpty(GetChannelId()))
		{
			return;
		}
		Services.Get<IChatService>().SendMessage(GetChannelId(), message);
	}

	public bool IsShareRoomAvailable()
	{
		return IsInMatchRoom() && DateTime.UtcNow >= m_shareRoomAvailableTime;
	}

	public void StartShareRoomCountdownTimer()
	{
		m_shareRoomAvailableTime = DateTime.UtcNow.AddSeconds(SHARE_ROOM_INTERVAL);
	}

	public float GetShareRoomCountdownRemainTime()
	{
		return Math.Max(0f, (float)(m_shareRoomAvailableTime - DateTime.UtcNow).TotalSeconds);
	}

	/// <summary>
	/// Posts the room code to the public chat, where players can join from it.
	/// </summary>
	public void CopyToChat()
	{
		if (!IsInMatchRoom())
		{
			return;
		}
		RichMsgShareRoom message = new RichMsgShareRoom();
		message.matchKey = m_matchKey;
		Services.Get<IChatService>().SendMessage(PUBLIC_CHANNEL, Tools.Json.ToJson(message));
	}

	/// <summary>
	/// Copies the room's link, for sharing through another app.
	/// </summary>
	public void CopyToApp()
	{
		if (IsInMatchRoom())
		{
			ELNONEX.Common.LaunchUrl.CopyRoomUrlToClipboard(m_matchKey);
		}
	}

	#endregion

	#region Start

	public void SaveTempMatchData(long[] teammates, MatchPlayerData playerData, int teamSize)
	{
		m_tempTeammates = teammates;
		m_tempPlayerData = playerData;
		m_tempTeamSize = teamSize;
	}

	/// <summary>
	/// The local player's car and parts, as matchmaking passes them to the game server.
	/// </summary>
	private static MatchPlayerData CreateMatchPlayerData()
	{
		LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer();
		MatchPlayerData data = new MatchPlayerData();
		data.SelectCarId = localPlayer.GetSelectedCarId();
		data.PlayerName = localPlayer.Name;
		data.SelectedTopperSku = localPlayer.GetSelectedTopperSku();
		data.SelectedWheelSku = localPlayer.GetSelectedWheelSku();
		return data;
	}

	private long[] GetTeammates()
	{
		var teammates = new List<long>();
		foreach (TeamType team in new[] { TeamType.Red, TeamType.Blue })
		{
			List<Member> members = m_members.GetMembersByTeam(team);
			if (members == null) continue;
			for (int i = 0; i < members.Count; i++)
			{
				if (members[i].id != LocalUserId && members[i].id > 0)
				{
					teammates.Add(members[i].id);
				}
			}
		}
		return teammates.ToArray();
	}

	private void StartMatchmaking(NetworkDataManager.MatchMakingType type, int wager)
	{
		Services.Get<NetworkDataManager>().CurrentMatchMakingType = type;
		Services.Get<NetworkDataManager>().GameMode = GameMode.Normal;
		m_status = LobbyStatus.InMatchmakingQueue;
		SendMatchMakingStart.Send(type, GetTeammates(), CreateMatchPlayerData(), m_teamSize, wager);
	}

	public void StartQuickMatch()
	{
		StartMatchmaking(NetworkDataManager.MatchMakingType.QUICK, 0);
	}

	public void StartRankMatch()
	{
		StartMatchmaking(NetworkDataManager.MatchMakingType.EVENT, 0);
	}

	public void StartWagerMatch()
	{
		StartMatchmaking(NetworkDataManager.MatchMakingType.WAGER, WagerId);
	}

	/// <summary>
	/// A wager arena was picked on the wager screen: when the player can pay its entry fee, the
	/// room of a wager match opens.
	/// </summary>
	private EventResult OnWagerMatchSelected(object eventData)
	{
		int wagerId = Convert.ToInt32(eventData);
		if (!Services.Get<ri.StadiumDataService>().IsPopupEnoughEntryFee(wagerId))
		{
			return null;
		}
		WagerId = wagerId;
		Services.Get<EventManager>().SendEvent((int)EGameEvents.Lobby_EnterCreateMatch, NetworkDataManager.MatchMakingType.WAGER);
		return null;
	}

	/// <summary>
	/// The owner starts the private match; the server then places it on a game server and
	/// everyone in the room is sent there.
	/// </summary>
	public void StartPrivateMatch()
	{
		if (!IsInMatchRoom() || !IsMatchOwner())
		{
			return;
		}
		StartChallenge.Send(m_matchKey);
	}

	/// <summary>
	/// Starts the match the room was opened for.
	/// </summary>
	public void StartPressed()
	{
		switch (Services.Get<NetworkDataManager>().CurrentMatchMakingType)
		{
			case NetworkDataManager.MatchMakingType.QUICK:
			case NetworkDataManager.MatchMakingType.GREEN:
				StartQuickMatch();
				break;
			case NetworkDataManager.MatchMakingType.EVENT:
				StartRankMatch();
				break;
			case NetworkDataManager.MatchMakingType.WAGER:
				StartWagerMatch();
				break;
			default:
				StartPrivateMatch();
				break;
		}
	}

	private EventResult OnMatchmakingStarted(object eventData)
	{
		MatchmakingStarted started = eventData as MatchmakingStarted;
		m_status = LobbyStatus.InMatchmakingQueue;
		if (started != null && !string.IsNullOrEmpty(started.matchDomain))
		{
			m_pendingDomain = started.matchDomain;
		}
		return null;
	}

	private EventResult OnMatchmakingEnded(object eventData)
	{
		if (m_status == LobbyStatus.InMatchmakingQueue)
		{
			m_status = LobbyStatus.InRoom;
		}
		m_pendingDomain = string.Empty;
		return null;
	}

	/// <summary>
	/// Matchmaking proposed a match: the queued player answers ready for it.
	/// </summary>
	private EventResult OnMatchmakingMatchPending(object eventData)
	{
		MatchmakingPending pending = eventData as MatchmakingPending;
		if (pending == null || m_status != LobbyStatus.InMatchmakingQueue)
		{
			return null;
		}
		new SendMatchMakingReady().Send(pending.matchId, null);
		return null;
	}

	/// <summary>
	/// Matchmaking found a match: the game server's address goes to the match loading.
	/// </summary>
	private EventResult OnMatchmakingMatchReady(object eventData)
	{
		MatchmakingMatchReady ready = eventData as MatchmakingMatchReady;
		if (ready == null)
		{
			return null;
		}
		m_pendingDomain = string.Empty;
		SeatMatchSides(ready);
		StartLoadingMatch(ready.host, ready.port);
		return null;
	}

	/// <summary>
	/// The match's sides seat its players: the local player's side on Blue, the other on Red; where the local player
	/// plays on neither (the load test's robots), the first side on Blue.
	/// </summary>
	public void SeatMatchSides(MatchmakingMatchReady ready)
	{
		int blue = ready.sides == null ? 0 : Math.Max(0, Array.FindIndex(ready.sides, side => Array.Exists(side, player => player.userId == LocalUserId)));
		for (int side = 0; ready.sides != null && side < ready.sides.Length; side++)
		{
			foreach (sidesData player in ready.sides[side])
			{
				m_members.Add(side == blue ? TeamType.Blue : TeamType.Red, player.userId);
			}
		}
	}

	/// <summary>
	/// The private match was placed on a game server: the room's set-up goes with the player,
	/// so the server builds the match the room chose.
	/// </summary>
	private EventResult OnServerConnectRequest(object eventData)
	{
		GameEventTypes.ChallengeStartedData started = eventData as GameEventTypes.ChallengeStartedData;
		if (started == null || started.matchKey != m_matchKey)
		{
			return null;
		}

		NetworkDataManager networkData = Services.Get<NetworkDataManager>();
		SetUpCustomMatch.Data setup = new SetUpCustomMatch.Data();
		setup.stadiumId = (ushort)GetMapStadiumId(m_mapIndex);
		setup.stadiumResId = setup.stadiumId;
		setup.teamSize = (byte)m_teamSize;
		setup.gameMode = GameMode.Normal;
		setup.hostUserId = m_ownerId;
		setup.matchTimeInSec = (ushort)MATCH_DURATIONS[m_durationIndex];
		var seats = new List<SetUpCustomMatch.PlayerData>();
		foreach (TeamType team in new[] { TeamType.Red, TeamType.Blue })
		{
			List<Member> members = m_members.GetMembersByTeam(team);
			for (int i = 0; members != null && i < members.Count; i++)
			{
				SetUpCustomMatch.PlayerData seat = new SetUpCustomMatch.PlayerData();
				seat.userID = members[i].id;
				seat.team = (byte)team;
				seats.Add(seat);
			}
			int aiCount = team == TeamType.Red ? m_numRedAIs : m_numBlueAIs;
			for (int i = 0; i < aiCount; i++)
			{
				SetUpCustomMatch.PlayerData seat = new SetUpCustomMatch.PlayerData();
				seat.userID = team == TeamType.Red ? Member.ID_RED_AI : Member.ID_BLUE_AI;
				seat.team = (byte)team;
				seats.Add(seat);
			}
		}
		setup.players = seats.ToArray();
		networkData.CustomMatch = setup;
		networkData.IsCustomMatch = true;
		networkData.GameMode = GameMode.Normal;

		StartLoadingMatch(started.host, started.port);
		return null;
	}

	private void StartLoadingMatch(string host, int port)
	{
		m_status = LobbyStatus.Idle;
		LeaveChannel();
		MatchLoaingEventStartData loadingData = new MatchLoaingEventStartData();
		loadingData.GameModeValue = GameMode.Normal;
		loadingData.ServerAddress = host;
		loadingData.Port = port;
		if (Services.Get<NetworkDataManager>().CurrentMatchMakingType == NetworkDataManager.MatchMakingType.WAGER)
		{
			ri.StadiumDataService.EntryFeeData entryFee = Services.Get<ri.StadiumDataService>().GetStadiumEntryFee(WagerId);
			if (entryFee != null)
			{
				loadingData.CurrencyType = entryFee.type;
				loadingData.Wager = entryFee.cost;
				loadingData.TotalWager = entryFee.win;
			}
		}
		Services.Get<EventManager>().SendEvent((int)EGameEvents.MATCH_LOADING_START, loadingData);
	}

	#endregion

	#region Room updates from the realtime service

	private EventResult OnChallengePlayerJoined(object eventData)
	{
		if (eventData == null || !IsInMatchRoom())
		{
			return null;
		}
		long userId = Convert.ToInt64(eventData);
		TeamType team = GetNumBluePlayers() <= GetNumRedPlayers() ? TeamType.Blue : TeamType.Red;
		m_members.Add(team, userId);
		RemoveInviteFriendId(userId);
		Services.Get<EventManager>().SendEvent((int)EGameEvents.CreateMatch_MemberChanged, null);
		return null;
	}

	private EventResult OnChallengePlayerLeft(object eventData)
	{
		if (eventData == null || !IsInMatchRoom())
		{
			return null;
		}
		long userId = Convert.ToInt64(eventData);
		if (userId == LocalUserId)
		{
			// Dismissed by the owner.
			Quit(false);
			return null;
		}
		m_members.Remove(userId);
		Services.Get<EventManager>().SendEvent((int)EGameEvents.CreateMatch_PlayerLeft, userId);
		Services.Get<EventManager>().SendEvent((int)EGameEvents.CreateMatch_MemberChanged, null);
		return null;
	}

	private EventResult OnChallengePlayerTeamChanged(object eventData)
	{
		GameEventTypes.ChallengePlayerTeamChangedData data = eventData as GameEventTypes.ChallengePlayerTeamChangedData;
		if (data == null || !IsInMatchRoom())
		{
			return null;
		}
		SwapMember(TeamFromServer(data.team), data.userId);
		Services.Get<EventManager>().SendEvent((int)EGameEvents.CreateMatch_MemberChanged, null);
		return null;
	}

	private EventResult OnChallengeReadyStateUpdated(object eventData)
	{
		GameEventTypes.ChallengeReadyStateUpdatedData data = eventData as GameEventTypes.ChallengeReadyStateUpdatedData;
		if (data == null || !IsInMatchRoom())
		{
			return null;
		}
		TeamType team;
		Member member = m_members.Get(data.userId, out team);
		if (member != null)
		{
			member.ready = data.ready;
			Services.Get<EventManager>().SendEvent((int)EGameEvents.CreateMatch_MemberChanged, null);
		}
		return null;
	}

	private EventResult OnChallengeTeamSizeUpdated(object eventData)
	{
		if (eventData != null && IsInMatchRoom() && !IsMatchOwner())
		{
			m_teamSize = Convert.ToInt32(eventData);
			SendRoomChanged();
		}
		return null;
	}

	private EventResult OnChallengeMapUpdated(object eventData)
	{
		if (eventData != null && IsInMatchRoom() && !IsMatchOwner())
		{
			m_mapIndex = Convert.ToInt32(eventData);
			Services.Get<EventManager>().SendEvent((int)EGameEvents.CreateMatch_OptionsChanged, null);
		}
		return null;
	}

	private EventResult OnChallengeDurationUpdated(object eventData)
	{
		if (eventData != null && IsInMatchRoom() && !IsMatchOwner())
		{
			m_durationIndex = Math.Max(0, Array.IndexOf(MATCH_DURATIONS, Convert.ToInt32(eventData)));
			Services.Get<EventManager>().SendEvent((int)EGameEvents.CreateMatch_OptionsChanged, null);
		}
		return null;
	}

	/// <summary>
	/// team1 is Red, team2 Blue.
	/// </summary>
	private EventResult OnChallengeTeamBotsUpdated(object eventData)
	{
		GameEventTypes.ChallengeTeamBotsUpdatedData data = eventData as GameEventTypes.ChallengeTeamBotsUpdatedData;
		if (data != null && IsInMatchRoom() && !IsMatchOwner())
		{
			m_numRedAIs = data.teamRedBots;
			m_numBlueAIs = data.teamBlueBots;
			Services.Get<EventManager>().SendEvent((int)EGameEvents.CreateMatch_MemberChanged, null);
		}
		return null;
	}

	private EventResult OnChallengeCanceled(object eventData)
	{
		if (IsInMatchRoom() && (eventData as string) == m_matchKey)
		{
			Quit(false);
		}
		return null;
	}

	private EventResult OnChallengeFound(object eventData)
	{
		ELNONEX.HTTPRequests.CreateChallenge.ResponseData room = eventData as ELNONEX.HTTPRequests.CreateChallenge.ResponseData;
		if (room != null && room.key == m_matchKey)
		{
			SetRoom(room);
			SendRoomChanged();
		}
		return null;
	}

	/// <summary>
	/// Back from the background the room may have changed, so it is read again.
	/// </summary>
	public void OnAppPause(bool pauseStatus)
	{
		if (!pauseStatus && IsInMatchRoom())
		{
			FindChallenge.Send(m_matchKey);
		}
	}

	#endregion

	#region PvP servers

	private EventResult OnUpdatePvpServers(object eventData)
	{
		PvpServerData serverData = eventData as PvpServerData;
		if (serverData == null || serverData.data == null)
		{
			return null;
		}
		if (serverData.data.locations != null)
		{
			m_pvpServers = serverData.data.locations;
		}
		m_pendingDomain = serverData.data.pendingDomain ?? string.Empty;
		return null;
	}

	public IList<SinglePvpServerData> GetPvpServerDataList()
	{
		return m_pvpServers;
	}

	/// <summary>
	/// The ping address of the region the player plays in.
	/// </summary>
	public string GetCurrentPingServerAddress()
	{
		string region = ServiceLocator<GameSettingsService>.Instance.Data.PvpServer;
		for (int i = 0; i < m_pvpServers.Length; i++)
		{
			if (m_pvpServers[i].name == region)
			{
				return m_pvpServers[i].ping;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// The region where the player is queued for a match; empty when not queued.
	/// </summary>
	public string GetPvpServerPendingDomain()
	{
		return m_pendingDomain;
	}

	#endregion
}
