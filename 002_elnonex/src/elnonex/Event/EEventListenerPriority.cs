namespace ELNONEX.Event
{
    /// <summary>
    /// Priorities a listener registers with; Normal is the default priority 0.
    /// </summary>
    public enum EEventListenerPriority
    {
        Normal = 0,
    }
}
