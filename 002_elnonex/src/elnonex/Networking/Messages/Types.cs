/*
 * Holds the one-byte message type ids that each message's Write puts first on the wire, as
 * TimeFrameState, TryAgainMatch and UpdateBoostNode do. Ids up to 31 sit under the client heading
 * and ids from 32 under the server heading, with gaps left unused. Every id must stay distinct and
 * fit in a byte.
 */
namespace ELNONEX.Networking.Messages
{
    public class Types
    {
        /// <summary>
        /// Width of the type prefix in bytes, which is 1.
        /// </summary>
        public const int TypeSize = sizeof(byte);

        // Client messages
        public const byte StartBattle = 1;
        public const byte SyncGoal = 2;
        public const byte SyncTime = 7;
        public const byte CancelMatch = 14;
        public const byte InputCommand = 15;
        public const byte PlayerInfo = 16;
        public const byte SkipReplay = 17;
        public const byte MainGameCreated = 18;
        public const byte SendChatMsg = 19;
        public const byte SetUpCustomMatch = 20;
        public const byte TryAgainMatch = 21;
        public const byte AddAiForMatch = 22;
        public const byte ScoreboardRequset = 23;
        public const byte LoadingTransitionFinish = 24;
        public const byte EmojiRequset = 25;


        /// <summary>
        /// Sits at 31, the last value below the server range that starts at InitClient (32).
        /// </summary>
        public const byte TimeFrameState = 31;

        // Server messages
        public const byte InitClient = 32;
        public const byte RoomState = 33;

        public const byte GameStepChanged = 35;
        public const byte InitialLocations = 36;
        public const byte GameTime = 37;
        public const byte PlayerJoined = 38;
        public const byte GameOverStats = 39;
        public const byte UpdateBoostNode = 40;
        public const byte PlayerDisconnected = 41;
        public const byte PlayerAchievement = 42;
        public const byte CarCrash = 43;
        public const byte CarRespawn = 44;
        public const byte GameStartCountDown = 45;
        public const byte MatchId = 46;
        public const byte RecieveChatMsg = 47;
        public const byte PlaySFX = 48;
        public const byte InitMatchSetting = 49;
        public const byte ClientConnected = 50;
        public const byte ScoreboardResponse = 51;
        public const byte CaptureFlag = 52;
        public const byte EmojiResponse = 53;
        public const byte ChangeBallMovingPos = 54;
        public const byte ChangeTeamSocre = 55;
        public const byte PlayBallExplosion = 56;
        /// <summary>
        /// The highest id in the server range at 57. New ids must avoid every value already listed,
        /// including the debug id 100.
        /// </summary>
        public const byte MiniGameResetBallTime = 57;

        // debug
        public const byte DebugWin = 100;
    }
}
