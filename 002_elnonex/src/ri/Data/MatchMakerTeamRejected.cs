/*
 * Payload pairing an invitedBy id with the userId that rejected.
 */
namespace ri.Data
{
    using UnityEngine;

    public class MatchMakerTeamRejected
    {
        public int invitedBy;
        public int userId;
    }
}
