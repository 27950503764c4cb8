/*
 * Payload pairing an invitedBy id with the userId that was removed.
 */
namespace ri.Data
{
    using UnityEngine;

    public class MatchMakerTeamRemoved
    {
        public int invitedBy;
        public int userId;
    }
}
