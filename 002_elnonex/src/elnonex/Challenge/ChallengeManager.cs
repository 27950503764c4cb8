/*
 * Tracks challenge and private-match invitations for the local player and drives a small state
 * machine from game events. The constructor subscribes handlers to challenge, network and
 * user-status events. Incoming challenge data, whether from RealTimeTransportLayer or from a
 * started match room, funnels into HandleChallengeUpdated, which stores it by id and routes it to
 * creator, invitee or group-match handling. Outgoing requests and cancels go through the
 * ITransportLayer passed in. Online-status subscriptions are tracked per challenge, so a player
 * going offline marks a pending challenge of theirs as canceled. The last handled challenge id is
 * persisted in PlayerPrefs, so that id is not routed again.
 */
using UnityEngine;
using System.Collections.Generic;
using ELNONEX.Networking;
using ELNONEX.Networking.Realtime;
using ELNONEX.HTTPRequests;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.Service;
using ELNONEX.Networking.Client;
using ELNONEX.Networking.Messages;

namespace ELNONEX.Challenge
{
	public class ChallengeManager
	{
		// ====================================================================== //
		// Constant Variables
		// ====================================================================== //
		private const string PREVIOUS_CLIENT_CHALLENGE_ID = "PREVIOUS_CLIENT_CHALLENGE_ID";

		// ====================================================================== //
		// Variables
		// ====================================================================== //
		private Dictionary<long, Data> m_challenges = new Dictionary<long, Data>();
		/// <summary>
		/// Per challenge id, the user ids whose status subscription succeeded. UnsubscribeFromUsers
		/// releases exactly these when the challenge is canceled or starts.
		/// </summary>
		private Dictionary<long, List<long>> m_challengeUserSubscriptions = new Dictionary<long, List<long>>();

		/// <summary>
		/// The challenge this client is acting on. Zero means none, and state resets to Idle only
		/// when the id being rejected or canceled equals this one.
		/// </summary>
		private long m_selectedChallenge;
		/// <summary>
		/// Guards re-entry: issue and group-match requests are ignored while RequestingChallenge,
		/// and accept requests are ignored while AcceptingChallenge.
		/// </summary>
		private State m_state;
		private GameEventListener m_eventListener;
		private ITransportLayer m_transportLayer;

		// ====================================================================== //
		// Functions
		// ====================================================================== //

		// ====================================================================== //
		#region Initialization & Shutdown
		// ====================================================================== //
		public ChallengeManager(ITransportLayer sender)
		{
			m_transportLayer = sender;

			// All subscriptions belong to this listener, and the finalizer destroys it to drop
			// them.
			m_eventListener = new GameEventListener();
			m_eventListener.ListenForEvent(EGameEvents.Challenge_Issue, HandleChallengeIssued);
			m_eventListener.ListenForEvent(EGameEvents.Challenge_StartGroupMatch, HandleStartGroupMatch);
			m_eventListener.ListenForEvent(EGameEvents.Challenge_Accept, HandleChallengeAccepted);
			m_eventListener.ListenForEvent(EGameEvents.Challenge_Reject, HandleChallengeRejected);
			m_eventListener.ListenForEvent(EGameEvents.Challenge_DataUpdated, HandleChallengeUpdated);
			m_eventListener.ListenForEvent(EGameEvents.Challenge_CancelPrivateMatch, HandleCancelPrivateMatch, 1000);
			m_eventListener.ListenForEvent(EGameEvents.NetworkClient_SetupMatchInfo, HandleMatchInfoSetup);
			m_eventListener.ListenForEvent(EGameEvents.User_StatusChanged, OnUserStatusChanged);
			m_eventListener.ListenForEvent(EGameEvents.Network_MatchRoomStarted, HandleMatchRoomStarted, 99);
		}

		/// <summary>
		/// A finalizer runs at garbage collection, not at a fixed point, so the handlers stay
		/// registered until the collector reaches this object.
		/// </summary>
		~ChallengeManager()
		{
			if (m_eventListener != null)
			{
				m_eventListener.Destroy();
				m_eventListener = null;
			}
		}
		#endregion

