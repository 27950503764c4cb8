/*
 * Requests a scoreboard: Write sends only the SCOREBOARD_REQUEST id byte, with no payload.
 */
using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
    public class ScoreboardRequset
    {
        public ScoreboardRequset()
        {
        }

        public static void Write(NetDataWriter dw)
        {
            dw.Put((byte)NetworkMessages.SCOREBOARD_REQUEST);
        }

        public static byte Read(NetDataReader dr)
        {
            return dr.GetByte();
        }
    }
}
