/*
 * Member is a serializable user id with a ready flag, plus two reserved negative ids. Members
 * groups Member entries into one list per TeamType, creating each list on first use. Add refuses a
 * user id already present on any team. Get, Remove and IsMember find a user by a linear scan
 * across every team list. ReplaceMembers sets a team's list directly and does not run that
 * duplicate check.
 */
using ri.MainGame;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ELNONEX.CreateMatch
{
    [Serializable]
    public class Member
    {
        /// <summary>
        /// Reserved negative ids that mark the two AI member slots.
        /// </summary>
        public const long ID_RED_AI = -99;
        public const long ID_BLUE_AI = -98;

        public long id;
        public bool ready;
    }

    public class Members
    {
        Dictionary<TeamType, List<Member>> m_members;

        public Members()
        {
            m_members = new Dictionary<TeamType, List<Member>>();
        }

        /// <summary>
        /// Returns the new Member, or null when the id is already on any team; in that case nothing
        /// changes and the existing team is kept.
        /// </summary>
        public Member Add(TeamType team, long userId)
        {
            TeamType teamOut;
            //update or initial add
            if (Get(userId, out teamOut) == null)
            {
                if (!m_members.ContainsKey(team))
                {
                    m_members[team] = new List<Member>();
                }
                Member m = new Member
                {
                    id = userId
                };
                m_members[team].Add(m);
                return m;
            }
            return null;
        }

        public bool Remove(long userId)
        {
            TeamType teamOut;
            var m = Get(userId, out teamOut);
            if (m != null)
            {
                m_members[teamOut].Remove(m);
                return true;
            }
            return false;
        }

        public Member Get(long userId, out TeamType team)
        {
            // Stays NONE when the id is not found, and null is then returned.
            team = TeamType.NONE;
            foreach (var kvp in m_members)
            {
                for (int i = 0; i < kvp.Value.Count; ++i)
                {
                    if (kvp.Value[i].id == userId)
                    {
                        team = kvp.Key;
                        return kvp.Value[i];
                    }
                }
            }

            return null;
        }

        public bool IsMember(long userId)
        {
            TeamType teamOut;
            return (Get(userId, out teamOut) != null);
        }

        public int GetNumMembers()
        {
            int iCount = 0;
            foreach (var kvp in m_members)
            {
                // Counts a null list as zero, since ReplaceMembers can store null for a team.
                iCount += (kvp.Value != null) ? kvp.Value.Count : 0;
            }

            return iCount;
        }

        public int GetNumMembers(TeamType team)
        {
            var members = GetMembersByTeam(team);
            // A team that has never been added to has no list and counts as zero.
            return (members != null) ? members.Count : 0;
        }

        public List<Member> GetMembersByTeam(TeamType team)
        {
            if (m_members.ContainsKey(team))
            {
                return m_members[team];
            }
            return null;
        }

        public void ReplaceMembers(TeamType team, List<Member> userIds)
        {
            // Stores the caller's list itself, so later changes to that list show up here; ids in
            // it are not checked against other teams.
            m_members[team] = userIds;
        }
    }
}
