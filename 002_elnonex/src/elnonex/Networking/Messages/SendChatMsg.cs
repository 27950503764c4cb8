/*
 * Sends a chat line under SEND_CHAT_MSG as its UTF-8 byte count, followed by the text limited to
 * that count.
 */
using System.Text;
using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
    public class SendChatMsg
    {
        public SendChatMsg()
        {
        }

        public static void Write(NetDataWriter dw, string message)
        {
            dw.Put((byte)NetworkMessages.SEND_CHAT_MSG);
            var len = Encoding.UTF8.GetByteCount(message);
            dw.Put(len);
            dw.Put(message, len);
        }

        public static string Read(NetDataReader dr)
        {
            var len = dr.GetInt();
            if (len > 0)
            {
                return dr.GetString(len);
            }
            // A zero count, which comes from an empty message, reads nothing and returns null.
            return null;

        }
    }
}
