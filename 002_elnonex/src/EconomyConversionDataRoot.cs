/*
 * Prices an amount from a tier table chosen by the three Get methods.
 */
using System;

[Serializable]
public class EconomyConversionDataRoot
{
	public EconomyConversionHardCurrencyData hard_currency;

	public EconomyConversionSoftCurrencyData soft_currency;

	public int GetEnergyPrice(int amount)
	{
		return this.PriceConversion(amount, this.hard_currency.energy);
	}

	public int GetSoftCurrencyPrice(int amount)
	{
		return this.PriceConversion(amount, this.hard_currency.soft_currency);
	}

	public int GetSoft2HardCurrencyPrice(int amount)
	{
		return this.PriceConversion(amount, this.soft_currency.hard_currency);
	}

	private int PriceConversion(int amount, CurrencyData[] data)
	{
		int num = 0;
		for (int i = 0; i < data.Length; i++)
		{
			if (amount >= data[i].startAmount)
			{
				num = i;
			}
		}
		// Uses the last tier whose startAmount is at most amount, or tier 0 if none is. Example:
		// tiers starting at 0, 100 and 500 with amount 250 pick tier 1, and a ratio of 3/10 gives
		// 750 / 10 = 75, with the fraction truncated.
		return amount * data[num].multiplyBy / data[num].divideBy;
	}
}
