/*
 * Holds a team and an integer index, with no behavior of its own.
 */
using ri.MainGame;
using UnityEngine;

namespace ELNONEX.CreateMatch
{
    public class CreateMatchMemberDropData
    {
        public TeamType Team;
        public int Index;

        public CreateMatchMemberDropData() { }
    }
}
