namespace ELNONEX
{
    /// <summary>
    /// Ids of garage and group texts in the language file.
    /// </summary>
    public enum LocalizationTable
    {
        MID_GARAGE_BRONZE_CRATE,
        MID_GARAGE_SILVER_CRATE,
        MID_GARAGE_GOLD_CRATE,
        Text_You
    }
}
