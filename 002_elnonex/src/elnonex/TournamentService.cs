using System;
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;
using TRD = ri.Data.TournamentResponseData;

namespace ELNONEX
{
	/// <summary>
	/// The ranked tournament: the calendar of events (the running one and the last one), the
	/// player's tier (10 the lowest, counting down as the player climbs) and wins in it, the
	/// leaderboards, and the reward the player gets when an event ends (a gift the server adds).
	/// </summary>
	public class TournamentService
	{
		public enum RankType
		{
			Global,
			Friend,
		}

		/// <summary>
		/// The local player's standing in the running event.
		/// </summary>
		public class PlayerTournamentInfo
		{
			public int TierNum = LOWEST_TIER;
			public int StarNum;
			public int LastTierNum = LOWEST_TIER;
			public int LastStarNum;
		}

		/// <summary>
		/// A leaderboard row, with its tier as a number.
		/// </summary>
		public class PlayerRankData : TRD.EventsRankPlayerData_Server
		{
			public long UserId { get { return userid; } }
			public int RankNum { get { return rank; } }
			public int TierNum { get { return Services.Get<TournamentService>().GetTierNumByServerFormat(tier); } }
			public int StarNum { get { return won; } }
			public string PlayerName { get { return name; } }
		}

		public class ItemReward
		{
			public string SkuName;
			public int Count;
		}

		/// <summary>
		/// What an event pays: parts, cars and trails; for a mission reward, the tier it is for and
		/// the wins it needs there.
		/// </summary>
		public class EventFinishRewardData
		{
			public int TierNum;
			public int MinWin;
			public int PartsRewardNum;
			public List<ItemReward> CarRewards = new List<ItemReward>();
			public List<ItemReward> TrailRewards = new List<ItemReward>();
		}

		/// <summary>
		/// The gift an ended event left the player, and the rank they finished on.
		/// </summary>
		public class EventFinishPlayerReward
		{
			public int giftId;
			public int PlayerRank;
			public EventFinishRewardData rewardData = new EventFinishRewardData();
		}

		public const int LOWEST_TIER = 10;
		private const string EVENT_END_GIFT_CATEGORY = "event_end_rewards";
		private const string PARTS_CURRENCY = "parts_currency";
		private const int TEST_ROW_COUNT = 20;

		public TRD.EventsConfigData ConfigData;
		public TRD.EventsDataInfo_Server CurrentEvent;
		public TRD.EventsDataInfo_Server LastEvent;
		public PlayerTournamentInfo PlayerTournamenInfo = new PlayerTournamentInfo();
		public EventFinishPlayerReward PlayerEventFinishReward;

		private List<PlayerRankData> m_globalRank = new List<PlayerRankData>();
		private List<PlayerRankData> m_friendRank = new List<PlayerRankData>();
		private TRD.EventsRankData_Server m_topRankData;
		private bool m_hasPlayerInfo;
		private int m_pendingRankQueries;
		private Action m_rankQueryCallback;
		private GameEventListener m_eventListener;

		public TournamentService()
		{
			m_eventListener = new GameEventListener();
			m_eventListener.ListenForEvent(EGameEvents.OnEventListResponsed, OnEventListResponsed);
			m_eventListener.ListenForEvent(EGameEvents.OnTopPlayersLeaderboardLoaded, OnTopPlayersLoaded);
			m_eventListener.ListenForEvent(EGameEvents.OnHighScoreFriendsRankLoaded, OnFriendsRankLoaded);
			m_eventListener.ListenForEvent((int)EGameEvents.GiftAdReady, OnGiftList);
		}

		#region Calendar

		/// <summary>
		/// Reads the events now running or to come; Tournament_GetEvnetFinish follows either way.
		/// </summary>
		public void LoadEventCalendar()
		{
			RequestEvents.Send();
		}

		private static long NowMilliseconds()
		{
			return Services.Get<ELNONEX.Networking.Realtime.RTAService>().GetServerEpocTime();
		}

		private EventResult OnEventListResponsed(object eventData)
		{
			TRD.EventsDataInfo_Server[] events = eventData as TRD.EventsDataInfo_Server[];
			if (events != null)
			{
				long now = NowMilliseconds();
				TRD.EventsDataInfo_Server current = null;
				for (int i = 0; i < events.Length; i++)
				{
					if (events[i].starttime <= now && now < events[i].endtime)
					{
						current = events[i];
						break;
					}
				}
				if (CurrentEvent != null && (current == null || current.id != CurrentEvent.id))
				{
					LastEvent = CurrentEvent;
				}
				CurrentEvent = current;
				UpdatePlayerInfo();
			}
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Tournament_GetEvnetFinish, CurrentEvent);
			return null;
		}

