namespace ELNONEX.FTUE
{
    /// <summary>
    /// Keys of the tutorial texts in the language file.
    /// </summary>
    public enum ETextContent
    {
        FTUE_TEXT_24,
        FTUE_TEXT_25,
        FTUE_TEXT_26,
        FTUE_TEXT_27,
        FTUE_TEXT_28,
        FTUE_TEXT_29,
        FTUE_TEXT_30,
        FTUE_TEXT_35,
        FTUE_TEXT_36,
        FTUE_TEXT_37
    }
}
