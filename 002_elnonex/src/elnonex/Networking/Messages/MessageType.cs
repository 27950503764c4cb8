/*
 * Names the client gives to incoming message codes. Because the enum is a byte, every Types code
 * listed here must be a constant that fits in one byte. A name here can differ from its Types
 * name, so match entries by value and not by name.
 */
namespace ELNONEX.Networking.Messages
{
    /// <summary>
    /// The client's names for the message codes of Types; each value is the Types code of the
    /// message, so both ends read the same byte.
    /// </summary>
    public enum MessageType : byte
    {
        /// <summary>
        /// None is 0, a value set here rather than taken from Types.
        /// </summary>
        None = 0,
        /// <summary>
        /// The server's StartBattle message goes by StartMatch here.
        /// </summary>
        StartMatch = Types.StartBattle,
        SyncGoal = Types.SyncGoal,
        CancelMatch = Types.CancelMatch,
        PlayerInfo = Types.PlayerInfo,
        /// <summary>
        /// The skip-replay request.
        /// </summary>
        MainGameFinished = Types.SkipReplay,
        MainGameCreated = Types.MainGameCreated,
        SetUpCustomMatchDone = Types.SetUpCustomMatch,
        TryAgainMatch = Types.TryAgainMatch,
        AddAiForMatch = Types.AddAiForMatch,
        LoadingTransitionFinish = Types.LoadingTransitionFinish,
        EmojiRequest = Types.EmojiRequset,
        TimeFrameState = Types.TimeFrameState,
        /// <summary>
        /// The room state update, named for the custom match it belongs to.
        /// </summary>
        CustomMatchStateChange = Types.RoomState,
        GameStepChange = Types.GameStepChanged,
        InitialLocations = Types.InitialLocations,
        GameTime = Types.GameTime,
        PlayerJoined = Types.PlayerJoined,
        /// <summary>
        /// GameOverStats in Types, under the client's name.
        /// </summary>
        GameOverInfo = Types.GameOverStats,
        BoostUpdateNode = Types.UpdateBoostNode,
        PlayerDisconnect = Types.PlayerDisconnected,
        PlayerAchievement = Types.PlayerAchievement,
        CarCrash = Types.CarCrash,
        CarRespawn = Types.CarRespawn,
        GameCountDown = Types.GameStartCountDown,
        RecieveChatMsg = Types.RecieveChatMsg,
        PlaySFX = Types.PlaySFX,
        ClientConnected = Types.ClientConnected,
        /// <summary>
        /// The server's answer to a scoreboard request (ScoreboardRequset in Types).
        /// </summary>
        ScoreboardInfo = Types.ScoreboardResponse,
        CaptureFlag = Types.CaptureFlag,
        EmojiResponse = Types.EmojiResponse,
        ChangeBallMovingPos = Types.ChangeBallMovingPos,
        ChangeSocre = Types.ChangeTeamSocre,
        PlayBallExplosion = Types.PlayBallExplosion,
        MiniGameResetBallTime = Types.MiniGameResetBallTime,
        DebugWin = Types.DebugWin
    }
}
