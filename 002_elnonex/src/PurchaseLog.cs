/*
 * Records the last purchase date and the currency tallies bought.
 */
using System;
using System.Globalization;

[Serializable]
public class PurchaseLog
{
    public string date;

    public PurchaseLog_PayedCurrency purchases;

    public PurchaseLog()
    {
    }

    public bool hasPurchasedToday()
    {
        if (string.IsNullOrEmpty(this.date))
        {
            return false;
        }
        // The date must be exactly yyyyMMdd or ParseExact throws. It is then compared by year,
        // month and day with the current UTC date.
        DateTime dateTime = DateTime.ParseExact(this.date, "yyyyMMdd", CultureInfo.InvariantCulture);
        DateTime dateTime2 = DateTime.Now.ToUniversalTime();
        if (dateTime.Year == dateTime2.Year && dateTime.Month == dateTime2.Month && dateTime.Day == dateTime2.Day)
        {
            return true;
        }
        return false;
    }
}
