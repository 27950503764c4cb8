/*
 * Sends a GameStep as a single byte under the STEP_CHANGE id. Read casts that byte back without
 * checking that it names a defined step.
 */
using static ELNONEX.RB.Enums;
using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
    public class GameStepChange
    {
        public GameStepChange()
        {
        }

        public static void Write(NetDataWriter dw, GameStep step)
        {
            dw.Put((byte)NetworkMessages.STEP_CHANGE);
            dw.Put((byte)step);
        }

        public static GameStep Read(NetDataReader dr)
        {
            return (GameStep)dr.GetByte();
        }
    }
}
