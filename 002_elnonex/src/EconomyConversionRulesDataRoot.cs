/*
 * Computes the daily bill exchange cap from the player's level tier times a per-weekday
 * multiplier.
 */
using System;
using ELNONEX.RB.Data;

[Serializable]
public class EconomyConversionRulesDataRoot
{
	public EconomyConversionRulesSoftCurrencyData hard_currency;

	public int GetExchangeAmount(int dayOfWeek, int playerLevel)
	{
		if (dayOfWeek < 1 || dayOfWeek > 7)
		{
			RiDebug.LogError("Not valid day of week : " + dayOfWeek);
			return 0;
		}
		int num = 0;
		// Stops at the first entry above playerLevel. Entries (level 1, amount 5) and (level 10,
		// amount 8) with level 7 give 5, and a level below 1 gives 0.
		for (int i = 0; i < this.hard_currency.soft_currency.maxBillExchange.Length; i++)
		{
			if (playerLevel < this.hard_currency.soft_currency.maxBillExchange[i].playerLevel)
			{
				break;
			}
			num = this.hard_currency.soft_currency.maxBillExchange[i].amount;
		}
		return this.hard_currency.soft_currency.dayMultiplier[dayOfWeek - 1] * num;
	}
}
