/// <summary>
/// Every member after Invalid takes the previous member's value plus one. Inserting, deleting or
/// reordering a member therefore renumbers everything below it. Any code that stores, sends,
/// compares or switches on the raw integer (rather than the name) would then see different values.
/// Append new events just above the closing brace to keep existing numbers stable.
/// </summary>
public enum EGameEvents
{
	/// <summary>
	/// Numbering starts at 201, so 0 is not a named member. A field or array slot of this type left
	/// at its default holds 0, which matches no event and is not Invalid. Code that checks for "no
	/// event" needs to test for both 0 and Invalid.
	/// </summary>
	Invalid = 201,
	// app events
	Touch,
	MouseButton,

	/// <summary>
	/// The counting runs on through the blank lines and section comments, which add nothing.
	/// BeforeLevelLoadOk is 204, LoadLevelOk 205, APP_PAUSED 206, APP_RESUMED 207 and APP_QUIT 208.
	/// </summary>
	BeforeLevelLoadOk,
	LoadLevelOk,
	APP_PAUSED,
	APP_RESUMED,
	APP_QUIT,

	// task events
	Task_IsResult,

	// HUD events
	UI_HUD_Loaded,
	UI_HUD_BottomLoaded,
	UI_HUD_Destroyed,
	UI_HUD_BackPressed,
	UI_HUD_DailyBonusPressed,
	UI_HUD_CurrencyCoinPressed,
	UI_HUD_CurrencyGoldPressed,
	UI_HUD_ShopCratesPressed,
	UI_HUD_ProfilePressed,
	UI_HUD_SettingsPressed,
	UI_HUD_ChatPressed,
	UI_HUD_GaragePressed,
	UI_HUD_TrainingPressed,
	UI_HUD_CustomMatchPressed,

	/// <summary>
	/// The Set, Get and Show HUD members sit in the same sequence as the Pressed ones. Grouping is
	/// by name only; the enum itself puts no boundary between requests and notifications.
	/// </summary>
	UI_HUD_SetCarImage,
	UI_HUD_GetCoinPosition,
	UI_HUD_SetCoin,
	UI_HUD_SetGold,
	UI_HUD_SetPart,

	UI_HUD_ShowDailyBonus,
	UI_HUD_ForceShowDailyBonus,
	UI_HUD_SetDailyBonusIsClaiming,
	UI_HUD_SetDailyBonusIsReadyToClaim,
	UI_HUD_SetDailyBonusTime,
	UI_HUD_SetChatNotifs,
	UI_HUD_SetGarageNotifs,
	UI_HUD_ShowTopBar,
	UI_HUD_ShowCurrencies,
	UI_HUD_ShowBackButton,
	UI_HUD_ShowBottomTabs,
	UI_HUD_GetBackButtonSize,
	UI_HUD_AchievementPressed,
	UI_HUD_EnabledButtons,
	UI_HUD_HideNavButtons,
	UI_HUD_OnAnimationSlideInFinished,
	UI_HUD_SetTitle,
	UI_HUD_ShowTopBarButtons,
	UI_HUD_GetSoftCurrencyPosition,
	UI_HUD_GetHardCurrencyPosition,
	UI_HUD_GetPartCurrencyPosition,
	UI_HUD_StartAnimAmount,
	UI_HUD_MiniChatButtonClicked,
	UI_HUD_FriendsButtonClicked,
	UI_HUD_SetSettingButton,
	UI_HUD_OnShow,

	//CareerUI
	UI_CAREER_BackButton,
	UI_CAREER_SelectCountry,
	UI_CAREER_StartMatch,

	//Shopping
	UI_Shopping_PurchaseOkPressed,
	UI_Shopping_BackButtonPressed,
	UI_Shopping_CoinTabPressed,
	UI_Shopping_BillTabPressed,
	UI_Shopping_CratesTabPressed,
	UI_Shopping_DailyDealsTabPressed,
	UI_Shopping_ProductItemClick,
	UI_Shopping_InviteCodeItemClick,
	UI_Shopping_FBLoginItemClick,
	UI_Shopping_ChestItemInfoClick,
	UI_Shopping_ChestItemInfoCloseClick,
	UI_Shopping_DailyPromoItemLeftArrowClick,
	UI_Shopping_DailyPromoItemRightArrowClick,
	UI_Shopping_DailyOfferItemBuyClick,
	UI_Shopping_DailyPromoItemBuyClick,
	UI_Shopping_RefreshOfferItemClick,
	UI_Shopping_DailyPromoItemInfoClick,
	UI_Shopping_DailyOfferItemInfoClick,
	//Victory
	UI_Victory_Continue_Clicked,
	UI_Victory_Rematch_Clicked,
	UI_Victory_Info_Clicked,
	UI_Victory_Profile_Clicked,
	UI_Victory_SimpleFriendRequest_Clicked,
	UI_Victory_FullFriendRequest_Clicked,
	UI_Victory_Car_Clicked,
	UI_Victory_BackButtonClicked,
	UI_Victory_GoalsIcon_Clicked,
	UI_Victory_AssistsIcon_Clicked,
	UI_Victory_SavesIcon_Clicked,
	UI_Victory_ShotsIcon_Clicked,
	UI_Victory_DamagesIcon_Clicked,
	UI_Victory_DestructsIcon_Clicked,

	//Lobby
	UI_Lobby_CareerModeClicked,
	UI_Lobby_QuickPlayClicked,
	UI_Lobby_CreateMatchClicked,
	UI_Lobby_LeaderboardsClicked,
	UI_Lobby_TournamentClicked,
	UI_Lobby_JoinRoomClicked,
	UI_Lobby_OnPlayTournamentUnlockAnimation,
	UI_Lobby_OnPracticeModeComplete,
	UI_Lobby_OnPracticeContinue,
	UI_LobbyRank_OnTransInEnd,
	UI_Lobby_QRScannerBackClicked,
	UI_Lobby_GoToCreateMatchClicked,
	UI_Lobby_OnChangeMusic,
	UI_Lobby_OnChangeMusicWave,
	UI_Lobby_OnNextMusic,
	UI_Lobby_AnnouncementClicked,
	UI_Lobby_PlayClicked,
	UI_Lobby_miniGameClicked,
	UI_Lobby_ResetRankBar,
	UI_Lobby_MoveRankBarToRankUI,
	UI_Lobby_CalendarClicked,
	UI_Lobby_ShowCursor,
	//LobbyChest
	UI_LobbyChest_UpdateCountdownChest,
	UI_LobbyChest_ClaimChest,
	UI_LobbyChest_UnlockChest,
	UI_LobbyChest_InstantUnlockChest,
	UI_LobbyChest_UpdateWinChest,
	UI_LobbyChest_ClaimWinChest,
	UI_LobbyChest_ClickWinChest,
	UI_LobbyChest_ChestAnimationFinished,
	//UnlockChest
	UI_UnlockChestUI_OnUnlockChestButtonClick,
	UI_UnlockChestUI_OnInstantUnlockChestButtonClick,
	//CardAnimation
	UI_CardAnimation_CountingAnimationUpdate,
	//Rankings
	UI_RANKINGS_Loaded,
	UI_RANKINGS_Destroyed,
	UI_RANKINGS_BackPressed,
	UI_RANKINGS_FriendRequestPressed,
	UI_RANKINGS_UnFriendRequestPressed,
	UI_RANKINGS_ViewProfilePressed,
	UI_RANKINGS_RANKS_TAB_CLICK,
	UI_RANKINGS_SLIVERS_TAB_CLICK,
	UI_RANKINGS_WINS_TAB_CLICK,
	UI_RANKINGS_SubTabsPressed,
	UI_RANKINGS_ItemExpandPressed,
	UI_RANKINGS_HeadIconPressed,
	UI_RANKINGS_ClosePopupClicked,

