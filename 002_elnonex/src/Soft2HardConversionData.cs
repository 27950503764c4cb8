/*
 * Weekday multipliers indexed by dayOfWeek - 1, plus the level tiers that GetExchangeAmount scans
 * in order.
 */
using System;

[Serializable]
public class Soft2HardConversionData
{
    public int[] dayMultiplier;

    public ExchangeAmountByLevelData[] maxBillExchange;
}
