/*
 * Tier tables used to price soft currency and energy in EconomyConversionDataRoot.
 */
using System;

[Serializable]
public class EconomyConversionHardCurrencyData
{
    public CurrencyData[] soft_currency;

    public CurrencyData[] energy;
}
