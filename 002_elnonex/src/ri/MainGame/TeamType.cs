namespace ri.MainGame
{
    /// <summary>
    /// The two teams of a match. Red (shown orange) is 0 and Blue is 1, as the network messages
    /// write them (Red as true, read back as 0); the other names are the spellings the files use
    /// for the same teams.
    /// </summary>
    public enum TeamType
    {
        NONE = -1,
        Red = 0,
        Blue = 1,
        Num = 2,

        Unknown = NONE,
        RED = Red,
        Orange = Red,
        ORANGE = Red,
        team_a = Red,
        YELLOW = Red,
        Home_Team = Red,
        LOCAL_TEAM = Red,
        LEFT = Red,
        BLUE = Blue
    }
}
