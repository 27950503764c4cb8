/*
 * Writes a message holding only the TryAgainMatch type byte; Read returns the next single byte.
 */
using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
    public class TryAgainMatch
    {

        public static void Write(NetDataWriter dw)
        {
            dw.Put(Types.TryAgainMatch);
        }

        public static byte Read(NetDataReader dr)
        {
            return dr.GetByte();
        }
    }
}
