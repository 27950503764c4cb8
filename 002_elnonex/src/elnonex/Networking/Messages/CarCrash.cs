using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
	/// <summary>
	/// Used to tell clients when there has been a car crash.
	/// </summary>
	public class CarCrash
	{
		public CarCrash()
		{
		}

		public struct Data
		{
			public byte playerId;
			public byte crashPlayerId;
		}

		/// <summary>
		/// Wire layout is the type byte, then the player id, then the crash player id. The client
		/// acts only on the crash player id.
		/// </summary>
		public static void Write(NetDataWriter dw, Data data)
		{
			dw.Put((byte)MessageType.CarCrash);
            dw.Put(data.playerId);
            dw.Put(data.crashPlayerId);
        }

		public static Data Read(NetDataReader dr)
		{
			return new Data() 
			{
				playerId = dr.GetByte(),
				crashPlayerId = dr.GetByte()
			};
		}
	}
}
