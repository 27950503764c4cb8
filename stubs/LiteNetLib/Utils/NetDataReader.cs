// Stand-in for LiteNetLib.Utils.NetDataReader (older API): reads, in order, what a NetDataWriter
// wrote; each received packet gets its own reader.
using System;
using System.Buffers.Binary;
using System.Text;

namespace LiteNetLib.Utils
{
    public class NetDataReader
    {
        readonly byte[] m_data;
        int m_position;
        readonly int m_end;

        internal NetDataReader(byte[] source, int offset, int length)
        {
            m_data = source;
            m_position = offset;
            m_end = offset + length;
        }

        public int AvailableBytes
        {
            get { return m_end - m_position; }
        }

        ReadOnlySpan<byte> Take(int size)
        {
            // Reading past the packet's end throws here; the library's reader does no such check.
            if (size < 0 || m_position + size > m_end)
            {
                throw new IndexOutOfRangeException("NetDataReader: read past the end of the packet");
            }
            ReadOnlySpan<byte> span = new ReadOnlySpan<byte>(m_data, m_position, size);
            m_position += size;
            return span;
        }

        public byte GetByte()
        {
            return Take(1)[0];
        }

        public bool GetBool()
        {
            return GetByte() != 0;
        }

        public ushort GetUShort()
        {
            return BinaryPrimitives.ReadUInt16LittleEndian(Take(2));
        }

        public int GetInt()
        {
            return BinaryPrimitives.ReadInt32LittleEndian(Take(4));
        }

        public long GetLong()
        {
            return BinaryPrimitives.ReadInt64LittleEndian(Take(8));
        }

        public float GetFloat()
        {
            return BinaryPrimitives.ReadSingleLittleEndian(Take(4));
        }

        /// <summary>
        /// Reads a string written by NetDataWriter.Put; one longer than maxLength characters comes
        /// back cut to maxLength.
        /// </summary>
        public string GetString(int maxLength)
        {
            int byteCount = GetInt();
            if (byteCount <= 0)
            {
                return string.Empty;
            }
            string value = Encoding.UTF8.GetString(Take(byteCount));
            // Too long a string is cut here; the library's reader returns an empty one instead.
            return value.Length > maxLength ? value.Substring(0, Math.Max(0, maxLength)) : value;
        }
    }
}
