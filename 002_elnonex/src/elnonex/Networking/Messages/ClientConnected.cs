/*
 * Serializes the server's connection reply as the type byte, a one-byte player id and an int
 * version. Read takes the id and then the version, and ToString formats both fields for the
 * client's log.
 */
using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
	/// <summary>
	/// Message from server to clients that a new client has connected.
	/// </summary>
	public class ClientConnected
	{
		public ClientConnected()
		{
		}

		public struct Data
		{
			public byte playerId;
			public int version;

			public override string ToString()
			{
				return string.Format("[player id: {0}, version {1}", playerId, version);
			}
		}

		public static void Write(NetDataWriter dw, Data data)
		{
			dw.Put((byte)MessageType.ClientConnected);
			dw.Put(data.playerId);
			dw.Put(data.version);
		}

		public static Data Read(NetDataReader dr)
		{
			return new Data()
			{
				playerId = dr.GetByte(),
				version = dr.GetInt()
			};
		}
	}
}
