namespace ELNONEX.RB.GameFlow
{
    /// <summary>
    /// Names of the scenes the game loads.
    /// </summary>
    public static class SceneName
    {
        public const string MainGame = "MainGame";
    }
}
