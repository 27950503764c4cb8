namespace ELNONEX
{
    public class GameEnums
    {
        /// <summary>
        /// Keys of the start-up error texts in the language file.
        /// </summary>
        public enum LanguageText
        {
            INIT_STARTUPERROR_TITLE,
            INIT_STARTUPERROR_STADIUM,
            INIT_STARTUPERROR_UIASSET,
            INIT_STARTUPERROR_DISCONNECTED,
            COMMON_RETRY
        }
    }
}
