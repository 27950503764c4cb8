using System;
using System.Collections.Generic;

namespace ELNONEX.Loading
{
    /// <summary>
    /// Runs a list of loading steps in the order they were added, one step an Update, so a long
    /// load is spread over several frames. Ready once every step has run.
    /// </summary>
    public class LoadingSteps
    {
        private Queue<Action> m_steps = new Queue<Action>();

        public void AddStep(Action step)
        {
            m_steps.Enqueue(step);
        }

        public bool IsReady()
        {
            return m_steps.Count == 0;
        }

        public void Update(float deltaTime)
        {
            if (m_steps.Count > 0)
            {
                m_steps.Dequeue()();
            }
        }
    }
}
