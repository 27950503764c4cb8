namespace ELNONEX.Init
{
    /// <summary>
    /// One step of the start-up run by a StartupTaskManager. It starts (OnStart) on the first
    /// Update after every task it depends on has Completed, then is updated (OnUpdate) until it
    /// reports done; the task itself moves its state with ChangeState.
    /// </summary>
    public abstract class StartupTask
    {
        private StartupTask[] m_depends;
        private string m_loadingText;

        protected TaskState state;

        public TaskState State
        {
            get { return state; }
        }

        /// <param name="loadingText">Shown on the loading screen (UpdateLoadingText) when the task starts.</param>
        public StartupTask(StartupTask[] depends = null, string loadingText = null)
        {
            m_depends = depends ?? new StartupTask[0];
            m_loadingText = loadingText;
        }

        public StartupTask(StartupTask depend = null, string loadingText = null)
        {
            m_depends = depend != null ? new StartupTask[] { depend } : new StartupTask[0];
            m_loadingText = loadingText;
        }

        protected void ChangeState(TaskState newState)
        {
            state = newState;
        }

        /// <summary>
        /// Returns true once the task has Completed.
        /// </summary>
        public bool Update()
        {
            if (state == TaskState.NotStarted)
            {
                for (int i = 0; i < m_depends.Length; ++i)
                {
                    if (m_depends[i] != null && m_depends[i].State != TaskState.Completed)
                    {
                        return false;
                    }
                }

                state = TaskState.Running;
                if (m_loadingText != null)
                {
                    ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UpdateLoadingText, m_loadingText);
                }
                OnStart();
            }

            if (state == TaskState.Running)
            {
                if (OnUpdate())
                {
                    state = TaskState.Completed;
                }
            }

            return state == TaskState.Completed;
        }

        public void Reset()
        {
            state = TaskState.NotStarted;
            OnReset();
        }

        public void Destroy()
        {
            OnDestroy();
        }

        protected abstract void OnStart();
        protected abstract void OnReset();
        protected abstract bool OnUpdate();
        protected abstract void OnDestroy();
    }
}
