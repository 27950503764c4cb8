/*
 * Keeps a realtime socket to the game's realtime server open once the player profile has loaded,
 * authenticates over it, and turns each incoming message into game events or service calls. Work
 * is driven by the per-frame UPDATE event: OnUpdate reconnects when the socket is down, shows or
 * dismisses a connection-lost popup, drains queued messages into ParseMessage and sends periodic
 * pings. ParseMessage dispatches on category, then on topic, or on the payload's "event" field, to
 * the handlers registered in two lookup tables. Ping replies carry the server clock, which sets
 * the offset used by GetServerEpocTime and marks the session as authenticated.
 */
using System;
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.Networking.Sockets;
using ELNONEX.HTTPRequests;
using UnityEngine;
using ELNONEX.Service;
using ELNONEX.Utils;
using ri.Data;

namespace ELNONEX.Networking.Realtime
{
	/// <summary>
	/// Owns one socket (id 1) and its message listener. The authentication chain runs in this
	/// order: OnGotProfile, then OnConnected, then OnAuthSent, then the first ping reply in
	/// parseCtrlMsg.
	/// </summary>
	public class RTAService
	{
		/// <summary>
		/// Event subscriptions. It starts with only profile and quit; the rest are added in
		/// OnGotProfile.
		/// </summary>
		EventListener m_evtListener;
		MessageListener m_msgListener;
		Socket m_socket;
		string m_sessionId;
		/// <summary>
		/// Null until the AUTH line has been sent. It is dropped on every disconnect, so pings only
		/// go out on an authenticated connection.
		/// </summary>
		Timer m_pingTimer;
		/// <summary>
		/// Interval between pings. OnUpdate advances the timer by Time.deltaTime, so this is in
		/// seconds.
		/// </summary>
		const float PING_TIME = 10;
		/// <summary>
		/// Server clock minus local clock, set from each ping reply. Example: a reply of 1000 with
		/// a local time of 990 gives 10, so a later local time of 1500 reports 1510.
		/// </summary>
		long m_serverTimeOffset;
		/// <summary>
		/// Set only when a ping reply carries a string payload, meaning the server accepted the
		/// AUTH line.
		/// </summary>
		bool m_hasAuthed;
		bool m_failedToAuth;
		/// <summary>
		/// The connection-lost or restart dialog while it is shown. Null means no such dialog, and
		/// OnUpdate uses that to avoid opening a second one.
		/// </summary>
		GameObject m_popup;
		/// <summary>
		/// When true, OnUpdate does no reconnect attempts and no message processing until Reconnect
		/// clears it.
		/// </summary>
		bool m_stopped;
		/// <summary>
		/// Set when the connection popup is dismissed. The next ping reply then resubscribes
		/// online-status tracking and clears it.
		/// </summary>
		bool m_reconnected;
		/// <summary>
		/// The very first connect attempt shows no popup; every later NotConnected state is treated
		/// as a lost connection.
		/// </summary>
		bool m_isFirstConnection = true;

		/// <summary>
		/// Handlers for the "me" category keyed by topic. parseMeMsg only falls back to this table
		/// after its own inline topics.
		/// </summary>
		private Dictionary<string, Action<object>> m_meMsgProcessor;
		/// <summary>
		/// Handlers for the "challenge" category keyed by the payload's "event" value.
		/// "challenge_started" also exists in the "me" table, and the message category decides
		/// which of the two handlers runs.
		/// </summary>
		private Dictionary<string, ChallengeMsgProcessor> m_challengeMsgProcessor;

		/// <summary>
		/// User ids taken from "new_referral" gifts. The list only grows here, and callers read it
		/// through NewReferral.
		/// </summary>
		private List<long> m_newReferral;

		public RTAService()
		{
			m_evtListener = new EventListener();
			// Nothing connects until the profile arrives, because the update and socket listeners
			// are only added in OnGotProfile.
			m_evtListener.ListenForEvent( EGameEvents.PROFILE_DATA_RETURNED, OnGotProfile );
			m_evtListener.ListenForEvent( EGameEvents.APP_QUIT, OnAppQuit);

			// Uses the same id 1 as the socket below. The socket events are filtered on that id in
			// OnConnected and OnAuthSent.
			m_msgListener = new MessageListener(1);
			
			m_socket = new Socket(1);

			#region define processor (for feature)
			m_meMsgProcessor = new Dictionary<string, Action<object>> ();
			// Adding the same topic twice to either table throws when the dictionary is built, so
			// each key must stay unique.
			m_meMsgProcessor.Add("challenge_invitation", ProcessMeMsgChallengeInvitation);
			m_meMsgProcessor.Add("matchmaking_started", ProcessMeMsgMatchmakingStarted);
			m_meMsgProcessor.Add("matchmaking_match_pending", ProcessMeMsgMatchmakingMatchPending);
			m_meMsgProcessor.Add("matchmaking_player_ready", ProcessMeMsgMatchmakingPlayerReady);
			m_meMsgProcessor.Add("matchmaking_match_timeout", ProcessMeMsgMatchmakingMatchTimeout);
			m_meMsgProcessor.Add("matchmaking_canceled", ProcessMeMsgMatchmakingCanceled);
			m_meMsgProcessor.Add("matchmaking_team_invitation", ProcessMeMsgMatchMakerTeamInvitation);
			m_meMsgProcessor.Add ("matchmaking_team_joined", ProcessMeMsgMatchMakerTeamJoined);
			m_meMsgProcessor.Add ("matchmaking_team_rejected", ProcessMeMsgMatchMakerTeamRejected);
			m_meMsgProcessor.Add ("matchmaking_team_left", ProcessMeMsgMatchMakerTeamLeft);
			m_meMsgProcessor.Add ("matchmaking_team_canceled", ProcessMeMsgMatchMakerTeamCanceled);
			m_meMsgProcessor.Add ("matchmaking_team_removed", ProcessMeMsgMatchMakerTeamRemoved);
			m_meMsgProcessor.Add("matchmaking_match", ProcessMeMsgMatchmakingMatchReady);
			m_meMsgProcessor.Add("challenge_started", ProcessMeChallengeMsgStarted);

			m_challengeMsgProcessor = new Dictionary<string, ChallengeMsgProcessor>();
			m_challengeMsgProcessor.Add("challenge_joined", ProcessChallengeMsgJoined);
			m_challengeMsgProcessor.Add("challenge_started", ProcessChallengeMsgStarted);
			m_challengeMsgProcessor.Add("team_changed", ProcessChallengeMsgTeamChanged);
			m_challengeMsgProcessor.Add("challenge_declined", ProcessChallengeMsgDeclined);
			m_challengeMsgProcessor.Add ("challenge_canceled", ProcessChallengeMsgCanceled);
			m_challengeMsgProcessor.Add("challenge_updated", ProcessChallengeMsgUpdated);
			m_challengeMsgProcessor.Add("challenge_left", ProcessChallengeMsgLeft);
			m_challengeMsgProcessor.Add("player_dismissed", ProcessPlayerDismissed);
			m_challengeMsgProcessor.Add("ready", ProcessPlayerReady);
			#endregion

			// Exposed directly, so callers can read and clear the same list this class appends to.
			m_newReferral = new List<long> ();
		}

		public List<long> NewReferral {
			get { return m_newReferral; }
		}

		public bool HasAuthed
		{
			get { return m_hasAuthed; }
		}

