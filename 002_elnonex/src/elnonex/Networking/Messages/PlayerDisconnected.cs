/*
 * Sends the byte id of a disconnected player under PLAYER_DISCONNECTED; Read returns that byte.
 */
using ri.MainGame;
using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
    public class PlayerDisconnected
    {
        public PlayerDisconnected()
        {
        }

        public static void Write(NetDataWriter dw, byte playerId)
        {
            dw.Put((byte)NetworkMessages.PLAYER_DISCONNECTED);
            // Ids are one byte, so only 0 to 255 can be sent.
            dw.Put(playerId);
        }

        public static byte Read(NetDataReader dr)
        {
            return dr.GetByte();
        }
    }
}
