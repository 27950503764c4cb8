/*
 * Team invitation payload: the inviter id, location, match type, team size and wager.
 */
namespace ri.Data
{
    using UnityEngine;

    public class MatchMakerTeamInvitation
    {
        public int invitedBy;
        public string location;
        public string matchType;
        public int teamSize;
        public int wager;
    }
}
