/*
 * Serializable wrapper around a single integer frequency value.
 */
using System;
using UnityEngine;

namespace ELNONEX.RB.Data
{
    [Serializable]
    public class AnnouncementCheckFrequency
    {
        public int frequency;
    }
}
