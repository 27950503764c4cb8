// Stand-in for Unity's UnityEngine.Hash128: a 128-bit value parsed from and printed as 32 hex digits.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Hash128 : IEquatable<Hash128>
    {
        uint m_U32_0;
        uint m_U32_1;
        uint m_U32_2;
        uint m_U32_3;

        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
        {
            m_U32_0 = u32_0;
            m_U32_1 = u32_1;
            m_U32_2 = u32_2;
            m_U32_3 = u32_3;
        }

        public static Hash128 Parse(string hashString)
        {
            string hex = (hashString ?? "").Trim().PadRight(32, '0');
            uint Part(int i)
            {
                return uint.TryParse(hex.Substring(i * 8, 8), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v) ? v : 0u;
            }
            return new Hash128(Part(0), Part(1), Part(2), Part(3));
        }

        public override string ToString()
        {
            return m_U32_0.ToString("x8") + m_U32_1.ToString("x8") + m_U32_2.ToString("x8") + m_U32_3.ToString("x8");
        }

        public bool Equals(Hash128 other)
        {
            return m_U32_0 == other.m_U32_0 && m_U32_1 == other.m_U32_1 && m_U32_2 == other.m_U32_2 && m_U32_3 == other.m_U32_3;
        }

        public override bool Equals(object obj) { return obj is Hash128 h && Equals(h); }
        public override int GetHashCode() { return (int)(m_U32_0 ^ m_U32_1 ^ m_U32_2 ^ m_U32_3); }
        public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
        public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
    }
}
