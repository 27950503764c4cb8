/*
 * Payload pairing an invitedBy id with the userId that joined.
 */
namespace ri.Data
{
    using UnityEngine;

    public class MatchMakerTeamJoined
    {
        public int invitedBy;
        public int userId;
    }
}
