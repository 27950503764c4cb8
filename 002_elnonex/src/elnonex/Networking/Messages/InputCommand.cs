/*
 * Packs one input frame under INPUT_COMMAND: a serial number, steering, throttle and five flags.
 * Read unpacks them in the same order.
 */
using System;
using UnityEngine;
using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
    public class InputCommand
    {
        public InputCommand()
        {
        }

        public struct Data
        {
            public int serialNumber;
            public VehicleInputParams input;
        }

        public static void Write(NetDataWriter dw,
            InputCommand.Data data)
        {
            dw.Put((byte)NetworkMessages.INPUT_COMMAND);
            dw.Put(data.serialNumber);
            // Steering x, steering y and throttle are each converted by HalfTypeHelper into a
            // 16-bit value. Read takes each back with GetUShort and converts it the other way.
            dw.Put(ELNONEX.Utils.HalfTypeHelper.Convert(data.input.steering.x));
            dw.Put(ELNONEX.Utils.HalfTypeHelper.Convert(data.input.steering.y));
            dw.Put(ELNONEX.Utils.HalfTypeHelper.Convert(data.input.throttle));
            // The five bools follow in a fixed order: boost, brake, jump, bicycle, shootAsist.
            // Read must take them in that same order.
            dw.Put(data.input.isBoost);
            dw.Put(data.input.isBrake);
            dw.Put(data.input.isJump);
            dw.Put(data.input.isBicycle);
            dw.Put(data.input.shootAsist);
        }

        public static InputCommand.Data Read(NetDataReader dr)
        {
            var data = new InputCommand.Data();
            data.serialNumber = dr.GetInt();
            data.input.steering.x = ELNONEX.Utils.HalfTypeHelper.Convert(dr.GetUShort());
            data.input.steering.y = ELNONEX.Utils.HalfTypeHelper.Convert(dr.GetUShort());
            data.input.throttle = ELNONEX.Utils.HalfTypeHelper.Convert(dr.GetUShort());
            data.input.isBoost = dr.GetBool();
            data.input.isBrake = dr.GetBool();
            data.input.isJump = dr.GetBool();
            data.input.isBicycle = dr.GetBool();
            data.input.shootAsist = dr.GetBool();

            return data;
        }
    }
}
