/*
 * Writes the single byte 13 to the writer; Read consumes and returns the next byte.
 */
using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
	public class CancelQuickMatchMsg
	{
		public static void Write(NetDataWriter dw)
		{
			dw.Put((byte)13);
		}

		public static byte Read(NetDataReader dr)
		{
			return dr.GetByte();
		}
	}
}
