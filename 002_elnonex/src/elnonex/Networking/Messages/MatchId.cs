/*
 * Sends a long match id under the MATCH_ID id; Read returns the long that follows the consumed id
 * byte.
 */
using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
    public class MatchId
    {
        public MatchId()
        {
        }

        public static void Write(NetDataWriter dw, long matchId)
        {
            dw.Put((byte)NetworkMessages.MATCH_ID);
            dw.Put(matchId);
        }

        public static long Read(NetDataReader dr)
        {
            return dr.GetLong();
        }
    }
}
