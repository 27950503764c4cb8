/*
 * Serializes an emoji request. After the type byte, Write puts the name's UTF-8 byte count as an
 * int, the name, a bool that is true only for Red, and the ushort index. Read reads the name only
 * when the count is above zero, maps true to team value 0 and false to 1, then reads the index.
 */
using LiteNetLib.Utils;
using ri;
using System.Text;

namespace ELNONEX.Networking.Messages
{
	/// <summary>
	/// This packet is used to send the server a emoji.
	/// </summary>
	public class EmojiRequset
	{

		public struct Data
		{
			public string playerName;
			public ri.MainGame.TeamType teamType;
			public ushort index;
		}
		public EmojiRequset()
		{
		}

		public static void Write(NetDataWriter dw, Data data)
		{
			dw.Put((byte)MessageType.EmojiRequest);
			dw.Put(Encoding.UTF8.GetByteCount(data.playerName));
			dw.Put(data.playerName);
			dw.Put(data.teamType == ri.MainGame.TeamType.Red);
			dw.Put(data.index);
		}

		public static EmojiRequset.Data Read(NetDataReader dr)
		{
			EmojiRequset.Data data = new Data();
			int nameLength = dr.GetInt();
			if(nameLength > 0)
				data.playerName = dr.GetString(nameLength + 1);
			data.teamType = (ri.MainGame.TeamType)(dr.GetBool() ? 0 : 1);
			data.index = dr.GetUShort();
			return data;
		}
	}
}
