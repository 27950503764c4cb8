/*
 * Holds a deserialized table of background music entries and looks them up by their Index field,
 * not by array position. Every lookup is a linear scan over the array that returns the first
 * match, or null when nothing matches.
 */
using System;
using System.Linq;
using ELNONEX.RB;

namespace ELNONEX.RB.Data
{
    #region BGM
    /// <summary>
    /// The nested classes are serializable, so a deserializer can fill them from stored data.
    /// </summary>
    [Serializable]
    public class BGMSettings
    {
        [Serializable]
        public class BGMDataRoot
        {
            public BGMData[] datas;
        }
        [Serializable]
        public class BGMData
        {
            public int Index;
            public string AudioName;
            public int AudioAuthorLocalization;
            public int AudioNameLocalization;
            public string Path;
        }

        /// <summary>
        /// Every method reads this, so it and its datas array must be non-null.
        /// </summary>
        private BGMDataRoot m_data;

        //---------------------------------------------------------------------------------------------
        public BGMSettings(BGMDataRoot data)
        {
            m_data = data;
        }
        //---------------------------------------------------------------------------------------------
        public BGMData GetData(SoundManager.BGM_DEFINE index)
        {
            return GetData((int)index);
        }

        public BGMData GetNextData(SoundManager.BGM_DEFINE nowIndex)
        {
            var nowValue = (int) nowIndex;
            
            // Returns the first entry, in array order, whose Index is greater than nowIndex, not
            // necessarily the next larger one.
            for (int i = 0; i < m_data.datas.Length; i++)
            {
                if (m_data.datas[i].Index > nowValue)
                {
                    return GetData(m_data.datas[i].Index);
                }
            }

            // Wraps around: with indices 1, 2, 3 and nowIndex 3 no entry is larger, so the entry
            // with Index 1 is returned, or null if there is none.
            return GetData(1);
        }

        public BGMData GetRandomData()
        {
            // Random.Range with int arguments excludes the upper bound, so any array slot can be
            // chosen; with an empty array it returns 0 and the access below throws.
            int index = UnityEngine.Random.Range(0, m_data.datas.Length);
            return m_data.datas[index];
        }

        public BGMData GetData(int index)
        {
            int count = m_data.datas.Length;

            for (int i = 0; i < count; ++i)
            {
                if (m_data.datas[i].Index == index)
                {
                    return m_data.datas[i];
                }
            }

            // Null when no entry has this Index; callers must check.
            return null;
        }
    }
    #endregion
}
