/*
 * StartupTask.Update sets only Running and Completed; Failed comes through ChangeState.
 */
namespace ELNONEX.Init
{
    public enum TaskState
    {
        NotStarted,
        Running,
        Completed,
        Failed
    }
}
