using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
	/// <summary>
	/// Used to tell clients when a car is done respawning.
	/// </summary>
	public class CarRespawn
	{
		public CarRespawn()
		{
		}

		public struct Data
		{
			public byte respawnPlayerId;
		}

		/// <summary>
		/// Wire layout is the type byte, then one byte for the respawning player's id.
		/// </summary>
		public static void Write(NetDataWriter dw, Data data)
		{
			dw.Put((byte)MessageType.CarRespawn);
			dw.Put(data.respawnPlayerId);
		}

		public static Data Read(NetDataReader dr)
		{
			return new Data() 
			{
				respawnPlayerId = dr.GetByte()
			};
		}
	}
}