		// ====================================================================== //
		#region Util Functions
		// ====================================================================== //
		public void AllowToBeChallenged(bool allowToBeChallenged)
		{
			// Updates the profile flag first and sends SetAllowChallenge only when the value
			// changes, so repeated calls with the same value send nothing.
			var localPlayer = Services.Get<PlayerManager>().GetLocalPlayer();

			// With no player, profile or profile data, the call logs an error and changes nothing.
			if (localPlayer == null || localPlayer.GetProfile() == null || localPlayer.GetProfile().data == null)
			{
				RiDebug.LogError("Can't change player's challenge allowed setting, player doesn't exist!");
				return;
			}

			var profileData = localPlayer.GetProfile().data;
			bool curAllowToBeChallenged = profileData.AreChallengesEnabled;

			if (allowToBeChallenged == curAllowToBeChallenged)
			{
				return;
			}

			profileData.AreChallengesEnabled = allowToBeChallenged;
			SetAllowChallenge.Send(allowToBeChallenged);
		}

		public Data GetCurrentChallenge()
		{
			// Returns null when nothing is selected, when the id is not stored or when the state
			// is Idle. A rejected selected challenge stops being current even though its data
			// stays in m_challenges.
			if (m_selectedChallenge == 0 || !m_challenges.ContainsKey(m_selectedChallenge) || m_state == State.Idle)
			{
				return null;
			}

			return m_challenges[m_selectedChallenge];
		}

		public Data GetChallengeData(long challengeID)
		{
			if (m_challenges.ContainsKey(challengeID))
			{
				return m_challenges[challengeID];
			}

			return null;
		}

		private void Reject(long challengeId, float delay)
		{
			// Rejects after delay seconds by raising Challenge_Reject, so the request lands in
			// HandleChallengeRejected just like a user's reject.
			Services.Get<TimerManager>().Schedule(delay, (Timer timer) =>
			{
				            Services.Get<EventManager>().SendEvent((int)EGameEvents.Challenge_Reject, challengeId);
			}
			);
		}
		#endregion

		// ====================================================================== //
		#region Callback Functions
		// ====================================================================== //
		private EventResult HandleChallengeUpdated(object data)
		{
			var challenge = (Data)data;

			if (data == null)
			{
				return null;
			}

			// A known id is only checked for cancel or start transitions. A new id is stored
			// before the duplicate check below, so even a skipped challenge can later be looked up
			// by id.
			if (m_challenges.ContainsKey(challenge.id))
			{
				UpdateChallenge(challenge);
			}
			else
			{
				m_challenges[challenge.id] = challenge;

				// A match with the saved id returns before any subscription, UI or auto-reply.
				if (IsPreviousClientChallengeId(challenge.id))
				{
					return null;
				}

				// Overwrites the saved id, so only the most recent one is remembered.
				SavePreviousClientChallengeId(challenge.id);

				long userId = Services.Get<PlayerManager>().GetLocalPlayer().UserId;
				SubscribeToUsers(challenge);

				// The creator connects straight away, an invitee gets an invitation or an
				// automatic reply, and anyone else falls through to group-match processing.
				if (challenge.creatorId == userId)
				{
					ProcessCreatorInvitation(challenge);
				}
				else if (challenge.IsInInvitee(userId))
				{
					if (!Services.Get<ChatManager>().IsMutedUser(challenge.creatorId))
					{
						if (!Services.Get<CreateMatchService>().IsInMatchRoom())
							ProcessInviteeInvitation(challenge);
						else
						{
							// Inside a match room, an invite from the room owner is accepted
							// automatically after 3 seconds while the loading indicator shows. An
							// invite from anyone else is rejected after 1 second.
							if (Services.Get<CreateMatchService>().GetMatchOwnerId() == challenge.creatorId)
							{
								Services.Get<EventManager>().SendEvent((int)EGameEvents.Challenge_QuickMatchLoading, true);

								Services.Get<TimerManager>().Schedule(3.0f, (Timer t) =>
								{
									Services.Get<EventManager>().SendEvent((int)EGameEvents.Challenge_Accept, challenge.id);
									RiDebug.Log("[Challenge] Auto accpet the challenge from create match system");
								});
							}
							else
							{
								Reject(challenge.id, 1.0f);
							}
						}
					}
					else
					{
						// Invites from muted creators are rejected after 1 second without showing
						// anything.
						Reject(challenge.id, 1.0f);
						RiDebug.Log("[Challenge] Auto reject the challenge request from muted players");
					}
				}
				else
				{
					ProcessGroupMatch(challenge);
				}
			}

			return null;
		}

