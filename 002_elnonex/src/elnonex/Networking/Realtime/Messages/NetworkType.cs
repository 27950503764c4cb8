using ELNONEX.Networking.Messages;

namespace ELNONEX.Networking.Realtime.Messages
{
    /// <summary>
    /// The robot client's names for the message codes of Types it answers; each value is the
    /// Types code. MainGamePreloaded is the server's StartBattle, after which a client reports its
    /// match scene loaded.
    /// </summary>
    public enum NetworkType : byte
    {
        MainGamePreloaded = Types.StartBattle,
        SetUpCustomMatch = Types.SetUpCustomMatch,
        GameStepChange = Types.GameStepChanged,
        ClientConnected = Types.ClientConnected
    }
}
