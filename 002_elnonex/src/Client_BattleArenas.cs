/// <summary>
/// The battle arenas as the client shows them.
/// </summary>
public class Client_BattleArenas
{
    /// <summary>
    /// The arena tiers, each with its card art.
    /// </summary>
    public enum Tier
    {
        Bronze,
        Silver,
        Gold
    }
}
