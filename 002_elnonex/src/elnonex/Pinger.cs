/*
 * Measures the round trip to one address with an ICMP ping that runs as a task, so the caller
 * never blocks. The constructor starts the first ping. The owner calls Update to collect the
 * finished reply into the state, and reads GetPing and GetPingLevel once the state is Done.
 * PingAgain starts a new measurement, and Destroy releases the Ping.
 */
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace ELNONEX
{
    /// <summary>
    /// Pings one server address in the background; the owner polls Update and reads the state,
    /// the round trip in milliseconds and its level (4 fast to 0 slow) once Done.
    /// </summary>
    public class Pinger
    {
        public enum State
        {
            Pinging,
            Done,
            Error
        }

        private const int TIMEOUT_MS = 5000;
        /// <summary>
        /// Upper round trips in milliseconds of levels 4, 3, 2 and 1; anything slower is level 0.
        /// </summary>
        private static readonly int[] LEVEL_LIMITS = { 100, 200, 300, 500 };

        private string m_address;
        private Ping m_ping;
        private Task<PingReply> m_request;
        private State m_state;
        private int m_roundTrip;

        public Pinger(string serverAddress)
        {
            m_address = serverAddress;
            m_ping = new Ping();
            PingAgain();
        }

        public void PingAgain()
        {
            // A new Pinger's state starts at Pinging with no request, so the constructor's call
            // still goes ahead. Later calls are skipped while a request is in flight or after
            // Destroy.
            if (m_ping == null || (m_state == State.Pinging && m_request != null))
            {
                return;
            }

            m_state = State.Pinging;
            try
            {
                m_request = m_ping.SendPingAsync(m_address, TIMEOUT_MS);
            }
            catch (System.Exception)
            {
                // An exception thrown while starting the ping moves the state straight to Error.
                m_request = null;
                m_state = State.Error;
            }
        }

        public void Update()
        {
            if (m_state != State.Pinging || m_request == null || !m_request.IsCompleted)
            {
                return;
            }

            // A faulted task, a timeout or any reply other than Success gives Error, and
            // m_roundTrip then keeps its earlier value.
            if (m_request.Status == TaskStatus.RanToCompletion && m_request.Result.Status == IPStatus.Success)
            {
                m_roundTrip = (int)m_request.Result.RoundtripTime;
                m_state = State.Done;
            }
            else
            {
                m_state = State.Error;
            }
            // Clearing the request lets PingAgain start a new one.
            m_request = null;
        }

        public State GetState()
        {
            return m_state;
        }

        public int GetPing()
        {
            return m_roundTrip;
        }

        public int GetPingLevel()
        {
            // For example, 150 ms fails the 100 limit and passes 200 at index 1, giving 4 - 1 = 3.
            // A round trip of 600 ms passes no limit and gives 0.
            for (int i = 0; i < LEVEL_LIMITS.Length; i++)
            {
                if (m_roundTrip <= LEVEL_LIMITS[i])
                {
                    return LEVEL_LIMITS.Length - i;
                }
            }
            return 0;
        }

        public void Destroy()
        {
            if (m_ping != null)
            {
                m_ping.Dispose();
                // After this, PingAgain returns at once because m_ping is null.
                m_ping = null;
            }
            m_request = null;
        }
    }
}