		private void UpdatePlayerInfo()
		{
			PlayerTournamenInfo.LastTierNum = PlayerTournamenInfo.TierNum;
			PlayerTournamenInfo.LastStarNum = PlayerTournamenInfo.StarNum;
			if (CurrentEvent != null && CurrentEvent.participationData != null)
			{
				PlayerTournamenInfo.TierNum = CurrentEvent.participationData.tier;
				PlayerTournamenInfo.StarNum = CurrentEvent.participationData.wins;
			}
			else
			{
				PlayerTournamenInfo.TierNum = LOWEST_TIER;
				PlayerTournamenInfo.StarNum = 0;
			}
			// The first read has nothing earlier to compare with: the standing counts as seen.
			if (!m_hasPlayerInfo)
			{
				m_hasPlayerInfo = true;
				PlayerTournamenInfo.LastTierNum = PlayerTournamenInfo.TierNum;
				PlayerTournamenInfo.LastStarNum = PlayerTournamenInfo.StarNum;
			}
		}

		/// <summary>
		/// When the running event has ended, the calendar is read again.
		/// </summary>
		public void CheckActveEvent()
		{
			if (CurrentEvent == null || NowMilliseconds() >= CurrentEvent.endtime)
			{
				LoadEventCalendar();
			}
		}

		/// <summary>
		/// True while an event runs; otherwise the player is told there is none.
		/// </summary>
		public bool CheckIsInEventAndPopup()
		{
			if (CurrentEvent != null && NowMilliseconds() < CurrentEvent.endtime)
			{
				return true;
			}
			PopupManager.Instance.ShowStatusMessagePopup(LocalizationManager.Localize("Lobby.noActiveEvent"));
			return false;
		}

		public int GetCurrentId()
		{
			return CurrentEvent != null ? CurrentEvent.id : 0;
		}

		public int GetLastEventId()
		{
			return LastEvent != null ? LastEvent.id : 0;
		}

		/// <summary>
		/// The event whose leaderboards are shown: the running one, else the last one.
		/// </summary>
		public int GetQueryEventRankId()
		{
			return GetCurrentId() > 0 ? GetCurrentId() : GetLastEventId();
		}

		/// <summary>
		/// Entry fee of a match of the running event.
		/// </summary>
		public int GetMatchCost()
		{
			return (CurrentEvent != null && CurrentEvent.data != null) ? CurrentEvent.data.entry_fee : 0;
		}

		public int GetUnLockLevel()
		{
			return ConfigData != null ? ConfigData.unlock_playerLevel : 0;
		}

		/// <summary>
		/// Tournaments open at the player level the events config names.
		/// </summary>
		public bool IsLockTournment()
		{
			return Services.Get<PlayerManager>().GetLocalPlayerLevel() < GetUnLockLevel();
		}

