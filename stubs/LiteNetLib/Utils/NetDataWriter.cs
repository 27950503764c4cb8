// Stand-in for LiteNetLib.Utils.NetDataWriter (older API): a growing little-endian byte buffer that
// the messages write into and NetPeer.Send sends.
using System;
using System.Buffers.Binary;
using System.Text;

namespace LiteNetLib.Utils
{
    public class NetDataWriter
    {
        byte[] m_data = new byte[64];
        int m_position;

        /// <summary>
        /// The buffer; only the first Length bytes hold what was written.
        /// </summary>
        public byte[] Data
        {
            get { return m_data; }
        }

        public int Length
        {
            get { return m_position; }
        }

        public void Reset()
        {
            m_position = 0;
        }

        Span<byte> Take(int size)
        {
            if (m_position + size > m_data.Length)
            {
                Array.Resize(ref m_data, Math.Max(m_data.Length * 2, m_position + size));
            }
            Span<byte> span = new Span<byte>(m_data, m_position, size);
            m_position += size;
            return span;
        }

        public void Put(byte value)
        {
            Take(1)[0] = value;
        }

        public void Put(bool value)
        {
            Put((byte)(value ? 1 : 0));
        }

        public void Put(ushort value)
        {
            BinaryPrimitives.WriteUInt16LittleEndian(Take(2), value);
        }

        public void Put(int value)
        {
            BinaryPrimitives.WriteInt32LittleEndian(Take(4), value);
        }

        public void Put(long value)
        {
            BinaryPrimitives.WriteInt64LittleEndian(Take(8), value);
        }

        public void Put(float value)
        {
            BinaryPrimitives.WriteSingleLittleEndian(Take(4), value);
        }

        /// <summary>
        /// Writes the UTF-8 byte count, then the bytes.
        /// </summary>
        public void Put(string value)
        {
            Put(value, int.MaxValue);
        }

        /// <summary>
        /// Writes at most maxLength characters of the string, as its UTF-8 byte count and then the
        /// bytes.
        /// </summary>
        public void Put(string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value) || maxLength <= 0)
            {
                Put(0);
                return;
            }
            if (value.Length > maxLength)
            {
                value = value.Substring(0, maxLength);
            }
            int byteCount = Encoding.UTF8.GetByteCount(value);
            Put(byteCount);
            Encoding.UTF8.GetBytes(value, Take(byteCount));
        }
    }
}
