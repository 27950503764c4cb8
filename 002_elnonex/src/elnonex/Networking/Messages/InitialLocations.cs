/*
 * Carries the ball's start position and start force, plus a start position and rotation for each
 * player, under INITIAL_LOCATIONS. The Vector3 and Quaternion Write/Read calls are message
 * helpers, not UnityEngine's structs, so the fields name UnityEngine in full. Read rebuilds the
 * same order: ball position, force, a one-byte player count, then id, position and rotation for
 * each player.
 */
using UnityEngine;
using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
    public class InitialLocations
    {
        public InitialLocations()
        {
        }

        public struct PlayerData
        {
            public byte playerId;
            public UnityEngine.Vector3 position;
            public UnityEngine.Quaternion rotation;
            public override string ToString()
            {
                return string.Format("[playerId: {0}, position: {1},{2},{3}, rotation {4},{5},{6},{7}]", playerId, position.x, position.y, position.z, rotation.x, rotation.y, rotation.z, rotation.w);
            }
        }

        public struct Data
        {
            public UnityEngine.Vector3 ballPos;
            public UnityEngine.Vector3 ballStartForce;
            public PlayerData[] positions;
            public override string ToString()
            {
                var str = string.Format("[ballPos: {0},{1},{2}, positions [", ballPos.x, ballPos.y, ballPos.z);
                for (int i = 0; i < positions.Length; i++)
                {
                    str += positions[i].ToString();
                }
                return str + "]";
            }
        }

        public static void Write(NetDataWriter dw, InitialLocations.Data data)
        {
            dw.Put((byte)NetworkMessages.INITIAL_LOCATIONS);
            Vector3.Write(dw, data.ballPos);
            Vector3.Write(dw, data.ballStartForce);
            // The count is one byte, so positions must be non-null and hold at most 255 entries. A
            // larger list would write more records than the count announces.
            dw.Put((byte)data.positions.Length);
            foreach (var posData in data.positions)
            {
                dw.Put(posData.playerId);
                Vector3.Write(dw, posData.position);
                Quaternion.Write(dw, posData.rotation);

            }
        }

        public static InitialLocations.Data Read(NetDataReader dr)
        {
            var data = new InitialLocations.Data();
            data.ballPos = Vector3.Read(dr);
            data.ballStartForce = Vector3.Read(dr);
            // A count of 0 gives an empty array, not null.
            byte num = dr.GetByte();
            data.positions = new PlayerData[num];
            for (int i = 0; i < data.positions.Length; i++)
            {
                var playerData = new InitialLocations.PlayerData();
                playerData.playerId = dr.GetByte();
                playerData.position = Vector3.Read(dr);
                playerData.rotation = Quaternion.Read(dr);

                data.positions[i] = playerData;
            }
            return data;
        }
    }
}