	UI_MatchMaking_OpenAnimationFinish,
	UI_MatchMaking_CloseAnimationFinish,
	UI_MatchMaking_ReadyPressed,
	UI_MatchMaking_AllShowFinish,

	//Settings
	UI_SETTING_Loaded,
	UI_SETTING_ButtonSettingsPressed,
	UI_SETTING_ButtonControlsPressed,
	UI_SETTING_ButtonServerPressed,
	UI_SETTING_ButtonAboutPressed,
	UI_SETTING_ButtonHelpPressed,
	UI_SETTING_ButtonCreditsPressed,
	//Controls_DPad
	UI_SETTING_ToggleDpadValueChanged,
	UI_SETTING_ToggleDpad2ValueChanged,
	UI_SETTING_ToggleJoystickValueChanged,
	UI_SETTING_ToggleDpadMobaValueChanged,
	UI_SETTING_ToggleDpad2MobaValueChanged,
	UI_SETTING_ToggleJoystickMobaValueChanged,
	UI_SETTING_ToggleJoystickEasyValueChanged,
	UI_SETTING_SliderQualityValueChanged,
	UI_SETTING_SliderQualityAddPressed,
	UI_SETTING_SliderQualitySubPressed,
	UI_SETTING_SliderSensitivityValueChanged,
	UI_SETTING_SliderSensitivityAddPressed,
	UI_SETTING_SliderSensitivitySubPressed,
	UI_SETTING_Air_SliderSensitivityValueChanged,
	UI_SETTING_Air_SliderSensitivityAddPressed,
	UI_SETTING_Air_SliderSensitivitySubPressed,
	//Server
	UI_SETTING_TogglePvpServerValueChanged,

	UI_SETTING_ButtonCustomizeDpadMobaPressed,
	UI_SETTING_ButtonCustomizeDpad2MobaPressed,
	UI_SETTING_ButtonCustomizeJoystickMobaPressed,
	UI_SETTING_ButtonCustomizeAutoDrivePressed,

	UI_SETTING_ButtonSupportPressed,
	UI_SETTING_ButtonFaqPressed,
	UI_SETTING_ButtonForumPressed,
	UI_SETTING_ButtonBackPressed,
	UI_SETTING_ButtonCreditsInfoTMPPressed,
	UI_SETTING_ButtonCreditsInfoPressed,
	UI_SETTING_ControllerSettingUse,
	UI_SETTING_ControllerSettingCancel,
	UI_SETTING_SliderControlSizeValueChanged,
	UI_SETTING_SliderControlSizeAddPressed,
	UI_SETTING_SliderControlSizeSubPressed,

	// debug buttons
	UI_SETTING_ResetAccountClicked,

	//Training
	UI_Training_HitBallWithJump,
	UI_Training_Goalie,
	UI_Training_Shooting,
	UI_Training_FreePlayWithAI,
	UI_Training_FreePlay,

	// Garage 
	UI_Garage_RightSidebarOpen,
	UI_Garage_RightSidebarClose,
	UI_Garage_GachaTabClick,
	UI_Garage_GachaBuyClick,
	UI_Garage_GachaFreeBuyClick,
	UI_Garage_GachaPageUpdate,
	UI_Garage_PurchaseCarTabClick,
	UI_Garage_PurchaseCarBuyClick,
	UI_Garage_PurchaseCarByCoinsBuyClick,
	/// <summary>
	/// The trailing comment marks where the left-sidebar group begins. It does not change the
	/// numbering.
	/// </summary>
	UI_Garage_LeftSidebarOpen,      // Left sidebar 関連
	UI_Garage_LeftSidebarClose,
	UI_Garage_LeftSidebarClose_Platform,

	// UI top page
	UI_Garage_CarsPageTabClick,
	UI_Garage_CollectionsPageTabClick,
	UI_Garage_TrailsPageTabClick,
	UI_Garage_WheelsPageTabClick,
	UI_Garage_ToppersPageTabClick,
	UI_Garage_ExplosionsPageTabClick,

	UI_Garage_SetSelectedCar, // set on the right panel
	UI_Garage_ResetCarsPage,

	UI_Garage_OnDestroyedCarClick,
	UI_Garage_LevelUpTabClick,
	UI_Garage_UpgradeClick,

	// LeftSideBar, RiggtSideBar, BottomBar
	UI_Garage_IsLeftSideBarMoving,
	UI_Garage_IsRightSideBarMoving,

	UI_Garage_HideCarControlPanel,
	UI_Garage_ActivateCar,
	UI_Garage_SellCar,

	UI_Garage_IsBottomBarMoving,
	UI_Garage_BottombarClose,
	UI_Garage_BottombarOpen,
	UI_Garage_BottombarClose_Platform,

	UI_Garage_MyCarsTabClick,
	UI_Garage_SubTabClick,
	UI_Garage_SubTabSwitchTo,

	UI_Garage_ShowActiveButton,
	UI_Garage_ShowInUseImage,
	UI_Garage_ShowSellButton,
	UI_Garage_ShowTrailBuyButton,
	UI_Garage_ShowPreviewText,

	UI_Garage_BuyLuckyGacha,
	UI_Garage_OnGetNewCarClick,
	UI_Garage_OnBuyNewCarClick,
	UI_Garage_TrailDropDownValueChanged,

	UI_Garage_SetLookingAtIcon,
	UI_Garage_LeftSideActivateClick,
	UI_Garage_LeftSideBuyClick,


	//Car Upgrade
	UI_Garage_OnSubTabBackButtonClicked,
	UI_Garage_OnCarUpgradeButtonClicked,
	UI_Garage_OnCarIconClicked,
	UI_CarUpgrade_OnCardClicked,
	UI_CarUpgrade_OnUseCardClicked,
	UI_CarUpgrade_OnEquipCardClicked,
	UI_CarUpgrade_OnInfoButtonClicked,
	UI_CarUpgrade_OnInfoCloseButtonClicked,
	UI_CarUpgrade_OnRemoveButtonClicked,
	UI_CarUpgrade_OnUpgradeButtonClicked,
	UI_CarUpgrade_OnGotUpgradeCallback,
	UI_CarUpgrade_OnGotUseSkillCardCallback,

