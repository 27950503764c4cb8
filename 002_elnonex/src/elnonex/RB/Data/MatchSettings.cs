/*
 * Plain match configuration: a list of per-match settings, the option lists for custom matches,
 * and per-match car entries.
 */
using System.Collections.Generic;

namespace ELNONEX.RB.Data
{
	public class MatchSettings
	{
		public List<MatchSettings.Setting> matches;

		public MatchSettings.CustomMatch customMatch;

		public class Setting
		{
			public int uid;

			public string displayName;

			public string desc;

			public string backgroundImage;

			public string titleLogo;

			public int aiLevel;

			public int memberNum;

			public int entryFee;

			public int reward;

			public int roundTimeInMin;

			public string skybox;

			public bool locked;

			public int unlockCost;

			public bool isWorking;

			public string arenaName;

			/// <summary>
			/// Cars in this match, each with a display string, a lock flag and an unlock cost.
			/// </summary>
			public List<MatchSettings.CarData> cars;

			public int score_win;

			public int score_lose;

			public int per_goal_score;

			public int per_goal_diff;
		}

		public class CustomMatch
		{
			/// <summary>
			/// Each list holds the option values offered for a custom match.
			/// </summary>
			public List<int> teamSizes;

			public List<int> aiLevels;

			public List<int> roundTimes;

			public List<string> skyboxs;
		}

		public class CarData
		{
			public string display;

			public bool locked;

			public int unlock_cost;
		}
	}
}
