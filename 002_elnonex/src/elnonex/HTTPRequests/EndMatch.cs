/*
 * Builds the end-of-match report and posts it to the game backend's server/matches/end route from
 * the dedicated server. Send collects the team scores, the host and port, the match id and one
 * PlayerStats entry per user in the duration map. Skill points and car damage come from each
 * player's vehicle, found through the net layer by user id, and achievement counts come from the
 * server's per-player map. The server's achievement map is cleared once the post is queued, so
 * Send runs once per match; the reply is only logged.
 */
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.RB.Data;
using ELNONEX.Utils;
using UnityEngine;
using ri.MainGame;

namespace ELNONEX.HTTPRequests
{
	public class EndMatch
	{
		[System.Serializable]
		public class RequestParams
		{
			public int eventId;
			public int goals1;
			public int goals2;
			public string hostname;
			public long matchId;
			public int port;
			public PlayerStats[] playerStats;
		}

		[System.Serializable]
		public class PlayerStats
		{
			public long userId;
			public int skillPoints;
			public int duration;
			public bool dropped;
			public int carDamage;
			public AchievementType achievements;
		}

		[System.Serializable]
		public class AchievementType
		{
			/// <summary>
			/// Every counter defaults to zero, so a key missing from the source table leaves its
			/// counter at zero.
			/// </summary>
			public int DESTRUCTION = 0;
			public int FIRST_TOUCH = 0;
			public int CENTER = 0;
			public int CLEAR = 0;
			public int SHOT_ON_GOAL = 0;
			public int SAVE = 0;
			public int ASSIST = 0;
			public int AERIAL_HIT = 0;
			public int FLIP_HIT = 0;
			public int SIDE_HIT = 0;
			public int BICYCLE_HIT = 0;
			public int BASH_IN = 0;
			public int EPIC_SAVE = 0;
			public int JUGGLE = 0;
			public int GOAL = 0;
			public int BACKWARDS_GOAL = 0;
			public int AERIAL_GOAL = 0;
			public int BICYCLE_GOAL = 0;
			public int LONG_GOAL = 0;
			public int OVERTIME_GOAL = 0;
			public int HAT_TRICK = 0;
			public int DEFENDER = 0;
			public int FEEDER = 0;
			public int DESTRUCTOR = 0;
			public int PARTICIPANT = 0;
			public int VICTOR = 0;
			public int MVP = 0;

			/// <summary>
			/// Copies each counter whose key is in the table, and a null table leaves all counters
			/// at zero. Each value present must be a boxed int, because the (int) unboxing cast
			/// throws on long, double or other types.
			/// </summary>
			public AchievementType(System.Collections.Hashtable achevementData)
			{
				if (achevementData != null)
				{
					if (achevementData.ContainsKey("DESTRUCTION")) 
						DESTRUCTION = (int)achevementData["DESTRUCTION"];
					if (achevementData.ContainsKey("FIRST_TOUCH")) 
						FIRST_TOUCH = (int)achevementData["FIRST_TOUCH"];
					if (achevementData.ContainsKey("CENTER")) 
						CENTER = (int)achevementData["CENTER"];
					if (achevementData.ContainsKey("CLEAR")) 
						CLEAR = (int)achevementData["CLEAR"];
					if (achevementData.ContainsKey("SHOT_ON_GOAL")) 
						SHOT_ON_GOAL = (int)achevementData["SHOT_ON_GOAL"];
					if (achevementData.ContainsKey("SAVE")) 
						SAVE = (int)achevementData["SAVE"];
					if (achevementData.ContainsKey("ASSIST")) 
						ASSIST = (int)achevementData["ASSIST"];
					if (achevementData.ContainsKey("AERIAL_HIT")) 
						AERIAL_HIT = (int)achevementData["AERIAL_HIT"];
					if (achevementData.ContainsKey("FLIP_HIT")) 
						FLIP_HIT = (int)achevementData["FLIP_HIT"];
					if (achevementData.ContainsKey("SIDE_HIT")) 
						SIDE_HIT = (int)achevementData["SIDE_HIT"];
					if (achevementData.ContainsKey("BICYCLE_HIT")) 
						BICYCLE_HIT = (int)achevementData["BICYCLE_HIT"];
					if (achevementData.ContainsKey("BASH_IN")) 
						BASH_IN = (int)achevementData["BASH_IN"];
					if (achevementData.ContainsKey("EPIC_SAVE")) 
						EPIC_SAVE = (int)achevementData["EPIC_SAVE"];
					if (achevementData.ContainsKey("JUGGLE")) 
						JUGGLE = (int)achevementData["JUGGLE"];
					if (achevementData.ContainsKey("GOAL")) 
						GOAL = (int)achevementData["GOAL"];
					if (achevementData.ContainsKey("BACKWARDS_GOAL")) 
						BACKWARDS_GOAL = (int)achevementData["BACKWARDS_GOAL"];
					if (achevementData.ContainsKey("AERIAL_GOAL")) 
						AERIAL_GOAL = (int)achevementData["AERIAL_GOAL"];
					if (achevementData.ContainsKey("BICYCLE_GOAL")) 
						BICYCLE_GOAL = (int)achevementData["BICYCLE_GOAL"];
					if (achevementData.ContainsKey("LONG_GOAL")) 
						LONG_GOAL = (int)achevementData["LONG_GOAL"];
					if (achevementData.ContainsKey("OVERTIME_GOAL")) 
						OVERTIME_GOAL = (int)achevementData["OVERTIME_GOAL"];
					if (achevementData.ContainsKey("HAT_TRICK")) 
						HAT_TRICK = (int)achevementData["HAT_TRICK"];
					if (achevementData.ContainsKey("DEFENDER")) 
						DEFENDER = (int)achevementData["DEFENDER"];
					if (achevementData.ContainsKey("FEEDER")) 
						FEEDER = (int)achevementData["FEEDER"];
					if (achevementData.ContainsKey("DESTRUCTOR")) 
						DESTRUCTOR = (int)achevementData["DESTRUCTOR"];
					if (achevementData.ContainsKey("PARTICIPANT")) 
						PARTICIPANT = (int)achevementData["PARTICIPANT"];
					if (achevementData.ContainsKey("VICTOR")) 
						VICTOR = (int)achevementData["VICTOR"];
					if (achevementData.ContainsKey("MVP")) 
						MVP = (int)achevementData["MVP"];
				}
			}
		}

