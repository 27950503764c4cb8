/*
 * Payload carrying only the userId whose matchmaking was canceled.
 */
namespace ri.Data
{
    using UnityEngine;

    public class MatchmakingCanceled
    {
        public int userId;
    }
}
