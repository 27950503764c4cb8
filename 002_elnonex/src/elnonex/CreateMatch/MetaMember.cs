/*
 * Serializable pair of a ready flag and a team type.
 */
using ri.MainGame;
using System;
using UnityEngine;

namespace ELNONEX.CreateMatch
{
    [Serializable]
    public class MetaMember
    {
        public bool ready;      //field for only friendmatch.
        public TeamType teamType;
    }
}
