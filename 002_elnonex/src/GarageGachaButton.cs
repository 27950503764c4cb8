/// <summary>
/// The crate tiers of the garage gacha buttons, as the crate screens and the loot crates number
/// them.
/// </summary>
public static class GarageGachaButton
{
    public const int _BRONZE_TIER = 1;
    public const int _SILVER_TIER = 2;
    public const int _GOLD_TIER = 3;
}
