/*
 * Waits for MATCH_LOADING_START and picks a loading path from the MatchLoaingEventStartData it
 * carries. With a server address, it connects to a dedicated server and shows the matchmaking
 * screen. Coin games show the matchmaking screen at once, and other modes show a logo loading
 * popup. The matchmaking path moves to PreloadMainGameState after the screen reports that its
 * player animations have finished. The logo path moves as soon as its popup is shown. Pause,
 * Resume, Show and Update do no work here.
 */
using ELNONEX;
using ELNONEX.UI;
using ELNONEX.Utils;
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.StateManagement;
using ELNONEX.Networking.Client;
using ELNONEX.Networking.Messages;
using System.Collections.Generic;

/// <summary>
/// Payload of MATCH_LOADING_START. An empty ServerAddress means no dedicated-server connection is
/// made.
/// </summary>
public class MatchLoaingEventStartData{
	public GameMode GameModeValue = GameMode.Normal;
	public ELNONEX.RB.Consts.Currency CurrencyType = ELNONEX.RB.Consts.Currency.Soft;
	public int Wager;
    public int TotalWager;
    public string ServerAddress = string.Empty;
	public int Port;
}

public class MatchLoadingTask : ELNONEX.StateManagement.Task {
	/// <summary>
	/// Kept from the last start event, so the popup callbacks and OnNetworkStartBattle can read the
	/// mode, currency and wagers.
	/// </summary>
	private MatchLoaingEventStartData m_startData;

	public MatchLoadingTask () {
 		ListenForEvent(EGameEvents.MATCH_LOADING_START, OnStartMatch);
	}

	public override void Pause () {
		Show(false);
	}

	public override void Resume () {
		Show(true);
	}

	public override void Show (bool show) {}

	public override void Update (float deltaTime) {
	}

	public override void Destroy () {
		base.Destroy();
	}

	EventResult OnStartMatch(object eventData){
		// A null payload only logs an error, and no loading screen is shown.
		if(eventData == null){
			RiDebug.LogError("no MatchLoaingEventStartData can get");
			return null;
		}

		m_startData = (MatchLoaingEventStartData)eventData;
		if(m_startData == null){
			RiDebug.LogError("transfer MatchLoaingEventStartData failed!");
			return null;
		}

		// Compared with string.Empty, so a null ServerAddress also takes this branch.
		if(m_startData.ServerAddress != string.Empty) {
			Services.Get<EventManager>().SendEvent((int) EGameEvents.MATCH_LOADING_VIDEO_PLAY, true);
			// Any previous DedicatedClient service is reset, and a new one is registered before
			// Init is given the address and port.
			Services.Reset<DedicatedClient>();
			Services.Set<DedicatedClient>(new DedicatedClient());
			Services.Get<DedicatedClient>().Init(m_startData.ServerAddress, m_startData.Port, "fakeConnectionKey");
			// On this path, the matchmaking screen waits for the server's start-battle event.
			ListenForEvent(EGameEvents.Network_StartBattle, this.OnNetworkStartBattle);
		}
		else if(m_startData.GameModeValue == GameMode.CoinGame_1 || m_startData.GameModeValue == GameMode.CoinGame_2 || m_startData.GameModeValue == GameMode.CoinGame_3)
		{
			ShowMatchMakingUI();
		}
		else
		{
			ShowLogoLoadingUI();
		}

		return null;
	}

	private void ShowMatchMakingUI()
	{
		// One entry for each player in BattleInfo.players, in that array's order; userId is cast
		// to int.
		List<MatchMakingLoadingPlayerData> otherPlayers = new List<MatchMakingLoadingPlayerData>();
		NetworkDataManager dataManager = Services.Get<NetworkDataManager>();
		EventManager em = Services.Get<EventManager>();
			
		for (int i = 0; i < dataManager.BattleInfo.players.Length; i++)
		{
			MatchMakingLoadingPlayerData pData = new MatchMakingLoadingPlayerData(
				(int)dataManager.BattleInfo.players[i].userId,
				dataManager.BattleInfo.players[i].name,
				dataManager.BattleInfo.players[i].selectedCarId,
				dataManager.BattleInfo.players[i].selectedTopperSku,
				dataManager.BattleInfo.players[i].selectedWheelSku,
				dataManager.BattleInfo.players[i].teamType);
			otherPlayers.Add(pData);
		}
		
		em.SendEvent((int)EGameEvents.MATCH_LOADING_VIDEO_PLAY, true);			
		// The callback runs when the popup is ready. It leaves the matchmaking channel, reports
		// the popup closed for the MATCH_LOADING task, and stops the loading video. Only then does
		// it listen for the end of the player animations, which triggers the state change.
		MainUiManager.Instance.ShowMatchMakingLoadingUI(otherPlayers, m_startData.CurrencyType, m_startData.Wager, m_startData.TotalWager,
			delegate (MatchMakingLoadingUI p_popup)
			{
				Services.Get<CreateMatchService>().LeaveChannel();
				em.SendEvent((int)EGameEvents.UI_PopupClosed, LobbyState.ETask.MATCH_LOADING);
				em.SendEvent((int)EGameEvents.MATCH_LOADING_VIDEO_PLAY, false);
				this.ListenForEvent(EGameEvents.UI_MatchMaking_AllShowFinish, this.OnMatchLoadingAnimFinish);
			}
			); 
	}

