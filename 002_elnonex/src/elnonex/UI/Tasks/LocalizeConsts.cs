namespace ELNONEX.UI.Tasks
{
    /// <summary>
    /// Keys of the social and result texts in the language file.
    /// </summary>
    public static class LocalizeConsts
    {
        public const string CONFIRM_REMOVE_FRIEND_TITLE_ID = "CONFIRM_REMOVE_FRIEND_TITLE_ID";
        public const string CONFIRM_REMOVE_FRIEND_BODY_ID = "CONFIRM_REMOVE_FRIEND_BODY_ID";
        public const string CHAT_BLOCKUSER_CONFIRMATION_POPUP_ID = "CHAT_BLOCKUSER_CONFIRMATION_POPUP_ID";
        public const string CHAT_UNBLOCK_CONFIRMATION_POPUP_ID = "CHAT_UNBLOCK_CONFIRMATION_POPUP_ID";
        public const string Match_Results_Title_ID = "Match_Results_Title_ID";
        public const string MATCH = "MATCH";
    }
}
