using System;
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.Networking.Messages;
using ELNONEX.RB.Data;
using ri;
using ri.MainGame;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using static ELNONEX.RB.Enums;

namespace ELNONEX.Utils
{
	/// <summary>
	/// The coin mini games (CoinGame_1..3), played alone against the AI. Their settings come from
	/// app data (MiniGameSettings, one entry per mode, ID = the mode's name). As there is no game
	/// server, the match is refereed by a fake server inside the client: the mode's server flow
	/// manager, ticked each frame, whose messages are handed straight to the client flow as the
	/// events the network layer would raise.
	/// </summary>
	public class MiniGameService
	{
		public enum AI_Level
		{
			EASY,
			NORMAL,
			HARD,
		}

		private const string FTUE_MSG_BAR_KEY = "MiniGameMsgBarShown_";
		/// <summary>
		/// The boost a node lit by the coin game holds: a full bar.
		/// </summary>
		private const int BOOST_MAX_VALUE = 100;

		private Dictionary<string, MiniGameSettingData> m_settings = new Dictionary<string, MiniGameSettingData>();
		private BaseServerFlowManager m_fakeServer;
		private GameEventListener m_eventListener;

		public MiniGameService()
		{
			m_eventListener = new GameEventListener();
			m_eventListener.ListenForEvent(EGameEvents.MainGame_Update, OnUpdate);
		}

		public void SetupSettings(MiniGameSettings settings)
		{
			m_settings.Clear();
			if (settings == null || settings.datas == null)
			{
				return;
			}
			for (int i = 0; i < settings.datas.Length; i++)
			{
				if (settings.datas[i] != null)
				{
					m_settings[settings.datas[i].ID] = settings.datas[i];
				}
			}
		}

		private MiniGameSettingData GetSetting(GameMode gameMode)
		{
			MiniGameSettingData data;
			if (m_settings.TryGetValue(gameMode.ToString(), out data))
			{
				return data;
			}
			return null;
		}

		public int GetEntryFee(GameMode gameMode)
		{
			MiniGameSettingData data = GetSetting(gameMode);
			return data != null ? data.EntryFee : 0;
		}

		/// <summary>
		/// Both sides' entry fees, less the system's share.
		/// </summary>
		public int GetWinnerCoin(GameMode gameMode)
		{
			MiniGameSettingData data = GetSetting(gameMode);
			if (data == null)
			{
				return 0;
			}
			return data.EntryFee * 2 * (100 - data.SystemFeePercent) / 100;
		}

		public int GetGameTime(GameMode gameMode)
		{
			MiniGameSettingData data = GetSetting(gameMode);
			return data != null ? data.GameTime : 0;
		}

		public int GetBonusTime(GameMode gameMode)
		{
			MiniGameSettingData data = GetSetting(gameMode);
			return data != null ? data.BonusTime : 0;
		}

		public int GetHitNodeScore(GameMode gameMode)
		{
			MiniGameSettingData data = GetSetting(gameMode);
			return data != null ? data.HitNodeScore : 0;
		}

		public int GetResetBoostNodeTime(GameMode gameMode)
		{
			MiniGameSettingData data = GetSetting(gameMode);
			return data != null ? data.ResetBoostNodeTime : 0;
		}

		public float GetResetBallTime(GameMode gameMode)
		{
			MiniGameSettingData data = GetSetting(gameMode);
			return data != null ? data.ResetBallTime : 0f;
		}

		public int GetHitBallScore(GameMode gameMode)
		{
			MiniGameSettingData data = GetSetting(gameMode);
			return data != null ? data.HitBallScore : 0;
		}

		public int GetBonusScore(GameMode gameMode)
		{
			MiniGameSettingData data = GetSetting(gameMode);
			return data != null ? data.BonusScore : 0;
		}

		public float GetBonusResetBallTime(GameMode gameMode)
		{
			MiniGameSettingData data = GetSetting(gameMode);
			return data != null ? data.BonusResetBallTime : 0f;
		}