	private void ShowLogoLoadingUI()
	{
		PopupManager.Instance.ShowLogoLoadingUI(
			delegate (LogoLoadingUi p_popup)
			{
				// Modes with no case here leave the popup's hint text as it is.
				switch (m_startData.GameModeValue)
				{
					case GameMode.FTUE:
						p_popup.SetHintText(LocalizationManager.Localize("UI_ModeSelect_ModeEasySub").ToUpper());
						break;

					case GameMode.Practice_HitBall:
						p_popup.SetHintText(LocalizationManager.Localize("UI_ModeSelect_ModeNormalSub").ToUpper());
						break;

					case GameMode.Practice_HitBallWithBoost:
						p_popup.SetHintText(LocalizationManager.Localize("UI_ModeSelect_ModeNormalSubBoost").ToUpper());
						break;

					case GameMode.Practice_HitBallWithBrake:
						p_popup.SetHintText(LocalizationManager.Localize("UI_ModeSelect_ModeNormalSubBrake").ToUpper());
						break;

					case GameMode.Practice_HitBallWithJump:
						p_popup.SetHintText(LocalizationManager.Localize("UI_ModeSelect_ModeNormalSubJump").ToUpper());
						break;
						
					case GameMode.Practice_Shooting:
						p_popup.SetHintText(LocalizationManager.Localize("UI_ModeSelect_ModeShootingSub").ToUpper());
						break;
					
					case GameMode.Practice_Goalie:
						p_popup.SetHintText(LocalizationManager.Localize("UI_ModeSelect_ModeDefenceSub").ToUpper());
						break;	

					case GameMode.Practice_FreePlay:
					case GameMode.Practice_FreePlayWithAI:
						p_popup.SetHintText(LocalizationManager.Localize("UI_ModeSelect_ModeFreeSub").ToUpper());
						break;	
				}

				// 单人练习模式赛前倒计时时间使用全局参数
				if(m_startData.GameModeValue == GameMode.Practice_FreePlayWithAI){
					// BattleInfo is read, changed and assigned back as a whole, so the stored
					// value carries the global countdown.
					ELNONEX.Networking.Messages.StartBattle.Data b = ELNONEX.Utils.Services.Get<NetworkDataManager>().BattleInfo;
					b.countdownTimeInSec = Services.Get<MainGameDataManager>().CountdownTimeInSec;
					Services.Get<NetworkDataManager>().BattleInfo = b;
				}
				
				// The state change happens right after the hint is set; the logo video event is
				// sent after it.
				TransferToMatch();
				Services.Get<EventManager>().SendEvent((int)EGameEvents.MATCH_LOADING_LOGO_VIDEO_PLAY, true);
			}
		);
    }

	private EventResult OnNetworkStartBattle(object data) {
		// Listening stops first, so a repeated start-battle event can't open the matchmaking
		// screen a second time.
		StopListeningForEvent(EGameEvents.Network_StartBattle);
		NetworkDataManager dataMgr = Services.Get<NetworkDataManager>();
		Services.Get<MainGameDataManager>().IsPlayerDisconnect = false;
		// Custom and group matches report create-match matchmaking completion to Countly, and
		// event matchmaking reports a tournament one. Other matchmaking types send no report.
		if(dataMgr.IsCustomMatch || dataMgr.IsGroupMatch)
		{
            Services.Get<CountlyService>().SendCreateMatchMatchmakingCompleted();
		}
		else if (dataMgr.CurrentMatchMakingType == NetworkDataManager.MatchMakingType.EVENT)
		{
			Services.Get<CountlyService>().SendTournamentMatchMatchmakingCompleted();
		}
		ShowMatchMakingUI();
		return null;
	}

	private EventResult OnMatchLoadingAnimFinish(object data)
	{
		TransferToMatch();
		return null;
	}

	private void TransferToMatch(){
		// Each call builds a new PreloadMainGameState from this task's StateManager.
		StateManager.ChangeState(new PreloadMainGameState(StateManager));
	}
}
