/*
 * Keeps track of the event ids one owner has subscribed to on the EventManager that Services
 * provides, so the owner can unsubscribe by id or drop all at once. The uint and Enum overloads
 * convert their id to int and pass it to the int versions. Those call the manager and keep
 * m_eventIds in step with it. isListeningForEvent answers from this local list only.
 */
using System;
using System.Collections.Generic;
using ELNONEX.Utils;

namespace ELNONEX.Event
{
    /// <summary>
    /// Holds one owner's event registrations on the EventManager service, so they can be stopped
    /// one by one or all at once with Destroy.
    /// </summary>
    public class EventListener
    {
        public delegate EventResult EventCallback(object eventData);

        /// <summary>
        /// Gets one entry for each successful registration, so an id registered twice appears
        /// twice. RemoveListener then drops all of this listener's callbacks for that id together.
        /// </summary>
        private List<int> m_eventIds = new List<int>();

        public void ListenForEvent(int eventId, EventCallback callback, int priority = 0)
        {
            EventManager eventManager = Services.Get<EventManager>();
            if (eventManager == null)
            {
                RiDebug.LogError("EventListener: no EventManager service to listen on");
                // Nothing is recorded here, so isListeningForEvent stays false for this id.
                return;
            }

            eventManager.AddListener(eventId, this, callback, priority);
            m_eventIds.Add(eventId);
        }

        public void ListenForEvent(int eventId, EventCallback callback, EventManager.PROCESS_TYPE processType)
        {
            // The process type is ignored, and the registration always gets priority 0.
            ListenForEvent(eventId, callback, 0);
        }

        public void ListenForEvent(uint eventId, EventCallback callback, int priority = 0)
        {
            ListenForEvent((int)eventId, callback, priority);
        }

        public void ListenForEvent(Enum eventId, EventCallback callback, int priority = 0)
        {
            ListenForEvent(Convert.ToInt32(eventId), callback, priority);
        }

        public void StopListeningForEvent(int eventId)
        {
            EventManager eventManager = Services.Get<EventManager>();
            if (eventManager != null)
            {
                eventManager.RemoveListener(eventId, this);
            }
            // The id is forgotten even when no manager exists, and every duplicate entry goes with
            // it.
            m_eventIds.RemoveAll(id => id == eventId);
        }

        public void StopListeningForEvent(uint eventId)
        {
            StopListeningForEvent((int)eventId);
        }

        public void StopListeningForEvent(Enum eventId)
        {
            StopListeningForEvent(Convert.ToInt32(eventId));
        }

        public bool isListeningForEvent(int eventId)
        {
            return m_eventIds.Contains(eventId);
        }

        public bool isListeningForEvent(Enum eventId)
        {
            return isListeningForEvent(Convert.ToInt32(eventId));
        }

        public bool isListeningForEvent(uint eventId)
        {
            return isListeningForEvent((int)eventId);
        }

        /// <summary>
        /// Stops every registration of this listener.
        /// </summary>
        public void Destroy()
        {
            EventManager eventManager = Services.Get<EventManager>();
            if (eventManager != null)
            {
                for (int i = 0; i < m_eventIds.Count; ++i)
                {
                    eventManager.RemoveListener(m_eventIds[i], this);
                }
            }
            m_eventIds.Clear();
        }
    }
}
