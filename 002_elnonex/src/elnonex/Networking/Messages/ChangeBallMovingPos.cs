/*
 * Carries a ball path as two positions. Write puts the type byte, then start and end through
 * Vector3.Write; Read takes them back in that order once the type byte is consumed.
 */
using LiteNetLib.Utils;
using UnityEngine;

namespace ELNONEX.Networking.Messages
{
	public class ChangeBallMovingPos
	{

		public struct Data
		{
			public UnityEngine.Vector3 StartPos;
			public UnityEngine.Vector3 EndPos;
		}

		public ChangeBallMovingPos()
		{
		}

		public static void Write(NetDataWriter dw, Data input)
		{
			dw.Put((byte)MessageType.ChangeBallMovingPos);
			Vector3.Write(dw, input.StartPos);
			Vector3.Write(dw, input.EndPos);
		}

		public static Data Read(NetDataReader dr)
		{
			return new Data()
			{
				StartPos = Vector3.Read(dr),
				EndPos = Vector3.Read(dr)
			};
		}
	}
}
