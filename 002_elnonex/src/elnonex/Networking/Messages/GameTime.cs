/*
 * Sends an int time value under the GAME_TIME id; Read returns the int that follows the id byte.
 */
using LiteNetLib.Utils;
namespace ELNONEX.Networking.Messages
{
    public class GameTime
    {
        public GameTime()
        {
        }

        public static void Write(NetDataWriter dw, int time)
        {
            dw.Put((byte)NetworkMessages.GAME_TIME);
            dw.Put(time);
        }

        public static int Read(NetDataReader dr)
        {
            return dr.GetInt();
        }
    }
}