	UI_CarUpgrade_OnUnlockSlotButtonClicked,
	UI_CarUpgrade_OnGotUnlockSlotCallback,
	UI_CarUpgrade_OnGotRemoveSkillCardCallback,
	UI_CarUpgrade_OnGotSkillCardDetailPanelActive,
	UI_CarUpgrade_OnSetSkillCardDetailPanelActive,

	UI_CarUpgrade_OnOpenPhysicStatsPopup,
	UI_CarUpgrade_OnClosePhysicStatsPopup,
	UI_CarUpgrade_OnGotPhysicInfoPanelActive,

	UI_LootCrate_ShowLootCrate,
	UI_LootCrate_DropFinished,
	UI_LootCrate_OpenFinished,

	UI_Gacha_ChangeToPlatform,

	UI_NewsCenter_PlayClick,
	UI_NewsCenter_DismissClick,
	UI_NewsCenter_ShareRoomClicked,
	UI_NewsCenter_ShareRoomClosed,
	UI_NewsCenter_ShareRoom_CopyToClipboardClicked,
	UI_NewsCenter_ShareRoom_CopyToChatClicked,
	UI_NewsCenter_GoToCreateMatchClicked,
	VehiclePlatform_UpdateCar,
	VehiclePlatform_AutoRotate,
	VehiclePlatform_SetCameraPos,
	VehiclePlatform_ResetCamera,
	VehiclePlatform_Debut,
	VehiclePlatform_OnPlatformRisingEnd,
	VehiclePlatform_OnPlatformCarReady,
	VehiclePlatform_OnConfirmFinish,
	VehiclePlatform_GetIsHoldingPlatform,
	VehiclePlatform_InstallTrail,
	VehiclePlatform_InstallWheel,
	VehiclePlatform_InstallTopper,
	VehiclePlatform_InstallExplosion,
	VehiclePlatform_UpdateCarName,
	VehiclePlatform_GetConfirmUIVisible,
	VehiclePlatform_GetGachaCarAnimationIsPlaying,
	VehiclePlatform_DebutFinish,
	VehiclePlatform_AddNewCarAfterDebut,
	VehiclePlatform_RespawnCar,
	VehiclePlatform_OnReceiveGarageCurrentPage,

	UI_AddNewCarConfirm_AddCar,
	UI_AddNewCarConfirm_ExpandGarage,
	UI_AddNewCarConfirm_ScrapCar,

	// Quick play
	UI_QuickPlayStreak_ContinueButtonClicked,
	UI_QuickPlayStreak_FriendRequestClicked,
	UI_QuickPlayStreak_RecordModeButtonClicked,
	UI_QuickPlayStreak_SwitchRecordMode,
	UI_QuickPlayStreak_BackButtonClicked,

	UI_RecordMode_RecordModeBackButtonClicked,
	UI_RecordMode_OnRecordFirst,
	UI_RecordMode_OnRecordStart,
	UI_RecordMode_OnRecordStop,
	UI_RecordMode_OnRecordReset,
	UI_RecordMode_OnRecordShare,
	UI_RecordMode_OnRecordSave,
	UI_RecordMode_OnRecordReplay,
	UI_RecordMode_OnNextReplayClicked,
	UI_RecordMode_OnPreReplayClicked,
	UI_RecordMode_OnPreviewCloseClicked,
	UI_RecordMode_OnButtonRecordClicked,
	UI_RecordMode_OnButtonUiClicked,
	UI_RecordMode_SetRecordTimer,
	UI_RecordMode_PreviewInit,
	UI_RecordMode_ShowGoalList,
	UI_RecordMode_ShowSaveList,
	UI_RecordMode_ShareRecord,
	UI_RecordMode_SetCameraBlur,
	UI_RecordMode_ResetShareButton,
	UI_RecordMode_OnRecordIdleClicked,

	// Achievement
	UI_ACHIEVEMENTS_ToggleAchievement,
	UI_ACHIEVEMENTS_ToggleFriendBonus,
	UI_ACHIEVEMENTS_ToggleCode,
	UI_ACHIEVEMENTS_Loaded,
	UI_ACHIEVEMENTS_Destroyed,
	UI_ACHIEVEMENTS_BackPressed,
	UI_ACHIEVEMENTS_ClaimReward,
	UI_ACHIEVEMENTS_UpdateAchievements,
	UI_ACHIEVEMENTS_DisplayClicked,
	UI_ACHIEVEMENTS_BadgeSlotClicked,
	UI_ACHIEVEMENTS_AchievementInfoClicked,
	UI_ACHIEVEMENTS_InviteCodeClicked,
	UI_ACHIEVEMENTS_FriendBonusClaimClicked,

	//Level UP Face
	UI_LevelUP_OnOpenEnd,
	UI_LevelUP_OnCloseEnd,
	UI_LevelUP_OnNextStep,

	//LevelUpReward
	UI_LevelUpReward_SetRewardData,
	UI_LevelUpReward_OnOpenEnd,
	UI_LevelUpReward_OnCloseEnd,
	UI_LevelUpReward_OnTransInEnd,
	UI_LevelUpReward_OnTransOutEnd,
	UI_LevelUpReward_OnNextStep,
	UI_LevelUpReward_SetCloseCallBack,
	UI_LevelUpReward_ClaimGiftFinish,

	UI_MatchBegin_OnTransionInEnd,

	//UI
	UI_Popup_AutoClose,

	//分享 UI
	UI_ShareCode_OnShareClicked,
	UI_ShareCode_OnBackClicked,
	UI_ShareCode_OnQRCodeScanClicked,

	//好友 UI
	UI_Friend_OnEditInviteCodeClicked,
	UI_Friend_OnInviteRewardHelpClicked,
	UI_Friend_OnTabsClicked,
	UI_Friend_Unblock,
	UI_Friend_AddFriendClicked,
	UI_Friend_CloseAddfriendPage,
	UI_Friend_JoinChatRoom,
	UI_Friend_ChatInputValueChanged,
	UI_Friend_ChatButtonSendClicked,
	UI_Friend_ChatButtonEmojiClicked,
	UI_Friend_ChatButtonMicOnClicked,
	UI_Friend_ChatButtonMicOffClicked,
	UI_Friend_ChatButtonInfoClicked,
	UI_Friend_ChatButtonBlockClicked,
	UI_Friend_ChatCloseRoomClicked,
	UI_Friend_InvitePageCloseClicked,
	UI_Friend_ChatNotification,

	//Joy match UI
	UI_JOINMATCH_Loaded,
	UI_JOINMATCH_Destroyed,
	UI_JOINMATCH_BackPressed,
	UI_JOINMATCH_OnButtonGoClick,
	UI_JOINMATCH_OnItemButtonGoClick,
	UI_JOINMATCH_OnRefreshButtonClick,

	//多語言推播 UI Event
	UI_ANNOUNCEMENT_ToggleChanged,
	UI_ANNOUNCEMENT_Close,

