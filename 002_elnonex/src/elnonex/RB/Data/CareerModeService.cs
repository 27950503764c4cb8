using System;
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;

namespace ELNONEX.RB.Data
{
	/// <summary>
	/// Career (practice) mode: a route of countries, each a match against AI in a given arena
	/// (CareerModeSettings in app data). A country counts as won once its server achievement
	/// "career_{career}_{country}" is unlocked; the next country is the first not won.
	/// </summary>
	public class CareerModeService
	{
		[Serializable]
		public class CareerMatchInfo
		{
			/// <summary>
			/// Short name of the arena.
			/// </summary>
			public string stadium;
			public int match_time;
			public int roundtimeinsecs;
			public int win_amount_coins;
			public bool opponent_can_boost;
			public float opponent_max_throttle = 1f;
			public bool overtime;
			/// <summary>
			/// Behaviour set of the AI cars, e.g. "easy".
			/// </summary>
			public string AI;
		}

		[Serializable]
		public class CareerData
		{
			public int titleID;
			public int subTitleID;
			public int[] countries;
			public int[] cities;
			public CareerMatchInfo[] matchInfo;
		}

		[Serializable]
		public class CareerDataRoot
		{
			public CareerData[] datas;
		}

		/// <summary>
		/// Each career match has one player and three AI cars.
		/// </summary>
		private const int AI_CAR_COUNT = 3;

		private CareerDataRoot m_data;
		private GameEventTypes.StartCareerModeData m_selectedCareerData;

		public int SelectedCountry { get; set; }

		public void SetData(CareerDataRoot data)
		{
			m_data = data;
		}

		public CareerDataRoot GetDatas()
		{
			return m_data;
		}

		/// <summary>
		/// The career match being played; null outside career mode.
		/// </summary>
		public GameEventTypes.StartCareerModeData SelectCareerData
		{
			get { return m_selectedCareerData; }
			set { m_selectedCareerData = value; }
		}

		public GameEventTypes.StartCareerModeData SelectedCareerData
		{
			get { return m_selectedCareerData; }
		}

		public CareerMatchInfo SelectedMatchInfo
		{
			get
			{
				if (m_selectedCareerData == null)
				{
					return null;
				}
				return GetMatchInfo(m_selectedCareerData.careerId, m_selectedCareerData.countryId);
			}
		}

		/// <summary>
		/// Whether the match being played goes to overtime on a draw.
		/// </summary>
		public bool HasOverTime
		{
			get
			{
				CareerMatchInfo matchInfo = SelectedMatchInfo;
				return matchInfo != null && matchInfo.overtime;
			}
		}

		public bool IsCareerMode()
		{
			return m_selectedCareerData != null;
		}

		public void ResetCareerData()
		{
			m_selectedCareerData = null;
		}

		/// <summary>
		/// Career and country ids count from 1.
		/// </summary>
		public CareerMatchInfo GetMatchInfo(int careerId, int countryId)
		{
			if (m_data == null || m_data.datas == null || careerId < 1 || careerId > m_data.datas.Length)
			{
				return null;
			}
			CareerData career = m_data.datas[careerId - 1];
			if (career == null || career.matchInfo == null || countryId < 1 || countryId > career.matchInfo.Length)
			{
				return null;
			}
			return career.matchInfo[countryId - 1];
		}

		private static AchievementListRequest.AchievementData GetCareerAchievement(int careerId, int countryId)
		{
			LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer(true);
			if (localPlayer == null || localPlayer.GetAchievementListData() == null)
			{
				return null;
			}
			return localPlayer.GetAchievementListData().GetData(string.Format("career_{0}_{1}", careerId, countryId));
		}

		private static bool IsCountryWon(int careerId, int countryId)
		{
			AchievementListRequest.AchievementData achievement = GetCareerAchievement(careerId, countryId);
			return achievement != null && !string.IsNullOrEmpty(achievement.unlockedTime);
		}

		/// <summary>
		/// Countries of the first career won in a row from the start, i.e. the zero-based index
		/// of the next country.
		/// </summary>
		public int GetCurrentPracticeProgress()
		{
			if (m_data == null || m_data.datas == null || m_data.datas.Length == 0 || m_data.datas[0].matchInfo == null)
			{
				return 0;
			}
			int progress = 0;
			while (progress < m_data.datas[0].matchInfo.Length && IsCountryWon(1, progress + 1))
			{
				progress++;
			}
			return progress;
		}

		public bool HasCompletedPracticeProgress()
		{
			if (m_data == null || m_data.datas == null || m_data.datas.Length == 0 || m_data.datas[0].matchInfo == null)
			{
				return false;
			}
			return GetCurrentPracticeProgress() >= m_data.datas[0].matchInfo.Length;
		}

		/// <summary>
		/// After a won career match: the first win of a country unlocks its achievement. Returns
		/// true when the unlock was sent, so the caller waits for it.
		/// </summary>
		public bool CheckCareerUnlock(int careerId, int countryId)
		{
			AchievementListRequest.AchievementData achievement = GetCareerAchievement(careerId, countryId);
			if (achievement == null || !string.IsNullOrEmpty(achievement.unlockedTime))
			{
				return false;
			}
			AchievementUnlockRequest.Send(new List<string> { achievement.name });
			return true;
		}

		/// <summary>
		/// Sets up the match of the given country (arena, round time, the player against three AI
		/// cars) and starts loading it.
		/// </summary>
		public void StartCareerMatch(GameEventTypes.StartCareerModeData data)
		{
			CareerMatchInfo matchInfo = GetMatchInfo(data.careerId, data.countryId);
			if (matchInfo == null)
			{
				RiDebug.LogErrorFormat("can't get match info , career id = {0}, country id = {1}", data.careerId, data.countryId);
				return;
			}

			ri.StadiumDataService stadiumService = Services.Get<ri.StadiumDataService>();
			StadiumResData stadium = null;
			for (int i = 0; stadiumService.stadiumData != null && i < stadiumService.stadiumData.stadiums.Length; i++)
			{
				if (stadiumService.stadiumData.stadiums[i].arenaShortName == matchInfo.stadium)
				{
					stadium = stadiumService.stadiumData.stadiums[i];
					break;
				}
			}
			if (stadium == null)
			{
				RiDebug.LogErrorFormat("can't find stadium {0}", matchInfo.stadium);
				return;
			}

			m_selectedCareerData = data;
			stadiumService.SelectStadium(stadium.id, -1);
			MainGameDataManager mainGameData = Services.Get<MainGameDataManager>();
			mainGameData.RoundTimeInSec = matchInfo.match_time * 60;

			NetworkDataManager networkData = Services.Get<NetworkDataManager>();
			networkData.GameMode = GameMode.Practice_FreePlayWithAI;
			var players = new List<ELNONEX.Networking.Messages.StartBattle.PlayerData>();
			players.Add(mainGameData.CreatePlayerVehicleData());
			players.AddRange(mainGameData.CreateAiVehicleData(AI_CAR_COUNT));
			var battleInfo = networkData.BattleInfo;
			battleInfo.players = players.ToArray();
			networkData.BattleInfo = battleInfo;

			PopupManager.Instance.DestroyAllBasePage();
			PopupManager.Instance.CloseCurrentPopup();
			PopupManager.Instance.OnLobby = false;

			var loadingStartData = new MatchLoaingEventStartData();
			loadingStartData.GameModeValue = GameMode.Practice_FreePlayWithAI;
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Loading_TrainingMode_BG_Start, loadingStartData);
		}
	}
}
