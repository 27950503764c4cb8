/// <summary>
/// Keys of the reward texts in the language file.
/// </summary>
public static class LOCALIZE
{
    public const string GOLD = "GOLD";
    public const string SILVER = "SILVER";
    public const string PARTS = "PARTS";
    public const string GOTCHA_CURRENCY_TYPE = "GOTCHA_CURRENCY_TYPE";
}
