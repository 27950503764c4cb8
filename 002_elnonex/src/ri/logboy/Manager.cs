using System;

namespace ri.logboy
{
	/// <summary>
	/// Hands tagged log lines ("tag:message") to a sink; without one they go to the game log.
	/// </summary>
	public class Manager
	{
		private Action<string> m_sink;
		private bool m_initialized;

		public Manager(Action<string> sink)
		{
			m_sink = sink;
		}

		public void init()
		{
			if (m_sink == null)
			{
				m_sink = line => RiDebug.Log("[logboy] " + line);
			}
			m_initialized = true;
		}

		/// <summary>
		/// Lines sent before init are dropped.
		/// </summary>
		public void BroadcastMessage(string message)
		{
			if (m_initialized)
			{
				m_sink(message);
			}
		}
	}
}
