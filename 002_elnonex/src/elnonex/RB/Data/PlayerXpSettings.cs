/*
 * Holds a per-level XP table that LoadFromJsonStr parses from JSON and GetData looks up by level.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using YamlDotNet.Serialization;
using UnityEngine;

namespace ELNONEX.RB.Data
{
    public class PlayerXpSettings
    {
        public class XpData
        {
            public int level;
            public int xp;
        }

        public class XpDataRoot
        {
            public List<XpData> datas;
        }

        public PlayerXpSettings()
        {

        }

        /// <summary>
        /// Linear scan that returns the first entry whose level matches, or null. LoadFromJsonStr
        /// must have succeeded first.
        /// </summary>
        public XpData GetData(int level)
        {
            for (int i = 0; i < m_data.datas.Count; ++i)
            {
                if (m_data.datas[i].level == level)
                {
                    return m_data.datas[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns false only when parsing yields null. The previous table is replaced either way.
        /// </summary>
        public bool LoadFromJsonStr(string p_str)
        {
            m_data = Tools.Json.FromJson<XpDataRoot>(p_str);
            if (null == m_data)
            {
                return false;
            }
            return true;
        }

        XpDataRoot m_data;
    }
}
