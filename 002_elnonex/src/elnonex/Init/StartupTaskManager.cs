/*
 * Runs a list of startup tasks. Tasks are added before Start; after that, each Update call updates
 * every task and returns true once all of them report done. When enabled in the constructor, it
 * also sends a progress event with the finished fraction each time that fraction changes.
 */
using ELNONEX.Event;
using System.Collections.Generic;

namespace ELNONEX.Init
{
    public class StartupTaskManager
    {
        private List<StartupTask> m_tasks = new List<StartupTask>();
        private bool m_started;
        private float m_lastFinishCount;
        private float m_process;
        private bool m_isAutoHandleLoadingBar;

        public StartupTaskManager(bool isAutoHandleLoadingBar)
        {
            m_isAutoHandleLoadingBar = isAutoHandleLoadingBar;
            m_lastFinishCount = 0;
            m_process = 0;
        }

        /// <summary>
        /// Refused after Start until Clear resets the started flag, so the list cannot change
        /// during a run.
        /// </summary>
        public bool AddTask(StartupTask task)
        {
            if (m_started) 
            {
                return false;
            }

            m_tasks.Add(task);
            return true;
        }

        public int GetTaskCount()
        {
            return m_tasks.Count;
        }

        public float GetTaskProgress()
        {
            return m_process;
        }

        public void Start()
        {
            m_started = true;
            Update();
        }

        public bool Update()
        {
            bool allDone = true;
            int count = 0;
            for (int i = 0; i < m_tasks.Count; ++i)
            {
                // The non-short-circuit &= still updates every task. count only grows through the
                // leading run of done tasks: with four tasks done, done, pending, done, count is 2
                // and progress is 0.5.
                allDone &= (m_tasks[i].Update());
                if (allDone)
                {
                    ++count;
                }
            }

            // Fires only when the count changes, so repeated updates with the same count send no
            // event.
            if(m_lastFinishCount != count && m_isAutoHandleLoadingBar)
            {
                m_process = (float)count / (float)m_tasks.Count;
                ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.EVENT_STARTUP_PROGRESS, m_process);
                m_lastFinishCount = count;
            }

            return allDone;
        }

        public void Restart()
        {
            // Each task is destroyed before it is reset, and then Start runs one Update pass.
            for (int i = 0; i < m_tasks.Count; ++i)
            {
                m_tasks[i].Destroy();
                m_tasks[i].Reset();
            }

            Start();
        }

        public void Clear()
        {
            m_started = false;
            m_tasks.Clear();
        }

        public void Destroy()
        {
            for (int i = 0; i < m_tasks.Count; ++i)
            {
                m_tasks[i].Destroy();
            }
        }

        public TaskState GetState()
        {
            if (!m_started)
            {
                return TaskState.NotStarted;
            }

            {
                TaskState state;
                // The first task in list order that has failed, is running or has not started
                // decides the result. An empty list after Start reports Completed.
                for (int i = 0; i < m_tasks.Count; ++i)
                {
                    state = m_tasks[i].State;
                    if (state == TaskState.Failed)
                    {
                        return TaskState.Failed;
                    }
                    else if (state == TaskState.Running || state == TaskState.NotStarted)
                    {
                        return TaskState.Running;
                    }
                }
            }

            return TaskState.Completed;
        }
    }
}
