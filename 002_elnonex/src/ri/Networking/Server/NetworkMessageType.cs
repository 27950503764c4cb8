using ELNONEX.Networking.Messages;

namespace ri.Networking.Server
{
    /// <summary>
    /// The server's names for the message codes of Types; each value is the Types code, so the
    /// server reads what the clients' writers put. CarBoostState, MetaData and KeepAlive have no
    /// Types code and nothing sends them; they take free codes.
    /// </summary>
    public enum NetworkMessageType : byte
    {
        GoalScored = Types.SyncGoal,
        CancelPrivateMatchRequest = Types.CancelMatch,
        InputCommand = Types.InputCommand,
        PlayerInfo = Types.PlayerInfo,
        SkipReplayRequest = Types.SkipReplay,
        MainGameCreated = Types.MainGameCreated,
        SendChatMessage = Types.SendChatMsg,
        HandleMatchData = Types.SetUpCustomMatch,
        TryAgainPrivateMatchRequest = Types.TryAgainMatch,
        AddAiPrivateMatchRequest = Types.AddAiForMatch,
        ScoreboardInfoQuery = Types.ScoreboardRequset,
        LoadingTransitionFinish = Types.LoadingTransitionFinish,
        EmojiRequest = Types.EmojiRequset,
        CarBoostState = 26,
        MetaData = 27,
        KeepAlive = 28,
        TimeFrame = Types.TimeFrameState,
        GameStep = Types.GameStepChanged,
        InitialLocation = Types.InitialLocations,
        PlayerJoined = Types.PlayerJoined,
        GamePlayerStatus = Types.GameOverStats,
        PlayAckevementSound = Types.PlayerAchievement,
        CountdownStart = Types.GameStartCountDown,
        PlaySFX = Types.PlaySFX,
        DebugWin = Types.DebugWin
    }
}
