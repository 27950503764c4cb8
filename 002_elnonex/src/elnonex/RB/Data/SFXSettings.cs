/*
 * Holds a deserialized table of sound-effect entries and finds an entry by matching its Index
 * field against an SFX_DEFINE value or an int, scanning the array and returning null when nothing
 * matches.
 */
using System;
using ELNONEX.RB;

namespace ELNONEX.RB.Data
{
    #region SFX
    [Serializable]
    public class SFXSettings
    {
        [Serializable]
        public class SFXDataRoot
        {
            public SFXData[] datas;
        }

        [Serializable]
        public class SFXData
        {
            public int Index;
            public string AudioName;
            public string Path;
        }

        private SFXDataRoot m_data;

        //---------------------------------------------------------------------------------------------
        public SFXSettings(SFXDataRoot data)
        {
            m_data = data;
        }
        //---------------------------------------------------------------------------------------------
        public SFXData GetData(SoundManager.SFX_DEFINE index)
        {
            return GetData((int)index);
        }

        /// <summary>
        /// Linear scan returning the first entry with a matching Index, so with duplicates the
        /// earlier array entry wins.
        /// </summary>
        public SFXData GetData(int index)
        {
            int count = m_data.datas.Length;

            for (int i = 0; i < count; ++i)
            {
                if (m_data.datas[i].Index == index)
                {
                    return m_data.datas[i];
                }
            }

            return null;
        }
    }
    #endregion
}
