/*
 * Writes a player id, a team and a version number under the INIT_CLIENT id and reads them back in
 * that order.
 */
using ri.MainGame;
using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
    public class InitClient
    {
        public InitClient()
        {
        }

        /// <summary>
        /// Fields follow the wire order: byte id, then bool team, then int version.
        /// </summary>
        public struct Data
        {
            public byte playerId;
            public TeamType team;
            public int version;

            public override string ToString()
            {
                return string.Format("[player id: {0}, team: {1}, version {2}", playerId, team, version);
            }
        }

        public static void Write(NetDataWriter dw, InitClient.Data data)
        {
            dw.Put((byte)NetworkMessages.INIT_CLIENT);
            dw.Put(data.playerId);
            // Only Red maps to true, so Read turns any other team into Blue.
            dw.Put(data.team == TeamType.Red ? true : false);
            dw.Put(data.version);
        }

        public static InitClient.Data Read(NetDataReader dr)
        {
            var data = new InitClient.Data();
            data.playerId = dr.GetByte();
            data.team = dr.GetBool() ? TeamType.Red : TeamType.Blue;
            data.version = dr.GetInt();
            return data;
        }
    }
}
