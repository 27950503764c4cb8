namespace ELNONEX.AI.Core
{
    /// <summary>
    /// Result of one node update. Invalid is the value of a node that has not started (or was
    /// reset), so it stays first.
    /// </summary>
    public enum NodeResult
    {
        Invalid,
        Running,
        Success,
        Failure
    }
}
