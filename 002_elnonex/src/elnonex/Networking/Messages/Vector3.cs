/*
 * Sends a vector as its x, y, z components, each converted by HalfTypeHelper, and reads them back
 * as ushorts.
 */
using System;
using LiteNetLib.Utils;
using ELNONEX.Utils;

namespace ELNONEX.Networking.Messages
{
	public class Vector3
	{
		public Vector3()
		{
		}

		public static void Write(NetDataWriter dw, UnityEngine.Vector3 v3)
		{
			dw.Put( HalfTypeHelper.Convert(v3.x) );
			dw.Put( HalfTypeHelper.Convert(v3.y) );
			dw.Put( HalfTypeHelper.Convert(v3.z) );

		}

		/// <summary>
		/// Components must be read in the same x, y, z order that Write used.
		/// </summary>
		public static UnityEngine.Vector3 Read(NetDataReader dr)
		{
			return new UnityEngine.Vector3(
				HalfTypeHelper.Convert(dr.GetUShort()),
				HalfTypeHelper.Convert(dr.GetUShort()),
				HalfTypeHelper.Convert(dr.GetUShort()));
		}


	}
}
