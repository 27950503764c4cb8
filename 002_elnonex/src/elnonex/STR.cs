namespace ELNONEX
{
    /// <summary>
    /// Ids of card and challenge texts in the language file.
    /// </summary>
    public enum STR
    {
        BOOST,
        GARAGE_TOPPER,
        WHEELS,
        CHALLENGED_YOU,
        UNABLE_TO_CONNECT_TO_MATCH_TITLE,
        UNABLE_TO_CONNECT_TO_MATCH_BODY
    }
}