		/// <summary>
		/// Plays a match of the running event.
		/// </summary>
		public void StartMatch()
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Lobby_EnterCreateMatch, NetworkDataManager.MatchMakingType.EVENT);
		}

		#endregion

		#region Tiers

		/// <summary>
		/// The server writes a tier with its number last (e.g. "tier_7"); no number means the
		/// lowest tier.
		/// </summary>
		public int GetTierNumByServerFormat(string tier)
		{
			if (string.IsNullOrEmpty(tier))
			{
				return LOWEST_TIER;
			}
			int start = tier.Length;
			while (start > 0 && char.IsDigit(tier[start - 1]))
			{
				start--;
			}
			int tierNum;
			return int.TryParse(tier.Substring(start), out tierNum) ? tierNum : LOWEST_TIER;
		}

		public void SetTierImg(int tier, Image image, float scale, bool nativeSize = false)
		{
			if (image == null)
			{
				return;
			}
			Services.Get<ResourceManager>().LoadSprite(string.Format("Tier_{0:00}", tier), "TournamentTierAtlas", image, "atlas_tier", nativeSize);
			image.transform.localScale = Vector3.one * scale;
		}

		private TRD.EventsTiersData_Server GetTierData(int tier)
		{
			if (CurrentEvent == null || CurrentEvent.data == null || CurrentEvent.data.tiers == null)
			{
				return null;
			}
			for (int i = 0; i < CurrentEvent.data.tiers.Length; i++)
			{
				if (CurrentEvent.data.tiers[i].tier == tier)
				{
					return CurrentEvent.data.tiers[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Wins needed in this tier to go up.
		/// </summary>
		public int GetStarMaxNum(int tier)
		{
			TRD.EventsTiersData_Server tierData = GetTierData(tier);
			return tierData != null ? tierData.wins_2_level : 0;
		}

		public bool HasLosePenalty(int tier)
		{
			TRD.EventsTiersData_Server tierData = GetTierData(tier);
			return tierData != null && tierData.loss_penalty;
		}

		public bool HasTierDropPenalty(int tier)
		{
			TRD.EventsTiersData_Server tierData = GetTierData(tier);
			return tierData != null && tierData.drop_tier;
		}

		/// <summary>
		/// True when the player climbed a tier since the calendar was read before.
		/// </summary>
		public bool IsPlayerGetNewTier()
		{
			return PlayerTournamenInfo.TierNum < PlayerTournamenInfo.LastTierNum;
		}

		#endregion

		#region Rewards

		private static string TierGroup(int tier)
		{
			return string.Format("tier_{0}", tier);
		}

		/// <summary>
		/// What reaching this tier pays at once.
		/// </summary>
		public TRD.EventsReward_Server GetRewardByTier(int tier)
		{
			if (CurrentEvent == null || CurrentEvent.rewards == null)
			{
				return null;
			}
			for (int i = 0; i < CurrentEvent.rewards.Length; i++)
			{
				if (CurrentEvent.rewards[i].group == TierGroup(tier))
				{
					return CurrentEvent.rewards[i];
				}
			}
			return null;
		}

		/// <summary>
		/// What finishing the event in this tier pays (event-end rewards of the tier's group);
		/// null when it pays nothing.
		/// </summary>
		public EventFinishRewardData GetEventFinishCurrencyReward(int tier)
		{
			if (CurrentEvent == null || CurrentEvent.rewards == null)
			{
				return null;
			}
			EventFinishRewardData result = null;
			string group = "end_" + TierGroup(tier);
			for (int i = 0; i < CurrentEvent.rewards.Length; i++)
			{
				TRD.EventsReward_Server reward = CurrentEvent.rewards[i];
				if (reward.group != group)
				{
					continue;
				}
				if (result == null)
				{
					result = new EventFinishRewardData();
					result.TierNum = tier;
				}
				AddReward(result, reward.kind, reward.target, reward.data);
			}
			return result;
		}

		/// <summary>
		/// The car the event pays for reaching a tier with enough wins there; null when the event
		/// pays no car.
		/// </summary>
		public EventFinishRewardData GetEventFinishCarReward()
		{
			if (CurrentEvent == null || CurrentEvent.rewards == null)
			{
				return null;
			}
			GarageService garage = Services.Get<GarageService>();
			for (int i = 0; i < CurrentEvent.rewards.Length; i++)
			{
				TRD.EventsReward_Server reward = CurrentEvent.rewards[i];
				if (!reward.group.StartsWith("mission_") || garage.GetCarInfoBySku(reward.target) == null)
				{
					continue;
				}
				EventFinishRewardData result = new EventFinishRewardData();
				result.TierNum = GetTierNumByServerFormat(reward.group);
				result.MinWin = GetStarMaxNum(result.TierNum);
				AddReward(result, reward.kind, reward.target, reward.data);
				return result;
			}
			return null;
		}

		/// <summary>
		/// Parts count as parts; an owned item is a car when the garage knows it, else a trail.
		/// </summary>
		private static void AddReward(EventFinishRewardData result, string kind, string target, string data)
		{
			int amount;
			if (!int.TryParse(data, out amount))
			{
				amount = 1;
			}
			if (target == PARTS_CURRENCY)
			{
				result.PartsRewardNum += amount;
				return;
			}
			if (kind != "inventory_own")
			{
				return;
			}
			ItemReward item = new ItemReward();
			item.SkuName = target;
			item.Count = amount;
			if (Services.Get<GarageService>().GetCarInfoBySku(target) != null)
			{
				result.CarRewards.Add(item);
			}
			else
			{
				result.TrailRewards.Add(item);
			}
		}

		/// <summary>
		/// An ended event leaves its reward as a gift; it is kept and shown once.
		/// </summary>
		private EventResult OnGiftList(object eventData)
		{
			ClaimGift.GiftData[] gifts = eventData as ClaimGift.GiftData[];
			if (gifts == null)
			{
				return null;
			}
			for (int i = 0; i < gifts.Length; i++)
			{
				if (gifts[i] == null || gifts[i].category != EVENT_END_GIFT_CATEGORY || gifts[i].claimed)
				{
					continue;
				}
				bool shown = PlayerEventFinishReward != null && PlayerEventFinishReward.giftId == gifts[i].id;
				EventFinishPlayerReward reward = new EventFinishPlayerReward();
				reward.giftId = gifts[i].id;
				reward.PlayerRank = gifts[i].data != null ? gifts[i].data.placement : 0;
				reward.rewardData.TierNum = PlayerTournamenInfo.TierNum;
				for (int j = 0; gifts[i].changes != null && j < gifts[i].changes.Length; j++)
				{
					AddReward(reward.rewardData, gifts[i].changes[j].kind, gifts[i].changes[j].target, gifts[i].changes[j].data);
				}
				PlayerEventFinishReward = reward;
				Services.Get<EventManager>().SendEvent((int)EGameEvents.Tournament_GetEventFinishReward, reward);
				if (!shown)
				{
					ShowEventEndUI();
				}
				break;
			}
			return null;
		}

		/// <summary>
		/// The rank and rewards of the ended event; its Collect claims the gift.
		/// </summary>
		public void ShowEventEndUI()
		{
			if (PlayerEventFinishReward != null)
			{
				EventFinishPlayerReward reward = PlayerEventFinishReward;
				PopupManager.Instance.LoadFromResThenShowWindowAsync<ELNONEX.UI.EventsFinishRewardPopup>("Assets/Bundles/UIPrefabs/Popup/EventsFinishRewardPopup.prefab", popup => popup.Init(reward), "ui_tournament");
			}
		}

		#endregion

		#region Leaderboards

		/// <summary>
		/// Reads the top players and the friends of the event shown; the callback runs once both
		/// have answered.
		/// </summary>
		public void QueryRankList(Action callback)
		{
			int eventId = GetQueryEventRankId();
			if (eventId <= 0)
			{
				if (callback != null) callback();
				return;
			}
			m_rankQueryCallback = callback;
			m_pendingRankQueries = 2;
			string location = ServiceLocator<GameSettingsService>.Instance.Data.PvpServer;
			RequestEventsTopPlayersLeaderboard.Send(eventId, location);
			RequestEventsFriendsLeaderBoard.Send(eventId, location);
		}

		private static List<PlayerRankData> ToRankList(TRD.EventsRankPlayerData_Server[] rows)
		{
			var result = new List<PlayerRankData>();
			for (int i = 0; rows != null && i < rows.Length; i++)
			{
				PlayerRankData row = new PlayerRankData();
				row.userid = rows[i].userid;
				row.rank = rows[i].rank;
				row.value = rows[i].value;
				row.won = rows[i].won;
				row.lost = rows[i].lost;
				row.score = rows[i].score;
				row.name = rows[i].name;
				row.tier = rows[i].tier;
				result.Add(row);
			}
			return result;
		}

		private EventResult OnTopPlayersLoaded(object eventData)
		{
			TRD.EventsRankData_Server data = eventData as TRD.EventsRankData_Server;
			m_topRankData = data;
			m_globalRank = ToRankList(data != null ? data.top : null);
			RankQueryAnswered();
			return null;
		}

		private EventResult OnFriendsRankLoaded(object eventData)
		{
			TRD.EventsRankData_Server data = eventData as TRD.EventsRankData_Server;
			m_friendRank = ToRankList(data != null ? data.friends : null);
			RankQueryAnswered();
			return null;
		}

		private void RankQueryAnswered()
		{
			if (m_pendingRankQueries <= 0)
			{
				return;
			}
			m_pendingRankQueries--;
			if (m_pendingRankQueries == 0)
			{
				// The rank strip and the rankings screen fill their lists on this event.
				Services.Get<EventManager>().SendEvent((int)EGameEvents.Network_GotEventsTopRank, m_topRankData);
			}
			if (m_pendingRankQueries == 0 && m_rankQueryCallback != null)
			{
				Action callback = m_rankQueryCallback;
				m_rankQueryCallback = null;
				callback();
			}
		}

		public List<PlayerRankData> GetPlayerDataByRankType(RankType rankType)
		{
			return rankType == RankType.Friend ? m_friendRank : m_globalRank;
		}

		/// <summary>
		/// Debug panel: fills the top players list with made-up rows (negative user ids), or
		/// takes them out again.
		/// </summary>
		public void AddTopPlayerTestData(bool add)
		{
			m_globalRank.RemoveAll(row => row.userid < 0);
			if (!add)
			{
				return;
			}
			int start = m_globalRank.Count;
			for (int i = 0; i < TEST_ROW_COUNT; i++)
			{
				PlayerRankData row = new PlayerRankData();
				row.userid = -(i + 1);
				row.rank = start + i;
				row.name = string.Format("Test {0}", i + 1);
				row.tier = TierGroup(LOWEST_TIER);
				m_globalRank.Add(row);
			}
		}

		#endregion
	}
}
