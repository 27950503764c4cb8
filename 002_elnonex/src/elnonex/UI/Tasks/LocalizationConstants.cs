namespace ELNONEX.UI.Tasks
{
    /// <summary>
    /// Keys of the default error popup texts in the language file.
    /// </summary>
    public static class LocalizationConstants
    {
        public const string DEFAULTERROR_TITLE = "DEFAULTERROR_TITLE";
        public const string DEFAULTERROR_BODY = "DEFAULTERROR_BODY";
        public const string DEFAULTERROR_OKBUTTON = "DEFAULTERROR_OKBUTTON";
    }
}
