using System.Collections.Generic;

namespace ELNONEX.StateManagement
{
    /// <summary>
    /// Runs the tasks of one GameState. A task state is one bit made by CreateState; each task is
    /// registered on a mask of such bits and is active while the current state is in its mask.
    /// </summary>
    public class TaskManager : IUpdatable, IDestroyable
    {
        private class Entry
        {
            public Task Task;
            public long States;
            public bool IsActive;
        }

        private List<Entry> m_entries = new List<Entry>();
        private int m_stateCount;
        private StateManager m_stateManager;

        public TaskManager(StateManager stateManager)
        {
            m_stateManager = stateManager;
        }

        public long CurrentState { get; private set; }

        /// <summary>
        /// Makes a new task state: the next free bit.
        /// </summary>
        public long CreateState()
        {
            long state = 1L << m_stateCount;
            ++m_stateCount;
            return state;
        }

        /// <summary>
        /// The mask of every state created so far.
        /// </summary>
        public long AllStates()
        {
            long states = 0;
            for (int i = 0; i < m_stateCount; ++i)
            {
                states |= 1L << i;
            }
            return states;
        }

        /// <summary>
        /// Registers the task on the states of the mask; it is resumed at once when the current
        /// state is one of them.
        /// </summary>
        public void AddTask(Task task, long states)
        {
            task.StateManager = m_stateManager;

            Entry entry = new Entry();
            entry.Task = task;
            entry.States = states;
            m_entries.Add(entry);

            if ((states & CurrentState) != 0)
            {
                entry.IsActive = task.IsActive = true;
                task.Resume();
            }
        }

        public T GetTask<T>() where T : Task
        {
            for (int i = 0; i < m_entries.Count; ++i)
            {
                T task = m_entries[i].Task as T;
                if (task != null)
                {
                    return task;
                }
            }
            return null;
        }

        /// <summary>
        /// Pauses the active tasks that the new state leaves out, then resumes the tasks it brings
        /// in; tasks active in both states go on untouched.
        /// </summary>
        public void ChangeState(long newState)
        {
            CurrentState = newState;

            Entry[] entries = m_entries.ToArray();
            for (int i = 0; i < entries.Length; ++i)
            {
                if (entries[i].IsActive && (entries[i].States & newState) == 0)
                {
                    entries[i].IsActive = entries[i].Task.IsActive = false;
                    entries[i].Task.Pause();
                }
            }

            for (int i = 0; i < entries.Length; ++i)
            {
                if (!entries[i].IsActive && (entries[i].States & newState) != 0)
                {
                    entries[i].IsActive = entries[i].Task.IsActive = true;
                    entries[i].Task.Resume();
                }
            }
        }

        /// <summary>
        /// Hands every task its kept events, then updates the active tasks.
        /// </summary>
        public void Update(float deltaTime)
        {
            Entry[] entries = m_entries.ToArray();
            for (int i = 0; i < entries.Length; ++i)
            {
                if (m_entries.Contains(entries[i]))
                {
                    entries[i].Task.HandlePendingEvents();
                }
            }

            for (int i = 0; i < entries.Length; ++i)
            {
                if (entries[i].IsActive && m_entries.Contains(entries[i]))
                {
                    entries[i].Task.Update(deltaTime);
                }
            }
        }

        public void Destroy()
        {
            Entry[] entries = m_entries.ToArray();
            m_entries.Clear();
            for (int i = 0; i < entries.Length; ++i)
            {
                entries[i].Task.Destroy();
            }
        }
    }
}