	// Wager UI
	UI_WAGER_OnMatchT1ButtonClick,
	UI_WAGER_OnMatchT2ButtonClick,
	UI_WAGER_OnMatchT3ButtonClick,

	// loading
	UpdateLoadingProgress,

	UI_CREATE_MATCH_SELECTION,

	//虛擬搖桿事件
	VirtualJoystick_Boost,
	VirtualJoystick_Jump,
	VirtualJoystick_Camera,

	VirtualJoystick_Forward,
	VirtualJoystick_Backward,
	VirtualJoystick_Goal,
	VirtualJoystick_Aim,
	VirtualJoystick_ThumbEnter,
	VirtualJoystick_thumbExit,
	VirtualJoystick_Break,
	VirtualJoystick_Move,
	VirtualJoystick_Reset,
	VirtualJoystick_SendControllSize,

	VirtualJoystick_Disable,
	VirtualJoystick_Enable,

	VirtualJoystick_DashBtn,
	VirtualJoystick_ShineBoostBtn,
	VirtualJoystick_ShineReverseBtn,
	VirtualJoystick_UpdateStatus,

	// Preload Event
	VirtualJoystick_ShowScoreboard,
	Preload_Lobby_Finished,
	Preload_Lobby_Restarted,
	Engine_Restart,
	Close_ReConnection_Popup,

	//Test
	MainGame_Goal,
	MainGame_ReplayPlayFinish,
	MainGame_CreateCar,
	MainGame_PauseClick,
	MainGame_MicClick,
	MainGame_MicPressed,
	MainGame_MicReleased,
	MainGame_TalkOnClick,
	MainGame_TalkOffClick,
	MainGame_JoystickSwitchClick,
	MainGame_ContinueClick,
	MainGame_ExitClick,
	MainGame_GameOver,
	MainGame_PlayAgain,
	MainGame_BackToLobby,
	MainGame_CountDownStarted,
	MainGame_CountDownOver,
	MainGame_DebugExit,
	MainGame_DebugValueChange,
	MainGame_DebugUnlimited,

	// Playing Car & UI
	MainGame_MatchVariablesChanged,
	MainGame_EatBoostNode,
	MainGame_BoostValueUpdate,
	MainGame_SendCarData,
	MainGame_SendBallData,
	MainGame_CameraShake,
	MainGame_Update,
	MainGame_FixedUpdate,
	MainGame_LateUpdate,
	MainGame_GameReset,
	MainGame_SyncTime,
	MainGame_GameReady,
	MainGame_OnHitBall,

	MainGame_VisibleLoadingUI,
	MainGame_StatusMessage,
	MainGame_StatusMessageServer,
	MainGame_CalculateScore,
	MainGame_ReplayTouchScreen,
	MainGame_ShowTimeRemaining,
	MainGame_ShowTimeFinalCountDown,
	MainGame_ShowTwoButtonInputUI,
	MainGame_ShowVictoryResultsUI,
	MainGame_SetVictoryResultUI,
	MainGame_ResultDone,
	MainGame_DebugWin,
	MainGame_DebugLose,
	MainGame_ScreenDebugMsg,
	MainGame_HideLeftController,
	MainGame_ShowLeftController,
	MainGame_BallCollisonGround,
	MainGame_PreGameOver,
	MainGame_CloseGoalCelebration,
	MainGame_Scoreboard_Hide,
	MainGame_ScoreEnable,
	MainGame_ScoreDisable,

	MainGame_ShowGameStartCountDown,
	MainGame_ShowPauseBtn,
	MainGame_ShowMicBtn,
	MainGame_ShowMicDisabled,
	MainGame_ShowMicText,
	MainGame_ShowTalkBtn,
	MainGame_MicRecordStatusChanged,

	MainGame_ScoreboardUIClose,

	MainGame_OnBallBeHitted,
	MainGame_BOTChat,

	MainGame_BallCreated,
	MainGame_FlagCreated,
	MainGame_MainVehicleCreated,
	MainGame_VehicleFlipTypeChanged,
	MainGame_ShowBallIndicator,
	MainGame_CameraTypeChanged,
	MainGame_GameStepChanged,
	MainGame_RemainTimeChanged,
	MainGame_CountDownRemainTimeChanged,
	MainGame_ResetScoreBoard,
	MainGame_ServerGameStepChanged,
	MainGame_ServerSectionPreparing,
	MainGame_ScoreChanged,
	MainGame_DestroyOtherCarEffect,
	MainGame_BuyCoinSuccess,
	MainGame_CarCrash,
	MainGame_CarRespawn,
	MainGame_CheckLaunchURL,
	MainGame_ServerCarCrash,
	MainGame_FreezeVehicles,
	MainGame_BallStopped,
	MainGame_PutPlayerInGoal,
	MainGame_PutPlayerInCenter,
	MainGame_PutPlayerInRandomPos,
	MainGame_FakeShootBall,
	MainGame_RoundChanged,
	MainGame_FreezeBall,
	MainGame_ChangeCameraTarget,
	MainGame_ChangeAudienceCamera,

	// loading
	MainGame_AssetBundleLoadFailure,
	MainGame_OnLoadingTransitionFinish,
	MainGame_AIDataLoaded,
	MainGame_ServerChangeGameStep,
	MainGame_OnFlagFirstCapture,
	MainGame_OnVoiceTalking,
	MainGame_SetLoadingBgAlpha,
	MainGame_SetVictoryTeam,
	MainGame_VisibleDoorCollider,// 碰撞測試

	MainGame_BallCountdownUpdate,

	MainGame_DebugPhysicsValueChanged,

	// lazy load event
	MainGame_CreateResFinish,
	MainGame_OnCarCameraCreatedFinish,
	MainGame_SetBallProjectorActive,

	BackPressed,

	//Replay(入object event)
	Replay_RecordStart,
	Replay_Start,
	Replay_End,
	Replay_Register,
	Replay_Unregister,
	Replay_SendLastHitData,
	Replay_StartTime,
	Replay_UI_Hide,
	Replay_Force_Record,

	Replay_LoopInfoHitData,
	Replay_LoopStart,
	Replay_LoopSetGoal,
	Replay_LoopResetEffect,

	Replay_SetNameTag,

	Match_Result_Cam,//端后对局画面处理

	GooglePlay_SignIn,
	GooglePlay_SignOut,
	GooglePlay_SignInSuccess,
	GooglePlay_SignOutSuccess,

	Lobby_Restart,
	Lobby_OnEnterMatchClicked,

	Lobby_RequestUpdateHud,
	Lobby_OnCurrencyChanged,

	Lobby_OnSearchOpponentDone,
	Lobby_OnGoToShopClicked,

	Lobby_SwitchToGarageCamera,
	Lobby_SwitchToGarageCameraDone,
	Lobby_SwitchToArenaCamera,
	Lobby_SwitchToArenaCameraDone,
	Lobby_SetCarAtVisualizer,
	Lobby_StoreSetItem,

