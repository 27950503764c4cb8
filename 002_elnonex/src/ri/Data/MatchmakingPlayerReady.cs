/*
 * Payload naming a match and the player id reported as ready.
 */
namespace ri.Data
{
    using UnityEngine;

    public class MatchmakingPlayerReady
    {
        public string matchId;
        public int playerId;
    }
}
