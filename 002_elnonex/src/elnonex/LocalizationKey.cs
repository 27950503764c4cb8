namespace ELNONEX
{
    /// <summary>
    /// Keys of shared texts in the language file.
    /// </summary>
    public enum LocalizationKey
    {
        TEL_SHARED_WORDS_LEVEL,
        teaching_ui_complete_control
    }
}