	Lobby_CreateCar, // 创建car,用于替换车模型

	Lobby_EnableCarMatchButtons,

	Lobby_OnInit,
	Lobby_PlayerNameChanged,
	Lobby_StartFindMatch,
	Lobby_QRScanned,
	Lobby_SocialToggleClicked,

	Lobby_LeaderboardsClicked,
	Lobby_RankingsUiBackButtonClicked,
	Lobby_RankingsUiEnabled,

	/// <summary>
	/// Lobby_CareerModeClicked and UI_Lobby_CareerModeClicked are distinct values, just as the
	/// leaderboard pair is. Raising one does not reach handlers of the other.
	/// </summary>
	Lobby_CareerModeClicked,
	Lobby_DirectBackToLobby,
	Lobby_MatchDetailsUiBackButtonClicked,
	Lobby_GetGarageScreen,
	Lobby_FtueDirectionStarted,
	Lobby_FtueTrainingMatchEntered,
	Lobby_EnterTrainingMode,
	Lobby_MainUIClicked,
	Lobby_EnterCreateMatch,

	Lobby_GroupMatchAddExtraPlayer,
	Lobby_GroupMatchRematch,
	Lobby_GroupMatchInviteWithTeam,
	Lobby_GroupMatchNextClicked,

	Lobby_BackToPreviousTask,
	Lobby_SocialUiSetInitialTab,
	Lobby_SocialFriendClicked,
	Lobby_SocialProfileClicked,
	Lobby_SocialBackClicked,
	Lobby_StoreClicked,
	Lobby_SetDefaultStoreType,
	Lobby_CreateMatchClicked,
	Lobby_GachaClicked,
	Lobby_GetCurrentState,
	Lobby_LevelUpReward,

	Lobby_OnPreloadInit,
	Lobby_PreTaskFinish,
	Lobby_ChangeUITask,
	Lobby_PreActionCtrlDone,
	Lobby_ShareCodeClicked,
	Lobby_OnChangeTask,

	// chest animation
	ChestAnimation_DataReady,
	ChestAnimation_PodiumRotateStart,
	ChestAnimation_PodiumRotateEnd,
	ChestAnimation_Start,
	ChestAnimation_ChestOpenStart,
	ChestAnimation_ChestOpenFinish,
	ChestAnimation_OpenResultScreen,
	ChestAnimation_Finish,

	// title
	Title_CreateBattle,
	Title_AddBattle,
	Title_RoomNameOk,
	Title_RoomNameCancel,
	Title_RoomStatusStart,
	Title_RoomStatusCancel,
	Title_AddRoomOk,
	Title_AddRoomCancel,
	Title_AddRoomFinish,
	Title_RoomInfoRefresh,
	Title_MultiPlayerBattleClicked,
	Title_MultiPlayerEUBattleClicked,
	Title_MultiPlayerAPBattleClicked,
	Title_NetworkIsPlayerClicked,
	Title_BattleClicked,
	Title_FakeServerClicked,
	Title_BulletPhysicsClicked,

	// network client and server
	Network_StartBattle,
	Network_EnterBattle,
	Network_WaitingUIVisible,
	Network_CancelWaiting,

	Network_Log,
	Network_UploadAiCarInfo,
	Network_SetMatchServerUrl,
	Network_PlayerDisconnected,

	Network_GotProfile,
	Network_GotOthersProfile,
	Network_GotOthersProfilesDone,
	Network_GotVehiclePhysics,
	Network_GotBallPhysics,
	Network_GotArenas,
	Network_GotArenasFinish,
	Network_GotChatMsg,
	Network_GotUsersOnlineStatus,
	Network_GotPrivateMatch,
	Network_Auth,
	Network_GotChallengeData,
	Network_ChallengeCreated,
	Network_ChallengeCancelled,
	Network_GotAppData,
	Network_GotCarResData,
	Network_GotStadiumResData,
	Network_GotAchievementListData,
	Network_GotMiscsData,
	Network_GotXPLevelsData,
	Network_GotPvpServersData,
	Network_Purchase,
	Network_Soft2HardCurrency,
	Network_GotInventory,
	Network_GotAllInventory,
	Network_GotAllInventoryDone,
	Network_GotFavCar,
	Network_GotPendingFriendRequests,
	Network_GotRecievedFriendRequests,
	Network_GotFriends,
	Network_RespondedToFriendRequestDone,
	Network_GotPlayersSearchQuery,
	Network_GetOnlineStatusDone,
	Network_UserNameChanged,
	Network_GetScoringPointData,
	Network_GetCarStars,
	Network_SocialLinkSuccess,
	Network_SocialLinkFail,
	Network_GotEconomyData,
	Network_GotGacha,
	Network_GotClaimGift,
	Network_GotDiscardGift,
	Network_GotGiftList,
	Network_GotSkuItem,
	Network_GotUnlockedArena,
	Network_SentFriendRequest,
	Network_GotSlotData,
	Network_GotDailyBonusData,
	Network_ClaimedDailyBonus,
	Network_MatchCancelled,
	Network_PurchaseFulfilled,
	Network_SetLocation,
	Network_GotNearbyPlayersSearchQuery,
	Network_GotIapData,
	Network_GotIapDataFailed,
	Network_ResetAccount,

	//Achievement 
	Network_UnlockedAchievement,
	Network_AlreadyUnlockAchievement,
	Network_GotAchevementsRewardSuccess,

	Network_GotAllTrailInventory,
	Network_GotAllTrailInventoryDone,
	Network_GotAllTopperInventory,
	Network_GotAllTopperInventoryDone,
	Network_GotAllWheelInventory,
	Network_GotAllWheelInventoryDone,
	Network_GotAllExplosionInventory,
	Network_GotAllExplosionInventoryDone,
	Network_GotSkillCardInventory,
	Network_GotAllSkillCardInventory,
	Network_GotAllSkillCardInventoryDone,
	Network_UpdateSkillCardInventoryItem,
	Network_BoughtInventory,


	Network_GotEventsCalendar,
	Network_GotEventsTicket,
	Network_GotEventsTierRank,
	Network_GotEventsFriendsRank,
	Network_GotEventsTopRank,
	Network_GotEventsByPlayers,

	// share friend code
	Network_SendInviteCode,
	Network_MatchRoomStarted,
	Network_MatchRoomJoined,
	Network_GotReferralList,
	Network_GotReferralLevelUpList,
	Network_GotSharedFriendCodeReward,
	Network_GotSharedFriendCodeRewardState,
	Network_GetShareStatus,
	Network_GetShareReward,
	Network_GotChallengeRooms,

	Network_ChallengeGotError,

	Network_GotChatChannelHistory,
	Network_UpdateFtueProgressFinished,

	Network_GetPlayerRankedData,
	Network_EmptyAnnouncementData,

	Network_OpenFBGroupSuccess,
	Network_SaveStreak,

	// Match Making
	Network_GotMatchMakingStart,
	Network_GotMatchMakingCancel,
	Network_GotMatchMakingInfo,
	Network_GotMatchMakingStats,

