// Stand-in for the PreciseLocale device-locale plugin (PreciseLocale): the region comes from the
// process's current culture instead of the phone's settings.
using System.Globalization;

public static class PreciseLocale
{
    /// <summary>
    /// The two-letter region code, e.g. "US"; a culture with no region gives "US".
    /// </summary>
    public static string GetRegion()
    {
        try
        {
            return RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }
        catch (System.ArgumentException)
        {
            return "US";
        }
    }
}
