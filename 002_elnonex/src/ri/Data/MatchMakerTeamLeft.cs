/*
 * Payload pairing an invitedBy id with the userId that left.
 */
namespace ri.Data
{
    using UnityEngine;

    public class MatchMakerTeamLeft
    {
        public int invitedBy;
        public int userId;
    }
}
