/*
 * Wrapper holding the soft-to-hard conversion rules that GetExchangeAmount reads.
 */
using System;

[Serializable]
public class EconomyConversionRulesSoftCurrencyData
{
    public Soft2HardConversionData soft_currency;
}
