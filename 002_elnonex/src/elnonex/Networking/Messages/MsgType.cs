namespace ELNONEX.Networking.Messages
{
    /// <summary>
    /// The test server's names for the message codes of Types; each value is the Types code.
    /// </summary>
    public enum MsgType : byte
    {
        SyncGoal = Types.SyncGoal,
        InputCommand = Types.InputCommand,
        PlayerInfo = Types.PlayerInfo,
        SkipReplay = Types.SkipReplay,
        MainGameCreated = Types.MainGameCreated,
        TimeFrameState = Types.TimeFrameState,
        InitClient = Types.InitClient,
        RoomState = Types.RoomState,
        GameStepChange = Types.GameStepChanged,
        InitialLocations = Types.InitialLocations,
        GameTime = Types.GameTime,
        Handshake = Types.ClientConnected
    }
}
