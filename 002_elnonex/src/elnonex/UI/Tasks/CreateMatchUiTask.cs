/*
 * Runs the create-match lobby screen. It fetches one CreateMatchView and listens for events from
 * that view, the HUD, chat and the matchmaker. It turns those events into calls on
 * CreateMatchService, then redraws teams and options from the service's state. Show(true) builds
 * the team UIs, option dropdowns and chat task on first use, then SetupUiElements lays the screen
 * out one way for PRIVATE matchmaking (options, ready buttons, AI slots) and another way for the
 * other types. HandleMemberChanged is the central redraw; it also records the local player's team
 * and row, which the ready, change-team and team-size item updates read right after it. Confirmed
 * quits, HUD presses by non-owners and matchmaker cancel or remove events all end in
 * OnLeaveCreateMatchOK.
 */
#region

using System;
using System.Collections.Generic;
using ri;
using ri.MainGame;
using ELNONEX.Common;
using ELNONEX.CreateMatch;
using ELNONEX.Event;
using static ELNONEX.HTTPRequests.GetFriends;
using static ELNONEX.HTTPRequests.GetProfile;
using ELNONEX.RB.Data;
using ELNONEX.SDK;
using ELNONEX.Service;
using ELNONEX.StateManagement;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;
using ChatMessage = GameEventTypes.ChatMessage;

#endregion

namespace ELNONEX.UI.Tasks{
    /// <summary>
    /// Task that owns the lobby view, the embedded chat task and the mini chat service. All event
    /// handlers are registered once, in the constructor.
    /// </summary>
    public class CreateMatchUiTask : Task
    {
	    /// <summary>
	    /// Prefab path handed to MainUiManager.GetView to obtain the lobby view.
	    /// </summary>
	    public const string UI_PREFAB_PATH = "converted/CreateMatchUI.prefab";

	    /// <summary>
	    /// Tags for the three option dropdowns built in CreateInitUiElement. The view sends the tag
	    /// back with UI_CreateMatch_OnOptionValueChanged, and HandleOnUiOptionsChanged switches on
	    /// it.
	    /// </summary>
	    public const int TAG_OPTION_TEAMSIZE = 1;
	    public const int TAG_OPTION_MAP = 2;
	    public const int TAG_OPTION_DURATION = 3;

	    /// <summary>
	    /// Team-size dropdown item indices, in the same order as the "1V1", "2v2", "3v3" labels
	    /// created in CreateInitUiElement.
	    /// </summary>
	    public const int TAG_TEAMSIZE_1V1 = 0;
	    public const int TAG_TEAMSIZE_2V2 = 1;
	    public const int TAG_TEAMSIZE_3V3 = 2;

	    public const int TAG_POPUP_LIST_SHARE_ROOM = 2;

	    /// <summary>
	    /// Display order of the first option. The map and duration dropdowns use this value plus 1
	    /// and plus 2, so the three follow one another.
	    /// </summary>
	    private const int OPEN_INVITE_BTN_ORDER = 1;

	    /// <summary>
	    /// Content layout ids sent with UI_SetContentLayout in Show: the first for PRIVATE
	    /// matchmaking, the second for every other type.
	    /// </summary>
	    private const int CONTENT_LAYOUT_PVP_CREATEMATCH = 6;
	    private const int CONTENT_LAYOUT_TEAM_LIST = 1418;
	    /// <summary>
	    /// Index of the team anchor group that Show restores for PVP or repositions for the
	    /// team-list layout.
	    /// </summary>
	    private const int VS_ANCHOR_INDEX = 1;
	    /// <summary>
	    /// Number of anchors Show moves in the non-PVP layout. The array returned by
	    /// GetTeamUIAnchorPosition is indexed up to this count, so it must hold at least three
	    /// positions.
	    /// </summary>
	    private const int MAX_TEAM_UI_COUNT = 3;
	    /// <summary>
	    /// Ids placed on the Member objects built for AI rows in HandleMemberChanged. Every AI row
	    /// on one team carries the same id, so AI rows differ only by row index.
	    /// </summary>
	    private const long RED_AI_ID = -99L;
	    private const long BLUE_AI_ID = -98L;

	    /// <summary>
	    /// Local player's team and row index. HandleMemberChanged resets them to NONE and -1 and
	    /// refills them when it finds the local player's id. While they stay unset,
	    /// UpdateButtonChangeTeamStatus does nothing.
	    /// </summary>
	    private TeamType m_myTeam = TeamType.NONE;
	    private int m_myMemberUiIndex = -1;
	    private CreateMatchView m_uiView;

	    private NewChatUiTask m_chatUiTask;

	    /// <summary>
	    /// RGB of 0x5a, 0xff, 0x54 divided by 255, about (0.35, 1.0, 0.33). This green tints only
	    /// the local player's name; every other row uses white.
	    /// </summary>
	    private Color m_localPlayerNameColor = new Color(0x5a / 255.0f, 1.0f, 0x54 / 255.0f);

	    /// <summary>
	    /// Cost checked against "hard_currency" when Start is pressed. It changes only through
	    /// UpdateMatchCostText when a team size is chosen, so it stays 0 until one is.
	    /// </summary>
	    private int m_matchCost = 0;

	    private CreateMatchService m_createMatchService;

	    /// <summary>
	    /// Member id picked in OnRemovePlayerClicked and held until the confirm dialog calls
	    /// OnConfirmRemovePlayer, which resets it to 0.
	    /// </summary>
	    private long m_prepareRemovePlayerId = 0;

	    /// <summary>
	    /// Created on first need by SetupUiElements or CheckAndShowChannelStatus, and ticked from
	    /// Update.
	    /// </summary>
	    private MiniChatService m_chatService;

