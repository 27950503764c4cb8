using System.Collections.Generic;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.RB.Data;
using ELNONEX.Utils;
using Currency = ELNONEX.RB.Consts.Currency;

namespace ri
{
	/// <summary>
	/// The arenas: their look and rules from app data (stadium_res_settings, goal celebrations,
	/// physics and match times), joined with the server's arena list (matches/arenas: category,
	/// permissions and fees). SelectStadium makes one arena the one the next match is played in.
	/// </summary>
	public class StadiumDataService
	{
		/// <summary>
		/// What a wager arena costs and what its winner takes.
		/// </summary>
		public class EntryFeeData
		{
			public Currency type;
			public int cost;
			public int win;
		}

		public StadiumResDataRoot stadiumData;

		private StadiumGoalCelebrateDataRoot m_goalCelebrateData;
		private StadiumPhysicDataRoot m_physicData;
		private AllMatchsTimesDataRoot m_matchTimesData;
		private GameEventListener m_eventListener;

		public StadiumDataService()
		{
			m_eventListener = new GameEventListener();
			// Runs before the listeners of the start-up, so they see the joined data.
			m_eventListener.ListenForEvent((int)EGameEvents.StadiumDataUpdated, OnStadiumDataUpdated, int.MaxValue);
		}

		public void SetStadiumData(StadiumResDataRoot data)
		{
			stadiumData = data;
		}

		public void SetStadiumGoalCelebrateData(StadiumGoalCelebrateDataRoot data)
		{
			m_goalCelebrateData = data;
		}

		public void SetStadiumPhysicData(StadiumPhysicDataRoot data)
		{
			m_physicData = data;
		}

		public void SetAllMatchTimesData(AllMatchsTimesDataRoot data)
		{
			m_matchTimesData = data;
		}

		private EventResult OnStadiumDataUpdated(object eventData)
		{
			StadiumDataRoot serverData = eventData as StadiumDataRoot;
			if (serverData == null || serverData.data == null || stadiumData == null || stadiumData.stadiums == null)
			{
				return null;
			}
			serverData.PostProcess();
			stadiumData.CombineServerData(serverData);
			return null;
		}

		public StadiumResData GetStadiumResData(int stadiumId)
		{
			if (stadiumData == null || stadiumData.stadiums == null)
			{
				return null;
			}
			for (int i = 0; i < stadiumData.stadiums.Length; i++)
			{
				if (stadiumData.stadiums[i].id == stadiumId)
				{
					return stadiumData.stadiums[i];
				}
			}
			return null;
		}

		/// <summary>
		/// True when the arena is known here and on the server.
		/// </summary>
		public bool HasStadiumResData(int stadiumId)
		{
			StadiumResData resData = GetStadiumResData(stadiumId);
			return resData != null && resData.m_serverData != null;
		}

		/// <summary>
		/// Plays the next match in this arena; a custom match may dress it as another arena
		/// (stadiumResId), otherwise the arena's own look is used.
		/// </summary>
		public void SelectStadium(int stadiumId, int stadiumResId = -1)
		{
			StadiumResData resData = GetStadiumResData(stadiumResId > 0 ? stadiumResId : stadiumId);
			if (resData == null)
			{
				resData = GetStadiumResData(stadiumId);
			}
			if (resData == null)
			{
				RiDebug.LogErrorFormat("Unknown stadium {0}", stadiumId);
				return;
			}

			MainGameDataManager mainGameData = Services.Get<MainGameDataManager>();
			mainGameData.SetStadiumResData(resData);
			mainGameData.StadiumId = stadiumId;
			StadiumResData selected = GetStadiumResData(stadiumId);
			mainGameData.EntryFee = (selected != null && selected.m_serverData != null && selected.m_serverData.data != null) ? selected.m_serverData.data.entry_fee : 0;
		}

		/// <summary>
		/// Players of a match in this arena: both teams of the size now chosen.
		/// </summary>
		public int GetPlayerCount(int stadiumId)
		{
			return Services.Get<CreateMatchService>().GetTeamSize() * 2;
		}

		/// <summary>
		/// A wager arena charges hard currency when it has a hard fee, soft otherwise; the winner
		/// takes both stakes less the arena's cut. Null for an arena with no server data.
		/// </summary>
		public EntryFeeData GetStadiumEntryFee(int wagerId)
		{
			StadiumResData resData = GetStadiumResData(wagerId);
			if (resData == null || resData.m_serverData == null || resData.m_serverData.data == null)
			{
				return null;
			}
			SingleStadiumData fees = resData.m_serverData.data;
			EntryFeeData entryFee = new EntryFeeData();
			if (fees.hard_currency_fee > 0)
			{
				entryFee.type = Currency.Hard;
				entryFee.cost = fees.hard_currency_fee;
			}
			else
			{
				entryFee.type = Currency.Soft;
				entryFee.cost = fees.entry_fee;
			}
			entryFee.win = entryFee.cost * 2 * (100 - fees.winning_cut_percent) / 100;
			return entryFee;
		}

		/// <summary>
		/// True when the player can pay the wager arena's entry fee; otherwise the not-enough
		/// dialog is shown.
		/// </summary>
		public bool IsPopupEnoughEntryFee(int wagerId)
		{
			EntryFeeData entryFee = GetStadiumEntryFee(wagerId);
			if (entryFee == null)
			{
				return false;
			}
			string currency = entryFee.type == Currency.Hard ? "hard_currency" : "soft_currency";
			return !PopupManager.Instance.NeedToShowNotEnoughCurrencyDialog(entryFee.cost, currency);
		}

		/// <summary>
		/// The goal celebration of the arena selected for the match, matched by its short name
		/// (the celebration's sku); the first celebration when none matches.
		/// </summary>
		public StadiumGoalCelebrateData GetSelectedGoalCelebrateData()
		{
			if (m_goalCelebrateData == null || m_goalCelebrateData.goalCelebrates == null || m_goalCelebrateData.goalCelebrates.Length == 0)
			{
				return null;
			}
			StadiumResData resData = Services.Get<MainGameDataManager>().m_MatchSetting;
			if (resData != null)
			{
				for (int i = 0; i < m_goalCelebrateData.goalCelebrates.Length; i++)
				{
					if (m_goalCelebrateData.goalCelebrates[i].sku == resData.arenaShortName)
					{
						return m_goalCelebrateData.goalCelebrates[i];
					}
				}
			}
			return m_goalCelebrateData.goalCelebrates[0];
		}

		private static AllMatchsTimesData FindMatchTime(AllMatchsTimesData[] times, int id)
		{
			if (times == null)
			{
				return null;
			}
			for (int i = 0; i < times.Length; i++)
			{
				if (times[i] != null && times[i].id == id)
				{
					return times[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Match and matchmaking time of a quick-play arena.
		/// </summary>
		public AllMatchsTimesData GetQuickPlayMatchTimeData(int stadiumId)
		{
			return m_matchTimesData != null ? FindMatchTime(m_matchTimesData.play, stadiumId) : null;
		}

		/// <summary>
		/// Match and matchmaking time of a tournament event.
		/// </summary>
		public AllMatchsTimesData GetEventsTimeData(int eventId)
		{
			return m_matchTimesData != null ? FindMatchTime(m_matchTimesData.tournament, eventId) : null;
		}
	}
}
