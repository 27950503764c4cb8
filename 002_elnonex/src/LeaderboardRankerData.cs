/*
 * Merges the top, before, me, after and friends lists of a ranker response into m_Rankers, a
 * dictionary keyed by rank. PostProcess adds them in that order. For top, before, after and ranked
 * friends, a later entry with the same rank replaces the earlier one. The dictionary is not
 * cleared first, so a second call keeps the entries from the first.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class LeaderboardRankerData
{
    public LeaderboardSingleRankerData me;

    public LeaderboardSingleRankerData[] top;

    public LeaderboardSingleRankerData[] before;

    public LeaderboardSingleRankerData[] after;

    public LeaderboardSingleRankerData[] friends;

    public LeaderboardInfo leaderboard;

    /// <summary>
    /// Rank-keyed view that only PostProcess fills; it starts empty.
    /// </summary>
    public Dictionary<int, LeaderboardSingleRankerData> m_Rankers = new Dictionary<int, LeaderboardSingleRankerData>();

    public LeaderboardRankerData()
    {
    }

    public void PostProcess()
    {
        if (this.top != null)
        {
            for (int i = 0; i < this.top.Length; i++)
            {
                // Removing the old entry before Add keeps Dictionary.Add from throwing on a
                // repeated rank.
                if (this.m_Rankers.ContainsKey(this.top[i].rank))
                {
                    this.m_Rankers.Remove(this.top[i].rank);
                }
                this.m_Rankers.Add(this.top[i].rank, this.top[i]);
            }
        }
        if (this.before != null)
        {
            for (int j = 0; j < this.before.Length; j++)
            {
                if (this.m_Rankers.ContainsKey(this.before[j].rank))
                {
                    this.m_Rankers.Remove(this.before[j].rank);
                }
                this.m_Rankers.Add(this.before[j].rank, this.before[j]);
            }
        }
        if (this.me != null)
        {
            // Unlike the other lists, me never replaces an entry that already holds its rank.
            if (!this.m_Rankers.ContainsKey(this.me.rank))
            {
                this.m_Rankers.Add(this.me.rank, this.me);
            }
        }
        if (this.after != null)
        {
            for (int k = 0; k < this.after.Length; k++)
            {
                if (this.m_Rankers.ContainsKey(this.after[k].rank))
                {
                    this.m_Rankers.Remove(this.after[k].rank);
                }
                this.m_Rankers.Add(this.after[k].rank, this.after[k]);
            }
        }
        if (this.friends != null)
        {
            int num = 1073741823;
            for (int l = 0; l < this.friends.Length; l++)
            {
                // Skips a friend whose object is already stored. No Equals override is shown, so
                // this compares references.
                if (this.m_Rankers.ContainsValue(this.friends[l]))
                {
                    continue;
                }
                // Friends without a positive rank get keys counting down from 1073741823, stepping
                // past one taken key. Two such friends get 1073741823 and 1073741822.
                if (this.friends[l].rank <= 0)
                {
                    if (this.m_Rankers.ContainsKey(num))
                    {
                        num--;
                    }
                    this.m_Rankers.Add(num, this.friends[l]);
                    num--;
                }
                else
                {
                    if (this.m_Rankers.ContainsKey(this.friends[l].rank))
                    {
                        this.m_Rankers.Remove(this.friends[l].rank);
                    }
                    this.m_Rankers.Add(this.friends[l].rank, this.friends[l]);
                }
            }
        }
    }
}
