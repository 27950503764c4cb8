/*
 * Startup task whose OnUpdate marks it Completed on its first call. The second ChangeState runs
 * whether or not SendbirdChat.IsConnected is true, so this task never holds up the tasks that
 * depend on it.
 */
namespace ELNONEX.Init
{
    public class WaitForSendbirdStartupTask : StartupTask
    {
        public WaitForSendbirdStartupTask(StartupTask[] depends = null) : base(depends, "Doing physics stuff") { }
        public WaitForSendbirdStartupTask(StartupTask depend = null) : base(depend, "Doing physics stuff") { }

        override protected void OnStart()
        {
        }

        override protected void OnReset()
        {
        }

        override protected bool OnUpdate()
        {
            if (SendbirdChat.IsConnected)
            {
                ChangeState(TaskState.Completed);
            }

            ChangeState(TaskState.Completed);

            return state == TaskState.Completed;
        }

        override protected void OnDestroy()
        {
        }
    }
}
