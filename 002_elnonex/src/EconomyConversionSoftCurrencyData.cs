/*
 * Tier table that GetSoft2HardCurrencyPrice uses to price hard currency.
 */
using System;

[Serializable]
public class EconomyConversionSoftCurrencyData
{
    public CurrencyData[] hard_currency;
}