		public bool FailedToAuth
		{
			get { return m_failedToAuth; }
			// Writable, so other code can reset the failure flag before trying again.
			set { m_failedToAuth = value; }
		}

		/// <summary>
		/// Only releases the event subscriptions and nulls the listener, so a second call does
		/// nothing.
		/// </summary>
		public void Destroy()
		{
			if ( m_evtListener != null )
			{
				m_evtListener.Destroy();
				m_evtListener = null;
			}
		}

		// The current time according to the server. 
		public long GetServerEpocTime()
		{
			// Adds the offset learned from the last ping reply. It stays zero until the first
			// reply arrives.
			return Timer.EpocTime() + m_serverTimeOffset;
		}

		public long GetServerEpocTimeSeconds()
		{
			// Returns the local clock in seconds with no server offset applied.
			return Timer.EpocTimeSeconds();
		}

		/// <summary>
		/// With dontReconnect false, OnUpdate sees the dropped socket and starts it again on the
		/// next frame. With true, m_stopped holds it down until Reconnect.
		/// </summary>
		public void Disconnect(bool dontReconnect = false)
		{
			RiDebug.LogWarning("disconnecting from rta");

			if ( m_socket != null )
			{
				// QUIT goes out before the socket closes, so the server sees a deliberate leave.
				m_socket.Send("QUIT\n");

				if ( m_pingTimer != null )
				{
					// Dropping the timer stops pings until a new authentication creates it again.
					m_pingTimer = null; 
				}

				m_socket.Disconnect();

			}

			if ( dontReconnect )
			{
				m_stopped = true;
			}
		}

		/// <summary>
		/// Clears the stop flag and leaves the socket closed or new, so the next OnUpdate goes
		/// through the normal connect and auth path.
		/// </summary>
		public void Reconnect()
		{
			m_stopped = false;

			if ( m_socket == null )
			{
				m_socket = new Socket(1);
			}
			else
			{
				if ( m_pingTimer != null )
				{
					m_pingTimer = null; 
				}

				m_socket.Disconnect();

			}
		}

		// Setup connection as soon as we get the users profile
		EventResult OnGotProfile( object evtData )
		{	
			// These three are added only once: the profile subscription is removed just below, so
			// a later profile load does not register them again.
			m_evtListener.ListenForEvent( EGameEvents.UPDATE, OnUpdate );
			m_evtListener.ListenForEvent( EGameEvents.SOCKET_CONNECTED, OnConnected );
			m_evtListener.ListenForEvent( EGameEvents.MSG_PARSE_FAILURE, OnMsgParseFailure );

			m_evtListener.StopListeningForEvent( EGameEvents.PROFILE_DATA_RETURNED );

			return null;
		}

		EventResult OnAppQuit( object evtData )
		{
			// A plain disconnect, so m_stopped stays as it was.
			this.Disconnect();

			return null;
		}

		// The update is where most of the work happens
		// Make sure we are connected and authed
		EventResult OnUpdate( object evtData )
		{
			// During a networked match in the physics world state, the realtime connection is
			// closed and kept closed. Any connection popup is removed so it does not cover
			// gameplay, and no messages are processed.
			if( RiEngine.Instance.StateMgr.CurrentState is ELNONEX.StateManagement.BulletPhysWorldState && !Services.Get<NetworkDataManager>().IsSinglePlayer() )
			{
				if( m_socket != null && m_socket.GetState() == ELNONEX.Networking.Sockets.Socket.State.Connected )
				{
					Disconnect();
				}
				if( m_popup != null )
				{
					m_reconnected = true;
					// CloseWindow returning false means the popup manager did not close it. The
					// object is then destroyed by hand and a game reset is requested.
					if(PopupManager.Instance.CloseWindow(m_popup) == false)
					{
						GameObject.Destroy(m_popup);
						Services.Get<EventManager>().SendEvent( EGameEvents.RESET_GAME, null );
					}
					m_popup = null;
				}
				return null;
			}

			//the game is done or failed to connect, don't bother with anything else
			if( m_stopped || m_socket == null )
			{
				// m_socket is replaced instead of left null on a failed start, so this null check
				// only catches a cleared socket.
				return null;
			}
				
			//not connected try recconect quickly
			if ( m_socket.GetState() == ELNONEX.Networking.Sockets.Socket.State.NotConnected )
			{	
				//don't pop up if this is not the first connection and socket disconnectd due to backgound mode , momential leave game
				if ( m_isFirstConnection == false && m_popup == null )
				{
					// Skips opening a second dialog when a dialogue popup is already on top. The
					// reconnect attempt below still runs.
					if ( PopupManager.Instance.GetCurrentWindowName() != "DialoguePopup(Clone)" )
					{
						PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) =>
						{	
							// The callback fills in m_popup later. Until it runs, m_popup stays
							// null, which the check above relies on.
							m_popup = p_popup.gameObject;
							p_popup.transform.SetAsLastSibling();
							p_popup.SetTitleText(LocalizationManager.Localize("Realtime.ConnectionLostTitle"));
							p_popup.SetBodyText(LocalizationManager.Localize("Realtime.ConnectionLostText"));
							p_popup.SetButtonCount(0);
							// The popup cannot be closed by the player and has no buttons; only a
							// successful reconnect or the match branch above removes it.
							p_popup.SetClosable(false);
							p_popup.ShowLoadingSpinner(true);
						});
					}
					RiDebug.LogWarning( "Reconnecting to connect rt api." );
				}
				
				m_isFirstConnection = false;

				// Host and port come from GAME_RTA_HOST and GAME_RTA_PORT, with fixed defaults
				// when they are unset. The port text must parse as an integer, or int.Parse throws
				// here every frame.
				if ( !m_socket.Start(System.Environment.GetEnvironmentVariable("GAME_RTA_HOST") ?? "realtime.game.example", int.Parse(System.Environment.GetEnvironmentVariable("GAME_RTA_PORT") ?? "30201")) )
				{
					RiDebug.LogWarning( "Failed to connect rt api." );;
					m_socket = null;
					// A fresh socket replaces the failed one, so the next frame tries to connect
					// again from a clean state.
					m_socket = new Socket(1);

					return null;
				}

				return null;
			}
			else
			{
				//if we are connected and we have a popup, remove it
				if( m_popup != null )
				{
					// While a popup is up and the socket is only connecting, the method returns
					// without draining messages; they wait in the listener until the connection is
					// back.
					if( m_socket.GetState() == ELNONEX.Networking.Sockets.Socket.State.Connected )
					{
						RiDebug.LogWarning("Dismissing connection popup");
						// Flags the reconnection so the first ping reply after it resubscribes
						// online-status tracking.
						m_reconnected = true;
						if(PopupManager.Instance.CloseWindow(m_popup) == false)
						{
							GameObject.Destroy(m_popup);
							Services.Get<EventManager>().SendEvent( EGameEvents.RESET_GAME, null );
						}
						m_popup = null;
					}
					return null;
				}
			}

			Message msg;
			
			// Handles every queued message in one frame, in arrival order, before the socket and
			// ping timer are updated.
			while( m_msgListener.TakeNextMessage( out msg ) )
			{
				ParseMessage( msg );
			}

			if ( m_socket != null )
			{
				m_socket.Update();
			}

			// Timer.Update returns true when the interval has elapsed. The reset then starts the
			// next interval, giving one ping per PING_TIME seconds.
			if ( m_pingTimer != null && m_pingTimer.Update(UnityEngine.Time.deltaTime) )
			{
				SendPing();
				m_pingTimer.Reset();
			}


