using System;
using System.Collections.Generic;
using ELNONEX.Event;

namespace ELNONEX.StateManagement
{
    /// <summary>
    /// A unit of work hosted by a GameState's TaskManager. The TaskManager calls Resume when a task
    /// state the task is registered on becomes current, Pause when it is left, and Update each
    /// frame while the task is active. Event registrations made by the task last until Destroy.
    /// </summary>
    public class Task : IUpdatable, IDestroyable
    {
        private struct PendingEvent
        {
            public EventListener.EventCallback Callback;
            public object EventData;

            public PendingEvent(EventListener.EventCallback callback, object eventData)
            {
                Callback = callback;
                EventData = eventData;
            }
        }

        private EventListener m_eventListener = new EventListener();
        private List<PendingEvent> m_pendingEvents = new List<PendingEvent>();
        private bool m_visible;

        /// <summary>
        /// The StateManager of the state whose TaskManager runs this task; set when it is added.
        /// </summary>
        public StateManager StateManager { get; internal set; }

        /// <summary>
        /// Set by the TaskManager while the current task state is one the task is registered on.
        /// </summary>
        public bool IsActive { get; internal set; }

        /// <summary>
        /// Setting it shows or hides the task through Show.
        /// </summary>
        public bool Visible
        {
            get { return m_visible; }
            set
            {
                m_visible = value;
                Show(value);
            }
        }

        public virtual void Pause()
        {
        }

        public virtual void Resume()
        {
        }

        public virtual void Show(bool show)
        {
        }

        public virtual void Update(float deltaTime)
        {
        }

        public virtual void Destroy()
        {
            m_eventListener.Destroy();
            m_pendingEvents.Clear();
        }

        /// <summary>
        /// An immediate callback runs when the event is sent, active or not; any other gets only the
        /// events sent while the task is active, at the start of the TaskManager's next update.
        /// </summary>
        public void ListenForEvent(int eventId, EventListener.EventCallback callback, bool isImmediate = true, int priority = 0)
        {
            if (isImmediate)
            {
                m_eventListener.ListenForEvent(eventId, callback, priority);
                return;
            }

            m_eventListener.ListenForEvent(eventId, eventData =>
            {
                if (IsActive)
                {
                    m_pendingEvents.Add(new PendingEvent(callback, eventData));
                }
                return null;
            }, priority);
        }

        public void ListenForEvent(int eventId, EventListener.EventCallback callback, int priority)
        {
            ListenForEvent(eventId, callback, true, priority);
        }

        /// <summary>
        /// A callback given without the immediate flag runs only while the task is active (a task that no
        /// TaskManager runs is driven by its owner, and counts as active).
        /// </summary>
        public void ListenForEvent(int eventId, EventListener.EventCallback callback)
        {
            m_eventListener.ListenForEvent(eventId, eventData => IsActive || StateManager == null ? callback(eventData) : null);
        }

        public void ListenForEvent(Enum eventId, EventListener.EventCallback callback)
        {
            ListenForEvent(Convert.ToInt32(eventId), callback);
        }

        public void ListenForEvent(Enum eventId, EventListener.EventCallback callback, bool isImmediate = true, int priority = 0)
        {
            ListenForEvent(Convert.ToInt32(eventId), callback, isImmediate, priority);
        }

        public void ListenForEvent(Enum eventId, EventListener.EventCallback callback, int priority)
        {
            ListenForEvent(Convert.ToInt32(eventId), callback, true, priority);
        }

        /// <summary>
        /// Hands the events kept for callbacks that are not immediate to them, in the order sent.
        /// </summary>
        public void HandlePendingEvents()
        {
            if (m_pendingEvents.Count == 0)
            {
                return;
            }

            PendingEvent[] pendingEvents = m_pendingEvents.ToArray();
            m_pendingEvents.Clear();
            for (int i = 0; i < pendingEvents.Length; ++i)
            {
                pendingEvents[i].Callback(pendingEvents[i].EventData);
            }
        }

        public void StopListeningForEvent(int eventId)
        {
            m_eventListener.StopListeningForEvent(eventId);
        }

        public void StopListeningForEvent(Enum eventId)
        {
            m_eventListener.StopListeningForEvent(eventId);
        }
    }
}
