/*
 * Sends a rotation as its three Euler angles, each passed through HalfTypeHelper before writing.
 */
using UnityEngine;
using LiteNetLib.Utils;
using ELNONEX.Utils;

namespace ELNONEX.Networking.Messages
{
	public class Quaternion
	{
		public Quaternion()
		{
		}

		static byte AngleToByte(float angle)
		{
			return (byte)(angle * 0.71f);
		}

		static float ByteToAngle(byte b)
		{
			return (b * 1.406f);
		}

		public static void Write(NetDataWriter dw, UnityEngine.Quaternion qt)
		{
			UnityEngine.Vector3 euler = qt.eulerAngles;
			dw.Put( HalfTypeHelper.Convert(euler.x) );
			dw.Put( HalfTypeHelper.Convert(euler.y) );
			dw.Put( HalfTypeHelper.Convert(euler.z) );
		}

		/// <summary>
		/// Reads x, y, z as ushorts in the order Write put them, then rebuilds the rotation with
		/// Quaternion.Euler. Its precision is whatever survives the HalfTypeHelper round trip.
		/// </summary>
		public static UnityEngine.Quaternion Read(NetDataReader dr)
		{
			UnityEngine.Vector3 euler = new UnityEngine.Vector3()
			{
				x = HalfTypeHelper.Convert(dr.GetUShort()),
				y = HalfTypeHelper.Convert(dr.GetUShort()),
				z = HalfTypeHelper.Convert(dr.GetUShort())
			};
			return UnityEngine.Quaternion.Euler(euler);
		}

	}

}
