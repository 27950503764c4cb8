/*
 * Writes the single byte 14 to the writer; Read consumes and returns the next byte.
 */
using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
	public class CancelPrivateMatchMsg
	{
		public static void Write(NetDataWriter dw)
		{
			dw.Put((byte)14);
		}

		public static byte Read(NetDataReader dr)
		{
			return dr.GetByte();
		}
	}
}
