namespace RI.Protos
{
    /// <summary>
    /// Keys of the join-match texts in the language file.
    /// </summary>
    public enum ELocalizationKeys
    {
        JOIN_MATCH_TITLE,
        JOIN_MATCH_INSTRUCTION_TEXT,
        INVALID_ROOMCODE_TITLE,
        INVALID_ROOMCODE_BODY
    }
}
