/*
 * Snapshots a room under ROOM_STATE: the remaining time and, for each player, the user id, byte
 * player id, name, team and selected car id. Write and Read walk the players in the same fixed
 * per-record order after a one-byte player count.
 */
using ri.MainGame;
using LiteNetLib.Utils;
namespace ELNONEX.Networking.Messages
{
    public class RoomState
    {
        public struct PlayerData
        {
            public long userId;
            public byte playerId;
            public string playerName;
            public TeamType teamType;
            public int selectedCarId;
            public override string ToString()
            {
                return string.Format("[userId: {0}, playerId: {1}, playerName: '{2}', teamType: {3}, selected car: {4}]", userId, playerId, playerName, teamType, selectedCarId);
            }
        }

        public struct Data
        {
            public int remainingTime;
            public PlayerData[] players;
            public override string ToString()
            {
                // players must be non-null here too; each entry's ToString is appended in turn.
                var str = string.Format("[remainingTime: {0}, players: [", remainingTime);
                for (int i = 0; i < players.Length; i++)
                {
                    str += players[i].ToString();
                }
                return str + "]";
            }
        }



        public RoomState()
        {
        }

        public static void Write(NetDataWriter dw, RoomState.Data data)
        {
            dw.Put((byte)NetworkMessages.ROOM_STATE);
            dw.Put(data.remainingTime);
            // players must be non-null and hold at most 255 entries, since the count is a single
            // byte.
            dw.Put((byte)data.players.Length);
            foreach (var player in data.players)
            {
                dw.Put(player.userId);
                dw.Put(player.playerId);
                // Each name must be non-null. The char count goes first, then the name capped at
                // PlayerInfo.MAX_NAME_LENGTH (100).
                dw.Put(player.playerName.Length);
                dw.Put(player.playerName, PlayerInfo.MAX_NAME_LENGTH);
                // Team travels as a bool, so only Red and Blue survive the trip.
                dw.Put(player.teamType == TeamType.Red ? true : false);
                dw.Put(player.selectedCarId);
            }
        }

        public static RoomState.Data Read(NetDataReader dr)
        {
            var data = new RoomState.Data();
            data.remainingTime = dr.GetInt();
            byte num = dr.GetByte();
            data.players = new PlayerData[num];
            for (int i = 0; i < data.players.Length; i++)
            {
                var playerData = new RoomState.PlayerData();
                playerData.userId = dr.GetLong();
                playerData.playerId = dr.GetByte();
                var nameLength = dr.GetInt();
                var name = dr.GetString(PlayerInfo.MAX_NAME_LENGTH);
                // The name string is read either way, which keeps the reader aligned, and a zero
                // count turns it into string.Empty.
                playerData.playerName = nameLength == 0 ? string.Empty : name;
                playerData.teamType = dr.GetBool() ? TeamType.Red : TeamType.Blue;
                playerData.selectedCarId = dr.GetInt();

                data.players[i] = playerData;
            }
            return data;
        }
    }
}