	//RTA_MatchMaker
	Network_GotMatchMakerTeammatesInvitation,
	Network_GotMatchMakerLeaveTeam,
	Network_GotMatchMakerRemoveTeammate,
	Network_GotMatchMakerTeamInfo,
	// Chest
	Network_GotChestInventory,

	NetworkClient_OnConnect,
	NetworkClient_SyncCarPos,
	NetworkClient_SyncCarRotate,
	NetworkClient_SyncBallTrans,
	NetworkClient_SyncBallHit,
	NetworkClient_OnGoal,
	NetworkClient_SyncTime,
	NetworkClient_OnPlayAgain,
	NetworkClient_StartGame,
	NetworkClient_SyncCarTrans,

	// failed packet proccess
	NetworkClient_TimeFrameState,
	NetworkClient_ProcessTimeFrameState,

	NetworkClient_JoinRoomFailed,
	NetworkClient_OnPlayerDisconnect,
	NetworkClient_OnGameOver,
	NetworkClient_UpdateBoostNode,

	NetworkClient_SetupMatchInfo,
	NetworkClient_ScoreboardResponse,

	NetworkClient_OnCaptureFlag,
	NetworkClient_EmojiResponse,
	NetworkClient_ChangeBallMovingPos,
	NetworkClient_ChangeTeamScore,
	NetworkClient_PlayBallExplosion,

	NetworkClient_ResetBallTime,

	NetworkServer_ClientConnect,
	NetworkServer_ClientInited,
	NetworkServer_ReceiveCmd,
	NetworkServer_ClientBallHit,

	NetworkServer_MatchCreated,
	NetworkServer_ServerMainGameCreated,
	NetworkServer_ClientMainGameCreated,
	NetworkServer_ClientSkipReplay,
	NetworkServer_ClientCancelMatch,
	NetworkServer_ClientTryAgainMatch,
	NetworkServer_ClientAddAiMatch,
	NetworkServer_OnGetMatchSetting,
	NetworkServer_ClientScoreboardRequset,
	NetworkServer_ClientCancelQuickMatch,
	NetworkServer_ClientLoadingTransitionFinish,

	NetworkServer_DebugWin,
	NetworkServer_GetNodeTask,

	NetworkServer_CheckGameLiftServerStarted,

	NetworkFakeServer_Inputcommand,
	NetworkFakeServer_HitBall,

	ConnectionFailed,
	MessageVersionMismatch,

	IAP_RequestPurchaseProduct,
	IAP_CarPurchaseComplete,

	TreeView_TreeViewNodeFoldChanged,

	Multiplayer_Debug_OnButtonClicked,
	Multiplayer_Debug_FakeBallsUpdated,

	//Game
	Game_Setup_Ball,

	//Bullet
	Bullet_ReplayClicked,
	Bullet_SimulateClicked,
	Bullet_ApplyInput,
	Bullet_DebugInfo,
	Bullet_CreateBallClicked,

	Bullet_NetworkRoomState_Show,
	Bullet_NetworkRoomState_UpdateState,
	Bullet_NetworkRoomCtrl_OnStartClicked,
	Bullet_NetworkRoomCtrl_Show,
	Bullet_NetworkRoomCtrl_OnJoinClicked,
	Bullet_NetworkRoomCtrl_OnRedAiAddClicked,
	Bullet_NetworkRoomCtrl_OnRedAiRemoveClicked,
	Bullet_NetworkRoomCtrl_OnBlueAiAddClicked,
	Bullet_NetworkRoomCtrl_OnBlueAiRemoveClicked,

	Bullet_DebugCollect_AddDebugKey,
	Bullet_DebugCollect_AddLog,
	Bullet_DebugUI_SetDebugInfo,
	Bullet_DebugUI_ShowFPS,

	Bullet_FakeServer_ClientState,

	Bullet_Record_Simulate,
	Bullet_Record_Simulate_PlayClick,
	Bullet_Record_Simulate_PauseClick,
	Bullet_Record_Simulate_RecordClick,
	Bullet_Record_Simulate_StopClick,
	Bullet_Record_Simulate_ForwardClick,
	Bullet_Record_Simulate_BackwardClick,

	Bullet_Record_Simulate_ServerObjClick,
	Bullet_Record_Simulate_BeforeObjClick,
	Bullet_Record_Simulate_AfterObjClick,
	Bullet_Record_Simulate_PureObjClick,
	Bullet_Step_Simulate,

	Bullet_PuppetInputProcessed,

	Bullet_OnOfflineSimulate,
	Bullet_OnOfflineSimulateFinish,

	Bullet_IsTimeFrameState,

	Bullet_Before_Step_Simulate,
	Bullet_SetIsCollisionTrigger,

	//Bullet
	Bullet_Vehicle_CollisionGround,
	Bullet_Vehicle_CollisionBall,
	Bullet_Vehicle_CollisionCar,

	//Joystick
	Joystick_Gas_Pressed,
	Joystick_Reverse_Pressed,
	Joystick_Jump_Pressed,
	Joystick_Boost_Pressed,
	Joystick_EBrake_Pressed,
	Joystick_Left_Pressed,
	Joystick_Right_Pressed,
	Joystick_Up_Pressed,
	Joystick_Down_Pressed,

	//message system
	MessagingSys_Log,
	MessagingSys_OnSendClicked,
	MessagingSys_OnMsgReceived,
	MessagingSys_PlayerInput,
	MessagingSys_OnQuickPlayResult,
	MessagingSys_UpdateMatchStatusResult,

	// chat
	Chat_DeleteChatMessageUI,
	Chat_MessageExpanded,
	Chat_MessageUnexpanded,
	Chat_OnReplyClicked,
	Chat_OnReportClicked,
	Chat_OnMuteClicked,
	Chat_JoinChallengeMatch,
	Chat_RichMsgRecevied,
	Chat_ChatUiEnabled,
	Chat_OnEmojiClicked,

	Chat_HasStarted,
	Chat_MessageItemExpand,
	Chat_ServiceInit,
	Chat_NotificationsUpdate,
	Chat_MatchNotifications,
	Chat_UserMuteStatusChanged,
	Chat_SetMessage,
	Chat_ReceviedDisplayMessage,
	Chat_ProfileImageLongPressed,
	Chat_RejectInvitation,
	Chat_OnViewProfileClicked,
	Chat_Disconnected,
	Chat_JoinFriendChannel,

	ChatChannel_TabClicked,
	ChatChannel_NewChannelJoined,
	ChatChannel_CopyURL,
	ChatChannel_ShowMessageGo,

	/// <summary>
	/// Challenge_QuickFriendsMatch is another Challenge-prefixed member. The Challenge section
	/// further down keeps counting from its own neighbours, so the two are not adjacent in value.
	/// </summary>
	Challenge_QuickFriendsMatch,
	Challenge_QuickFriendsMatchFull,

