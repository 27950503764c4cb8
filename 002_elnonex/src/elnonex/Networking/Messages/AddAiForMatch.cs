using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
    /// <summary>
    /// This message is sent from the client to the server to tell the server that the player
    /// wants to start a match with some AI players.
    /// </summary>
    public class AddAiForMatch
    {
        public AddAiForMatch()
        {

        }

        /// <summary>
        /// Just the type byte, with no further data.
        /// </summary>
        public static void Write(NetDataWriter dw)
        {
            dw.Put((byte)MessageType.AddAiForMatch);
        }

        /// <summary>
        /// Reads one byte. This only matches Write if the type byte has not already been read by
        /// the caller.
        /// </summary>
        public static byte Read(NetDataReader dr)
        {
            return dr.GetByte();
        }
    }
}