			return null;
		}

		EventResult OnConnected( object evtData )
		{
			SocketConnectedEvent socketEvent = (SocketConnectedEvent)evtData;

			// Verify we are looking at our socket
			if ( socketEvent.socketId != 1 )
			{
				return null;
			}

			if ( !socketEvent.didConnect )
			{
				// A failed connect is recorded as an auth failure. The socket is not restarted
				// here; OnUpdate does that when the state reads NotConnected.
				m_failedToAuth = true;
				return null;
			}

			// Listen to check that we successfully authenticated with the server
			m_evtListener.ListenForEvent( EGameEvents.SOCKET_DATA_SENT, OnAuthSent );

			// Authenticate ourselves with the server
			if ( !m_socket.Send( string.Format( "AUTH {0} {1}\n", "YOUR_PRODUCT_ID", Services.Get<HttpRequestManager>().Session ) ) )
			{
				RiDebug.LogError("Failed to authenticate with rta server");
				// The subscription is removed here, since no send event is expected for a send
				// that failed at once.
				m_evtListener.StopListeningForEvent( EGameEvents.SOCKET_DATA_SENT );
				return null;
			}

			return null;
		}

		// This method handles the callback to see if our auth was sent
		EventResult OnAuthSent(object evtData)
		{
			SocketDataSent sendEvent = (SocketDataSent)evtData;

			// Verify this is our socket
			if ( sendEvent.socketId != 1 )
			{
				return null;
			}

			// Unsubscribes on the first send result for socket 1, so later sends such as pings do
			// not come back here.
			m_evtListener.StopListeningForEvent( EGameEvents.SOCKET_DATA_SENT );

			if ( !sendEvent.didSend )
			{
				m_failedToAuth = true;
				RiDebug.LogError("Failed to authenticate with rta server");
				return null;
			}

			// Send an initial ping to see if the server is accepting ping messages now that we are authed
			Services.Get<EventManager>().SendEvent( EGameEvents.RTA_CONNECTED, null );
			SendPing();

			// Periodic pings start only from here, so a connection that never finishes auth never
			// pings.
			m_pingTimer = new Timer(PING_TIME);

			return null;
		}

		EventResult OnMsgParseFailure( object evtData )
		{
			if ( m_pingTimer != null )
			{
				m_pingTimer = null; 
			}

			// Closing the socket on an unparseable message makes OnUpdate start a fresh connection
			// on a later frame.
			m_socket.Disconnect();

			return null;
		}

		void SendPing()
		{
			// Pings are dropped silently when there is no socket or it is not connected.
			if (m_socket != null && m_socket.GetState() == Socket.State.Connected )
			{
				m_socket.Send( "PING\n" );
			}
		}

		// Parse an rta message and if we get a thing we can handle, send an event for it
		void ParseMessage( Message msg )
		{
			// Category selects the parser. The topic is then read differently per category: a
			// command for control and me, a user id for user_status, a match key for challenge.
			switch ( msg.Category )
			{
				// Service messages
				case "control":
				{
					parseCtrlMsg( msg );
					break;
				}

				case "me":
				{
					parseMeMsg( msg );
					break;
				}

				// User status messages
				case "user_status":
				{
					parseUserStatusMsg( msg );
					break;
				}

				// Challenge messages
				case "challenge":
				{
					parseChallengeMsg( msg );
					break;
				}

				default:
				{
					RiDebug.LogWarningFormat("Got unknown RTA Message: topic '{0}' category '{1}' payload '{2}'", msg.Topic, msg.Category, msg.Payload );
					break;
				}
			}
		}

		public void ForceRestart()
		{
			// Shows a dialog that cannot be closed, with Quit and Restart buttons. The popup is
			// stored in m_popup, so OnUpdate will not open a connection-lost dialog over it.
			PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) =>
			{
				m_popup = p_popup.gameObject;
				p_popup.transform.SetAsLastSibling();
				p_popup.SetTitleText(LocalizationManager.Localize("RestartTitle"));
				p_popup.SetBodyText(LocalizationManager.Localize("RestartBody"));
				p_popup.SetClosable(false);
				p_popup.SetButtonCount(2);
				p_popup.SetLeftButtonText(LocalizationManager.Localize("SettingsPage.QuitGame"));
				p_popup.SetLeftButtonCallback( ()=>{ 
					Application.Quit();
				} );
				p_popup.SetRightButtonText(LocalizationManager.Localize("Restart"));
				p_popup.SetRightButtonCallback( ()=>{ 
					// Restart destroys the TimerManager service, unregisters it and registers a
					// fresh one before HARD_RESET fires, so the reset starts with no old timers.
					Services.Get<TimerManager>().Destroy();
					Services.Reset<TimerManager>();
					Services.Set<TimerManager>(new TimerManager());
					Services.Get<EventManager>().SendEvent(EGameEvents.HARD_RESET, null); 
				} );
			});

			// Any dedicated game-server connection is also dropped, since the session is being
			// restarted.
			if( Services.Has<Networking.Client.DedicatedClient>() )
			{
				Services.Get<Networking.Client.DedicatedClient>().Disconnect();
			}

			// Stopped before the disconnect so OnUpdate does not reconnect while the restart
			// dialog is showing.
			this.m_stopped = true;
			this.Disconnect();
		}

		void parseCtrlMsg( Message msg )
		{
			if ( msg.Topic == "ping" )
			{
				if ( msg.Payload is string )
				{
					// A ping reply with a string payload is the server's time, and it also
					// confirms authentication.
					m_hasAuthed = true;

					long serverTime = 0L;
					// TryParse leaves serverTime at 0 when the text is not a number.
					long.TryParse((string)msg.Payload, out serverTime );

					m_serverTimeOffset = serverTime - Timer.EpocTime();

					if(m_reconnected)
					{
						// After a reconnect the server-side status subscriptions are requested
						// again, once per reconnection.
						Services.Get<OnlineStatusChecker>().ResubscribeToAll();
						m_reconnected = false;
					}
				}
				else
				{
					m_failedToAuth = true;
					RiDebug.LogError("Could not get time from server, things are gonna be off");
				}
			}
			else if ( msg.Topic == "duplicate_connection" )
			{
				// The server reports another connection for this account, so this client stops
				// reconnecting and asks the player to restart or quit.
				ForceRestart();
			}
		}


		void parseMeMsg( Message msg )
		{
			// Both topics only fetch the challenge by id. The id may arrive boxed as long or int,
			// and any other type falls through to the error log.
			if ( msg.Topic == "new_challenge" ||
			   msg.Topic == "challenge_update" )
			{
				if ( msg.Payload is Dictionary<string,object> )
				{
					Dictionary<string, object> dict = (Dictionary<string, object> )msg.Payload;

					if ( dict != null && dict.ContainsKey("id") )
					{
						object val = dict["id"];

						if ( val is long )
						{
							long id = (long)dict["id"];
							GetChallengeData.Send( id );
							return;
						}
						else if ( val is int )
						{
							int id = (int)dict["id"];
							GetChallengeData.Send( id );
							return;
						}
					}
				}

				RiDebug.LogError("Could not get data for a new/update challenge, ignoring");
			}
			else if ( msg.Topic == "new_friend_invitation" ) 
			{
				GameEventTypes.FriendInviteData fid;
				// The friend event is only raised after the sender's profile has loaded, so
				// listeners can read it from PlayerManager.
				if ( ParseFriendData( msg.Payload, out fid ) ) 
				{
					Services.Get<PlayerManager>().GetProfile( fid.userId, (data) => Services.Get<EventManager>().SendEvent( EGameEvents.FRIEND_REQUEST_TO_ME, fid ) );
				}
				else
				{
					RiDebug.LogError( "Couldn't parse realtime message for new_friend_invitation" );
				}
			}
			else if ( msg.Topic == "friend_invitation_declined" || msg.Topic == "friend_invitation_canceled" || msg.Topic == "friend_invitation_rejected" ) 
			{
				GameEventTypes.FriendInviteData fid;
				if ( ParseFriendData( msg.Payload, out fid ) ) 
				{
					Services.Get<EventManager>().SendEvent( EGameEvents.FRIEND_REQUEST_CANCELED, fid );
				}
				else
				{
					RiDebug.LogError( "Couldn't parse realtime message for new_friend_invitation" );
				}
			}
			else if ( msg.Topic == "friend_invitation_accepted" ) 
			{
				GameEventTypes.FriendInviteData fid;
				if ( ParseFriendData( msg.Payload, out fid ) ) 
				{
					Services.Get<EventManager>().SendEvent( EGameEvents.FRIEND_REQUEST_ACCEPTED, fid );
				}
				else
				{
					RiDebug.LogError( "Couldn't parse realtime message for new_friend_invitation" );
				}
			}
			else if ( msg.Topic == "friended" || msg.Topic == "unfriended" ) 
			{
				// Parse failures for these topics are dropped without a log, unlike the other
				// friend topics.
				GameEventTypes.FriendInviteData fid;
				if ( ParseFriendData( msg.Payload, out fid ) ) 
				{
					Services.Get<EventManager>().SendEvent( EGameEvents.FRIEND_LIST_UPDATED, fid );
				}
			}
			else if ( msg.Topic == "used_referral_code" )
			{
				if(msg.Payload is Dictionary<string,object>)
				{
					Dictionary<string, object> dict = (Dictionary<string, object> )msg.Payload;
					if(dict != null && dict.ContainsKey("referred_by"))
					{
						// Only refreshes the friends list when the payload names who referred this
						// player.
						GetFriends.Send();
					}
				}
			}
			else if( msg.Topic == "new_gift")
			{
				if(msg.Payload is Dictionary<string,object>)
				{
					Dictionary<string, object> dict = (Dictionary<string, object> )msg.Payload;
					if ( dict != null && dict.ContainsKey("category"))
					{
						// Gifts of both referral categories are claimed as soon as they arrive, as the gifts
						// at start are, so their currencies reach the balance;
						// the id must be an int here, as the cast is unchecked.
						string category = (string)dict["category"];
						if ( category == "used_referral_code")
						{
							Services.Get<GarageService>().CheckAndClaimGift(new List<ClaimGift.GiftData> { new ClaimGift.GiftData { id = (int)dict["id"], category = category } });
						}
						else if ( category == "new_referral")
						{
							Services.Get<GarageService>().CheckAndClaimGift(new List<ClaimGift.GiftData> { new ClaimGift.GiftData { id = (int)dict["id"], category = category } });

							if ( dict.ContainsKey("gift_data"))
							{
								// gift_data is cast directly, so it must be a string-keyed
								// dictionary when present.
								Dictionary<string,object> data = (Dictionary<string, object> )dict["gift_data"];
								if( data.ContainsKey("user") )
								{
									// The referred user's id must be boxed as int; it is then
									// widened to long for the list and the profile refresh.
									long id = (int)data["user"];
									m_newReferral.Add(id);
									Services.Get<PlayerManager>().UpdateProfile(id);
								}
							}
						}
						else if ( category == "referral_levelup")
						{
						}
					}
				}
			}
			else if ( m_meMsgProcessor.ContainsKey(msg.Topic) )
			{
				// Falls back to the table built in the constructor for topics not handled inline
				// above.
				m_meMsgProcessor[msg.Topic](msg.Payload);
			}
			else
			{
				RiDebug.LogWarning("[RTA] me message parser not found! topic=" + msg.Topic);
			}


		}


		// Make sure it is in a valid format, and of the correct version
		bool ParseFriendData( object payload, out GameEventTypes.FriendInviteData fid ) 
		{
			// fid is always assigned, even when false is returned, so callers get a non-null but
			// empty object on failure.
			fid = new GameEventTypes.FriendInviteData();
			if ( payload is Dictionary<string,object> )
			{
				Dictionary<string, object> dict = (Dictionary<string, object> )payload;
				if ( dict != null && dict.ContainsKey("userId") )
				{
					object val = dict["userId"];
					long n = 0;
					string userName = null;

					if ( val is long )
					{
						n = (long)dict["userId"];
					}
					// Amazon's msgpack library doesn't encode int to long, only to int
					else if ( val is int )
					{
						n = (int)dict["userId"];
					}

					// Without displayName the name is built from the id; userId 42 gives "User
					// 42".
					if ( dict.ContainsKey("displayName") ) 
					{
						userName = (string)dict["displayName"];
					}
					else 
					{
						userName = "User " + n;
					}

					// A zero id means the userId was missing or of another type, and the parse is
					// reported as failed.
					if ( n != 0 )
					{
						fid.userId = n;
						fid.userName = userName;
						return true;
					}
				}
			}

			return false;
		}

		void parseUserStatusMsg( Message msg )
		{
			GameEventTypes.UserStatusChanged msgData = new GameEventTypes.UserStatusChanged();

			// Topic is supposed to be the user id
			if ( !long.TryParse( msg.Topic, out msgData.userId) )
			{
				RiDebug.LogErrorFormat("Could not parse user status message's user id '{0}'", msg.Topic );
				return;
			}

			// A direct cast, so the payload must be a string-keyed dictionary. An empty one is
			// rejected just below.
			Dictionary<string,object> payload = (Dictionary<string,object>) msg.Payload;
			if ( payload == null || payload.Count == 0 )
			{
				RiDebug.LogErrorFormat("Could not parse user status message. it has an invalid payload '{0}'", msg.Payload );
				return;
			}

			// Get old info before we update
			var onchecker = Services.Get<OnlineStatusChecker>();

			// Starts from the cached status, region and challenge flag, so fields absent from the
			// payload keep their previous values.
			msgData.status = onchecker.GetUserStatus(msgData.userId);
			msgData.matchmakingRegion = onchecker.GetMatchMakingRegion(msgData.userId);
			msgData.canBeChallenged = onchecker.GetUserAllowChallenge(msgData.userId);

			if ( payload.ContainsKey("online") )
			{
				if ( (bool)payload["online"] )
				{
					msgData.status = OnlineStatusChecker.UserStatus.Online;
				}
				else
				{
					msgData.status = OnlineStatusChecker.UserStatus.Offline;
				}
			}

			// Applied after "online", so in_match wins when both are present: online true with
			// in_match true gives InMatch.
			if(payload.ContainsKey("in_match"))
			{
				if((bool)payload["in_match"])
				{
					msgData.status = OnlineStatusChecker.UserStatus.InMatch;
				}
				else
				{
					msgData.status = OnlineStatusChecker.UserStatus.Online;
				}
			}

			if ( payload.ContainsKey("disable_challenges") ) 
			{
				// Don't allow users with disabled challenges, unless those users are our friends
				if ( (bool)payload["disable_challenges"] && !Services.Get<FriendsService>().IsFriend( msgData.userId ) )
				{
					msgData.canBeChallenged = false;
				}
				else
				{
					msgData.canBeChallenged = true;
				}
			}


			//update matchmaking region data
			if (payload.ContainsKey("matchmaking_region"))
			{
				msgData.matchmakingRegion = (string)payload["matchmaking_region"];

				//update matchmacking data in profile for fb friend prefer matches
				GetProfile.ProfileDataRoot profile = Services.Get<PlayerManager>().GetProfile( msgData.userId );

				if ( profile != null )
				{
					profile.data.matchmaking_region = msgData.matchmakingRegion;
				}
			}

			if( payload.ContainsKey("status") )
			{
				string Badgestatus = (string)payload["status"];
				// Drops the first seven characters of the status text and splits the rest on '/'
				// into the badge array.
				string Badgestatus1 = Badgestatus.Substring(7);
				string[] msg1 = Badgestatus1.Split('/');
				msgData.badgeAchievement = msg1; 
			}

			// One event per message, carrying the merged old and new state.
			Services.Get<EventManager>().SendEvent( EGameEvents.USER_STATUS_CHANGED, msgData );
		}

		void parseChallengeMsg( Message msg )
		{
			if(msg != null)
			{
				// For challenge messages the topic is the match key, and the payload's "event"
				// value picks the handler.
				string matchKey = msg.Topic;
				if (msg.Payload is Dictionary<string,object>)
				{
					Dictionary<string, object> data = (Dictionary<string, object>)msg.Payload;
					if(data != null)
					{
						// A missing "event" leaves the empty string, which is in no table and ends
						// in the warning below.
						string topic = string.Empty;
						if(data.ContainsKey("event"))
						{
							topic = (string)data["event"];
						}

						if( m_challengeMsgProcessor.ContainsKey(topic))
						{
							m_challengeMsgProcessor[topic](matchKey, data);
						}
						else
						{
							RiDebug.LogWarning("[RTA] un-handled event! evt=" + topic);
						}
					}
				}
			}
		}

		void ProcessMeMsgChallengeInvitation(object payload)
		{
			if ( payload is Dictionary<string,object> )
			{
				Dictionary<string, object> dict = (Dictionary<string, object> )payload;
				if( dict != null && dict.ContainsKey("userId"))
				{
					object val = dict["userId"];
					
					long userId = 0L;
					string matchKey = string.Empty;
					
					if ( val is long ) 
					{
						userId = (long)dict["userId"];
					}
					else if ( val is int )
					{
						userId = (int)dict["userId"];
					}
					
					if( dict.ContainsKey("key") ) 
					{
						matchKey = (string)dict["key"];
					}
					
					// Uses the cached display name when the profile is known. Otherwise it
					// requests a profile refresh and sends the invite with an empty name.
					GetProfile.ProfileDataRoot profileData = Services.Get<PlayerManager>().GetProfile(userId);
					
					if ( profileData != null ) 
					{
						// A userId of neither long nor int type leaves 0 here, and the invite is
						// still forwarded with it.
						Services.Get<CreateMatchService>().InviteJoinRoomRecevied(NetworkDataManager.MatchMakingType.PRIVATE, matchKey, userId, profileData.appDisplayName);
					}
					else 
					{
						Services.Get<PlayerManager>().UpdateProfile(userId);
						Services.Get<CreateMatchService>().InviteJoinRoomRecevied(NetworkDataManager.MatchMakingType.PRIVATE, matchKey, userId, string.Empty);				
					}
				}
			}
		}

		void ProcessMeMsgMatchmakingStarted(object payload)
		{
			if( payload is Dictionary<string,object>)
			{
				Dictionary<string,object> data = (Dictionary<string,object>)payload;
				if( data != null )
				{
					// Each field is copied only when present, and the casts require the exact
					// boxed types: string, int array and int.
					ri.Data.MatchmakingStarted mmStarted = new ri.Data.MatchmakingStarted();
					if( data.ContainsKey("location") )
					{
						mmStarted.location = (string)data["location"]; 
					}
					if( data.ContainsKey("matchDomain") )
					{
						mmStarted.matchDomain = (string)data["matchDomain"]; 
					}
					if( data.ContainsKey("playerGroup"))
					{
						mmStarted.playerGroup = (int[])data["playerGroup"];
					}
					if( data.ContainsKey("teamSize"))
					{
						mmStarted.teamSize = (int)data["teamSize"];
					}

					// Previous client version uses matchType to indentify wager match
					// 4.2.17b and later versions use new server logic to indentify wager match
					if ( data.ContainsKey("wager") )
					{
						// A positive wager marks the match as a wager match whatever matchType
						// says. Wager 50 gives "wager"; wager 0 with matchType "ranked" gives
						// "ranked".
						mmStarted.wager = (int)data["wager"];
						if ( mmStarted.wager > 0 ) 
						{
							mmStarted.matchType = "wager";
						}
						else if ( data.ContainsKey("matchType") ) 
						{
							mmStarted.matchType = (string)data["matchType"]; 
						}
					}
					else if ( data.ContainsKey("matchType") ) 
					{
						mmStarted.matchType = (string)data["matchType"]; 
					}

					Services.Get<EventManager>().SendEvent( EGameEvents.QUICK_PLAY_MATCHMAKING_STARTED, mmStarted );
				}
			}
		}

		void ProcessMeMsgMatchmakingMatchPending(object payload)
		{
			if( payload is Dictionary<string,object>)
			{
				Dictionary<string,object> data = (Dictionary<string,object>)payload;
				if( data != null )
				{
					ri.Data.MatchmakingPending mmPending = new ri.Data.MatchmakingPending();
					if(data.ContainsKey("matchId"))
					{
						mmPending.matchId = (string)data["matchId"];
					}
					if(data.ContainsKey("sides"))
					{
						// sides is a jagged array, one inner array per side. Each row is allocated
						// first, then filled entry by entry below.
						object[][] _sides = (object[][])data["sides"];
						mmPending.sides = new sidesData[_sides.Length][];
						for (int i = 0; i < _sides.Length; i++)
						{
							mmPending.sides[i] = new sidesData[_sides[i].Length];
						}
						for (int i = 0; i < _sides.Length; i++)
						{
							for (int j = 0; j < _sides[i].Length; j++)
							{
								Dictionary<string,object> tmp = (Dictionary<string,object>)_sides[i][j];
								sidesData sd = new sidesData();
								// Every side entry must carry an int userId and a "data" key. When
								// data is non-null, all four player fields are required with these
								// exact types.
								sd.userId = (int)tmp["userId"];
								Dictionary<string,object> tmp2 = (Dictionary<string,object>)tmp["data"];
								if (tmp2 != null)
								{
									MatchPlayerData mpd = new MatchPlayerData();
									mpd.SelectCarId = (int)tmp2["SelectCarId"];
									mpd.PlayerName = (string)tmp2["PlayerName"];
									mpd.SelectedTopperSku = (string)tmp2["SelectedTopperSku"];
									mpd.SelectedWheelSku = (string)tmp2["SelectedWheelSku"];
									sd.data = mpd;
								}
								mmPending.sides[i][j] = sd;
							}
						}
					}
					Services.Get<EventManager>().SendEvent( EGameEvents.QUICK_PLAY_MATCHMAKING_MATCH_PENDING, mmPending );
				}
			}
		}

		void ProcessMeMsgMatchmakingPlayerReady(object payload)
		{
			if( payload is Dictionary<string,object>)
			{
				Dictionary<string,object> data = (Dictionary<string,object>)payload;
				if( data != null )
				{
					ri.Data.MatchmakingPlayerReady mmPlayerReady = new ri.Data.MatchmakingPlayerReady();
					if(data.ContainsKey("matchId"))
					{
						mmPlayerReady.matchId = (string)data["matchId"];
					}
					if(data.ContainsKey("playerId"))
					{
						mmPlayerReady.playerId = (int)data["playerId"];
					}
					Services.Get<EventManager>().SendEvent( EGameEvents.QUICK_PLAY_MATCHMAKING_PLAYER_READY, mmPlayerReady );
				}
			}
		}

		void ProcessMeMsgMatchmakingMatchReady(object payload)
		{
			if( payload is Dictionary<string, object> )
			{
				Dictionary<string,object> data = (Dictionary<string,object>)payload;
				if( data != null )
				{
					ri.Data.MatchmakingMatchReady mmMatchReady = new ri.Data.MatchmakingMatchReady();
					if(data.ContainsKey("host") )
					{
						mmMatchReady.host = (string)data["host"];
					}
					if(data.ContainsKey("port"))
					{
						mmMatchReady.port = (int)data["port"];
					}
					if(data.ContainsKey("sides"))
					{
						object[][] _sides = (object[][])data["sides"];
						mmMatchReady.sides = new sidesData[_sides.Length][];
						for (int i = 0; i < _sides.Length; i++)
						{
							mmMatchReady.sides[i] = new sidesData[_sides[i].Length];
						}
						for (int i = 0; i < _sides.Length; i++)
						{
							for (int j = 0; j < _sides[i].Length; j++)
							{
								Dictionary<string,object> tmp = (Dictionary<string,object>)_sides[i][j];
								sidesData sd = new sidesData();
								sd.userId = (int)tmp["userId"];
								Dictionary<string,object> tmp2 = (Dictionary<string,object>)tmp["data"];
								if (tmp2 != null)
								{
									MatchPlayerData mpd = new MatchPlayerData();
									mpd.SelectCarId = (int)tmp2["SelectCarId"];
									mpd.PlayerName = (string)tmp2["PlayerName"];
									mpd.SelectedTopperSku = (string)tmp2["SelectedTopperSku"];
									mpd.SelectedWheelSku = (string)tmp2["SelectedWheelSku"];
									sd.data = mpd;
								}
								mmMatchReady.sides[i][j] = sd;
							}
						}
					}

					// The session ids sit in nested dictionaries and are copied only when their
					// keys exist.
					if(data.ContainsKey("gameData") && mmMatchReady != null)
					{
						Dictionary<string,object> gameData = (Dictionary<string,object>)data["gameData"];
						if(gameData != null && gameData.ContainsKey("gameSessionId"))
						{
							mmMatchReady.gameSessionId = (string)gameData["gameSessionId"];
						}
					}

					if(data.ContainsKey("playerData") && mmMatchReady != null)
					{
						Dictionary<string,object> gameData = (Dictionary<string,object>)data["playerData"];
						if(gameData != null && gameData.ContainsKey("playerSessionId"))
						{
							mmMatchReady.playerSessionId = (string)gameData["playerSessionId"];
							// The player session id is also stored on MainGameDataManager so the
							// later game-server connection can read it.
							Services.Get<MainGameDataManager>().AWSGameLiftPlayerSessionId = (string)gameData["playerSessionId"];
						}
					}

					RiDebug.LogColor("[GAMELIFT INFO]","red", string.Format("QuickPlay  host = {0},  port = {1}, playerSessionID = {2} ", mmMatchReady.host, mmMatchReady.port, Services.Get<MainGameDataManager>().AWSGameLiftPlayerSessionId));

					// Raised even when some keys were missing, with those fields left at their
					// defaults.
					Services.Get<EventManager>().SendEvent( EGameEvents.QUICK_PLAY_MATCHMAKING_MATCH_READY, mmMatchReady );
				}
			}
		}

		void ProcessMeChallengeMsgStarted(object payload)
		{
			if(payload is Dictionary<string ,object>)
			{
				Dictionary<string, object> dict = (Dictionary<string, object>)payload;
				if(dict != null)
				{
					if( dict != null )
					{
						// The "me" form of challenge_started reads challengeKey from the payload.
						// The "challenge" form in ProcessChallengeMsgStarted takes the match key
						// from the topic instead.
						GameEventTypes.ChallengeStartedData startdData = new GameEventTypes.ChallengeStartedData();
						if (dict.ContainsKey("challengeKey") )
						{
							startdData.matchKey = (string)dict["challengeKey"];
						}
						if (dict.ContainsKey("host") )
						{
							startdData.host = (string) dict["host"];
						}
						if(dict.ContainsKey("port") )
						{
							startdData.port = (int) dict["port"];
						}
						if(dict.ContainsKey("playerData"))
						{
							Dictionary<string,object> gameData = (Dictionary<string,object>)dict["playerData"];
							if(gameData != null && gameData.ContainsKey("playerSessionId"))
							{
								// Stored before the connect request is raised, so the connection
								// handler can read it.
								Services.Get<MainGameDataManager>().AWSGameLiftPlayerSessionId = (string)gameData["playerSessionId"];
							}
						}

						RiDebug.LogColor("[GAMELIFT INFO]","red", string.Format("Create Match : challengeKey = {0}, host = {1},  port = {2}, playerSessionID = {3} ", startdData.matchKey, startdData.host, startdData.port, Services.Get<MainGameDataManager>().AWSGameLiftPlayerSessionId));

						Services.Get<EventManager>().SendEvent( EGameEvents.SERVER_CONNECT_REQUEST, startdData );
					}
					else
					{
						RiDebug.LogError("[RTA] MsgStarted data is null!");
					}
				}
			}
		}

		void ProcessMeMsgMatchmakingMatchTimeout(object payload)
		{
			if( payload is Dictionary<string,object> )
			{
				Dictionary<string,object> data = (Dictionary<string,object>)payload;
				if( data != null )
				{
					ri.Data.MatchmakingMatchTimeout mmTimeout = new ri.Data.MatchmakingMatchTimeout();
					if( data.ContainsKey("matchId"))
					{
						mmTimeout.matchId = (string)data["matchId"];
					}
					if(data.ContainsKey("ready"))
					{
						// "ready" maps player-id strings to booleans; {"17": true} sets
						// readyStates[17] to true.
						Dictionary<string, object> readyStates = (Dictionary<string, object> )data["ready"];
						foreach (KeyValuePair<string, object> readyState in readyStates)
						{
							int playerId = 0;
							int.TryParse(readyState.Key, out playerId);
							// Non-numeric keys and "0" both parse to 0 and are skipped with an
							// error log.
							if(playerId == 0)
							{
								RiDebug.LogErrorFormat("Can not get userId info");
								continue;
							}

							bool isReady = (bool)readyState.Value;
							mmTimeout.readyStates[playerId] = isReady;
						}
					}
					Services.Get<EventManager>().SendEvent( EGameEvents.QUICK_PLAY_MATCHMAKING_MATCH_TIMEOUT, mmTimeout );
				}
			}
		}

		void ProcessMeMsgMatchmakingCanceled(object payload)
		{
			if( payload is Dictionary<string,object> )
			{
				Dictionary<string,object> data = (Dictionary<string,object>)payload;
				if( data != null )
				{
					ri.Data.MatchmakingCanceled mmCanceled = new ri.Data.MatchmakingCanceled();
					if( data.ContainsKey("userId"))
					{
						mmCanceled.userId = (int)data["userId"];
					}
					Services.Get<EventManager>().SendEvent( EGameEvents.QUICK_PLAY_MATCHMAKING_MATCH_CANCELED, mmCanceled );
				}
			}
		}

		void ProcessMeMsgMatchMakerTeamInvitation(object payload)
		{
			if( payload is Dictionary<string,object>)
			{
				Dictionary<string,object> data = (Dictionary<string,object>)payload;
				if( data != null )
				{
					ri.Data.MatchMakerTeamInvitation mmInvite = new ri.Data.MatchMakerTeamInvitation();
					if( data.ContainsKey("invitedBy"))
					{
						mmInvite.invitedBy = (int)data["invitedBy"];
					}
					if( data.ContainsKey("location"))
					{
						mmInvite.location = (string)data["location"];
					}
					if( data.ContainsKey("teamSize"))
					{
						mmInvite.teamSize = (int)data["teamSize"];
					}

					// Previous client version uses matchType to indentify wager match
					// 4.2.17b and later versions use new server logic to indentify wager match
					if ( data.ContainsKey("wager") )
					{
						// The same wager rule as in ProcessMeMsgMatchmakingStarted: a positive
						// wager forces the "wager" type.
						mmInvite.wager = (int)data["wager"];
						if ( mmInvite.wager > 0 )
						{
							mmInvite.matchType = "wager";
						}
						else if ( data.ContainsKey("matchType") )
						{
							mmInvite.matchType = (string)data["matchType"]; 
						}
					}
					else if ( data.ContainsKey("matchType") )
					{
						mmInvite.matchType = (string)data["matchType"]; 
					}

					Services.Get<EventManager>().SendEvent( EGameEvents.MATCHMAKING_TEAM_INVITATION, mmInvite );
				}
			}
		}

		void ProcessMeMsgMatchMakerTeamJoined(object payload)
		{
			if( payload is Dictionary<string,object>)
			{
				Dictionary<string,object> data = (Dictionary<string,object>)payload;
				if( data != null )
				{
					ri.Data.MatchMakerTeamJoined mmJoin = new ri.Data.MatchMakerTeamJoined();
					// The team handlers below each copy their int ids only when present; the cast
					// requires the value to be boxed as int.
					if( data.ContainsKey("userId"))
					{
						mmJoin.userId = (int)data["userId"];
					}
					if( data.ContainsKey("invitedBy"))
					{
						mmJoin.invitedBy = (int)data["invitedBy"];
					}
					Services.Get<EventManager>().SendEvent( EGameEvents.MATCHMAKING_TEAM_JOINED, mmJoin );
				}
			}
		}

		void ProcessMeMsgMatchMakerTeamRejected(object payload)
		{
			if( payload is Dictionary<string,object>)
			{
				Dictionary<string,object> data = (Dictionary<string,object>)payload;
				if( data != null )
				{
					ri.Data.MatchMakerTeamRejected mmReject = new ri.Data.MatchMakerTeamRejected();
					if( data.ContainsKey("userId"))
					{
						mmReject.userId = (int)data["userId"];
					}
					if( data.ContainsKey("invitedBy"))
					{
						mmReject.invitedBy = (int)data["invitedBy"];
					}
					Services.Get<EventManager>().SendEvent( EGameEvents.MATCHMAKING_TEAM_REJECTED, mmReject );
				}
			}
		}

		void ProcessMeMsgMatchMakerTeamLeft(object payload)
		{
			if( payload is Dictionary<string,object>)
			{
				Dictionary<string,object> data = (Dictionary<string,object>)payload;
				if( data != null )
				{
					ri.Data.MatchMakerTeamLeft mmLeft = new ri.Data.MatchMakerTeamLeft();
					if( data.ContainsKey("userId"))
					{
						mmLeft.userId = (int)data["userId"];
					}
					if( data.ContainsKey("invitedBy"))
					{
						mmLeft.invitedBy = (int)data["invitedBy"];
					}
					Services.Get<EventManager>().SendEvent( EGameEvents.MATCHMAKING_TEAM_LEFT, mmLeft );
				}
			}
		}

		void ProcessMeMsgMatchMakerTeamCanceled(object payload)
		{
			if( payload is Dictionary<string,object>)
			{
				Dictionary<string,object> data = (Dictionary<string,object>)payload;
				if( data != null )
				{
					ri.Data.MatchMakerTeamCanceled mmCancel = new ri.Data.MatchMakerTeamCanceled();
					if( data.ContainsKey("invitedBy"))
					{
						mmCancel.invitedBy = (int)data["invitedBy"];
					}
					Services.Get<EventManager>().SendEvent( EGameEvents.MATCHMAKING_TEAM_CANCELED, mmCancel );
				}
			}
		}

		void ProcessMeMsgMatchMakerTeamRemoved(object payload)
		{
			if( payload is Dictionary<string,object>)
			{
				Dictionary<string,object> data = (Dictionary<string,object>)payload;
				if( data != null )
				{
					ri.Data.MatchMakerTeamRemoved mmRemoved = new ri.Data.MatchMakerTeamRemoved();
					if( data.ContainsKey("userId"))
					{
						mmRemoved.userId = (int)data["userId"];
					}
					if( data.ContainsKey("invitedBy"))
					{
						mmRemoved.invitedBy = (int)data["invitedBy"];
					}
					Services.Get<EventManager>().SendEvent( EGameEvents.MATCHMAKING_TEAM_REMOVED, mmRemoved );
				}
			}
		}

		/// <summary>
		/// The first argument receives the match key taken from the message topic, despite its
		/// name.
		/// </summary>
		delegate void ChallengeMsgProcessor(string topic, Dictionary<string, object> data);

		void ProcessChallengeMsgJoined(string matchKey, Dictionary<string, object> data)
		{
			if (data != null)
			{
				// userId stays 0 when the key is missing or of another type, and the event is
				// still raised with 0.
				long userId = 0L;
				if (data.ContainsKey("userId"))
				{
					object val = data["userId"];

					if (val is long)
					{
						userId = (long)data["userId"];
					}
					else if (val is int)
					{
						userId = (int)data["userId"];
					}
				}

				RiDebug.Log("ProcessChallengeMsgJoined, userId : " + userId);
				Services.Get<EventManager>().SendEvent(EGameEvents.CHALLENGE_PLAYER_JOINED, userId);
			}
			else
			{
				RiDebug.LogWarning("[RTA] MsgJoined data is null!");
			}
		}

		void ProcessChallengeMsgStarted(string matchKey, Dictionary<string, object> data)
		{
			string host = string.Empty;
			int port = 0;

			if (data != null)
			{
				if (data.ContainsKey("host"))
				{
					host = (string)data["host"];
				}
				if (data.ContainsKey("port"))
				{
					port = (int)data["port"];
				}

				// host and port default to empty and 0 when absent, and the connect request is
				// raised anyway.
				GameEventTypes.ChallengeStartedData challengeStartdData = new GameEventTypes.ChallengeStartedData();
				challengeStartdData.matchKey = matchKey;
				challengeStartdData.host = host;
				challengeStartdData.port = port;

				Services.Get<EventManager>().SendEvent(EGameEvents.SERVER_CONNECT_REQUEST, challengeStartdData);
			}
			else
			{
				RiDebug.LogWarning("[RTA] MsgStarted data is null!");
			}
		}

		void ProcessChallengeMsgTeamChanged(string matchKey, Dictionary<string, object> data)
		{
			if (data != null)
			{
				string team = string.Empty;
				long userId = 0L;

				if (data.ContainsKey("team"))
				{
					team = (string)data["team"];
				}
				if (data.ContainsKey("userId"))
				{
					object val = data["userId"];
					if (val is long)
					{
						userId = (long)data["userId"];
					}
					else if (val is int)
					{
						userId = (int)data["userId"];
					}
				}

				RiDebug.Log("ProcessChallengeMsgTeamChanged , team : " + team + " , userId : " + userId);
				GameEventTypes.ChallengePlayerTeamChangedData args = new GameEventTypes.ChallengePlayerTeamChangedData();
				args.userId = userId;
				args.team = team;
				Services.Get<EventManager>().SendEvent(EGameEvents.CHALLENGE_PLAYER_TEAM_CHANGED, args);
			}
			else
			{
				RiDebug.LogWarning("[RTA] MsgTeamChanged data is null!");
			}
		}

		void ProcessChallengeMsgDeclined(string matchKey, Dictionary<string, object> data)
		{
			if (data != null)
			{
				long userId = 0L;
				if (data.ContainsKey("userId"))
				{
					object val = data["userId"];

					if (val is long)
					{
						userId = (long)data["userId"];
					}
					else if (val is int)
					{
						userId = (int)data["userId"];
					}
				}

				// Declines go straight to CreateMatchService instead of through an event.
				Services.Get<CreateMatchService>().ChallengeDeclined(userId);
			}
			else
			{
				RiDebug.LogWarning("[RTA] MsgTeamChanged data is null!");
			}
		}

		void ProcessChallengeMsgCanceled(string matchKey, Dictionary<string, object> data)
		{
			// Raised without looking at data, so a null payload still cancels by match key.
			Services.Get<EventManager>().SendEvent( EGameEvents.CHALLENGE_CANCELED, matchKey);
		}

		void ProcessChallengeMsgUpdated(string matchKey, Dictionary<string, object> data)
		{
			if (data != null)
			{
				// Each recognised key raises its own event. needUpdate only records whether at
				// least one was found, for the warning at the end.
				bool needUpdate = false;
				if (data.ContainsKey("team_size"))
				{
					needUpdate = true;
					int teamsize = 0;

					object val = data["team_size"];

					if (val is long) 
					{
						// A long value is narrowed to int by the explicit cast, since the event
						// carries an int.
						teamsize = (int)(long)data["team_size"];
					}
					else if (val is int)
					{
						teamsize = (int)data["team_size"];
					}

					Services.Get<EventManager>().SendEvent( EGameEvents.CHALLENGE_TEAM_SIZE_UPDATED, teamsize );
				}
				if (data.ContainsKey("match_duration"))
				{
					needUpdate = true;
					int duration = 0;
					
					object val = data["match_duration"];
					
					if (val is long) 
					{
						duration = (int)(long)data["match_duration"];
					}
					else if (val is int)
					{
						duration = (int)data["match_duration"];
					}
					
					Services.Get<EventManager>().SendEvent(EGameEvents.CHALLENGE_DURATION_UPDATED, duration);
				}
				if (data.ContainsKey("map_id"))
				{
					needUpdate = true;
					int mapId = 0;
					
					object val = data["map_id"];
					
					if (val is long) 
					{
						mapId = (int)(long)data["map_id"];
					}
					else if (val is int)
					{
						mapId = (int)data["map_id"];
					}
					
					Services.Get<EventManager>().SendEvent(EGameEvents.CHALLENGE_MAP_ID_UPDATED, mapId);
				}
				// Bot counts are only sent when both teams are present, and both must be boxed as
				// int. team1 maps to red and team2 to blue.
				if (data.ContainsKey("team1_bots") && data.ContainsKey("team2_bots"))
				{
					needUpdate = true;
					int team_1_bots = 0;
					int team_2_bots = 0;
					team_1_bots = (int)data["team1_bots"];
					team_2_bots = (int)data["team2_bots"];
					Services.Get<EventManager>().SendEvent(EGameEvents.CHALLENGE_TEAM_BOTS_UPDATED,
					                                       new GameEventTypes.ChallengeTeamBotsUpdatedData()
					                                       {teamRedBots = team_1_bots,teamBlueBots = team_2_bots});
				}
				if(!needUpdate)
				{
					RiDebug.LogWarning("[RTA] MsgUpdated un-handled message!");
				}
			}
			else
			{
				RiDebug.LogWarning("[RTA] MsgUpdated data is null!");
			}
		}

		void ProcessChallengeMsgLeft(string matchKey, Dictionary<string, object> data)
		{
			if (data != null)
			{
				long userId = 0L;
				if (data.ContainsKey("userId"))
				{
					object val = data["userId"];
					
					if (val is long)
					{
						userId = (long)data["userId"];
					}
					else if (val is int)
					{
						userId = (int)data["userId"];
					}
				}
				
				Services.Get<EventManager>().SendEvent(EGameEvents.CHALLENGE_PLAYER_LEFT, userId);
			}
			else
			{
				RiDebug.LogWarning("[RTA] MsgLeft data is null!");
			}
		}

		void ProcessPlayerDismissed(string matchKey, Dictionary<string, object> data)
		{
			if (data != null)
			{
				long userId = 0L;
				if (data.ContainsKey("userId"))
				{
					object val = data["userId"];
					
					if (val is long)
					{
						userId = (long)data["userId"];
					}
					else if (val is int)
					{
						userId = (int)data["userId"];
					}
					else
					{
						RiDebug.LogWarning("[RTA] ProcessPlayerDismissed data type is wrong!");
					}
					// Sent as a player leaving, the same event as challenge_left. A wrongly typed
					// id still goes out as 0 after the warning.
					Services.Get<EventManager>().SendEvent(EGameEvents.CHALLENGE_PLAYER_LEFT, userId);
				}
				else
				{
					RiDebug.LogWarning("[RTA] ProcessPlayerDismissed data is wrong!");
				}
			}
			else
			{
				RiDebug.LogWarning("[RTA] PlayerDismissed data is null!");
			}
		}

		void ProcessPlayerReady(string matchKey, Dictionary<string, object> data)
		{
			if (data != null)
			{
				long userId = 0L;
				// Both userId and value are required; "value" must be a boxed bool.
				if (data.ContainsKey("userId") && data.ContainsKey("value"))
				{
					object val = data["userId"];
					
					if (val is long)
					{
						userId = (long)data["userId"];
					}
					else if (val is int)
					{
						userId = (int)data["userId"];
					}
					else
					{
						RiDebug.LogWarning("[RTA] ProcessPlayerReady data type is wrong!");
					}
					bool isReady = (bool)data["value"];
					GameEventTypes.ChallengeReadyStateUpdatedData args = new GameEventTypes.ChallengeReadyStateUpdatedData();
					args.userId = userId;
					args.ready = isReady;
					Services.Get<EventManager>().SendEvent(EGameEvents.CHALLENGE_READY_STATE_UPDATED, args);
				}
				else
				{
					RiDebug.LogWarning("[RTA] ProcessPlayerReady data is wrong!");
				}
			}
			else
			{
				RiDebug.LogWarning("[RTA] ProcessPlayerReady data is null!");
			}
		}		
}
}
