/*
 * Controls the friends screen: tab switching between friend list, requests and blocked users, an
 * invite-friend page, profile lookups and private chat rooms. The view is handed in already built.
 * InitEvent prepares its page roots, wires the tab callback and subscribes the UI and network
 * events, then builds a NewChatUiTask under the view's chat root. Handlers mostly toggle pages on
 * the view and pause or resume the chat task as the chat page hides or shows. The last selected
 * tab is kept in _currectTab, which decides whether a chat room may be joined.
 */
using UnityEngine;
using ELNONEX.UI.Views;
using ELNONEX.Service;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;
using UserStatus = ELNONEX.Service.OnlineStatusChecker.UserStatus;

namespace ELNONEX.UI.Tasks
{
	public class FriendsUITask : ELNONEX.StateManagement.Task
	{
		public const string CHATUI_PREFAB_PATH = "ChatUI.prefab";

		private ELNONEX.UI.Views.FriendsUIView _uiView;

		private NewChatUiTask _uiNewChatUiTask;
		/// <summary>
		/// Tab indices passed to the view; MAX_INDEX is the tab count and the upper bound for
		/// incoming tab events.
		/// </summary>
		public const int FRIEND_LIST_INDEX = 0;
		public const int REQUEST_INDEX = 1;
		public const int BLOCKED_INDEX = 2;
		public const int MAX_INDEX = 3;
		int _currectTab = 0;

		/// <summary>
		/// Set by the social task that owns this task; only an active task is updated each frame.
		/// </summary>
		public bool Active { get; set; }

		public FriendsUITask (FriendsUIView view)
		{
			this._uiView = view;
			InitEvent ();
		}

		public override void Destroy()
		{
			if (null != this._uiView)
			{
				this._uiView.Destroy();
			}
			if (_uiNewChatUiTask != null)
				_uiNewChatUiTask.Destroy();
			base.Destroy();
		}

		public override void Pause()
		{
			this.Show(false);
		}

		public override void Resume()
		{
			this.Show(true);
		}

		public override void Show(bool show)
		{
			if (show)
			{
				// Opening the screen lands on the requests tab when requests are pending and on
				// the friend list otherwise. It records that tab, because chat joins only work
				// from the friend list.
				if (Services.Has<FriendsService>() && Services.Get<FriendsService>().HasRequest()) {
					_uiView.OnToggleClicked (REQUEST_INDEX);
					_currectTab = REQUEST_INDEX;
				}else{
					_uiView.OnToggleClicked (FRIEND_LIST_INDEX);
					_currectTab = FRIEND_LIST_INDEX;
				}
				// The chat icon is lit when at least one private chat is counted.
				_uiView.SetChatNotifIcon(Services.Get<ChatManager>().GetPrivateChatCount()>0);
			} else
			{
				_uiView.HideChatPage ();		
				_uiView.TransitionOut(null);
			}
		}

		public override void Update(float deltaTime)
		{
		}
		private void InitEvent(){
		
			// Page roots are prepared before the rest of setup; CreateChatUI at the end takes its
			// parent from the view's chat root.
			_uiView.SetupPageRoots ();
			// Tab clicks inside the view call back into UpdateScreen, which forwards the index to
			// the view.
			_uiView._onToggleClickCallback = UpdateScreen;
			UpdateNotifIcon ();	
			ListenForEvent (EGameEvents.FriendRequestListUpdate, OnNotifUpdate, true);
			ListenForEvent (EGameEvents.UI_Friend_OnTabsClicked, OnFriendToggleClicked, true);
			ListenForEvent (EGameEvents.Friend_ShowTextStatus, OnShowTextStatus, true);
			ListenForEvent (EGameEvents.Friend_OnViewProfileClicked, OnViewProfilePressed, true);
			ListenForEvent (EGameEvents.UI_Friend_AddFriendClicked, OnShowInviteFriendPage, true);
			ListenForEvent (EGameEvents.UI_Friend_CloseAddfriendPage, OnCloseInviteFriendPage, true);
			ListenForEvent (EGameEvents.UI_Friend_JoinChatRoom, OnJoinChatRoom);
			ListenForEvent (EGameEvents.UI_Friend_ChatButtonInfoClicked, OnInfoBlockClicked);
			ListenForEvent (EGameEvents.UI_Friend_ChatCloseRoomClicked, CloseChatRoomClicked);
			ListenForEvent (EGameEvents.UI_Friend_InvitePageCloseClicked, ClosInvitePageClicked);

			CreateChatUI ();
		}
		private void OnUiViewPreloaded() {
		
		}
		private void CreateChatUI()
		{ 
			_uiNewChatUiTask=new NewChatUiTask(_uiView.GetChatRootTransform());
			_uiNewChatUiTask.CreateMessagePool();
		}

		private void UpdateScreen(int index){
			_uiView.UpdateScreen (index);		
		}

