using System.Collections.Generic;
using UnityEngine;

namespace ELNONEX.CreateMatch
{
    /* Class for holding inital data for setting up either a 
     * challenge match or a custom game
     */
    public class MatchSetupData
    {
        public MatchSetupData() { }
    }

    /* Class for holding initial info needed for
     * a challenge match
     */
    public class MatchSetupDataChallenge : MatchSetupData
    {
        /// <summary>
        /// User id of the challenge target.
        /// </summary>
        public long TargetUserId;

        public MatchSetupDataChallenge() { }
    }

    /* Class for holding initial info needed for
     * a custom game.
     */
    public class MatchSetupDataGroup : MatchSetupData
    {
        /// <summary>
        /// Ids of the users to include in the custom game.
        /// </summary>
        public List<long> memberIds;

        public MatchSetupDataGroup() { }
    }
}