		private EventResult OnUserStatusChanged(object evtData)
		{
			var userStatus = (GameEventTypes.UserStatusChanged)evtData;

			// Only Offline transitions are handled, and every other status is ignored.
			if (userStatus.status != OnlineStatusChecker.UserStatus.Offline)
			{
				return null;
			}

			foreach (var kvp in m_challenges)
			{
				Data data = kvp.Value;
				// Challenges that have already started or been canceled are skipped. The first
				// remaining one that lists the user as creator or invitee ends the loop, so at
				// most one challenge changes per event.
				if (data.HasStarted() || data.HasBeenCanceled())
				{
					continue;
				}

				bool hasUser = (data.creatorId == userStatus.userId);

				if (!hasUser)
				{
					for (int i = 0; i < data.invitees.Length; i++)
					{
						if (data.invitees[i].userId == userStatus.userId)
						{
							hasUser = true;
							break;
						}
					}
				}

				if (hasUser)
				{
					// A copy is edited so UpdateChallenge can compare the stored, uncanceled
					// instance with a canceled one and detect the transition.
					var updatedData = new Data(data);

					// Don't let users cancel open challenges
					if (data.isOpenChallenge && userStatus.userId != data.creatorId)
					{
						return null;
					}


					updatedData.canceledTime = Services.Get<RTAService>().GetServerEpocTime();
					// The method returns right after this, so the foreach does not go on after
					// m_challenges has been written.
					UpdateChallenge(updatedData);

					return null;
				}
			}

			return null;
		}

		private EventResult HandleStartGroupMatch(object p_eventData)
		{
			// A repeated start is ignored while a request is pending. Only a reject or cancel of
			// the selected challenge moves the state back to Idle.
			if (m_state == State.RequestingChallenge)
			{
				return null;
			}

			m_state = State.RequestingChallenge;

			var playerData = p_eventData as GameEventTypes.GroupMatchPlayerData;

			// Group matches always use STAR_LAKE and carry the event's team size, open flag and
			// quick-friends fields.
			var data = new Data()
			{
				invitees = playerData.GetOtherPlayers().ToArray(),
				teamSize = playerData.teamSize,
				arenaId = (int)AreaIdAndAreaRes.AreaType.STAR_LAKE,
				isOpenChallenge = playerData.isOpenChallenge,
				quickFriendsMatchChannelName = playerData.quickFriendsMatchChannelName,
				quickFriendsMatchTeamSizeText = playerData.quickFriendsMatchTeamSizeText
			};

			// set this just before sending data
			if (!string.IsNullOrEmpty(playerData.quickFriendsMatchChannelName))
			{
				// With a quick-friends channel, the invitees are replaced by the quick-friend
				// match players.
				data.invitees = playerData.GetQuickFriendMatchPlayers().ToArray();
			}

			m_transportLayer.Send(data);

			// The loading indicator stays up until an accept or a private-match cancel hides it.
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Challenge_QuickMatchLoading, true);

			return null;
		}

		private EventResult HandleChallengeIssued(object eventData)
		{
			if (m_state == State.RequestingChallenge)
			{
				return null;
			}

			m_state = State.RequestingChallenge;

			var issueData = (IssueChallengeData)eventData;
			// Builds a one-invitee challenge in BULL_RUN. Its custom-match setup is stored on
			// NetworkDataManager before the request goes out.
			var data = new Data()
			{
				invitees = new Player[1],
				arenaId = (int)AreaIdAndAreaRes.AreaType.BULL_RUN
			};

			var player = new Player();
			player.userId = issueData.UserId;
			player.playerName = issueData.UserName;
			data.invitees[0] = player;

			SetupChallengeCustomData(player);
			m_transportLayer.Send(data);
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Challenge_QuickMatchLoading, true);

