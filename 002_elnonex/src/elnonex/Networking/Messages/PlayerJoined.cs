/*
 * Announces a joining player's byte id, team, name and user id under PLAYER_JOINED, and reads them
 * back in the same order.
 */
using ri.MainGame;
using System.Text;
using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
    public class PlayerJoined
    {
        public PlayerJoined()
        {
        }

        public struct Data
        {
            public byte playerId;
            public TeamType team;
            public string name;
            public long userId;
            public override string ToString()
            {
                return string.Format("[player id: {0}, team: {1}, name: {2}", playerId, team, name);
            }
        }

        public static void Write(NetDataWriter dw, PlayerJoined.Data data)
        {
            dw.Put((byte)NetworkMessages.PLAYER_JOINED);
            dw.Put(data.playerId);
            // Red is sent as true; any other team reads back as Blue.
            dw.Put(data.team == TeamType.Red ? true : false);
            // name must be non-null. Its char count is sent first, then the name capped at
            // PlayerInfo.MAX_NAME_LENGTH.
            dw.Put(data.name.Length);
            dw.Put(data.name, PlayerInfo.MAX_NAME_LENGTH);
            dw.Put(data.userId);
        }

        public static PlayerJoined.Data Read(NetDataReader dr)
        {
            var data = new PlayerJoined.Data();
            data.playerId = dr.GetByte();
            data.team = dr.GetBool() ? TeamType.Red : TeamType.Blue;
            var nameLength = dr.GetInt();
            var name = dr.GetString(PlayerInfo.MAX_NAME_LENGTH);
            // The string is always consumed, but a zero count forces string.Empty as the name.
            data.name = nameLength == 0 ? string.Empty : name;
            data.userId = dr.GetLong();
            return data;
        }
    }
}
