/*
 * Relays a chat line with the sender's byte id under RECIEVE_CHAT_MSG. The UTF-8 byte count is
 * sent as a prefix and also used as the write limit.
 */
using System.Text;
using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
    public class RecieveChatMsg
    {
        public RecieveChatMsg()
        {
        }

        public struct Data
        {
            public byte playerId;
            public string message;
        }

        public static void Write(NetDataWriter dw, RecieveChatMsg.Data msg)
        {
            dw.Put((byte)NetworkMessages.RECIEVE_CHAT_MSG);
            dw.Put(msg.playerId);
            var len = Encoding.UTF8.GetByteCount(msg.message);
            dw.Put(len);
            dw.Put(msg.message, len);
        }

        public static RecieveChatMsg.Data Read(NetDataReader dr)
        {
            var msg = new RecieveChatMsg.Data();
            msg.playerId = dr.GetByte();
            var len = dr.GetInt();
            if (len > 0)
            {
                // A zero count reads no string and leaves message null; otherwise the count is the
                // read limit.
                msg.message = dr.GetString(len);
            }
            return msg;
        }
    }
}
