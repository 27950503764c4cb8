/*
 * Groups purchase tallies under the hard_currency and soft_currency keys of a PurchaseLog.
 */
using System;

[Serializable]
public class PurchaseLog_PayedCurrency
{
    public PurchaseLog_PurchasedCurrency hard_currency;

    public PurchaseLog_PurchasedCurrency soft_currency;

    public PurchaseLog_PayedCurrency()
    {
    }
}
