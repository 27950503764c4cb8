/*
 * Soft and hard currency counts for one side of the purchase log.
 */
using System;

[Serializable]
public class PurchaseLog_PurchasedCurrency
{
    public int soft_currency;

    public int hard_currency;

    public PurchaseLog_PurchasedCurrency()
    {
    }
}
