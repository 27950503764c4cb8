/*
 * Serializes a boost node update. After the UpdateBoostNode type byte come id, value, carID and
 * originValue, one byte each, so each ranges from 0 to 255. Read starts after the type byte and
 * reads the four bytes in this same order.
 */
using LiteNetLib;
using LiteNetLib.Utils;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.Networking.Messages
{
    public class UpdateBoostNode
    {
        public struct Data
        {
            public byte id;
            public byte value;
            public byte carID;
            public byte originValue;
            /// <summary>
            /// Prints only id and value, not carID or originValue.
            /// </summary>
            public override string ToString()
            {
                return string.Format("[node id: {0}, value: {1}]", id, value);
            }
        }

        public static void Write(NetDataWriter dw, Data data)
        {
            dw.Put(Types.UpdateBoostNode);
            dw.Put(data.id);
            dw.Put(data.value);
            dw.Put(data.carID);
            dw.Put(data.originValue);
        }

        public static Data Read(NetDataReader dr)
        {
            var data = new Data();
            data.id = dr.GetByte();
            data.value = dr.GetByte();
            data.carID = dr.GetByte();
            data.originValue = dr.GetByte();
            return data;
        }
    }
}
