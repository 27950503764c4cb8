/*
 * Each name takes its value from Types, so the same code read through MessageType or MsgType
 * compares equal after a cast. For example, GAME_PLAYER_STATS and MessageType.GameOverInfo both
 * hold Types.GameOverStats.
 */
namespace ELNONEX.Networking.Messages
{
    /// <summary>
    /// The message writers' names for the message codes of Types; each value is the Types code.
    /// </summary>
    public enum NetworkMessages : byte
    {
        SYNC_GOAL = Types.SyncGoal,
        SYNC_TIME = Types.SyncTime,
        INPUT_COMMAND = Types.InputCommand,
        PLAYER_INFO = Types.PlayerInfo,
        SEND_CHAT_MSG = Types.SendChatMsg,
        /// <summary>
        /// Spelled ScoreboardRequset in Types, and named only here among these enums.
        /// </summary>
        SCOREBOARD_REQUEST = Types.ScoreboardRequset,
        INIT_CLIENT = Types.InitClient,
        ROOM_STATE = Types.RoomState,
        STEP_CHANGE = Types.GameStepChanged,
        INITIAL_LOCATIONS = Types.InitialLocations,
        GAME_TIME = Types.GameTime,
        PLAYER_JOINED = Types.PlayerJoined,
        GAME_PLAYER_STATS = Types.GameOverStats,
        PLAYER_DISCONNECTED = Types.PlayerDisconnected,
        MATCH_ID = Types.MatchId,
        RECIEVE_CHAT_MSG = Types.RecieveChatMsg,
        GAME_PLAYER_STATS_SCOREBOARD = Types.ScoreboardResponse,
        EMOJI_RESPONSE = Types.EmojiResponse,
        PLAY_BALL_EXPLOSION = Types.PlayBallExplosion,
        RB_MINI_GAME_RESET_BALL_TIME = Types.MiniGameResetBallTime
    }
}
