using System;

namespace ELNONEX.Utils
{
    /// <summary>
    /// Packs a float into the 16 bits of a half-precision value for the network messages, and
    /// back. A half keeps about three significant digits, so positions and speeds lose precision.
    /// </summary>
    public static class HalfTypeHelper
    {
        public static ushort Convert(float value)
        {
            return BitConverter.HalfToUInt16Bits((Half)value);
        }

        public static float Convert(ushort value)
        {
            return (float)BitConverter.UInt16BitsToHalf(value);
        }
    }
}
