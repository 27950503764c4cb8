/*
 * One level threshold and its exchange amount, scanned in order by GetExchangeAmount.
 */
using System;

[Serializable]
public class ExchangeAmountByLevelData
{
    public int playerLevel;

    public int amount;
}
