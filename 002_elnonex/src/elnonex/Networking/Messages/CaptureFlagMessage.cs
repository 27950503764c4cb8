/*
 * Encodes the capture-flag message. Write puts the CaptureFlag type byte, then the owner and
 * capturing player ids as one byte each. Read reads only the two ids in that order, because
 * OnNetworkReceive has already consumed the type byte.
 */
using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
    /// <summary>
    /// This message is used to alert the client to a flag captured.
    /// </summary>
    public class CaptureFlagMessage
    {
        public struct Data
        {
            public byte ownerPlayerId;
            public byte capturePlayerId;
        }

        public CaptureFlagMessage()
        {

        }

        public static void Write(NetDataWriter dw, Data data)
        {
            dw.Put((byte)MessageType.CaptureFlag);
            dw.Put(data.ownerPlayerId);
            dw.Put(data.capturePlayerId);
        }

        public static Data Read(NetDataReader dr)
        {
            Data data = new Data {
                ownerPlayerId = dr.GetByte(),
                capturePlayerId = dr.GetByte()
            };

            return data;
        }
    }
}
