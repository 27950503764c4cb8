/*
 * Sends an int time-left value under SYNC_TIME; Read returns the int after the consumed id byte.
 */
using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
    public class SyncTime
    {
        public SyncTime()
        {
        }

        public static void Write(NetDataWriter dw, int timeLeft)
        {
            dw.Put((byte)NetworkMessages.SYNC_TIME);
            dw.Put(timeLeft);
        }

        public static int Read(NetDataReader dr)
        {
            return dr.GetInt();
        }
    }
}