	// SpeedLine Effect
	Effect_SpeedLine,
	// EnvToon 
	OnCarTurnTableRotate,
	Adjuster_DoubleJump,
	Garage_SellCarsFailed,
	Garage_PurchaseSlot,
	Garage_UpdatePriceInfo,

	// FTUE event
	UI_FTUE_MESSAGE_BUTTON_CLICK,
	/// <summary>
	/// The FTUE block mixes upper-case names with the one UI_FTUE member above. Case is part of the
	/// identifier, so lookups by name string must match it exactly.
	/// </summary>
	FTUE_RESET_CONTROLLER,
	FTUE_MESSAGE_SET_PARENT,
	FTUE_MESSAGE_SET_POSITION,
	FTUE_MESSAGE_SET_TEXT,
	FTUE_MESSAGE_SET_BUTTON,
	FTUE_SHOW_GAS_INTRODUCTION,
	FTUE_SHOW_STEER_INTRODUCTION,
	FTUE_SHOW_BOOST_INTRODUCTION,
	FTUE_SHOW_JUMP_INTRODUCTION,
	FTUE_SHOW_CAMERA_INTRODUCTION,
	FTUE_SHOW_FLIP_INTRODUCTION,
	FTUE_SECOND_ANIMATION_PLAY,
	FTUE_THIRD_ANIMATION_PLAY,
	FTUE_ANIMATION_FINISH,
	FTUE_BUY_GACHA,
	FTUE_BLOCK_JOYSTICK,
	FTUE_LEFT_OR_RIGHT,
	FTUE_SET_DPAD,
	FTUE_SET_BOOST_NODE_VALUE,
	FTUE_STEP_COMPLETE,
	FTUE_NEXT_STEP,
	FTUE_SET_GAS,
	FTUE_SET_ARROW_TARGET,
	FTUE_SET_BOOST,
	FTUE_SET_JUMP,
	FTUE_SET_BRAKE,
	FTUE_ADD_AI,
	FTUE_SET_AI_DISPLAY,
	FTUE_SET_CAMERA_SWITCH,
	FTUE_SET_AI_FREEZE,
	FTUE_SET_AI_CAR_NAME,

	FTUE_SET_CONTROL_VISIBLE,
	FTUE_SET_TIMER_VISIBLE,
	FTUE_BILL_FLY_UP,
	FTUE_DISABLE_BOOST_NODE,
	FTUE_ENABLE_BOOST_NODE,
	FTUE_PROGRESS_CHANGED,
	FTUE_BLOCK_AUTO_GAS,
	FTUE_BLOCK_AUTO_GAS_STEER,
	FTUE_SET_CAN_BOOST,
	FTUE_BILL_SPAWN,
	FTUE_GACHA_FINISH,

	FTUE_START_NEW_PROGRESS,
	FTUE_DESTROY_SCREEN,
	FTUE_SET_TRAINING_GRID_POSITION,
	//Lobby
	FTUE_ENABLE_LOBBY_BUTTONS,
	FTUE_GET_LOBBY_GRIDSIZE,
	FTUE_LOBBY_SCROLL_TO_RIGHT,
	FTUE_GARAGE_GACHA_OPEN_FINISHED,
	//achievement
	FTUE_CHECK_CAN_START_ACHIEVEMENT_FTUE,
	FTUE_START_PRACTICE_GIFT_FTUE,
	FTUE_START_ACHIEVEMENT_FTUE,
	FTUE_COLLECT_ACHIEVEMENT,
	FTUE_START_NEXT_ACHIEVEMENT_FTUE,
	FTUE_END_NEXT_ACHIEVEMENT_FTUE,

	FTUE_CAREER_LOADING_FINISH,

	FTUE_GET_MASK_DATA_GARAGE_BUTTON,
	FTUE_GET_MASK_DATA_SHOP_BUTTON,
	FTUE_GET_MASK_DATA_GACHA_BUTTON,
	FTUE_GET_MASK_DATA_BACK_BUTTON,

	FTUE_GET_MASK_DATA_TRAINING_BUTTON,
	FTUE_GET_MASK_DATA_TRAINING_DETAIL,

	FTUE_GET_MASK_DATA_CAREER_BUTTON,
	FTUE_GET_MASK_DATA_FIRST_CAREER,
	FTUE_GET_MASK_DATA_CAREER_PLAY_BUTTON,

	FTUE_GET_MASK_DATA_ACHIEVEMENT_BUTTON,
	FTUE_GET_MASK_DATA_ACHIEVEMENT_COLLECT_BUTTON,
	FTUE_GET_MASK_DATA_ACHIEVEMENT_NEXT_TARGET,

	FTUE_GET_MASK_DATA_MINI_GAME,
	FTUE_GET_MASK_DATA_MINI_GAME_T1,

	FTUE_GET_MASK_DATA_STREAK_PLAY,

	FTUE_GET_MASK_DATA_CHEST_BUTTON,
	FTUE_GET_MASK_DATA_CHEST_UNLOCK_BUTTON,
	FTUE_GET_MASK_DATA_UPGRADE_BUTTON,
	FTUE_GET_MASK_DATA_CARD_BUTTON,
	FTUE_GET_MASK_DATA_USE_BUTTON,
	FTUE_GET_MASK_DATA_STATS,
	FTUE_GET_COMPLETED_CAR_FINISH,
	FTUE_UNLOCK_STREAK_PLAY_ANIM,
	FTUE_START_UNLOCK_CHEST,
	FTUE_START_OPEN_CHEST,
	FTUE_START_CAR_UPGRADE,



	RobotClient_Start,
	RobotClient_Log,
	RobotClient_Connected,

	SearchOpponent_SetupForPrivateMatch,
	StartupInitFailedRestartRequested,
	StartupInitFinished,

	// FriendManager
	FriendRequestListUpdate,
	FriendListUpdate,
	FriendSwitchToChatPage,
	Friend_ItemExpand,
	Friend_ShowTextStatus,

	Friend_GotInvite,
	Friend_InviteDeclined,
	Friend_InviteAccepted,
	Friend_ListChanged,
	Friend_WasUnfriended,
	Friend_UserAcceptedRequest,
	Friend_OnViewProfileClicked,

	Friend_RewardPagePrepareComplete,
	Friend_InviteCodeEnterComplete,

	// NewsCenter
	NewsCenter_AddNews,
	NewsCenter_RequestOK,
	NewsCenter_RequestDismiss,
	NewsCenter_AddRequest,
	NewsCenter_VisibleNews,
	NewsCenter_LockNews,
	NewsCenter_ForceDismiss,

	// Challenge 
	Challenge_TimeOut,
	Challenge_Issue,
	Challenge_StartGroupMatch,
	Challenge_StartCareerMode,
	Challenge_Accept,
	Challenge_Reject,
	Challenge_JoinMatch,
	Challenge_CancelPrivateMatch,
	Challenge_ReceivedReject,
	Challenge_DataUpdated,
	Challenge_CreateReMatch,
	Challenge_ChallengeFound,
	// LeaderboardsManager
	Leaderboard_ViewProfile,
	Leaderboard_ItemExpand,

