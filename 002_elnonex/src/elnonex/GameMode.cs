namespace ELNONEX
{
    /// <summary>
    /// The kind of match being played. Ftue and Practice_FTUE are the tutorial match (FTUE);
    /// MATCHMAKING is the matchmade online match (Normal).
    /// </summary>
    public enum GameMode
    {
        NONE,
        Normal,
        FTUE,
        Practice_FreePlay,
        Practice_FreePlayWithAI,
        Practice_HitBall,
        Practice_HitBallWithBoost,
        Practice_HitBallWithBrake,
        Practice_HitBallWithJump,
        Practice_Shooting,
        Practice_Goalie,
        CoinGame_1,
        CoinGame_2,
        CoinGame_3,
        Online_LadderMatch,

        Ftue = FTUE,
        Practice_FTUE = FTUE,
        MATCHMAKING = Normal
    }
}