		public int GetBoostMaxValue()
		{
			return BOOST_MAX_VALUE;
		}

		/// <summary>
		/// The AI's skill for this match, drawn between the mode's AI_minLevel and AI_maxLevel
		/// (0 easy, 1 normal, 2 hard).
		/// </summary>
		public AI_Level GetAILevel(GameMode gameMode)
		{
			MiniGameSettingData data = GetSetting(gameMode);
			if (data == null)
			{
				return AI_Level.NORMAL;
			}
			int level = UnityEngine.Random.Range(data.AI_minLevel, data.AI_maxLevel + 1);
			return (AI_Level)Mathf.Clamp(level, (int)AI_Level.EASY, (int)AI_Level.HARD);
		}

		/// <summary>
		/// Pays the entry fee and loads the mode against one AI in a free practice arena.
		/// </summary>
		public void StartLocalGame(GameMode gameMode)
		{
			LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer();
			int entryFee = GetEntryFee(gameMode);
			if (localPlayer == null || localPlayer.Coin < entryFee)
			{
				RiDebug.LogError("Not enough coins for " + gameMode);
				return;
			}

			StadiumResData stadiumResData = null;
			StadiumResDataRoot stadiumResDataRoot = Services.Get<StadiumDataService>().stadiumData;
			for (int i = 0; stadiumResDataRoot != null && i < stadiumResDataRoot.stadiums.Length; i++)
			{
				if (stadiumResDataRoot.stadiums[i].m_serverData.data.entry_fee <= 0
					&& stadiumResDataRoot.stadiums[i].m_serverData.category == "practice")
				{
					stadiumResData = stadiumResDataRoot.stadiums[i];
					break;
				}
			}
			if (stadiumResData == null)
			{
				RiDebug.LogError("No arena for " + gameMode);
				return;
			}

			localPlayer.AddCoin(-entryFee, "minigame", gameMode.ToString());
			HTTPRequests.MiniGameCoins.Send(gameMode.ToString(), "entry");

			Services.Get<NetworkDataManager>().GameMode = gameMode;
			Services.Get<CareerModeService>().ResetCareerData();

			var playerList = new List<StartBattle.PlayerData>();
			playerList.Add(Services.Get<MainGameDataManager>().CreatePlayerVehicleData());
			playerList.AddRange(Services.Get<MainGameDataManager>().CreateAiVehicleData(1));
			var info = Services.Get<NetworkDataManager>().BattleInfo;
			info.players = playerList.ToArray();
			Services.Get<NetworkDataManager>().BattleInfo = info;

			Services.Get<StadiumDataService>().SelectStadium(stadiumResData.id);
			Services.Get<MainGameDataManager>().SetStadiumResData(stadiumResData);

			PopupManager.Instance.DestroyAllBasePage();
			PopupManager.Instance.CloseCurrentPopup();
			PopupManager.Instance.OnLobby = false;

			var loadingStartData = new MatchLoaingEventStartData();
			loadingStartData.GameModeValue = gameMode;
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Loading_TrainingMode_BG_Start, loadingStartData);
		}

		/// <summary>
		/// Makes the fake server of a coin mode; other modes have none.
		/// </summary>
		public void CreateFakeServer(GameMode gameMode)
		{
			DestroyFakeServer();
			switch (gameMode)
			{
				case GameMode.CoinGame_1:
					m_fakeServer = new CoinGameT1ServerFlowManager();
					break;
				case GameMode.CoinGame_2:
					m_fakeServer = new CoinGameT2ServerFlowManager();
					break;
				case GameMode.CoinGame_3:
					m_fakeServer = new CoinGameT3ServerFlowManager();
					break;
			}
		}

		public void DestroyFakeServer()
		{
			if (m_fakeServer != null)
			{
				m_fakeServer.Destroy();
				m_fakeServer = null;
			}
		}

