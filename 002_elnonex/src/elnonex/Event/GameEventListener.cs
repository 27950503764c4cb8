/*
 * Lets callers subscribe with an EGameEvents value by casting it to int and passing it, with the
 * callback and priority, to the base listener.
 */
using UnityEngine;

namespace ELNONEX.Event {
    public class GameEventListener : EventListener {
        /// <param name="eventEnum">Event enum.</param>
        /// <param name="callback">Callback.</param>
        public virtual void ListenForEvent(EGameEvents eventEnum, EventListener.EventCallback callback, int priority = 0)
        {
            base.ListenForEvent((int)eventEnum, callback, priority);
        }
    }
}
