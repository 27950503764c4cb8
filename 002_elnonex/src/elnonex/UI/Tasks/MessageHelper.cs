namespace ELNONEX.UI.Tasks
{
    public static class MessageHelper
    {
        /// <summary>
        /// Keys of the create-match messages in the language file.
        /// </summary>
        public enum STRING_IDS
        {
            ERROR,
            OK,
            YES,
            CANNOT_CHANGE_TEAM_SIZE,
            MATCH_START_WAITING_FOR_READY,
            REMOVE_SOME_PLAYER,
            WAITING_FOR_OPPONENTS
        }
    }
}