	Leaderboard_ShowErrorPopup,

	Leaderboard_SendLeaderboardsList,
	Leaderboard_SendTopPlayers,
	Leaderboard_SendJackPotPrize,
	Leaderboard_SendFriendsLeaderboardsList,
	Leaderboard_PlayerManagerRankUpdate,

	// LeaderboardsManager
	QuickOneOnOne_UpdateTextStatus,

	// Loading
	UpdateLoadingText,

	RTAPI_SocketRcvDone,
	RTAPI_MsgParseFailure,
	RTAPI_Connected,

	Socket_GotData,
	Socket_Connected,
	Socket_SentData,

	ScDebug_UnlockCars,
	ScDebug_KeyDown,

	User_StatusChanged,

	//新手礼包
	Reward_ShowUI,
	Reward_OnOkClicked,

	// FB 头像更换
	FB_Update_Profile_Image,

	// FB 登入与分享
	FB_LOGIN_SUCCESS,
	FB_SHARE_SUCCESS,

	// match maker
	CreateMatch_MemberChanged,
	CreateMatch_OptionsChanged,
	CreateMatch_ReadyStatusChanged,
	CreateMatch_CloseUI,
	CreateMatch_InviteeJoinedRoom,
	CreateMatch_RequestJoinRoomByCode,
	CreateMatch_UI_Showed,

	CreateMatch_InvitePlayer,
	CreateMatch_ChallengeStarted,
	CreateMatch_ChallengeCanceled,
	CreateMatch_PlayerJoined,
	CreateMatch_PlayerLeft,
	CreateMatch_GroupChannelChanged,
	CreateMatch_ChallengeDataChanged,
	CreateMatch_DurationUpdated,
	CreateMatch_MapIdUpdated,
	CreateMatch_PlayerTeamChanged,
	CreateMatch_PlayerDismissed,

	CreateMatch_PlayerReady,
	CreateMatch_TeamSizeUpdated,
	CreateMatch_TeamBotsUpdated,
	CreateMatch_StartChallengeFailed,
	CreateMatch_CancelChallenge,

	UI_CreateMatch_OnBackClicked,
	UI_CreateMatch_OnQuitClicked,
	UI_CreateMatch_OnOptionValueChanged,
	UI_CreateMatch_OnStartClicked,
	UI_CreateMatch_OnToggleListFriendClicked,
	UI_CreateMatch_OnChatInputChanged,
	UI_CreateMatch_OnSendChatClicked,
	UI_CreateMatch_OnEmojiClicked,
	UI_CreateMatch_OnMicOnClick,
	UI_CreateMatch_OnMicOffClick,
	UI_CreateMatch_OnFacebookLoginClicked,
	UI_CreateMatch_OnRemovePlayerClicked,
	UI_CreateMatch_OnAddAIClicked,
	UI_CreateMatch_OnReadyClicked,
	UI_CreateMatch_OnNotReadyClicked,
	UI_CreateMatch_OnChangeTeamClicked,
	UI_CreateMatch_OnToggleChatClicked,
	UI_CreateMatch_OnToggleInviteFriendClicked,

	UI_CreateMatch_ShareRoom_OnButtonGoClicked,
	UI_CreateMatch_ShareRoom_OnToggleCopyToChatClicked,
	UI_CreateMatch_ShareRoom_OnToggleViaEmailClicked,
	UI_CreateMatch_ShareRoom_OnToggleSmsMessageClicked,
	UI_CreateMatch_ShareRoom_OnToggleCopyToClipboardClicked,
	UI_MainRoomCode_OnGoClicked,
	DropHandler_OnDrop,

	// Tournament
	UI_Tournament_OnBackClick,
	UI_Tournament_OnStartMatch,
	UI_Tournament_OnAnimationClose,
	UI_Tournament_OnLeaderboardClick,
	UI_Tournament_OnInfoClick,
	UI_Tournament_OnRankedPlayRulesInfoClick,
	UI_Tournament_OnRankedPlayRulesInfoClose,
	UI_Tournament_OnRankUpAnimationCloseClick,
	UI_Tournament_OnRankUpTransInEnd,
	UI_Tournament_OnRankUpTierUpEnd,

	// Social
	UI_Social_ChatTabClick,
	UI_Social_FriendsTabClick,
	UI_Social_MatchTabClick,
	UI_Social_SystemTabClick,
	UI_Social_PlayerPopupClicked,
	UI_Social_PlayerPopupChallengeClicked,
	UI_Social_PlayerPopupAddFriendClicked,
	UI_Social_PlayerPopupDetailsClicked,
	UI_Social_PlayerPopupBlockClicked,
	UI_Social_PlayerPopupUnFriendClicked,
	UI_Social_PlayerPopupUnBlockClicked,
	UI_Social_EditNameClicked,

	//chat
	UI_Chat_ButtonSendClicked,
	UI_Chat_ButtonEmojiClicked,
	UI_Chat_ButtonMicOnClicked,
	UI_Chat_ButtonMicOffClicked,
	UI_Chat_ToggleChallenge,
	UI_Chat_InputValueChanged,
	UI_Chat_ButtonPlayerIconClicked,

	//Tournament Backend
	Tournament_GetCurrentEventFinish,
	Tournament_RefillTicketFinish,
	Tournament_GetEventFinishReward,
	Tournament_OnPlayerGetNewTier,
	Tournament_OnCarRewardPopupClose,

	//语音辨识
	Speech_Authorized,
	CAR_RES_INTEGRATE_FINISH,

	// Server status change
	Server_Status_Changed,

	UI_MINIGAME_SELECT_T1,
	UI_MINIGAME_SELECT_T2,
	UI_MINIGAME_SELECT_T3,
	UI_PLAYGAME_UNLOCK_STREAK_FINISH,

	/// <summary>
	/// Members whose names differ only by MatchMaking versus MatchMaker (the RTA_ groups, and the
	/// Network_GotMatchMaking and Network_GotMatchMaker groups) are all separate values.
	/// </summary>
	RTA_MatchMaking_Started,
	RTA_MatchMaking_Pending,
	RTA_MatchMaking_PlayerReady,
	RTA_MatchMaking_MatchReady,
	RTA_MatchMaking_MatchTimeout,
	RTA_MatchMaking_Canceled,

	// RTA MatchMaker
	RTA_MatchMaker_TeamInvitation,
	RTA_MatchMaker_TeamJoined,
	RTA_MatchMaker_TeamRejected,
	RTA_MatchMaker_TeamLeft,
	RTA_MatchMaker_TeamCanceled,
	RTA_MatchMaker_TeamRemoved,

	PreloadMainGame_BackToLobby,
	DialougPopup_SetIsOnTop,

	MATCH_LOADING_START,
	/// <summary>
	/// This is the last member and has the highest value. New events added after it leave every
	/// existing number unchanged. It has no trailing comma, so one must be added before appending.
	/// </summary>
	CreateWagerRoom
}
