// 매치 연결 설정값

using System;
using UnityEngine;
using ELNONEX.Utils;

namespace ELNONEX.RB.Data
{
    /// <summary>
    /// Three arrays of timing entries, one per mode, each entry sharing the shape of
    /// AllMatchsTimesData below.
    /// </summary>
    [Serializable]
    public class AllMatchsTimesDataRoot
    {
        public AllMatchsTimesData[] play;
        public AllMatchsTimesData[] tournament;
        public AllMatchsTimesData[] free_practice;
    }

    [Serializable]
    public class AllMatchsTimesData
    {
        public int id;
        public int gameTime;
        public int matchMakingTime;
    }
}
