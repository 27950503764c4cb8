namespace ELNONEX
{
    /// <summary>
    /// Why a car is put back on the field: not at all (NONE), after a crash (CRASH) or after a
    /// goal or reset (RESPAWN). Replays store it as its integer value.
    /// </summary>
    public enum ERespawnType
    {
        NONE,
        CRASH,
        RESPAWN
    }
}
