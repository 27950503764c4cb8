using LiteNetLib.Utils;
using ri.MainGame;

namespace ELNONEX.Networking.Messages
{
    /// <summary>
    /// The match a room is set up for: arena (and the arena it is dressed as), mode, team size,
    /// tournament event, host, round time and the seats of the room. The first client sends it;
    /// the server echoes it to every client.
    /// </summary>
    public class SetUpCustomMatch
    {
        public SetUpCustomMatch()
        {
        }

        /// <summary>
        /// One seat of the room; an AI seat has a user id below zero.
        /// </summary>
        public struct PlayerData
        {
            public long userID;
            public byte team;
            public string playerName;
        }

        public class Data
        {
            public ushort stadiumId;
            public ushort stadiumResId;
            public GameMode gameMode;
            public byte teamSize;
            public int eventId;
            public long hostUserId;
            public ushort matchTimeInSec;
            public PlayerData[] players;

            public override string ToString()
            {
                return string.Format("[stadiumId: {0}, stadiumResId: {1}, gameMode: {2}, teamSize: {3}, eventId: {4}, hostUserId: {5}, matchTimeInSec: {6}, players: {7}]",
                    stadiumId, stadiumResId, gameMode, teamSize, eventId, hostUserId, matchTimeInSec, players == null ? 0 : players.Length);
            }
        }

        public static void Write(NetDataWriter dw, Data data)
        {
            dw.Put(Types.SetUpCustomMatch);
            dw.Put(data.stadiumId);
            dw.Put(data.stadiumResId);
            dw.Put((int)data.gameMode);
            dw.Put(data.teamSize);
            dw.Put(data.eventId);
            dw.Put(data.hostUserId);
            dw.Put(data.matchTimeInSec);
            // A null seat list is written as no seats.
            int count = data.players == null ? 0 : data.players.Length;
            dw.Put((byte)count);
            for (int i = 0; i < count; i++)
            {
                dw.Put(data.players[i].userID);
                dw.Put(data.players[i].team);
                string name = data.players[i].playerName ?? string.Empty;
                dw.Put(name.Length);
                dw.Put(name, PlayerInfo.MAX_NAME_LENGTH);
            }
        }

        public static Data Read(NetDataReader dr)
        {
            var data = new Data();
            data.stadiumId = dr.GetUShort();
            data.stadiumResId = dr.GetUShort();
            data.gameMode = (GameMode)dr.GetInt();
            data.teamSize = dr.GetByte();
            data.eventId = dr.GetInt();
            data.hostUserId = dr.GetLong();
            data.matchTimeInSec = dr.GetUShort();
            int count = dr.GetByte();
            data.players = new PlayerData[count];
            for (int i = 0; i < count; i++)
            {
                data.players[i].userID = dr.GetLong();
                data.players[i].team = dr.GetByte();
                int nameLength = dr.GetInt();
                data.players[i].playerName = nameLength == 0 ? string.Empty : dr.GetString(PlayerInfo.MAX_NAME_LENGTH);
            }
            return data;
        }
    }
}