		private void UpdateNotifIcon(){
			if(Services.Has<FriendsService>()){
				_uiView.SetNotifIconActive (Services.Get<FriendsService> ().HasRequest ());
			}
		}
		private ELNONEX.Event.EventResult OnNotifUpdate(object args){
			_uiView.SetNotifIconActive (Services.Get<FriendsService> ().HasRequest ());		
			return null;
		}
		private ELNONEX.Event.EventResult OnFriendToggleClicked(object args){
			// Only a boxed int below MAX_INDEX switches tabs, and any other payload is ignored.
			// Switching closes the chat and invite pages and pauses the chat task.
			if (args is int && (int)args < MAX_INDEX) {
				int index = (int)args;
				if (index < MAX_INDEX) {
					_uiView.OnToggleClicked (index);
					_currectTab = index;
					_uiView.HideChatPage ();
					_uiNewChatUiTask.Pause ();
					_uiView.ShowInviteFriendPage (false);
				}
			}
			return null;
		}

		private ELNONEX.Event.EventResult OnShowTextStatus(object eventData){
			GameEventTypes.FriendShowTextStatus info = (GameEventTypes.FriendShowTextStatus)eventData;
			_uiView.SetTextStatus (info.show, info.text);
			return null;		
		}
		private ELNONEX.Event.EventResult OnViewProfilePressed(object evtData){
			_uiView.ShowInviteFriendPage (false);
			if (evtData is long) {
				long pUserID = (long)evtData;
				ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager> ().SendEvent (EGameEvents.UI_Blocker_ShowEvent, true, false);
				// This is subscribed per request and removed in OnGotOthersProfile, so the profile
				// response is handled once; the blocker shown above is hidden there too.
				ListenForEvent (EGameEvents.Network_GotOthersProfile, OnGotOthersProfile);
				ELNONEX.Utils.Services.Get<PlayerManager> ().GetOrUpdateProfile (pUserID);
			}
			return null;
		}
		private ELNONEX.Event.EventResult OnGotOthersProfile(object evtData){
			StopListeningForEvent (EGameEvents.Network_GotOthersProfile);
			ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager> ().SendEvent (EGameEvents.UI_Blocker_ShowEvent, false, false);
			ELNONEX.HTTPRequests.GetProfile.ProfileDataRoot data = (ELNONEX.HTTPRequests.GetProfile.ProfileDataRoot)evtData;	
			// A null profile still clears the blocker but opens no popup.
			if (data != null) {	
				PopupManager.Instance.ShowPlayerProfile (data);
			}
			return null;
		}
		private ELNONEX.Event.EventResult OnShowInviteFriendPage(object eventData){
			// The add-friend button toggles the invite page; opening it also hides the chat page.
			if (_uiView.GetInviteFriendPageActive ()) {
				_uiView.ShowInviteFriendPage (false);						
			} else {
				_uiView.ShowInviteFriendPage (true);
				_uiView.HideChatPage();	
			}
			return null;
		}
		private ELNONEX.Event.EventResult OnCloseInviteFriendPage(object eventData){
			// A GetFriends request is sent before the invite page closes.
			GetFriends.Send ();
			_uiView.ShowInviteFriendPage (false);
			return null;
		}
		private ELNONEX.Event.EventResult OnJoinChatRoom(object eventData){
			// Chat rooms open only from the friend list tab; from other tabs the event just
			// refreshes the chat notification icon.
			if (_currectTab != FRIEND_LIST_INDEX) {
				_uiView.SetChatNotifIcon(ELNONEX.Utils.Services.Get<ChatManager>().GetPrivateChatCount()>0);
				return null;
			}
			_uiView.ShowInviteFriendPage (false);
			long opponentUserId = (long)eventData;
			// An offline opponent closes any open chat instead of joining.
			if((int)ELNONEX.Utils.Services.Get<OnlineStatusChecker>().GetUserStatus(opponentUserId) == (int)UserStatus.Offline){
				_uiView.HideChatPage ();	
				_uiNewChatUiTask.Pause ();
				return null;
			}
			long myUserId = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayerUserID();
			// The lower user id comes first, so both players build the same room name; for local
			// 42 and opponent 7 the room is "7_42".
			string roomID = opponentUserId>myUserId?string.Format ("{0}_{1}", myUserId, opponentUserId):string.Format ("{0}_{1}", opponentUserId,myUserId);
			Services.Get<Ri.Social.IChatService>().JoinChannel(roomID, (joinSuccess, channel)=>{
				// A failed join changes nothing. On success the opponent is messaged, the chat
				// task resumes on this channel and the chat page opens.
				if(!joinSuccess) return;
				Services.Get<Ri.Social.IChatService>().SendNickMessage (opponentUserId.ToString (), "join my room", null);
				_uiNewChatUiTask.Resume();
				_uiNewChatUiTask.SetChannel(roomID);
				_uiView.ShowChatPage(roomID, opponentUserId);
			}, 15);
			return null;
		}

		private ELNONEX.Event.EventResult CloseChatRoomClicked(object eventData){
			_uiView.HideChatPage ();	
			_uiNewChatUiTask.Pause ();
			_uiView.ShowInviteFriendPage (false);
			return null;
		}
		private ELNONEX.Event.EventResult ClosInvitePageClicked(object eventData){
			_uiView.ShowInviteFriendPage (false);
			return null;
		}
		private ELNONEX.Event.EventResult OnInfoBlockClicked(object eventData){
			// The payload must be a boxed long user id, which is forwarded unchanged with the
			// mini-profile event.
			long pUserID = (long)eventData;
			ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager> ().SendEvent (EGameEvents.ShowMiniProfile, pUserID);	
			return null;
		}
	}
}
