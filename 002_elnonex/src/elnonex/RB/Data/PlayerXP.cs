using System.Collections.Generic;

namespace ELNONEX.RB.Data
{
    /// <summary>
    /// A player's XP level progress and match record, read from the profile data. The XP level table
    /// holds at entry level-1 the XP needed to leave that level, and at entry level-2 the XP at which
    /// it began (level 1 begins at 0).
    /// </summary>
    public class PlayerXP
    {
        private ProfileData m_data;
        private List<XpLevelDataBase> m_xpLevels;
        private int m_level;
        private int m_curXP;

        public PlayerXP(ProfileData data, List<XpLevelDataBase> xpLevels)
        {
            m_data = data;
            m_xpLevels = xpLevels;
            m_level = data.level;
            m_curXP = data.xp;
        }

        public int Level { get { return m_level; } }

        public int CurXP { get { return m_curXP; } }

        /// <summary>
        /// XP needed to leave the current level; past the last table entry it stays at the last one.
        /// </summary>
        public int MaxXP
        {
            get
            {
                if (m_xpLevels == null || m_xpLevels.Count == 0)
                    return 0;
                int index = m_level - 1 < m_xpLevels.Count ? m_level - 1 : m_xpLevels.Count - 1;
                return m_xpLevels[index < 0 ? 0 : index].xp;
            }
        }

        /// <summary>
        /// XP at which the current level began.
        /// </summary>
        public int PreviousMaxXP
        {
            get
            {
                if (m_xpLevels == null || m_level - 2 < 0 || m_level - 2 >= m_xpLevels.Count)
                    return 0;
                return m_xpLevels[m_level - 2].xp;
            }
        }

        public int TimesWins { get { return m_data.won; } }

        public int TimesLosses { get { return m_data.lost; } }

        public int TimesCareerWins { get { return m_data.client__careerWins; } }

        public int TimePlayedInSec { get { return m_data.time_played; } }

        /// <summary>
        /// Adds XP and moves up each level whose threshold the new XP reaches, up to the table's end.
        /// </summary>
        public void AddXP(int addXP)
        {
            m_curXP += addXP;
            while (m_xpLevels != null && m_level >= 1 && m_level <= m_xpLevels.Count && m_curXP >= m_xpLevels[m_level - 1].xp)
            {
                m_level++;
            }
        }
    }
}
