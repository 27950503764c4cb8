/*
 * Picks and applies a graphics quality preset. The constructor loads CPU and GPU name tables from
 * the QualityData JSON into maps from level to upper-cased names. GetQualityType returns a preset
 * saved in PlayerPrefs, or else scores the device on memory, clock speed and the GPU table.
 * ApplyQualityType sets Unity's quality level for a preset and saves it, and the next
 * GetQualityType call reads it back.
 */
using ELNONEX;
using System.Collections.Generic;
using UnityEngine;

namespace ELNONEX.Service
{
    public class QualityService
    {
        private const string QUALITY_TYPE_KEY = "QualityService_QualityType";
        private Dictionary<int, List<string>> m_cpuData = new Dictionary<int, List<string>>();
        private Dictionary<int,List<string>> m_gpuData = new Dictionary<int, List<string>>();
        /// <summary>
        /// Set only by ApplyQualityType; GetQualityType does not change it.
        /// </summary>
        private QualityType m_gameQualityType;
        public QualityType GameQualityType { get { return m_gameQualityType; } }

        public enum QualityType
        {
            /// <summary>
            /// Low is 1, so the value 0 that PlayerPrefs returns for a missing key matches no
            /// preset.
            /// </summary>
            Low = 1,
            Middle,
            High,
            /// <summary>
            /// Settings picked one by one instead of a preset; the slider does not leave it.
            /// </summary>
            CUSTOM
        }

        public QualityService()
        {
            ProcessData();
        }

        public void ApplyQualityType(QualityType type)
        {
            m_gameQualityType = type;

            // Low maps to Unity quality index 0, Middle to 2, and High and CUSTOM both to 5. The
            // second argument also applies the expensive changes.
            if (m_gameQualityType == QualityType.Low)
            {
                QualitySettings.SetQualityLevel(0, true);
            }
            else if (m_gameQualityType == QualityType.Middle)
            {
                QualitySettings.SetQualityLevel(2, true);
            }
            else
            {
                QualitySettings.SetQualityLevel(5, true);
            }

            PlayerPrefs.SetInt(QUALITY_TYPE_KEY, (int)m_gameQualityType);
        }

        private void ProcessData()
        {
            var obj = Tools.File.LoadJsonObj<DataObjects>("Data/QualityData");

            if (obj == null)
            {
                return;
            }

            ProcessDataStep2(obj.CPU.datas, m_cpuData);
            ProcessDataStep2(obj.GPU.datas, m_gpuData);
        }

        private void ProcessDataStep2(ProcessorData[] data, Dictionary<int, List<string>> dataMaps)
        {
            if (data == null)
            {
                return;
            }

            for (int i = 0; i < data.Length; i++)
            {
                if (!dataMaps.ContainsKey(data[i].level))
                {
                    dataMaps[data[i].level] = new List<string>();
                }
                // Names are stored upper-cased so that the device name, also upper-cased, matches
                // regardless of case. The match is on the whole string.
                dataMaps[data[i].level].Add(data[i].name.ToUpper());
            }
        }

        public QualityType GetQualityType()
        {
            var qualityType = PlayerPrefs.GetInt(QUALITY_TYPE_KEY);
            // Only 1 to 3 count as a saved preset. A missing key (0) or a saved CUSTOM (4) falls
            // through to the device score.
            if(qualityType > 0 && qualityType < 4)
            {
                return (QualityType)qualityType;
            }
            return GetAndroidQuailty();
        }

        #region Android評分
        /// <summary>
        /// Android品質判斷
        /// </summary>
        private QualityType GetAndroidQuailty()
        {
            var cpuScore = GetCpuScore();
            var gpuScore = GetGpuScore();
            RiDebug.LogFormat("[Quality] cpuScore = {0}", cpuScore);
            RiDebug.LogFormat("[Quality] gpuScore = {0}", gpuScore);
            // The CPU score runs from 0 to 8 and the GPU score from 0 to 2, so the sum runs from 0
            // to 10: below 4 is Low, 4 to 7 is Middle, and 8 or more is High.
            var score = cpuScore + gpuScore;
            if(score < 4)
            {
                return QualityType.Low;
            }
            else if(score >= 4 && score <= 7)
            {
                return QualityType.Middle;
            }
            return QualityType.High;
        }

        private int GetCpuScore()
        {
            var memorySize = SystemInfo.systemMemorySize;
            RiDebug.LogFormat("[Quality] memorySize = {0}", memorySize);
            // Lerp clamps its factor to 0..1, so 4096 MB or more gives the full 5. For example,
            // 3072 MB gives 3.75 and 2048 MHz gives 5, and (3.75 + 5) * 0.8 truncates to 7.
            var memoryScore = Mathf.Lerp(0, 5, memorySize / 4096f);
            var processorFreq = SystemInfo.processorFrequency;
            RiDebug.LogFormat("[Quality] processorFreq = {0}", processorFreq);
            var processorScore = Mathf.Lerp(0, 5, processorFreq / 2048f);
            var peocessorType = SystemInfo.processorType;
            RiDebug.LogFormat("[Quality] peocessorType = {0}", peocessorType);
            return (int)((memoryScore + processorScore) * 0.8f);
        }

        private int CheckAndroidCpuQuality()
        {
            var cpuInfo = SystemInfo.processorType;
            if (string.IsNullOrEmpty(cpuInfo))
            {
                return 3;
            }

            foreach (var data in m_cpuData)
            {
                if (data.Value.Contains(cpuInfo.ToUpper()))
                {
                    return data.Key;
                }
            }

            return 3;
        }

        private int GetGpuScore()
        {
            var quality = CheckAndroidGpuQuality();
            // A table level of 3, also used for an unknown or unlisted GPU, gives 10 * 0.2 = 2.
            // Level 2 gives 6.67 * 0.2 = 1.33, truncated to 1, and level 1 gives 0.
            var processTypeScore = Mathf.Lerp(0, 10, (quality / 3f));
            return (int)((processTypeScore) * 0.2f);
        }

        private int CheckAndroidGpuQuality()
        {
            var gpuInfo = SystemInfo.graphicsDeviceName;
            RiDebug.LogFormat("[Quality] graphicsDeviceName = {0}", gpuInfo);
            if (string.IsNullOrEmpty(gpuInfo))
            {
                return 3;
            }

            foreach (var data in m_gpuData)
            {
                if (data.Value.Contains(gpuInfo.ToUpper()))
                {
                    return data.Key;
                }
            }

            return 3;
        }
        #endregion

        #region Class

        [System.Serializable]
        public class DataObjects
        {
            public ProcessorDataObjects CPU;
            public ProcessorDataObjects GPU;
        }

        [System.Serializable]
        public class ProcessorDataObjects
        {
            public ProcessorData[] datas;
        }

        [System.Serializable]
        public class ProcessorData
        {
            public string name;
            public int level;
        }
        #endregion
    }
}
