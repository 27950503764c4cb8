/// <summary>
/// Prize entry with an id, an amount and a currency_type, where the constants define soft as 0 and
/// hard as 1.
/// </summary>
public class PotPrizeData
{
    public const int CURRENCY_SOFT = 0;
    public const int CURRENCY_HARD = 1;
    public int id;
    public int currency_type;
    public int amount;
}
