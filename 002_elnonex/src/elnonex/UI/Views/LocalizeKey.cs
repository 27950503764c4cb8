namespace ELNONEX.UI.Views
{
    /// <summary>
    /// Ids of the rankings friend-request button texts in the language file.
    /// </summary>
    public enum LocalizeKey
    {
        KEY_POPUP_ADD_FRIEND_BUTTON,
        KEY_PUBLIC_ADD_FRIEND_BUTTON,
        KEY_PUBLIC_SENT_BUTTON
    }
}
