/*
 * Plain per-client server record with no behaviour: identity, team, match and cosmetic selections,
 * serial counters, skill cards, queued input commands and the LiteNetLib peer, all as public
 * fields.
 */
using System.Collections.Generic;
using LiteNetLib;
using ELNONEX.Networking.Messages;

namespace ELNONEX.Networking.Server
{
    public class ClientInfo
    {
        public byte playerId;
        public string playerName = string.Empty;
        public long apiUserId;
        public ri.MainGame.TeamType teamType;
        public int selectedCarId = 1;
        public int selectedUnitId = 1;
        public int selectedBoost = 1000;
        public int selectedStadiumRoundTimeInSec;
        public int selectedCarDamage;
        public int selectedCarLevel;
        public int selectedStadium = 1;
        public string selectedTrailSku = string.Empty;
        public string selectedTopperSku = string.Empty;
        public string selectedWheelSku = string.Empty;
        /// <summary>
        /// Both serial counters start at -1, below any non-negative serial.
        /// </summary>
        public int lastSerial = -1;
        public int SendSerial = -1;
        public bool inited;
        public PlayerInfo.SkillCardData[] skillCards;
        /// <summary>
        /// Each instance gets its own empty queue, while skillCards has no initializer and starts
        /// null.
        /// </summary>
        public Queue<InputCommand.Data> lastInputs = new Queue<InputCommand.Data>();
        public NetPeer peer;
        public string GameLiftPlayerSessionId = string.Empty;
        public bool isSpectator;
    }
}