	    /// <summary>
	    /// Gets the view and preloads it. The preload callback transitions the view out, so it
	    /// stays hidden until Show(true). The member, option, UI-button, chat, drag-drop, login and
	    /// matchmaker events are then routed to the handlers below.
	    /// </summary>
	    public CreateMatchUiTask()
		{
            m_uiView = MainUiManager.Instance.GetView<CreateMatchView>(UI_PREFAB_PATH);
            m_uiView.Preload(OnUiViewPreloaded);

		    m_createMatchService = Utils.Services.Get<CreateMatchService>();

            ListenForEvent(EGameEvents.CreateMatch_MemberChanged, HandleMemberChanged);
            ListenForEvent(EGameEvents.CreateMatch_OptionsChanged, HandleOptionsChanged);

            ListenForEvent(EGameEvents.UI_CreateMatch_OnOptionValueChanged, HandleOnUiOptionsChanged);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnBackClicked, HandleOnUiQuitClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnQuitClicked, HandleOnUiQuitClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnStartClicked, HandleOnUiStartClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnToggleListFriendClicked, OnToggleListFriendClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_ShareRoom_OnToggleCopyToChatClicked, HandleOnCopyToChatClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_ShareRoom_OnToggleViaEmailClicked, HandleOnViaEmailClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_ShareRoom_OnToggleSmsMessageClicked, HandleOnSmsMessageClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_ShareRoom_OnToggleCopyToClipboardClicked, HandleOnCopyToClipboardClicked);
            ListenForEvent(EGameEvents.Chat_ReceviedDisplayMessage, HandleMsgReceived);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnRemovePlayerClicked, OnRemovePlayerClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnToggleChatClicked, OnToggleChatClicked);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnToggleInviteFriendClicked, OnToggleInviteFriendClicked);
            ListenForEvent(EGameEvents.DropHandler_OnDrop, OnDropMember);
            ListenForEvent(EGameEvents.UI_CreateMatch_OnFacebookLoginClicked, OnFacebookLoginClicked);
            ListenForEvent(EGameEvents.FB_LOGIN_SUCCESS, OnFacebookLoginSuccess);
            ListenForEvent(EGameEvents.CreateMatch_CloseUI, OnCloseUI);
            ListenForEvent(EGameEvents.CreateMatch_GroupChannelChanged, OnGroupChannelChanged);
            ListenForEvent(EGameEvents.CreateMatch_PlayerLeft, OnPlayerLeft);

            // listen hub events with high priority, so we can block hub events if we're not owner
		    ListenForEvent(EGameEvents.UI_HUD_SettingsPressed, OnHudSettingsPressed, priority: 99);
		    ListenForEvent(EGameEvents.UI_HUD_CurrencyCoinPressed, OnHudCurrencyCoinPressed, priority:  99);
		    ListenForEvent(EGameEvents.UI_HUD_CurrencyGoldPressed, OnHudCurrencyGoldPressed, priority: 99);

		    ListenForEvent(EGameEvents.UI_CreateMatch_OnAddAIClicked, OnAddAIClicked);
		    ListenForEvent(EGameEvents.UI_CreateMatch_OnReadyClicked, OnReadyClicked);
		    ListenForEvent(EGameEvents.UI_CreateMatch_OnNotReadyClicked, OnNotReadyClicked);
		    ListenForEvent(EGameEvents.UI_CreateMatch_OnChangeTeamClicked, OnChangeTeamClicked);

		    // Matchmaker cancellation and removal both take the same leave path as a confirmed
		    // quit.
		    ListenForEvent(EGameEvents.RTA_MatchMaker_TeamCanceled, OnMatchMakerTeamCanceled);
            ListenForEvent(EGameEvents.RTA_MatchMaker_TeamRemoved, OnMatchMakerTeamRemoved);
        }

	    /// <summary>
	    /// Tears down the view, the chat service and the chat task after the base task. The null
	    /// checks matter because the chat objects exist only once Show(true) has run.
	    /// </summary>
	    public override void Destroy(){
            base.Destroy();
            if( null != m_uiView ){
                m_uiView.Destroy();
            }

            if (m_chatService != null) {
	            m_chatService.Destroy();
            }

		    if (m_chatUiTask != null) {
		        m_chatUiTask.Destroy();
		    }
        }

        /// <summary>
        /// Pause and Resume only toggle Visible. Close returns early while Visible is false, so a
        /// paused task ignores close requests.
        /// </summary>
        public override void Pause(){
		    Visible = false;
        }

        public override void Resume(){
            Visible = true;
        }

        /// <summary>
        /// On show, CreateInitUiElement runs only while m_chatUiTask is still null, so team UIs and
        /// dropdowns are built once. It must run before m_chatUiTask.Resume and before
        /// SetupUiElements, because both use the chat task. Hiding pauses chat, transitions the
        /// view out and reopens the global chat window that showing closed.
        /// </summary>
        public override void Show(bool show)
		{
            if( show ){
                if (m_chatUiTask == null)
                {
                    CreateInitUiElement();
                }
			    MainUiManager.Instance.ShowMainBg( true );
                m_uiView.TransitionIn();
                m_chatUiTask.Resume();
                SetupUiElements();

                Utils.Services.Get<EventManager>().SendEvent(EGameEvents.CreatedMatchUIOpened);

                Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_SetBgImage, true);

                // PVP UI
			    var isPvpMatch = Utils.Services.Get<NetworkDataManager>().CurrentMatchMakingType ==
			                     NetworkDataManager.MatchMakingType.PRIVATE;
			    // PRIVATE matchmaking gets the VS layout with restored anchors. Every other type
			    // gets the team-list layout, with anchors placed for the current team size.
			    if (isPvpMatch)
			    {
			        Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_SetContentLayout, CONTENT_LAYOUT_PVP_CREATEMATCH);

			        m_uiView.RecoverTeamUIAnchor(VS_ANCHOR_INDEX);
			    }
			    else
			    {
			        Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_SetContentLayout, CONTENT_LAYOUT_TEAM_LIST);
			        // Anchor positions depend on team size. Each of the MAX_TEAM_UI_COUNT anchors
			        // under the VS group is moved to its matching entry.
			        var anchor = m_uiView.GetTeamUIAnchorPosition(m_createMatchService.GetTeamSize());
			        for (int index = 0; index < MAX_TEAM_UI_COUNT; index++)
			        {
                        m_uiView.ChangeTeamUIAnchor(VS_ANCHOR_INDEX,index, anchor[index]);
                    }
			    }

			    // The red team, VS art, light effect and team titles appear only for PVP. The
			    // single team background appears only outside PVP.
			    m_uiView.VisibleRedTeamBg(isPvpMatch);
			    m_uiView.VisibleBlueTeamBg(isPvpMatch);
			    m_uiView.VisibleLightEffectImg(isPvpMatch);
			    m_uiView.VisibleVsRoot(isPvpMatch);
			    m_uiView.VisibleTeamBlueTitle(isPvpMatch);
			    m_uiView.VisibleTeamRedTitle(isPvpMatch);
			    m_uiView.VisibleRedTeamRoot(isPvpMatch);
			    m_uiView.ResetChatRootPos();
			    m_uiView.VisibleTeamBg(!isPvpMatch);
			    Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_SetBgLight, false);
                Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_SetChatWindowOpen, false);
            }
            else{
		        if (m_chatUiTask != null)
		        {
		            m_chatUiTask.Pause();
                }
                if( m_uiView != null ){
                    m_uiView.TransitionOut();
                }

                Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_SetChatWindowOpen, true);

		    }
        }


	    /// <summary>
	    /// Runs every frame: refreshes the share-room button or countdown, and lets the mini chat
	    /// service update once it exists.
	    /// </summary>
	    public override void Update(float deltaTime)
		{
            UpdateButtonShareRoomStatus();
            if (m_chatService != null)
            {
                m_chatService.Update();
            }
        }

        #region UI

        /// <summary>
        /// Preload callback. It keeps the freshly loaded view out of sight until Show(true)
        /// transitions it in.
        /// </summary>
        private void OnUiViewPreloaded()
        {
            m_uiView.TransitionOut();
        }

        /// <summary>
        /// Builds the red and blue team UIs, the three option dropdowns in display order, the chat
        /// loading UI and the chat task. Show calls it only on the first showing.
        /// </summary>
        private void CreateInitUiElement(){
            m_uiView.CreateTeamUi((int)TeamType.Red);
            m_uiView.CreateTeamUi((int)TeamType.Blue);

            m_uiView.CreateOption(TAG_OPTION_TEAMSIZE, new List<string> { "1V1", "2v2", "3v3" }, OPEN_INVITE_BTN_ORDER);
            // Map labels are localized by string id. The team-size and duration labels are literal
            // text.
            m_uiView.CreateOption(TAG_OPTION_MAP, new List<string>{LocalizationManager.Localize(714),LocalizationManager.Localize(715),LocalizationManager.Localize(716)}, OPEN_INVITE_BTN_ORDER+1);
            m_uiView.CreateOption(TAG_OPTION_DURATION, new List<string> { "1:00", "3:00", "5:00" }, OPEN_INVITE_BTN_ORDER + 2);

            m_uiView.CreateChatLoadingUI();
            CreateChatUi();

            m_uiView.SetInviteFriendPanelStatus();
            m_uiView.InitVSFX();
        }

	    private void CreateChatUi()
	    {
	        // The chat task is parented under the view's chat message anchor. Its message pool is
	        // created right after construction.
	        m_chatUiTask = new NewChatUiTask(m_uiView.GetAnchorChatMessageAreaUI().transform);
	        m_chatUiTask.CreateMessagePool();

	    }

		private void OnUiChatMessageAreaPreloaded()
		{

	    }

	    /// <summary>
	    /// Rebuilds the screen from service state. It resets team rows, sets the room code and
	    /// redraws members through HandleMemberChanged, then sets visibility by matchmaking type
	    /// and ownership. It ends by binding the chat channel and filling the invite list.
	    /// </summary>
	    private void SetupUiElements()
		{
            ResetUiElements();
            m_uiView.SetTextRoomCode(m_createMatchService.GetMatchKey());
            HandleMemberChanged();
            var matchMakingType = ELNONEX.Utils.Services.Get<NetworkDataManager>().CurrentMatchMakingType;
            var isPvpMatch = matchMakingType == NetworkDataManager.MatchMakingType.PRIVATE;
            var isOwnerPvp = m_createMatchService.IsMatchOwner();
            if (isPvpMatch)
            {
                m_uiView.VisibleOptionUI(TAG_OPTION_TEAMSIZE, true);
                m_uiView.VisibleOptionUI(TAG_OPTION_MAP, true);
                m_uiView.VisibleOptionUI(TAG_OPTION_DURATION, true);

                m_uiView.SetOptionValue(TAG_OPTION_TEAMSIZE, m_createMatchService.GetOptionTeamSizeIndex());
                m_uiView.SetOptionValue(TAG_OPTION_MAP, m_createMatchService.GetOptionMapIndex());
                m_uiView.SetOptionValue(TAG_OPTION_DURATION, m_createMatchService.GetOptionDurationIndex());

                // Only the owner can change options. Other players see the same values with no
                // dropdown arrow and no interaction.
                m_uiView.SetOptionInteractable(TAG_OPTION_TEAMSIZE, m_createMatchService.IsMatchOwner());
                m_uiView.SetOptionInteractable(TAG_OPTION_MAP, m_createMatchService.IsMatchOwner());
                m_uiView.SetOptionInteractable(TAG_OPTION_DURATION, m_createMatchService.IsMatchOwner());

                m_uiView.ShowOptionDropdownArrow(TAG_OPTION_TEAMSIZE,
                    m_createMatchService.IsMatchOwner());
                m_uiView.ShowOptionDropdownArrow(TAG_OPTION_MAP,
                    m_createMatchService.IsMatchOwner());
                m_uiView.ShowOptionDropdownArrow(TAG_OPTION_DURATION,
                    m_createMatchService.IsMatchOwner());

                m_uiView.ShowButtonCopyToClipboard(isOwnerPvp);
                m_uiView.ShowButtonShareToChat(isOwnerPvp);

                m_uiView.ShowBottomBG(isOwnerPvp);
                m_uiView.SetPrivateRootListRect();
            }
            else{
                m_uiView.VisibleOptionUI(TAG_OPTION_TEAMSIZE, false);
                m_uiView.VisibleOptionUI(TAG_OPTION_MAP, false);
                m_uiView.VisibleOptionUI(TAG_OPTION_DURATION, false);
                m_uiView.ShowButtonCopyToClipboard(false);
                m_uiView.ShowButtonShareToChat(false);
                m_uiView.ShowBottomBG(false);
                m_uiView.SetSoccerRootListRect();
            }

			m_uiView.ShowTextRoomCode(isPvpMatch);
			// isOwnerPvp is plain ownership, so Start and Quit are shown to the owner under every
			// matchmaking type. Ready goes to non-owners in PVP with Not Ready hidden; later
			// member changes recompute both through UpdateButtonReadyStatus.
			m_uiView.ShowButtonStart(isOwnerPvp);
            m_uiView.ShowButtonQuit(isOwnerPvp);

		    m_uiView.ShowButtonReady(!isOwnerPvp && isPvpMatch);
            m_uiView.ShowButtonNotReady(false);

		    // Add-AI buttons need both ownership and PRIVATE matchmaking, which is the same
		    // condition as isOwnerPvp and isPvpMatch together.
		    m_uiView.ShowTeamButtonAddAI((int) TeamType.Blue, isOwnerPvp && matchMakingType == NetworkDataManager.MatchMakingType.PRIVATE);
		    m_uiView.ShowTeamButtonAddAI((int) TeamType.Red, isOwnerPvp && matchMakingType == NetworkDataManager.MatchMakingType.PRIVATE);

		    // "Continue with facebook login" bar
            m_uiView.ShowFacebook(!ServiceLocator<FaceBookManager>.Instance.IsLogInSuccess);

		    // Depends on m_chatUiTask, which CreateInitUiElement created before this runs.
		    CheckAndShowChannelStatus();
                     
			InitInviteFriendList();
			if (m_chatService == null)
			{
			    m_chatService = new MiniChatService(m_uiView.GetChatMessages());
			}
		}

        /// <summary>
        /// Resets a row group for every TeamType value, NONE included, each cast to int.
        /// </summary>
        private void ResetUiElements(){
            foreach (TeamType teamType in Enum.GetValues(typeof(TeamType)))
            {
                m_uiView.ResetTeam((int)teamType);
            }
        }

	    /// <summary>
	    /// Walks the current match channel's messages from index 0 up to its count and hands each
	    /// one to ShowMessage. Does nothing when ChatManager has no channel with that id.
	    /// </summary>
	    private void ShowMessages()
	    {
	        ChatManager.Channel channel = Utils.Services.Get<ChatManager>().GetChannel(m_createMatchService.GetChannelId());
	        if (channel != null)
	        {
	            var num = channel.GetNumMessages();
	            for (int i = 0; i < num; i++)
	            {
	                var message = channel.GetMessage(i);
	                ShowMessage(message);
	            }
	        }
	    }

        /// <summary>
        /// Ignores null messages and messages from other channels. For the rest it requests the
        /// sender's profile. In the callback, a CreatedRoom rich message is skipped for non-owners;
        /// for the owner the text is formatted with the sender's display name and the match key.
        /// </summary>
        private void ShowMessage(ChatMessage chatMessage)
        {
            if (chatMessage == null || (!chatMessage.channelId.Equals(m_createMatchService.GetChannelId())))
            {
                return;
            }

            Utils.Services.Get<PlayerManager>().GetProfile(chatMessage.userId,
                delegate (ProfileDataRoot profile)
                {
                    string msg = chatMessage.message;
                    var message = ChatManager.ReadRichMsg(msg);
                    if (message != null && message.type == RichMsgType.CreatedRoom)
                    {
                        if (!m_createMatchService.IsMatchOwner())
                        {
                            return;
                        }
                        RichMsgCreatedRoom peerMessage = (RichMsgCreatedRoom)message;
                        msg = string.Format(LocalizationManager.Localize(772), profile.appDisplayName, peerMessage.matchKey);
                    }
                });
        }

        #region invite friend
		/// <summary>
		/// Refills the invite panel from the friends list. Online friends go first. Friends already
		/// in the room, friends below the tournament unlock level in EVENT matchmaking, and friends
		/// whose known region differs from the PVP server are dropped.
		/// </summary>
		private void InitInviteFriendList()
		{            
		    m_uiView.ClearList();

		    var friendListData = Utils.Services.Get<FriendsService>().GetFriendsList();
		    var osc = Utils.Services.Get<OnlineStatusChecker>();
            if (friendListData != null)
			{
			    // bool.CompareTo gives 1 when x is online and y is not, and the negation makes
			    // that -1, so x sorts first. Example: online vs offline gives -1, offline vs
			    // online gives 1, equal status gives 0. List.Sort is not stable, so order within
			    // each group can change.
			    friendListData.Sort(delegate (FriendListData x, FriendListData y) {
			        var xOnline = osc.GetUserStatus(x.user.userId) == OnlineStatusChecker.UserStatus.Online;
			        var yOnline = osc.GetUserStatus(y.user.userId) == OnlineStatusChecker.UserStatus.Online;
			        return -(xOnline.CompareTo(yOnline));
			    });

			    int numFriends = 0;
			    long friendId = 0;
			    for (int index=0; index < friendListData.Count; index++)
			    {
			        friendId = friendListData[index].user.userId;

                    // Friends already in the room are not offered for invitation.
                    if (!m_createMatchService.IsPlayerInRoom(friendId))
			        {
			            // Level defaults to 1 when no profile data is cached. In EVENT matchmaking
			            // with an unlock level above 1, such friends are therefore filtered out.
			            int level = 1;
			            var profile = Utils.Services.Get<PlayerManager>().GetProfile(friendListData[index].user.userId);
			            if (profile != null && profile.data != null)
			            {
			                level = profile.data.level;
                        }

			            if (Utils.Services.Get<NetworkDataManager>().CurrentMatchMakingType == NetworkDataManager.MatchMakingType.EVENT
                            && level < Utils.Services.Get<TournamentService>().GetUnLockLevel())
			            {
			                continue;
			            }

			            // The region filter applies only when profile data is present. A friend
			            // with no cached profile passes it.
			            if (profile != null && profile.data != null
			                && ServiceLocator<GameSettingsService>.Instance.Data.PvpServer != profile.data.matchmaking_region)
			            {
			                continue;
			            }

			            m_uiView.CreateFriend(friendListData[index].user.userId, friendListData[index].user.appDisplayName, level,
			                Utils.Services.Get<OnlineStatusChecker>().GetUserStatus(friendId) == OnlineStatusChecker.UserStatus.Online);
			            numFriends++;
			        }			        
			    }
			    // The "no friends" message reflects how many rows passed every filter. When the
			    // friends list is null, this message is left as it was.
			    m_uiView.ShowNoFriendsAvaliable(numFriends <= 0);
            }
            m_uiView.SetScrollRectInviteFriendsEnable(true);
            m_uiView.ShowFacebook(!ServiceLocator<FaceBookManager>.Instance.IsLogInSuccess);
        }
        #endregion

        #endregion

        #region services
	    /// <summary>
	    /// Common leave path. It reports the human count from the view to CountlyService, quits
	    /// through the service and clears the owner achievement flag. Only a non-owner closes the
	    /// screen here; for the owner this method leaves the screen open.
	    /// </summary>
	    void OnLeaveCreateMatchOK()
	    {          
	        Utils.Services.Get<CountlyService>().SendCreateMatchQuitRoom(m_uiView.GetNumHumanAllTeam());
	        
            m_createMatchService.Quit();
	        Utils.Services.Get<PlayerManager>().GetLocalPlayer().AchievementCreateMatchOwner = false;
            if (!m_createMatchService.IsMatchOwner())
            {
                Close();
            }
        }

        /// <summary>
        /// Removes every member listed by the view except the match owner, one RemovePlayer call
        /// per id.
        /// </summary>
        void RemoveAllPlayer()
        {
            var members = m_uiView.GetAllMembers();
            for (int index = 0; index < members.Count; index++)
            {
                if (!IsMatchOwnerId(members[index].id))
                {
                    m_createMatchService.RemovePlayer(members[index].id);
                }
            }
        }

        /// <summary>
        /// Removes the player stored by OnRemovePlayerClicked, then clears the stored id.
        /// </summary>
        void OnConfirmRemovePlayer()
        {
            m_createMatchService.RemovePlayer(m_prepareRemovePlayerId);
            m_prepareRemovePlayerId = 0;
        }

        /// <summary>
        /// Looks up the cost by total player count. For example, 2v2 passes 4. When no row matches,
        /// m_matchCost keeps its previous value.
        /// </summary>
        void UpdateMatchCostText(int num)
        {
            GroupMatchCostData mauchCostData = Utils.Services.Get<MainGameDataManager>().m_GroupMatchCostData.GetDataByTeamNum(num);
            if (mauchCostData != null)
            {
                m_matchCost = mauchCostData.cost;
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// While sharing is on cooldown, the share text is swapped for a countdown. Remaining
        /// seconds are floored, so 12.7 shows as 12.
        /// </summary>
        private void UpdateButtonShareRoomStatus()
        {
            bool isAvaiableToShare = m_createMatchService.IsShareRoomAvailable();

            m_uiView.ShowTextShareToChat(isAvaiableToShare);
            m_uiView.ShowTextCountdown(!isAvaiableToShare);
            if (!isAvaiableToShare)
            {
                int remainTime = Mathf.FloorToInt(m_createMatchService.GetShareRoomCountdownRemainTime());
                m_uiView.SetTextCountdown(string.Format(LocalizationManager.Localize(907),remainTime));
            }
        }

        #region request
	    /// <summary>
	    /// Ignored while the task is not Visible. Otherwise it announces that create-match closed
	    /// and asks for the room card, without hiding the view itself.
	    /// </summary>
	    void Close()
	    {
            if (!Visible)
            {
                return;
            }

            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_CreateMatch_Closed, false);
            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainMenuOpenRoomCard);
	    }

	    /// <summary>
	    /// An empty or null channel id means the group channel does not exist yet, so the loading
	    /// UI stays up. The same id is bound to both the chat task and the mini chat service.
	    /// OnGroupChannelChanged calls this again when the channel changes.
	    /// </summary>
	    void CheckAndShowChannelStatus()
	    {
	        bool channelCreating = string.IsNullOrEmpty(m_createMatchService.GetChannelId());
	        m_uiView.ShowLoadingUI(channelCreating);
	        m_chatUiTask.SetChannel(m_createMatchService.GetChannelId());
			if (m_chatService == null)
			{
			    m_chatService = new MiniChatService(m_uiView.GetChatMessages());
			}
            m_chatService.SetChannel(m_createMatchService.GetChannelId());
        }

        /// <summary>
        /// True when the id equals the service's match owner id.
        /// </summary>
        bool IsMatchOwnerId(long userId)
        {
            return userId == m_createMatchService.GetMatchOwnerId();
        }
        #endregion

        #region action
        /// <summary>
        /// Only non-owners in PRIVATE matchmaking have ready buttons. Ready shows while the local
        /// member is not ready and Not Ready shows once it is. If the local player is not among the
        /// members, both buttons keep their current state.
        /// </summary>
        void UpdateButtonReadyStatus()
        {
            if (Utils.Services.Get<NetworkDataManager>().CurrentMatchMakingType != NetworkDataManager.MatchMakingType.PRIVATE)
            {
                return;
            }

            if (m_createMatchService.IsMatchOwner())
            {
                return;
            }

            TeamType teamType;
            Member member = m_createMatchService.GetMembers().Get(Utils.Services.Get<PlayerManager>().GetLocalPlayerUserID(), out teamType);
            if (member != null)
            {
                m_uiView.ShowButtonReady(!member.ready);
                m_uiView.ShowButtonNotReady(member.ready);
            }
        }

        /// <summary>
        /// Enables the change-team button on the local player's own row. This requires a member who
        /// is not ready and a free slot on the other team. Example: with team size 2, a blue local
        /// player and 2 red players, the button is disabled.
        /// </summary>
        void UpdateButtonChangeTeamStatus()
        {
            if (m_myTeam == TeamType.NONE)
            {
                return;
            }

            if (m_myMemberUiIndex == -1)
            {
                return;
            }

            bool interactable = false;
            TeamType currentTeamType;
            Member member = m_createMatchService.GetMembers().Get(Utils.Services.Get<PlayerManager>().GetLocalPlayerUserID(), out currentTeamType);

            if (member != null)
            {
				interactable = !member.ready;
                if (interactable)
                {
                    switch (currentTeamType)
                    {
                        case TeamType.Blue:
                            if (m_createMatchService.GetNumRedPlayers() >= m_createMatchService.GetTeamSize())
                            {//There's no empty space in other team
                                interactable = false;
                            }
                            break;
                        case TeamType.Red:
                            if (m_createMatchService.GetNumBluePlayers() >= m_createMatchService.GetTeamSize())
                            {//There's no empty space in other team
                                interactable = false;
                            }
                            break;
                        default:
                            break;
                    }
                }               
            }

            m_uiView.SetTeamMemberButtonChangeTeamInteractable((int)m_myTeam, m_myMemberUiIndex, interactable);
        }

        /// <summary>
        /// Owner only. Disables team-size choices smaller than the larger team. Example: blue 3 and
        /// red 1 give a max of 3, so 1V1 and 2v2 are disabled; at max 1 nothing is disabled.
        /// </summary>
        void UpdateOptionTeamSizeItemsStatus()
        {
            if (m_createMatchService.IsMatchOwner())
            {
                List<int> itemsNotInteractable = new List<int>();
                int maxNumPlayers = Math.Max(m_createMatchService.GetNumBluePlayers(), m_createMatchService.GetNumRedPlayers());
                if (maxNumPlayers > 1)
                {
                    itemsNotInteractable.Add((int)CreateMatchView.TeamSizeOptionValue.Team1V1);
                }               
                if (maxNumPlayers > 2)
                {
                    itemsNotInteractable.Add((int)CreateMatchView.TeamSizeOptionValue.Team2V2);
                }
                m_uiView.SetOptionItemNotInteractable(TAG_OPTION_TEAMSIZE, itemsNotInteractable);
            }
        }


        #endregion

        #endregion

        #region event handlers

	    /// <summary>
	    /// eventData is unused. The null default lets SetupUiElements call this directly. Every row
	    /// of both teams is cleared, humans are filled in, AI rows follow, and the local player's
	    /// team and row are recorded for the dependent updates at the end.
	    /// </summary>
	    EventResult HandleMemberChanged(object eventData = null)
		{
            m_myTeam = TeamType.NONE;
            m_myMemberUiIndex = -1;

            long localPlayerUserId = Utils.Services.Get<PlayerManager>().GetLocalPlayerUserID();
		    bool localPlayerIsMatchOwner = m_createMatchService.GetMatchOwnerId() == localPlayerUserId;

            m_uiView.SetupTeamNumber((int)TeamType.Red, m_createMatchService.GetTeamSize());
            m_uiView.SetupTeamNumber((int)TeamType.Blue, m_createMatchService.GetTeamSize());

             // Blue is processed before Red. Each team first shows only rows below the team size,
             // hides remove buttons and clears row data, so stale entries from a larger previous
             // roster disappear.
             foreach (TeamType teamType in new TeamType[]{TeamType.Blue, TeamType.Red}){
                for (int index = 0; index < m_uiView.GetNumMemberUisPerTeam(); index++)
                {
                    m_uiView.ShowTeamMember((int)teamType, index, index < m_createMatchService.GetTeamSize());
                    m_uiView.ShowTeamMemberButtonRemove((int)teamType, index, false);
					m_uiView.SetupTeamMemberUi((int)teamType, index, null, false);
                }

		        var members = m_createMatchService.GetMembers().GetMembersByTeam(teamType);
                var memberCount = 0;
				if (members != null)
				{
					memberCount = members.Count;
				}
				else
				{
					memberCount = 0;
				}

                // buttonRemoveVisible is assigned only when the local player owns the match. For
                // everyone else it stays false on every human row. The owner sees remove on every
                // row except their own.
                var buttonRemoveVisible = false;
                for (int index1 = 0; index1 < memberCount; index1++)
                {
                    if (localPlayerIsMatchOwner)
                    {
                        buttonRemoveVisible = members[index1].id != localPlayerUserId;
                    }

					m_uiView.SetupTeamMemberUi((int)teamType, index1, members[index1], false);
                    m_uiView.ShowTeamMember((int)teamType, index1, true);
                    m_uiView.ShowTeamMemberButtonRemove((int)teamType, index1, buttonRemoveVisible);

                    // In PRIVATE matchmaking the change-team button appears only on the local
                    // player's own row.
                    if (Utils.Services.Get<NetworkDataManager>().CurrentMatchMakingType == NetworkDataManager.MatchMakingType.PRIVATE)
                    {
                        m_uiView.ShowTeamMemberButtonChangeTeam((int)teamType, index1, members[index1].id == localPlayerUserId);
                    }

                    m_uiView.SetTeamMemberNameColor((int)teamType, index1, members[index1].id == localPlayerUserId ? m_localPlayerNameColor : Color.white);
                    if (members[index1].id == localPlayerUserId)
                    {
                        m_myTeam = teamType;
                        m_myMemberUiIndex = index1;
                    }
                }

                // AI
                int numAIs = 0;
                long aiId = 0;
                buttonRemoveVisible = localPlayerIsMatchOwner;
                switch (teamType)
                {
                    case TeamType.Red:
                        numAIs = m_createMatchService.GetNumRedAIs();
                        aiId = RED_AI_ID;
                        break;
                    case TeamType.Blue:
                        numAIs = m_createMatchService.GetNumBlueAIs();
                        aiId = BLUE_AI_ID;
                        break;
                }

                int memberIndex = 0;
                for (int index = 0; index < numAIs; index++)
                {
                    memberIndex = memberCount + index;
                    m_uiView.SetupTeamMemberUi((int)teamType, memberIndex,
                        new Member{id = aiId, ready = true}, true);//always set ai ready
                    m_uiView.ShowTeamMember((int)teamType, memberIndex, true);
                    m_uiView.ShowTeamMemberButtonRemove((int)teamType, memberIndex, buttonRemoveVisible);
                    m_uiView.SetTeamMemberNameColor((int)teamType, memberIndex, Color.white);
                }                
            }

		    // These three read m_myTeam and m_myMemberUiIndex, so they must run after the loop has
		    // set them.
		    UpdateButtonReadyStatus();
		    UpdateButtonChangeTeamStatus();
            UpdateOptionTeamSizeItemsStatus();
            return null;
		}

        /// <summary>
        /// Copies the service's map, duration and team-size indices into the dropdowns. This keeps
        /// a non-owner's read-only options in step with the owner's choices.
        /// </summary>
        EventResult HandleOptionsChanged(object eventData)
        {
            m_uiView.SetOptionValue(TAG_OPTION_MAP, m_createMatchService.GetOptionMapIndex());
            m_uiView.SetOptionValue(TAG_OPTION_DURATION, m_createMatchService.GetOptionDurationIndex());
            m_uiView.SetOptionValue(TAG_OPTION_TEAMSIZE, m_createMatchService.GetOptionTeamSizeIndex());
            return null;
        }

        /// <summary>
        /// eventData must be a boxed int tag; any other type throws on the cast. For team size, the
        /// service index is updated only when the size handler accepts the change. A rejected
        /// change has already reset the dropdown.
        /// </summary>
        EventResult HandleOnUiOptionsChanged(object eventData)
        {
            int tag = (int)eventData;
            int value = 0;
            switch (tag)
            {
                case TAG_OPTION_TEAMSIZE:
                    value = m_uiView.GetOptionValue(tag);

                    bool teamSizeChanged = false;
                    if (value == TAG_TEAMSIZE_1V1)
                    {
                        teamSizeChanged = HandleOnToggleTeamSize1v1Clicked();
                    }
                    else if (value == TAG_TEAMSIZE_2V2)
                    {
                        teamSizeChanged = HandleOnToggleTeamSize2v2Clicked();
                    }
                    else if (value == TAG_TEAMSIZE_3V3)
                    {
                        teamSizeChanged = HandleOnToggleTeamSize3v3Clicked();
                    }

                    if (teamSizeChanged)
                    {
                        m_createMatchService.SetOptionTeamSizeIndex(value);
                    }
                    break;
                case TAG_OPTION_MAP:
                    value = m_uiView.GetOptionValue(tag);
                    m_createMatchService.SetOptionMapIndex(value);
                    break;
                case TAG_OPTION_DURATION:
                    value = m_uiView.GetOptionValue(tag);
                    m_createMatchService.SetOptionDurationIndex(value);
                    break;
                default:
                    RiDebug.LogWarning($"[CreateMatch] un-handled option tag={tag}");
                    break;
            }

            return null;
        }

        /// <summary>
        /// A true payload leaves immediately. A null or false payload asks for confirmation first,
        /// with OnLeaveCreateMatchOK as the callback.
        /// </summary>
        EventResult HandleOnUiQuitClicked(object eventData)
        {
            if (eventData != null)
            {
                bool force = (bool)eventData;
                if (force)
                {
                    OnLeaveCreateMatchOK();
                    return null;
                }
            }

            m_createMatchService.ShowConfirmLeaveDialog(OnLeaveCreateMatchOK);

            return null;
        }

        /// <summary>
        /// Checks run in order. PVP needs an opponent and all players ready. The currency check
        /// comes next. Members may not exceed two full teams; for example, team size 1 with 3
        /// members fails because 3 &gt; 2. Only then is the network checked asynchronously.
        /// </summary>
        EventResult HandleOnUiStartClicked(object eventData)
        {
            if (Utils.Services.Get<NetworkDataManager>().CurrentMatchMakingType == NetworkDataManager.MatchMakingType.PRIVATE)
            {
                if (!m_createMatchService.IsHasOpponent())
                {
		            //require at least 2 players for pvp match
					PopupManager.Instance.ShowStatusMessagePopup(LocalizationManager.Localize(MessageHelper.STRING_IDS.WAITING_FOR_OPPONENTS));
					return null;                    
                }

                if (!m_createMatchService.IsReadyToStart())
                {
                    PopupManager.Instance.ShowStatusMessagePopup(LocalizationManager.Localize(MessageHelper.STRING_IDS.MATCH_START_WAITING_FOR_READY));
                    return null;
                }
            }

            // A true result stops the start. The currency dialog decision is left to PopupManager.
            if (PopupManager.Instance.NeedToShowNotEnoughCurrencyDialog(m_matchCost, "hard_currency"))
            {
                return null;
            }

            if (m_createMatchService.GetMembers().GetNumMembers() > m_createMatchService.GetTeamSize() * 2)
            {
                PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) => {
                    p_popup.transform.SetAsLastSibling();
	                p_popup.SetTitleText(LocalizationManager.Localize(MessageHelper.STRING_IDS.ERROR));
                    p_popup.SetBodyText(LocalizationManager.Localize(MessageHelper.STRING_IDS.REMOVE_SOME_PLAYER));
                    p_popup.SetButtonCount((int)MessageHelper.STRING_IDS.OK);
                }, false);
                return null;
            }

            // The matchmaking type is read again inside the callback. GREEN, EVENT and WAGER each
            // start their own match kind; any other type starts a private match.
            Utils.Services.Get<NetworkDataManager>().CheckNetworkEnviroment(delegate (bool isOK)
                {
                    if (isOK)
                    {
                        if (Utils.Services.Get<NetworkDataManager>().CurrentMatchMakingType == NetworkDataManager.MatchMakingType.GREEN)
                        {
                            m_createMatchService.StartQuickMatch();
                        }
                        else if (Utils.Services.Get<NetworkDataManager>().CurrentMatchMakingType ==
                                 NetworkDataManager.MatchMakingType.EVENT)
                        {
                            m_createMatchService.StartRankMatch();
                        }
                        else if (Utils.Services.Get<NetworkDataManager>().CurrentMatchMakingType ==
                                 NetworkDataManager.MatchMakingType.WAGER)
                        {
                            m_createMatchService.StartWagerMatch();
                        }
                        else
                        {
                            m_createMatchService.StartPrivateMatch();
                        }
                    }
                });

            return null;
        }

        EventResult OnToggleListFriendClicked(object eventData)
        {
            return null;
        }

        /// <summary>
        /// Shares to chat only when the cooldown has expired, then restarts the countdown that
        /// Update displays.
        /// </summary>
        EventResult HandleOnCopyToChatClicked(object eventData)
        {
            if (m_createMatchService.IsShareRoomAvailable())
            {
                m_createMatchService.CopyToChat();
                Utils.Services.Get<CountlyService>().SendCreateMatchShareRoom("chat");
                m_createMatchService.StartShareRoomCountdownTimer();
            }

            return null;
        }

        EventResult HandleOnViaEmailClicked(object eventData)
        {
            return null;
        }

        EventResult HandleOnSmsMessageClicked(object eventData)
        {
            return null;
        }

        /// <summary>
        /// Clipboard sharing has no cooldown and always reports "cb" to analytics.
        /// </summary>
        EventResult HandleOnCopyToClipboardClicked(object eventData)
        {
            LaunchUrl.CopyRoomUrlToClipboard(m_createMatchService.GetMatchKey());
            Utils.Services.Get<CountlyService>().SendCreateMatchShareRoom("cb");
            return null;
        }

        /// <summary>
        /// The payload must be a ChatMessage; ShowMessage then filters it by channel.
        /// </summary>
        EventResult HandleMsgReceived(object eventData)
        {
            ChatMessage chatMessage = (ChatMessage) eventData;

            ShowMessage(chatMessage);

            return null;
        }

        /// <summary>
        /// 1v1 is accepted only when neither team has more than one player. On acceptance the size
        /// and cost are set. If team counts differ and one exceeds the size, the first non-local
        /// member of the larger team moves to the first free row of the smaller one, and then
        /// TeamChanged is sent. On rejection the dropdown is reset and an error popup is shown.
        /// </summary>
        bool HandleOnToggleTeamSize1v1Clicked()
        {
            if (m_createMatchService.GetNumBluePlayers() <= 1
                && m_createMatchService.GetNumRedPlayers() <= 1)
            {
                m_createMatchService.SetTeamSize(CreateMatchView.TEAM_SIZE_1V1);
                UpdateMatchCostText(CreateMatchView.TEAM_SIZE_1V1*2);

                var bluePlayers = m_createMatchService.GetMembers().GetMembersByTeam(TeamType.Blue);
                var redPlayers = m_createMatchService.GetMembers().GetMembersByTeam(TeamType.Red);
                if (bluePlayers != null && redPlayers != null)
                {
                    int numBluePlayers = bluePlayers.Count;
                    int numRedPlayers = redPlayers.Count;
                    if (numBluePlayers != numRedPlayers)
                    {
                        if (numBluePlayers > CreateMatchView.TEAM_SIZE_1V1 || numRedPlayers > CreateMatchView.TEAM_SIZE_1V1)
                        {
                            var unbalanceTeamMembers = numBluePlayers > numRedPlayers
                                ? bluePlayers
                                : redPlayers;
                            TeamType unBalanceType = numBluePlayers > numRedPlayers ? TeamType.Red : TeamType.Blue;
                            TeamType toType = unBalanceType == TeamType.Blue ? TeamType.Red : TeamType.Blue;
                            for (int i = 0; i < unbalanceTeamMembers.Count; i++)
                            {
                                if (unbalanceTeamMembers[i].id != Utils.Services.Get<PlayerManager>().GetLocalPlayerUserID()) {
                                    SwapMember(toType, unBalanceType, i, unBalanceType == TeamType.Blue ? numBluePlayers : numRedPlayers);
                                    break;
                                }

                            }
                        }
                    }

                    Utils.Services.Get<EventManager>().SendEvent(EGameEvents.CreateMatch_TeamChanged);
                }

                return true;
            }

            // Maps the current team size back to its dropdown index (1V1 to 0, 2V2 to 1, 3V3 to
            // 2). An unknown size leaves 0.
            int index = 0;
            switch (m_createMatchService.GetTeamSize())
            {
                case CreateMatchView.TEAM_SIZE_1V1:
                    index = 0;
                    break;
                case CreateMatchView.TEAM_SIZE_2V2:
                    index = 1;
                    break;
                case CreateMatchView.TEAM_SIZE_3V3:
                    index = 2;
                    break;
            }
            m_uiView.SetOptionValue(TAG_OPTION_TEAMSIZE, index);
            PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) => {
				p_popup.transform.SetAsLastSibling();
				p_popup.SetTitleText(LocalizationManager.Localize(MessageHelper.STRING_IDS.ERROR));
				p_popup.SetBodyText(LocalizationManager.Localize(MessageHelper.STRING_IDS.CANNOT_CHANGE_TEAM_SIZE));
				p_popup.SetButtonCount((int)MessageHelper.STRING_IDS.YES);
			}, false);

            return false;
        }

        /// <summary>
        /// Same flow as the 1v1 handler, with a limit of two players per team and a cost looked up
        /// for 4 players.
        /// </summary>
        bool HandleOnToggleTeamSize2v2Clicked()
        {
            if (m_createMatchService.GetNumBluePlayers() <= 2
                && m_createMatchService.GetNumRedPlayers() <= 2)
            {
                m_createMatchService.SetTeamSize(CreateMatchView.TEAM_SIZE_2V2);
                UpdateMatchCostText(CreateMatchView.TEAM_SIZE_2V2 * 2);
                var bluePlayers = m_createMatchService.GetMembers().GetMembersByTeam(TeamType.Blue);
                var redPlayers = m_createMatchService.GetMembers().GetMembersByTeam(TeamType.Red);
                if (bluePlayers != null && redPlayers != null)
                {
                    int numBluePlayers = bluePlayers.Count;
                    int numRedPlayers = redPlayers.Count;
                    if (numBluePlayers != numRedPlayers)
                    {
                        if (numBluePlayers > CreateMatchView.TEAM_SIZE_2V2 || numRedPlayers > CreateMatchView.TEAM_SIZE_2V2)
                        {
                            var unbalanceTeamMembers = numBluePlayers > numRedPlayers
                                ? bluePlayers
                                : redPlayers;
                            TeamType unBalanceType = numBluePlayers > numRedPlayers ? TeamType.Red : TeamType.Blue;
                            TeamType toType = unBalanceType == TeamType.Blue ? TeamType.Red : TeamType.Blue;
                            for (int i = 0; i < unbalanceTeamMembers.Count; i++)
                            {
                                if (unbalanceTeamMembers[i].id != Utils.Services.Get<PlayerManager>().GetLocalPlayerUserID())
                                {
                                    SwapMember(toType, unBalanceType, i, unBalanceType == TeamType.Blue ? numBluePlayers : numRedPlayers);
                                    break;
                                }
                            }
                        }
                    }
                    Utils.Services.Get<EventManager>().SendEvent(EGameEvents.CreateMatch_TeamChanged);
                }
                return true;
            }
			int index = 0;
			switch (m_createMatchService.GetTeamSize())
			{
				case CreateMatchView.TEAM_SIZE_1V1:
					index = 0;
					break;
				case CreateMatchView.TEAM_SIZE_2V2:
					index = 1;
					break;
				case CreateMatchView.TEAM_SIZE_3V3:
					index = 2;
					break;
			}
			m_uiView.SetOptionValue(TAG_OPTION_TEAMSIZE, index);
			PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) => {
				p_popup.transform.SetAsLastSibling();
				p_popup.SetTitleText(LocalizationManager.Localize(MessageHelper.STRING_IDS.ERROR));
				p_popup.SetBodyText(LocalizationManager.Localize(MessageHelper.STRING_IDS.CANNOT_CHANGE_TEAM_SIZE));
				p_popup.SetButtonCount((int)MessageHelper.STRING_IDS.YES);
			}, false);
            return false;
        }

        /// <summary>
        /// 3v3 is always accepted. No player-count check or rebalancing runs, and the cost is
        /// looked up for 6 players.
        /// </summary>
        bool HandleOnToggleTeamSize3v3Clicked()
        {
            m_createMatchService.SetTeamSize(CreateMatchView.TEAM_SIZE_3V3);
            UpdateMatchCostText(CreateMatchView.TEAM_SIZE_3V3*2);
            return true;
        }

        /// <summary>
        /// Reads both members from the view's rows. The source member is moved to the destination
        /// team and, if that row held someone, that member is moved to the source team. Moved ids
        /// are uploaded and TeamChanged is sent. An empty destination row makes this a one-way
        /// move.
        /// </summary>
        void SwapMember(TeamType srcTeam, TeamType destTeam, int srcIndex, int destIndex)
        {
	        var srcMember = m_uiView.GetTeamMemberData((int)srcTeam, srcIndex);
            if (srcMember == null)
            {
                RiDebug.LogErrorFormat("can't get src member data team = {0}, index = {1}", srcTeam, srcIndex);
                return;
            }
	        var destMember = m_uiView.GetTeamMemberData((int)destTeam, destIndex);
            m_createMatchService.SwapMember(destTeam, srcMember.id);
            if (destMember != null)
            {
                m_createMatchService.SwapMember(srcTeam, destMember.id);
            }

            List<long> idList = new List<long>();
            if (srcMember != null)
            {
                idList.Add(srcMember.id);
            }
            if (destMember != null)
            {
                idList.Add(destMember.id);
            }

            if (idList.Count > 0)
            {
                m_createMatchService.UploadTeamData(idList);
            }
            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.CreateMatch_TeamChanged);
        }

        /// <summary>
        /// Drag-and-drop swap between teams. Drops within the same team are ignored. The payload
        /// must carry CreateMatchMemberDropData for both ends, or the casts throw. The swap, upload
        /// and TeamChanged steps match SwapMember.
        /// </summary>
        EventResult OnDropMember(object eventData)
        {
            GameEventTypes.EventDropData eventDropData = (GameEventTypes.EventDropData) eventData;
            CreateMatchMemberDropData srcData = (CreateMatchMemberDropData) eventDropData.ScrData;
            CreateMatchMemberDropData destData = (CreateMatchMemberDropData) eventDropData.DestData;
            if (srcData.Team == destData.Team)
            {
                return null;
            }

            var srcMember = m_uiView.GetTeamMemberData((int)srcData.Team, srcData.Index);
            if (srcMember == null)
            {
                RiDebug.LogErrorFormat("can't get src member data team = {0}, index = {1}", srcData.Team, srcData.Index);
                return null;
            }
            var destMember = m_uiView.GetTeamMemberData((int)destData.Team, destData.Index);
            m_createMatchService.SwapMember(destData.Team, srcMember.id);
            if (destMember != null)
            {
                m_createMatchService.SwapMember(srcData.Team, destMember.id);
            }

            List<long> idList = new List<long>();
            if (srcData != null)
            {
                idList.Add(srcMember.id);
            }
            if (destMember != null)
            {
                idList.Add(destMember.id);
            }

            if (idList.Count > 0)
            {
                m_createMatchService.UploadTeamData(idList);
            }

            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.CreateMatch_TeamChanged);

            return null;
        }

        /// <summary>
        /// Starts a login through FaceBookManager. OnFacebookLoginSuccess hides the login bar when
        /// FB_LOGIN_SUCCESS arrives.
        /// </summary>
        EventResult OnFacebookLoginClicked(object eventData)
        {
            ServiceLocator<FaceBookManager>.Instance.LoginFb();
            return null;
        }

        EventResult OnFacebookLoginSuccess(object eventData)
        {
            m_uiView.ShowFacebook(false);

            return null;
        }

        /// <summary>
        /// Routes CreateMatch_CloseUI through Close, so it is ignored while the task is not
        /// Visible.
        /// </summary>
        EventResult OnCloseUI(object eventData)
        {
            Close();
            return null;
        }

        /// <summary>
        /// Rebinds chat to the new channel id and updates the loading UI.
        /// </summary>
        EventResult OnGroupChannelChanged(object eventData)
        {
            CheckAndShowChannelStatus();
            return null;
        }

        /// <summary>
        /// The payload is the leaving player's id as a boxed long. Only the local player's own
        /// departure closes the screen.
        /// </summary>
        EventResult OnPlayerLeft(object eventData)
        {//player has left the pvp match

            long playerId = (long) eventData;
            if (playerId == Utils.Services.Get<PlayerManager>().GetLocalPlayerUserID())
            {
                //close the window
                Close();
            }
                return null;
        }

        /// <summary>
        /// Keeps the id so the confirm callback knows whom to remove, then opens the confirmation
        /// dialog.
        /// </summary>
        EventResult OnRemovePlayerClicked(object eventData)
        {
            m_prepareRemovePlayerId = (long) eventData;
            m_createMatchService.ShowConfirmRemovePlayer(OnConfirmRemovePlayer, m_prepareRemovePlayerId);
            return null;
        }

        /// <summary>
        /// Registered at priority 99 so it runs before other HUD handlers. A non-owner gets the
        /// leave dialog and a stop result that halts the event. The owner's press passes through
        /// unchanged.
        /// </summary>
        EventResult OnHudSettingsPressed(object eventData)
        {
            if (!m_createMatchService.IsMatchOwner())
            {
                m_createMatchService.ShowConfirmLeaveDialog(OnLeaveCreateMatchOK);
                // block settings from continuing
                return new EventResult(stop: true);
            }
            return null;
        }

        /// <summary>
        /// Same owner gate as the settings handler, applied to the coin button.
        /// </summary>
        EventResult OnHudCurrencyCoinPressed(object eventData)
        {
            if (!m_createMatchService.IsMatchOwner())
            {
                m_createMatchService.ShowConfirmLeaveDialog(OnLeaveCreateMatchOK);
                return new EventResult(stop: true);
            }

            return null;
        }

        /// <summary>
        /// Same owner gate as the settings handler, applied to the gold button.
        /// </summary>
        EventResult OnHudCurrencyGoldPressed(object eventData)
        {
            if (!m_createMatchService.IsMatchOwner())
            {
                m_createMatchService.ShowConfirmLeaveDialog(OnLeaveCreateMatchOK);
                return new EventResult(stop: true);
            }

            return null;
        }

        /// <summary>
        /// Presses during a chat slide animation are ignored, so a toggle cannot start mid-slide.
        /// </summary>
        EventResult OnToggleChatClicked(object eventData)
	    {
	        if (!m_uiView.isChatSliding){
		        m_uiView.ToggleChatPanel();
            }
	        return null;
	    }

		/// <summary>
		/// Same guard as the chat toggle, applied to the invite-friends panel.
		/// </summary>
		EventResult OnToggleInviteFriendClicked(object eventData)
	    {
	        if (!m_uiView.IsInviteFriendsSliding) { 
                m_uiView.ToggleInviteFriendsPanel();
            }
	        return null;
	    }

        /// <summary>
        /// The payload is a TeamType cast to int. Values other than Red or Blue add nothing.
        /// </summary>
        EventResult OnAddAIClicked(object eventData)
        {
            int teamType = (int) eventData;
            switch (teamType)
            {
                case (int)TeamType.Red:
                    m_createMatchService.AddRedAI();
                    break;
                case (int)TeamType.Blue:
                    m_createMatchService.AddBlueAI();
                    break;
            }
            
            return null;
        }

        /// <summary>
        /// Marks the local player ready in the service. The buttons update when the resulting
        /// member change is redrawn.
        /// </summary>
        EventResult OnReadyClicked(object eventData)
        {
            m_createMatchService.SetImReady();
            return null;
        }

        EventResult OnNotReadyClicked(object eventData)
        {
            m_createMatchService.SetNotReady();
            return null;
        }

        /// <summary>
        /// Asks the service to move the local player to the other team.
        /// </summary>
        EventResult OnChangeTeamClicked(object eventData)
        {
            m_createMatchService.SendChangeTeam();
            return null;
        }

        /// <summary>
        /// A canceled matchmaker team leaves through the full quit path, including the analytics
        /// report and the service Quit.
        /// </summary>
        EventResult OnMatchMakerTeamCanceled(object eventData)
        {
            OnLeaveCreateMatchOK();
            return null;
        }

        EventResult OnMatchMakerTeamRemoved(object eventData)
        {
            OnLeaveCreateMatchOK();
            return null;
        }

        #endregion
    }
}
