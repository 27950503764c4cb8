/*
 * Builds the one-byte CancelMatch message: Write emits only the type byte, and Read returns a
 * single byte.
 */
using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
    public class CancelMatchMsg
    {
        public CancelMatchMsg()
        {

        }

        public static void Write(NetDataWriter dw)
        {
            dw.Put((byte)MessageType.CancelMatch);
        }

        public static byte Read(NetDataReader dr)
        {
            return dr.GetByte();
        }
    }
}
