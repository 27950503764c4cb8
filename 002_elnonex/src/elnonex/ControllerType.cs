namespace ELNONEX
{
    /// <summary>
    /// Who drives a car: the local player (Local, Single, SinglePlayer), a remote player on the
    /// server (Multi), the AI (Ai), the server's state frames on a client (Uncontrol) or a
    /// server-driven stand-in for a player who left (Puppet), or a car only shown, not driven
    /// (UI). None until the car is set up.
    /// </summary>
    public enum ControllerType
    {
        None,
        Local,
        Single,
        SinglePlayer,
        Multi,
        Ai,
        Puppet,
        Uncontrol,
        UI
    }
}