			return null;
		}

		private void UnsubscribeFromUsers(long challengeId)
		{
			List<long> users;
			// The entry is removed after unsubscribing, so a second call for the same id does
			// nothing.
			if (m_challengeUserSubscriptions.TryGetValue(challengeId, out users))
			{
				var checker = Services.Get<OnlineStatusChecker>();
				for (int i = 0; i < users.Count; i++)
				{
					checker.UnsubscribeFromUser(users[i]);
				}
				m_challengeUserSubscriptions.Remove(challengeId);
			}
		}

		private void SubscribeToUsers(Data challenge)
		{
			var users = new List<long>();
			var checker = Services.Get<OnlineStatusChecker>();

			// An id is recorded only when SubscribeToUser returns true, so the later unsubscribe
			// mirrors the successful subscriptions. Null invitee slots are skipped.
			if (checker.SubscribeToUser(challenge.creatorId))
			{
				users.Add(challenge.creatorId);
			}

			for (int i = 0; i < challenge.invitees.Length; i++)
			{
				var invitee = challenge.invitees[i];
				if (invitee == null)
				{
					continue;
				}
				if (checker.SubscribeToUser(invitee.userId))
				{
					users.Add(invitee.userId);
				}
			}

			m_challengeUserSubscriptions[challenge.id] = users;
		}

		private void SetupChallengeCustomData(Player player)
		{
			Services.Get<NetworkDataManager>().IsCustomMatch = true;
			var data = new SetUpCustomMatch.Data();
			// There are two slots: index 0 is the local player on BLUE and index 1 is the
			// challenged player on RED, in a 180-second match in BULL_RUN.
			data.players = new SetUpCustomMatch.PlayerData[2];

			var playerToAdd = new SetUpCustomMatch.PlayerData();
			playerToAdd.userID = Services.Get<PlayerManager>().GetLocalPlayer().UserId;
			playerToAdd.team = (byte)ri.MainGame.TeamType.BLUE;
			playerToAdd.playerName = Services.Get<PlayerManager>().GetLocalPlayer().Name;

			data.players[0] = playerToAdd;

			var enemy = new SetUpCustomMatch.PlayerData();
			enemy.userID = player.userId;
			enemy.team = (byte)ri.MainGame.TeamType.RED;
			enemy.playerName = player.playerName;

			data.players[1] = enemy;

			data.stadiumId = (byte)AreaIdAndAreaRes.AreaType.BULL_RUN;
			data.stadiumResId = 1;
			data.teamSize = 1; // 1v1
			data.matchTimeInSec = 180;

			Services.Get<NetworkDataManager>().CustomMatch = data;
		}

		private EventResult HandleChallengeAccepted(object eventData)
		{
			if (m_state == State.AcceptingChallenge)
			{
				return null;
			}

			// The loading indicator is closed before the lookup, so an unknown id still ends
			// loading but changes nothing else.
			Services.Get<EventManager>().SendEvent((int)EGameEvents.LobbySetUp_QuickMatchLoadingEnd, null);

			long challengeId = (long)eventData;
			Data data = GetChallengeData(challengeId);

			if (data == null)
			{
				return null;
			}

			// The accepted challenge becomes selected, and connecting starts before the invitation
			// UI is hidden.
			m_state = State.WaitingForPlayers;
			m_selectedChallenge = challengeId;
			ConnectToMatch(data);
			IgnoreChallenge(challengeId);
			return null;
		}

		private EventResult HandleMatchInfoSetup(object data)
		{
			// Advances only from WaitingForMatchReady, the state set in ProcessCreatorInvitation,
			// so a creator reaches WaitingForPlayers once match info arrives.
			if (m_state!= State.WaitingForMatchReady)
			{
				return null;
			}

			m_state = State.WaitingForPlayers;
			return null;
		}

		private EventResult HandleCancelPrivateMatch(object eventData)
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Challenge_QuickMatchLoading, false);

			// A null payload, which RealTimeTransportLayer sends after a failed create, only
			// clears loading. It returns an EventResult built with true instead of null.
			if (eventData == null)
			{
				return new EventResult(true);
			}

			var challengeId = (long)eventData;

			// The state resets only for the selected challenge, but the cancel request and UI
			// cleanup happen for any id.
			if (m_selectedChallenge == challengeId)
			{
				m_state = State.Idle;
			}
			m_transportLayer.Cancel(challengeId);
			IgnoreChallenge(challengeId);
			return null;
		}

		private EventResult HandleChallengeRejected(object eventData)
		{
			long id = (long)eventData;
			HandleRcvRejectMatch(id);

			// If the challenge is an open challenge, only delete it when the creator cancels
			var data = m_challenges[id];
			if (data.isOpenChallenge)
			{
				var userId = Services.Get<PlayerManager>().GetLocalPlayer().UserId;
				if (userId != data.creatorId)
				{
					return null;
				}
			}

			// Sent unless a non-creator rejects an open challenge, which then stays alive for the
			// other players.
			m_transportLayer.Cancel(id);

			return null;
		}
		#endregion

		// ====================================================================== //
		#region Customs Functions
		// ====================================================================== //
		private void UpdateChallenge(Data challenge)
		{
			// Precondition: the id is already stored. Only two transitions act: newly canceled and
			// newly started. A cancel is checked first, so an update that is both takes the cancel
			// path. Any other update is dropped without replacing the stored copy.
			var existingData = m_challenges[challenge.id];

			if (!existingData.HasBeenCanceled() && challenge.HasBeenCanceled())
			{
				UnsubscribeFromUsers(challenge.id);
				m_challenges[challenge.id] = challenge;
				Services.Get<EventManager>().SendEvent((int)EGameEvents.Challenge_Updated, challenge.id);
				// A canceled challenge is announced and then cleared the same way as a received
				// reject.
				HandleRcvRejectMatch(challenge.id);
				return;
			}

			if (!existingData.HasStarted() && challenge.HasStarted())
			{
				UnsubscribeFromUsers(challenge.id);
				m_challenges[challenge.id] = challenge;
				IgnoreChallenge(challenge.id);
			}
		}

		/// <summary>
		/// Process the matchData information and start a match
		/// </summary>
		/// <param name="matchData">Match data form server</param>
		private void ProcessGroupMatch(Data matchData)
		{
			long id = Services.Get<PlayerManager>().GetLocalPlayer().UserId;
			// Only a non-creator invitee is handled. It starts from an empty custom match that
			// carries just the team size, then shows the normal invitation.
			if (matchData.creatorId != id && matchData.IsInInvitee(id))
			{
				Services.Get<NetworkDataManager>().IsCustomMatch = true;
				Services.Get<NetworkDataManager>().CustomMatch = new SetUpCustomMatch.Data();
				Services.Get<NetworkDataManager>().CustomMatch.teamSize = (byte)matchData.teamSize;

				ProcessInviteeInvitation(matchData);
			}
			else
			{
				RiDebug.LogError("failed to process group match!");
			}
		}

		private void ConnectToMatch(Data challengeData)
		{
			// A null result from EnterChallengeMatch is treated as not handled yet. The attempt
			// repeats every 0.3 seconds, with the challenge data carried on the timer.
			var result = Services.Get<EventManager>().SendEvent((int)EGameEvents.EnterChallengeMatch, challengeData);
			if (result == null)
			{
				Services.Get<TimerManager>().Schedule(0.3f, RetryConnectToMatch, challengeData);
			}
		}

		private void RetryConnectToMatch(Timer timer)
		{
			var result = Services.Get<EventManager>().SendEvent((int)EGameEvents.EnterChallengeMatch, timer.Data);
			if (result == null)
			{
				// Resets and re-adds the same timer, so retries continue with no count limit until
				// a listener returns a result.
				timer.Reset();
				Services.Get<TimerManager>().Add(timer);
			}
		}

		private void ProcessCreatorInvitation(Data challenge)
		{
			// If a dedicated client is already connected, the challenge is only hidden. Otherwise
			// the creator waits for match info and connects.
			if (Services.Has<DedicatedClient>() &&
				Services.Get<DedicatedClient>().IsConnect())
			{
				RiDebug.LogWarning("have connect to server, ignore");
				IgnoreChallenge(challenge.id);
				return;
			}
			m_state = State.WaitingForMatchReady;
			m_selectedChallenge = challenge.id;
			ConnectToMatch(challenge);
			IgnoreChallenge(challenge.id);
			
		}

		private void ProcessInviteeInvitation(Data challenge)
		{
			string text = string.Format(LocalizationManager.Localize((int)STR.CHALLENGED_YOU), challenge.creatorName);

			// The challenge host and port are stored in NetworkDataManager as SpectatorHost and
			// SpectatorPort before the invitation shows.
			Services.Get<NetworkDataManager>().SpectatorHost = challenge.host;
			Services.Get<NetworkDataManager>().SpectatorPort = challenge.port;


			Services.Get<EventManager>().SendEvent((int)EGameEvents.Challenge_SetInvitation, new GameEventTypes.ChallengeSetupInvitationUI()
			{
				show = true,
				text = text,
				challengeId = challenge.id,
				members = challenge.GetPlayers(),
				teamSize = challenge.teamSize
			});
			RiDebug.Log("Added new item for challenge");

			// Selecting the challenge here lets a later reject or cancel of this id reset the
			// state to Idle.
			m_state = State.InvitedToMatch;
			m_selectedChallenge = challenge.id;

			// quickfriends
			if (!string.IsNullOrEmpty(challenge.quickFriendsMatchChannelName))
			{
				RiDebug.Log("doing quickmatch");
				Services.Get<EventManager>().SendEvent((int)EGameEvents.QuickFriend_InvitedToMatch, new GameEventTypes.QuickFriendsMatchData()
				{
					creatorName = challenge.creatorName,
					creatorId = challenge.creatorId,
					channlID = challenge.quickFriendsMatchChannelName,
					teamsizeText = challenge.quickFriendsMatchTeamSizeText,
					challengeID = challenge.id
				});
			}
		}

		private void IgnoreChallenge(long challengeId)
		{
			// Hides both the invitation panel and any quick-friends invite for this id, and leaves
			// state and stored data untouched.
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Challenge_SetInvitation, new GameEventTypes.ChallengeSetupInvitationUI()
			{
				show = false,
				challengeId = challengeId
			});

			Services.Get<EventManager>().SendEvent((int)EGameEvents.QuickFriend_InviteEnd, challengeId);
		}

		private void HandleRcvRejectMatch(long challengeId)
		{
			// The state returns to Idle only for the selected challenge, but the UI for any id is
			// hidden.
			if (m_selectedChallenge == challengeId)
			{
				m_state = State.Idle;
			}
			IgnoreChallenge(challengeId);
		}

		private EventResult HandleMatchRoomStarted(object eventData)
		{
			var data = (CreateChallenge.ResponseData)eventData;

			// A started match room is sent through the same path as server updates, so duplicate
			// checks and routing apply to it too.
			var challenge = new Data(data);
			HandleChallengeUpdated(challenge);

			return null;
		}

		private void SavePreviousClientChallengeId(long challengeId)
		{
			// The id is stored as text because PlayerPrefs has setters only for int, float and
			// string, and an id is a long.
			PlayerPrefs.SetString(PREVIOUS_CLIENT_CHALLENGE_ID, challengeId.ToString());
		}

		private bool IsPreviousClientChallengeId(long challengeId)
		{
			return (challengeId.ToString() == PlayerPrefs.GetString(PREVIOUS_CLIENT_CHALLENGE_ID, "-1"));
		}
		#endregion
	}

	/// <summary>
	/// Client-side record of one challenge, built from a server record, from a create-challenge
	/// response or from another Data. Times are server epoch milliseconds, and a started or
	/// canceled time of zero means the event has not happened.
	/// </summary>
	[System.Serializable]
	public class Data
	{
		public long id;
		public long creatorId;
		public string creatorName = string.Empty;
		public int teamSize = 2;
		public Player[] invitees;
		public int arenaId;
		public string matchKey = string.Empty;
		public string host = string.Empty;
		public int port;
		public long createdTime;
		public long startedTime;
		public long canceledTime;
		/// <summary>
		/// The lifetime in seconds, compared against the elapsed time since createdTime.
		/// </summary>
		public const double TIMEOUT_TIME = 30d;
		public bool isOpenChallenge;
		public string quickFriendsMatchChannelName = string.Empty;
		public string quickFriendsMatchTeamSizeText = string.Empty;

		public Data()
		{
		}

		public Data(GetChallengeData.Data cd)
		{
			id = cd.id;
			creatorId = cd.creator.userId;
			creatorName = cd.creator.displayname;
			invitees = new Player[cd.invitees.Length];
			createdTime = cd.created;
			canceledTime = cd.canceled;
			startedTime = cd.started;
			host = cd.data.host;
			port = cd.data.port;
			matchKey = cd.key;
			teamSize = cd.data.teamSize;
			isOpenChallenge = cd.data.isOpenChallenge;
			arenaId = cd.arenaId;

			for (int i = 0; i < cd.invitees.Length; i++)
			{
				var member = new Player();
				member.userId = cd.invitees[i].userId;
				member.playerName = cd.invitees[i].displayname;
				// isOnBlue true casts 0 to the team, and false casts 1.
				member.team = (ri.MainGame.TeamType)(cd.invitees[i].isOnBlue ? 0 : 1);
				invitees[i] = member;
			}

			quickFriendsMatchChannelName = cd.data.quickFriendsMatchChannelName;
			quickFriendsMatchTeamSizeText = cd.data.quickFriendsMatchTeamSizeText;
		}

		public Data(Data otherChallenge)
		{
			this.id = otherChallenge.id;
			this.creatorId = otherChallenge.creatorId;
			this.creatorName = otherChallenge.creatorName;
			// The fields are assigned one by one, so the invitees array is the same instance as
			// the source's.
			this.invitees = otherChallenge.invitees;
			this.createdTime = otherChallenge.createdTime;
			this.canceledTime = otherChallenge.canceledTime;
			this.startedTime = otherChallenge.startedTime;
			this.host = otherChallenge.host;
			this.port = otherChallenge.port;
			this.matchKey = otherChallenge.matchKey;
			this.teamSize = otherChallenge.teamSize;
			this.isOpenChallenge = otherChallenge.isOpenChallenge;
			this.quickFriendsMatchChannelName = otherChallenge.quickFriendsMatchChannelName;
			this.quickFriendsMatchTeamSizeText = otherChallenge.quickFriendsMatchTeamSizeText;
		}

		public Data(CreateChallenge.ResponseData srcData)
		{
			id = srcData.created;
			creatorId = srcData.creator.userId;
			creatorName = srcData.creator.displayname;
			invitees = new Player[srcData.invitees.Length];

			for (int i = 0; i < srcData.invitees.Length; i++)
			{
				var member = new Player();
				member.userId = srcData.invitees[i].userId;
				member.playerName = srcData.invitees[i].displayname;
				// A team string of "1" maps to team value 0, and any other string maps to 1.
				member.team = (ri.MainGame.TeamType)(srcData.invitees[i].team.Equals("1") ? 0 : 1);
				invitees[i] = member;
			}

			createdTime = srcData.created;
			startedTime = srcData.started;
			host = srcData.host;
			port = srcData.port;
			matchKey = srcData.key;
			teamSize = srcData.teamSize;
			arenaId = srcData.arenaId;
		}

		/// <summary>
		/// Determines whether this instance is expired.
		/// </summary>
		/// <returns>true if expired; otherwise, false.</returns>
		public bool IsExpired()
		{
			long currentServerTime = Services.Get<RTAService>().GetServerEpocTime();
			// Example: created at 1,000,000 and now 1,030,500 gives 30,500 ms, which integer
			// division turns into 30 s, and 30 >= 30 is expired. At 1,029,999 it is 29 s, so not
			// expired.
			long elapsedInMilliseconds = (currentServerTime - createdTime);
			long elapsedInSeconds = elapsedInMilliseconds / 1000;
			return elapsedInSeconds >= TIMEOUT_TIME;
		}

		/// <summary>
		/// Determines whether this instance is finished.
		/// </summary>
		/// <returns>true if finished; otherwise, false.</returns>
		public bool IsFinished()
		{
			return HasStarted() ||
				HasBeenCanceled() ||
				IsExpired();
		}

		/// <summary>
		/// Determines if the challenge has started
		/// </summary>
		/// <returns>true if started; otherwise, false.</returns>
		public bool HasStarted()
		{
			return (startedTime > 0);
		}

		/// <summary>
		/// Determines if the challenge has been canceled
		/// </summary>
		/// <returns>true if canceled; otherwise, false.</returns>
		public bool HasBeenCanceled()
		{
			return (canceledTime > 0);
		}

		public int PlayerCount()
		{
			// The invitees plus the creator, who is not in the invitees array.
			return (invitees.Length + 1);
		}

		public bool IsCreator()
		{
			return (creatorId == Services.Get<PlayerManager>().GetLocalPlayer().UserId);
		}

		public Player[] GetPlayers()
		{
			// The creator slot is a new Player with the default team, while the invitee slots hold
			// the existing objects, not copies.
			Player[] players = new Player[invitees.Length + 1];
			players[0] = new Player();
			players[0].playerName = creatorName;
			players[0].userId = creatorId;

			for (int i = 0; i < invitees.Length; i++)
			{
				players[i + 1] = invitees[i];
			}

			return players;
		}

		public bool IsInInvitee(long p_id)
		{
			// Tolerates a null array and null slots, and returns false for both.
			if (this.invitees != null)
			{
				for (int i = 0; i < this.invitees.Length; i++)
				{
					if (this.invitees[i] != null &&
						this.invitees[i].userId == p_id)
					{
						return true;
					}
				}
			}
			return false;
		}
	}

	public class Player
	{
		public long userId;
		public string playerName = string.Empty;
		public ri.MainGame.TeamType team = ri.MainGame.TeamType.BLUE;
	}

	/// <summary>
	/// Turns Network_ChallengeCreated and Network_GotChallengeData responses into Data and
	/// republishes them as Challenge_DataUpdated, which ChallengeManager handles.
	/// </summary>
	public class RealTimeTransportLayer : ITransportLayer
	{
		GameEventListener m_eventListener;

		public RealTimeTransportLayer()
		{
			m_eventListener = new GameEventListener();

			m_eventListener.ListenForEvent(EGameEvents.Network_GotChallengeData, OnGotChallengeData);
			m_eventListener.ListenForEvent(EGameEvents.Network_ChallengeCreated, OnCreatedChallenge);
		}

		public void Send(Data data)
		{
		}

		public void Cancel(long challengeId)
		{
		}

		private EventResult OnCreatedChallenge(object eventData)
		{
			var response = (GetChallengeData.Data)eventData;

			// On a null create response, shows an unable-to-connect popup whose right button
			// changes to PreloadLobbyState. It also raises a null private-match cancel so the
			// manager clears its loading indicator.
			if (response == null)
			{
				PopupManager.Instance.LoadDialoguePopup(delegate(DialoguePopup p_popup)
				{
					p_popup.transform.SetAsLastSibling();
					p_popup.SetTitleText(LocalizationManager.Localize((int)STR.UNABLE_TO_CONNECT_TO_MATCH_TITLE));
					p_popup.SetBodyText(LocalizationManager.Localize((int)STR.UNABLE_TO_CONNECT_TO_MATCH_BODY));
					p_popup.SetRightButtonCallback(delegate
					{
						RiEngine.Instance.StateMgr.ChangeState(new PreloadLobbyState(RiEngine.Instance.StateMgr));
					});
				});

				Services.Get<EventManager>().SendEvent((int)EGameEvents.Challenge_CancelPrivateMatch, null);

				return null;
			}

			var data = new Data(response);
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Challenge_DataUpdated, data);

			return null;
		}

		private EventResult OnGotChallengeData(object eventData)
		{
			var response = (GetChallengeData.Data)eventData;
			// A null response is dropped without any popup or event.
			if (response == null)
			{
				return null;
			}
			var data = new Data(response);

			Services.Get<EventManager>().SendEvent((int)EGameEvents.Challenge_DataUpdated, data);
			return null;
		}
	}
}
