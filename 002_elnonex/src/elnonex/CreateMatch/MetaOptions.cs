/*
 * Serializable holder for two integers, a map and a duration.
 */
using System;
using UnityEngine;

namespace ELNONEX.CreateMatch
{
    [Serializable]
    public class MetaOptions
    {
        public int map;
        public int duration;
    }
}
