/*
 * Chooses a team for a joining player by balancing the two teams among the players already
 * connected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ri.MainGame;

namespace ELNONEX.Networking.Server
{
    public class Utils
    {
        /// <summary>
        /// Every player that is not BLUE counts as yellow. Equal counts, including an empty list,
        /// yield the default team; otherwise the smaller team is returned, so 2 blue and 1 yellow
        /// gives YELLOW.
        /// </summary>
        public static TeamType GetNextAvailableTeam( IList<ClientInfo> connectedPlayers )
        {
            int blueTeamCnt = 0;
            int yellowTeamCnt = 0;
            for (int i = 0, cnt = connectedPlayers.Count; i < cnt; ++i  )
            {
                if (connectedPlayers[i].teamType == TeamType.BLUE)
                {
                    ++blueTeamCnt;
                }
                else
                {
                    ++yellowTeamCnt;
                }
            }

            // Right now simple alternator
            if (blueTeamCnt == yellowTeamCnt)
            {
                return MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE;
            }
            else
            {
                return (blueTeamCnt > yellowTeamCnt) ? TeamType.YELLOW : TeamType.BLUE;
            }                       
        }
    }
}
