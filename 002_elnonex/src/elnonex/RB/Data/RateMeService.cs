/*
 * Holds the rating-prompt settings from server data and hands them out, falling back to built-in
 * constants for the URL and match counts while no data has been set. Once SetData has received an
 * object, its values are returned as they are, even empty or zero ones.
 */
using System;

namespace ELNONEX.RB.Data
{
    public class RateMeService
    {
        [Serializable]
        public class RateMeDataRoot
        {
            public string url;
            public int every_match;
            public int every_win_match;
            public int[] career_level;
        }

        private const string DEFAULT_URL = "http://play.google.com/store/apps/details?id=com.bravebex.supercharged";
        private const int DEFAULT_EVERY_MATCH = 5;
        private const int DEFAULT_EVERY_WIN_MATCH = 2;

        /// <summary>
        /// A plain flag that is stored and returned here; nothing in this class reads it.
        /// </summary>
        private bool m_specialCareerLevel = false;
        private RateMeDataRoot m_data;

        public RateMeService()
        {
        }

        public void SetData(RateMeDataRoot data)
        {
            m_data = data;
        }

        public string GetUrl()
        {
            if (m_data != null)
            {
                return m_data.url;
            }
            return DEFAULT_URL;
        }

        public int GetEveryMatch()
        {
            if(m_data != null)
            {
                return m_data.every_match;
            }
            return DEFAULT_EVERY_MATCH;
        }

        public int GetEveryWinMatch()
        {
            if (m_data != null)
            {
                return m_data.every_win_match;
            }
            return DEFAULT_EVERY_WIN_MATCH;
        }

        /// <summary>
        /// True only when the data lists this level in career_level. With no data or an empty list,
        /// the answer is false.
        /// </summary>
        public bool IsCareerLevel(int careerLevel)
        {
            if(m_data != null && m_data.career_level != null && m_data.career_level.Length > 0)
            {
                for (int i = 0; i < m_data.career_level.Length; i++)
                {
                    if(m_data.career_level[i] == careerLevel)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void SetSpecialCareerLevel(bool enable)
        {
            m_specialCareerLevel = enable;
        }

        public bool GetSpecialCareerLevel()
        {
            return m_specialCareerLevel;
        }
    }
}
