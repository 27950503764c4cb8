/*
 * Message payload carrying only the invitedBy user id.
 */
namespace ri.Data
{
    using UnityEngine;

    public class MatchMakerTeamCanceled
    {
        public int invitedBy;
    }
}
