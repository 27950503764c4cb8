// Stand-in for LiteNetLib (older API): a UDP address and port, over System.Net.IPEndPoint.
using System.Net;

namespace LiteNetLib
{
    public class NetEndPoint
    {
        internal readonly IPEndPoint m_endPoint;

        internal NetEndPoint(IPEndPoint endPoint)
        {
            m_endPoint = endPoint;
        }

        public int Port
        {
            get { return m_endPoint.Port; }
        }

        public override bool Equals(object obj)
        {
            NetEndPoint other = obj as NetEndPoint;
            return other != null && m_endPoint.Equals(other.m_endPoint);
        }

        public override int GetHashCode()
        {
            return m_endPoint.GetHashCode();
        }

        public override string ToString()
        {
            return m_endPoint.Address + ":" + m_endPoint.Port;
        }
    }
}