		private static WebRequest.OnComplete s_OnCompleteCallback = Callback;

		/// <summary>
		/// userDurations maps each user id to time played, in the same unit as matchTime; eventId
		/// defaults to 0.
		/// </summary>
		public static void Send(Dictionary<long, int> userDurations, int matchTime, int eventId = 0)
		{
			var server = Services.Get<ELNONEX.Networking.Server.DedicatedServer>();
			// Sends nothing when neither team has any client info.
			if(server.GetClientInfoByTeam(TeamType.Red).Count == 0&&
				server.GetClientInfoByTeam(TeamType.Blue).Count == 0)
			{
				RiDebug.LogError("Tried to send EndMatch api call but there is no client info. Aborting!");
				return;
			}

			var parameters = new RequestParams();
			parameters.eventId = eventId;
			// goals1 is the red team's score and goals2 the blue team's.
			parameters.goals1 = Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Red);
			parameters.goals2 = Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Blue);
			// Host name and port come from HttpRequestManager constants, not from the server
			// instance.
			parameters.hostname = HttpRequestManager.SERVER_HOST_NAME;
			parameters.port = HttpRequestManager.SERVER_PVP_PORT;
			parameters.matchId = Services.Get<ELNONEX.Networking.Server.DedicatedServer>().MatchId;

			// The array has exactly one slot per entry in userDurations, filled in the
			// dictionary's enumeration order.
			parameters.playerStats = new EndMatch.PlayerStats[userDurations.Count];

			var index = 0;
			foreach (var item in userDurations)
			{
				var playerStat = new PlayerStats();
				playerStat.userId = item.Key;
				playerStat.skillPoints = GetSkillPoint(playerStat.userId);
				playerStat.duration = item.Value;
				// A player counts as dropped when their duration is shorter than the match:
				// duration 170 with matchTime 180 gives true, and 180 gives false.
				playerStat.dropped = playerStat.duration < matchTime;
				playerStat.carDamage = GetDamage(playerStat.userId);
				var achievements = server.GetPlayersAchievementsData (playerStat.userId);
				// When the server has no achievement data for this user, achievements stays null
				// in the payload.
				if (achievements != null) {
					playerStat.achievements = new AchievementType (achievements);
				}
				parameters.playerStats [index] = playerStat;
				index++;
			}

			// Logs the full payload as JSON at warning level before sending.
			RiDebug.LogWarning("endMatch data = " + Tools.Json.ToJson(parameters));

			Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, "server/matches/end", parameters, s_OnCompleteCallback);
			// Runs as soon as the post is queued, not when the reply arrives, so the achievement
			// data used above is already gone when Callback fires.
			server.ClearAchievementMap ();
		}

		private static void Callback(int id, string data, object userData)
		{
			RiDebug.Log("End Match result:" + data);
		}

		/// <summary>
		/// Reports the vehicle's beDestroyed stat as carDamage. Returns 1 and logs an error when
		/// either the client or its vehicle cannot be found.
		/// </summary>
		private static int GetDamage(long userId) 
		{
			var netLayer = Services.Get<ELNONEX.Networking.Server.DedicatedServer>().NetLayerObj;
			var client = netLayer.GetClientByUserId(userId);
			if (client == null) 
			{
				RiDebug.LogError("no client info can get user id = " + userId);
				return 1;
			}

			var carObj = Services.Get<GameVehicleManager>().GetBulletVehicle(client.playerId);
			if (carObj == null) 
			{
				RiDebug.LogError("no car obj can get player id = " + client.playerId);
				return 1;
			}
			return carObj.m_StatsData.beDestroyed;
		}

		/// <summary>
		/// Sums achievementPoint times count over the vehicle's achievement recorder. For example,
		/// two achievements worth 50 and 10 points, recorded 2 and 3 times, give 2*50 + 3*10 = 130.
		/// Returns 0 when the client or the vehicle is missing, or when the settings are null.
		/// </summary>
		private static int GetSkillPoint(long userId) 
		{
			var netLayer = Services.Get<ELNONEX.Networking.Server.DedicatedServer>().NetLayerObj;
			var client = netLayer.GetClientByUserId(userId);
			if (client == null) 
			{
				RiDebug.LogError("no client info can get user id = " + userId);
				return 0;
			}
			var settings = Services.Get<MainGameDataManager>().GetAchievementSettings();
			Dictionary<AchievementSettings.AchievementType, int> achievementNum = new Dictionary<AchievementSettings.AchievementType, int>();
			var carObj = Services.Get<GameVehicleManager>().GetBulletVehicle(client.playerId);
			if (carObj == null) 
			{
				RiDebug.LogError("no car obj can get player id = " + client.playerId);
				return 0;
			}
            achievementNum = carObj.m_achievementRecorder;
			var skillPoint = 0;
			if (settings != null) 
			{
				foreach (var item in achievementNum) 
				{
					skillPoint += settings.GetAchievementData(item.Key).achievementPoint * item.Value;
				}
			}
			return skillPoint;
		}
	}
}
