namespace ELNONEX.Challenge
{
    /// <summary>
    /// Arena ids that challenges are played in; the id is also the arena's stadium resource id.
    /// </summary>
    public static class AreaIdAndAreaRes
    {
        public enum AreaType
        {
            BULL_RUN = 1,
            STAR_LAKE = 2,
        }
    }
}