		private EventResult OnUpdate(object eventData)
		{
			if (m_fakeServer != null)
			{
				m_fakeServer.Update((float)eventData);
			}
			return null;
		}

		/// <summary>
		/// The client has built the arena: the fake server, with no one else to wait for, prepares
		/// the round and starts the countdown.
		/// </summary>
		public void SendMainGameCreated()
		{
			if (m_fakeServer != null)
			{
				m_fakeServer.SetCurStep(GameStep.Preparing);
				m_fakeServer.SetCurStep(GameStep.CountDownToStart);
			}
		}

		public void SendServerStepChanged(GameStep step)
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.MainGame_ServerGameStepChanged, step);
		}

		public void SendChangeScore(TeamType team, int changeScore)
		{
			ChangeSocre.Data data = new ChangeSocre.Data();
			data.team = team;
			data.changeScore = changeScore;
			Services.Get<EventManager>().SendEvent((int)EGameEvents.MiniGame_ChangeTeamScore, data);
		}

		public void SendChangeBallMovingPos(Vector3 startPos, Vector3 endPos)
		{
			ChangeBallMovingPos.Data data = new ChangeBallMovingPos.Data();
			data.StartPos = startPos;
			data.EndPos = endPos;
			Services.Get<EventManager>().SendEvent((int)EGameEvents.MiniGame_ChangeBallMovingPos, data);
		}

		public void SendBallRestTime(float resetTime)
		{
			MiniGameResetBallTime.Data data = new MiniGameResetBallTime.Data();
			data.ResetTime = resetTime;
			Services.Get<EventManager>().SendEvent((int)EGameEvents.MiniGame_ResetBallTime, data);
		}

		public void SendBallExplosion(CoinGameClientFlowManager.ExplosionType type, Vector3 position)
		{
			PlayBallExplosion.Data data = new PlayBallExplosion.Data();
			data.ExplosionType = type;
			data.ExplosionPos = position;
			Services.Get<EventManager>().SendEvent((int)EGameEvents.MiniGame_PlayBallExplosion, data);
		}

		/// <summary>
		/// Asks the server for the winner's coins, books them to the local player, then lets the match end.
		/// </summary>
		public void RequestWinnerCoin(GameMode gameMode, Action<bool> onComplete)
		{
			HTTPRequests.MiniGameCoins.Send(gameMode.ToString(), "win", paid =>
			{
				LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer();
				if (paid && localPlayer != null)
				{
					localPlayer.AddCoin(GetWinnerCoin(gameMode), "minigame", gameMode.ToString());
				}
				if (onComplete != null)
				{
					onComplete(paid);
				}
			});
		}

		/// <summary>
		/// The how-to-play bar shows before the first match of each coin mode.
		/// </summary>
		public bool IsNeedToShowFtueMsgBar()
		{
			GameMode gameMode = Services.Get<NetworkDataManager>().GameMode;
			if (GetSetting(gameMode) == null)
			{
				return false;
			}
			return PlayerPrefs.GetInt(FTUE_MSG_BAR_KEY + gameMode, 0) == 0;
		}

		public void ShowFTUEMessage()
		{
			MiniGameSettingData data = GetSetting(Services.Get<NetworkDataManager>().GameMode);
			if (data == null)
			{
				return;
			}
			Services.Get<EventManager>().SendEvent((int)EGameEvents.FTUE_MESSAGE_SET_TEXT, LocalizationManager.Localize(data.GameNameLocalID));
			Services.Get<EventManager>().SendEvent((int)EGameEvents.FTUE_MESSAGE_SET_BUTTON, true);
		}

		public void SetMiniGameMsgBarFinish()
		{
			PlayerPrefs.SetInt(FTUE_MSG_BAR_KEY + Services.Get<NetworkDataManager>().GameMode, 1);
			PlayerPrefs.Save();
		}
	}
}
