/*
 * Sends one float reset time under RB_MINI_GAME_RESET_BALL_TIME, wrapped in a Data struct, and
 * reads it back into a new Data.
 */
using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
    public class MiniGameResetBallTime
    {
        public MiniGameResetBallTime()
        {
        }

        public struct Data
        {
            public float ResetTime;
        }

        public static void Write(NetDataWriter dw, MiniGameResetBallTime.Data input)
        {
            dw.Put((byte)NetworkMessages.RB_MINI_GAME_RESET_BALL_TIME);
            // The value is sent as a full float, not compressed.
            dw.Put(input.ResetTime);
        }

        public static MiniGameResetBallTime.Data Read(NetDataReader dr)
        {
            var data = new MiniGameResetBallTime.Data();
            data.ResetTime = dr.GetFloat();
            return data;
        }
    }
}
