/*
 * Matchmaking start payload: location, domain, match type, player group ids, team size and wager.
 */
namespace ri.Data
{
    using UnityEngine;

    public class MatchmakingStarted
    {
        public string location;
        public string matchDomain;
        public string matchType;
        public int[] playerGroup;
        public int teamSize;
        public int wager;
    }
}
