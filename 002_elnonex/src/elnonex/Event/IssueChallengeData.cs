/*
 * Pairs a player's numeric id with a display name; the constructor sets both fields.
 */
using UnityEngine;

namespace ELNONEX.Event
{
    public struct IssueChallengeData
    {
        public long UserId;

        public string UserName;

        public IssueChallengeData(long userId, string userName) {
            UserId = userId;
            UserName = userName;
        }
    }

}
