using System;
using System.Collections.Generic;

namespace ELNONEX.Utils
{
    /// <summary>
    /// Registry of the game's services, one object per type; the type is the one named when it was
    /// set (Set&lt;IChatService&gt;(new IRCChat()) is found by Get&lt;IChatService&gt;).
    /// </summary>
    public static class Services
    {
        private static Dictionary<Type, object> m_services = new Dictionary<Type, object>();

        /// <summary>
        /// Registers the object under T, replacing an earlier one, and returns it.
        /// </summary>
        public static T Set<T>(T service)
        {
            m_services[typeof(T)] = service;
            return service;
        }

        /// <summary>
        /// Returns the object registered under T, or null when none is.
        /// </summary>
        public static T Get<T>()
        {
            object service;
            if (m_services.TryGetValue(typeof(T), out service))
            {
                return (T)service;
            }

            return default(T);
        }

        public static bool Has<T>()
        {
            return m_services.ContainsKey(typeof(T));
        }

        /// <summary>
        /// Removes the registration only; callers destroy the old object themselves where needed.
        /// </summary>
        public static void Reset<T>()
        {
            m_services.Remove(typeof(T));
        }
    }
}
