/*
 * Looks up a group match cost entry by the total player count across the red and blue sides.
 */
using System;

namespace ELNONEX.RB.Data
{
    public class GroupMatchCostDataArray
    {
		public GroupMatchCostData[] group_match_cost;

		public GroupMatchCostData GetDataByTeamNum(int p_num)
		{
			GroupMatchCostData result = null;
			if (this.group_match_cost != null)
			{
				for (int i = 0; i < this.group_match_cost.Length; i++)
				{
					// The first match wins. Entries (red 2, blue 2) and (red 3, blue 3) with p_num
					// 6 return the second; no match, or no array, returns null.
					if (this.group_match_cost[i].player_num_blue + this.group_match_cost[i].player_num_red == p_num)
					{
						result = this.group_match_cost[i];
						break;
					}
				}
			}
			return result;
		}
    }
    [Serializable]
    public class GroupMatchCostDataRoot
    {
        public GroupMatchCostData[] costs;
    }

    [Serializable]
    public class GroupMatchCostData
    {
        public int cost;

        public int player_num_red;

        public int player_num_blue;
    }
}
