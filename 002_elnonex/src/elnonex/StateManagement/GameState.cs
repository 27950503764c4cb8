/*
 * Subclasses override Init, Update and Destroy. An override of Update or Destroy that skips the
 * base call stops task updates, or leaves the tasks and the state's event registrations alive. The
 * Listen and StopListen methods only pass through to the state's own listener.
 */
using System;
using ELNONEX.Event;

namespace ELNONEX.StateManagement
{
    /// <summary>
    /// One state of the game, run by the StateManager: it owns a TaskManager for its tasks and an
    /// EventListener for its own event registrations, both ended by Destroy.
    /// </summary>
    public class GameState : IUpdatable, IDestroyable
    {
        /// <summary>
        /// Holds only registrations made through this state's ListenForEvent methods; each task
        /// keeps its own listener.
        /// </summary>
        protected EventListener m_eventListener = new EventListener();

        public StateManager StateManager { get; private set; }
        public TaskManager TaskManager { get; private set; }
        public bool HasBeenInited { get; set; }

        public GameState(StateManager stateManager)
        {
            StateManager = stateManager;
            // The TaskManager gets the same StateManager, and sets it on every task it adds.
            TaskManager = new TaskManager(stateManager);
        }

        public virtual void Init()
        {
        }

        public virtual void Update(float deltaTime)
        {
            // Pending task events are handed out and active tasks updated only through this call.
            TaskManager.Update(deltaTime);
        }

        public virtual void Destroy()
        {
            TaskManager.Destroy();
            m_eventListener.Destroy();
        }

        public void ListenForEvent(int eventId, EventListener.EventCallback callback, int priority = 0)
        {
            m_eventListener.ListenForEvent(eventId, callback, priority);
        }

        public void ListenForEvent(Enum eventId, EventListener.EventCallback callback, int priority = 0)
        {
            m_eventListener.ListenForEvent(eventId, callback, priority);
        }

        public void StopListenForEvent(int eventId)
        {
            m_eventListener.StopListeningForEvent(eventId);
        }

        public void StopListenForEvent(Enum eventId)
        {
            m_eventListener.StopListeningForEvent(eventId);
        }

        public bool IsListeningForEvent(Enum eventId)
        {
            return m_eventListener.isListeningForEvent(eventId);
        }
    }
}
