/*
 * Holds the achievement reward table and derives per-player state from it. SetAchievementData
 * attaches one server record to the entry with the matching name and marks that entry rewarded
 * when it has an unlock time. PostProcess clears the two maps and rebuilds them. It resets each
 * entry's rewards and refills them from the local player's change data, groups entry names by
 * g_id, and picks one current entry per group. Run SetAchievementData before PostProcess, because
 * the choice of current entry reads gotreward.
 */
using System.Collections.Generic;
using UnityEngine;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;

namespace ELNONEX.RB.Data
{
	// Achievement reward root data class


	[System.Serializable]
	public class AchievementRewardDataRoot {

		public AchievementReward[] datas;

		public Dictionary<int, List<string>> achievementGroups = new Dictionary<int, List<string>>();

		public Dictionary<int, AchievementReward> currentAchievementData = new Dictionary<int, AchievementReward>();

		public void SetAchievementData(AchievementListRequest.AchievementData value)
		{
			if (datas == null) {
				return;
			}
			for (int i = 0; i < datas.Length; i++) {
				// Only the first entry with this name is updated; the break stops the scan.
				if (datas [i] != null && datas [i].achievementname == value.name) {
					datas [i].achievementData = value;
					if(!string.IsNullOrEmpty(datas [i].achievementData.unlockedTime)){
						datas [i].gotreward = true;
					}
					break;
				}
			}
		}

		public AchievementReward GetAchievementReward(string achName)
		{
			if (datas != null) {
				for (int i = 0; i < datas.Length; i++) {
					if (datas [i] != null && datas [i].achievementname == achName) {
						return datas [i];
					}
				}
			}
			return null;
		}

		public void PostProcess()
		{
			if (datas == null) {
				return;
			}
			// Both maps are rebuilt from scratch, so calling PostProcess twice does not duplicate
			// names.
			achievementGroups.Clear ();
			currentAchievementData.Clear ();
			int coinsValue = 0;
			int g_id = 0;
			int stars = 0;
			bool gotreward = false;
			string achName = string.Empty;

			for (int i = 0; i < datas.Length; i++)
			{
				coinsValue = 0;
				// Rewards are zeroed first, so an entry with no matching change data ends with no
				// coins, gold or gacha rolls.
				datas[i].rewards.gold = 0;
				datas[i].rewards.coins = 0;
				if (datas [i].rewards.gacha_rolls == null) {
					datas [i].rewards.gacha_rolls = new GachaRolls ();
				} else {
					datas [i].rewards.gacha_rolls.count = 0;
					datas [i].rewards.gacha_rolls.table = string.Empty;
				}

				// Only the first change record for the name is used, and a data value that does
				// not parse as an int leaves that reward at zero.
				AchievementListRequest.AchievementChangeData[] datasFitler = Services.Get<PlayerManager>().GetLocalPlayer(false).GetAchievementChangeDataByName(datas[i].achievementname);
				if (datasFitler != null && datasFitler.Length > 0) {
					if (datasFitler [0].target == "hard_currency") {
						if (int.TryParse (datasFitler [0].data, out coinsValue)) {
							datas [i].rewards.gold = coinsValue;
						}
					} else if (datasFitler [0].target == "soft_currency") {
						if (int.TryParse (datasFitler [0].data, out coinsValue)) {
							datas [i].rewards.coins = coinsValue;
						}
					} else if (datasFitler [0].target.Contains("free_gacha")) {
						if (int.TryParse (datasFitler [0].data, out coinsValue)) {
							datas [i].rewards.gacha_rolls.count = coinsValue;
							// Remove(0, 5) drops the first five characters of the target, so
							// "open_free_gacha_a" becomes "free_gacha_a".
							datas [i].rewards.gacha_rolls.table = datasFitler [0].target.Remove (0, 5);
						}
					}
				}

				g_id = datas [i].g_id;
				stars = datas [i].stars;
				achName = datas [i].achievementname;
				// Entries with g_id or stars equal to zero are left out of grouping but still had
				// their rewards rebuilt above.
				if (g_id == 0 || stars == 0) {
					continue;
				}
				gotreward = datas [i].gotreward;
				if (achievementGroups.ContainsKey (g_id)) {
					achievementGroups [g_id].Add (datas [i].achievementname);
				} else {
					List<string> names = new List<string> ();
					names.Add (datas [i].achievementname);
					achievementGroups.Add (g_id, names);
				}
				// && binds tighter than ||, so an entry qualifies when it is not rewarded, when it
				// is rewarded with exactly 3 stars, or when its name is "ach_1".
				if (!gotreward || (gotreward && stars == 3 || achName == "ach_1")) {
					// The map ends up holding the datas entry itself, not a separate object.
					if (!currentAchievementData.ContainsKey (g_id)) {
						AchievementReward achR = new AchievementReward ();
						achR = datas [i];
						currentAchievementData.Add (g_id, achR);
					} else {
						AchievementReward curAchR = currentAchievementData [g_id];
						// Keeps the qualifying entry with the fewest stars. Example: in one group,
						// 1 star rewarded, 2 stars not and 3 stars not gives the 2-star entry.
						if ( curAchR != null && stars < curAchR.stars) {
							currentAchievementData.Remove (g_id);
							AchievementReward achR = new AchievementReward ();
							achR = datas [i];
							currentAchievementData.Add (g_id, achR);
						}
					}
				}
			}
		}
	}

	[System.Serializable]
	public class AchievementReward {

		public int id;
        public int g_id;
        public int stars;
		public string achievementname;
		public Localization localization; 
		public Requirements requirements; 
		public Rewards rewards;
		public string icon;

		public int hide;

		public AchievementListRequest.AchievementData achievementData;
		public bool gotreward;
	}

	[System.Serializable]
	public class Localization{
		public int title;
		public int descriptions;
	}

	[System.Serializable]
	public class Requirements{
		public int career_levels_won; 
		public int win_streak;
		public int won_car_count;
		public int friend_matches_started;
		public int car_count;
		public int car_level_up;
		public int car_count_level_10;
		public int coins;
		public int matches_won;
		public int goals_scored;
		public int assists;
		public int rank;
		public int career_level_played;
		public int tier;
		public int friend_match;
		public int friends;
	}

	[System.Serializable]
	public class Rewards{
		public GachaRolls gacha_rolls;
		public int coins;
		public int gold;
	}

	[System.Serializable]
	public class GachaRolls {
		public int count;
		public string table;
	}
}
