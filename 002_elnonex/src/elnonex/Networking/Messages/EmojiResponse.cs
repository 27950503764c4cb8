/*
 * Packs a player name, team and ushort index behind the EMOJI_RESPONSE id byte and reads them back
 * in the same order. Read starts at the name count, so the caller must already have consumed the
 * id byte.
 */
using ri.MainGame;
using System.Text;
using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
    public class EmojiResponse
    {
        public EmojiResponse()
        {
        }

        public struct Data
        {
            public string playerName;
            public TeamType teamType;
            public ushort index;
        }

        public static void Write(NetDataWriter dw, EmojiResponse.Data data)
        {
            dw.Put((byte)NetworkMessages.EMOJI_RESPONSE);
            // A null name throws here. An empty name gives a count of 0, so no string follows and
            // Read leaves playerName null.
            var playerNameByteCount = Encoding.UTF8.GetByteCount(data.playerName);
            dw.Put(playerNameByteCount);
            if (playerNameByteCount > 0)
                dw.Put(data.playerName);
            // Team travels as one bool: Red is true, and any other team is read back as Blue.
            dw.Put(data.teamType == TeamType.Red ? true : false);
            dw.Put(data.index);
        }

        public static EmojiResponse.Data Read(NetDataReader dr)
        {
            var data = new EmojiResponse.Data();

            var playerNameLength = dr.GetInt();
            if (playerNameLength > 0)
            {
                data.playerName = dr.GetString(playerNameLength + 1);
            }

            data.teamType = dr.GetBool() == true ? TeamType.Red : TeamType.Blue;
            data.index = dr.GetUShort();

            return data;
        }
    }
}
