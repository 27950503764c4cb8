using System;
using System.Collections.Generic;

namespace ELNONEX.Event
{
    /// <summary>
    /// Sends events by integer id to the callbacks that EventListeners registered for that id.
    /// Callbacks run highest priority first (equal priorities in the order they were added); a
    /// result that was eaten stops the event there; an exception in a callback is logged and the next
    /// callback runs. While the button-action gate is locked, events sent with waitUnit wait and are
    /// sent when it unlocks.
    /// </summary>
    public class EventManager
    {
        /// <summary>
        /// How a listener takes events: FROM_NOW_ON takes only those sent after it registered.
        /// </summary>
        public enum PROCESS_TYPE
        {
            FROM_NOW_ON
        }

        private class Registration
        {
            public EventListener Listener;
            public EventListener.EventCallback Callback;
            public int Priority;
            public bool Removed;
        }

        private struct WaitingEvent
        {
            public int EventId;
            public object EventData;
        }

        private Dictionary<int, List<Registration>> m_registrations = new Dictionary<int, List<Registration>>();
        private bool m_isButtonActionGateLocked;
        private List<WaitingEvent> m_waitingEvents = new List<WaitingEvent>();

        /// <summary>
        /// Calls every callback registered for the id and returns the last result a callback gave,
        /// or null when no callback answered.
        /// </summary>
        /// <param name="waitUnit">True for a button action: while the gate is locked it waits and is sent when the gate unlocks.</param>
        public EventResult SendEvent(int eventId, object eventData = null, bool waitUnit = false)
        {
            if (waitUnit && m_isButtonActionGateLocked)
            {
                WaitingEvent waitingEvent = new WaitingEvent();
                waitingEvent.EventId = eventId;
                waitingEvent.EventData = eventData;
                m_waitingEvents.Add(waitingEvent);
                return null;
            }

            List<Registration> registrations;
            if (!m_registrations.TryGetValue(eventId, out registrations) || registrations.Count == 0)
            {
                return null;
            }

            // A copy, so callbacks may add or remove listeners while the event is sent.
            Registration[] current = registrations.ToArray();
            EventResult result = null;
            for (int i = 0; i < current.Length; ++i)
            {
                if (current[i].Removed)
                {
                    continue;
                }

                EventResult callbackResult;
                try
                {
                    callbackResult = current[i].Callback(eventData);
                }
                catch (Exception e)
                {
                    // As the engine does with a callback of its own: the exception is logged and the
                    // other callbacks (and the sender) go on.
                    RiDebug.LogException(e);
                    continue;
                }
                if (callbackResult != null)
                {
                    result = callbackResult;
                    if (callbackResult.WasEaten)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        public EventResult SendEvent(uint eventId, object eventData = null, bool waitUnit = false)
        {
            return SendEvent((int)eventId, eventData, waitUnit);
        }

        public EventResult SendEvent(Enum eventId, object eventData = null, bool waitUnit = false)
        {
            return SendEvent(Convert.ToInt32(eventId), eventData, waitUnit);
        }

        public void LockGateForButtonAction()
        {
            m_isButtonActionGateLocked = true;
        }

        /// <summary>
        /// Opens the gate and sends the button actions that waited, in the order they came.
        /// </summary>
        public void UnlockGateForButtonAction()
        {
            m_isButtonActionGateLocked = false;

            WaitingEvent[] waitingEvents = m_waitingEvents.ToArray();
            m_waitingEvents.Clear();
            for (int i = 0; i < waitingEvents.Length; ++i)
            {
                SendEvent(waitingEvents[i].EventId, waitingEvents[i].EventData, true);
            }
        }

        public void AddListener(int eventId, EventListener listener, EventListener.EventCallback callback, int priority)
        {
            List<Registration> registrations;
            if (!m_registrations.TryGetValue(eventId, out registrations))
            {
                registrations = new List<Registration>();
                m_registrations[eventId] = registrations;
            }

            Registration registration = new Registration();
            registration.Listener = listener;
            registration.Callback = callback;
            registration.Priority = priority;

            int index = registrations.Count;
            while (index > 0 && registrations[index - 1].Priority < priority)
            {
                --index;
            }
            registrations.Insert(index, registration);
        }

        public void RemoveListener(int eventId, EventListener listener)
        {
            List<Registration> registrations;
            if (!m_registrations.TryGetValue(eventId, out registrations))
            {
                return;
            }

            for (int i = registrations.Count - 1; i >= 0; --i)
            {
                if (registrations[i].Listener == listener)
                {
                    registrations[i].Removed = true;
                    registrations.RemoveAt(i);
                }
            }
        }

        public bool IsListening(int eventId, EventListener listener)
        {
            List<Registration> registrations;
            if (!m_registrations.TryGetValue(eventId, out registrations))
            {
                return false;
            }

            for (int i = 0; i < registrations.Count; ++i)
            {
                if (registrations[i].Listener == listener)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
