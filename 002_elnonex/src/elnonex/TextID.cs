namespace ELNONEX
{
    /// <summary>
    /// Ids of the popup texts in the language file.
    /// </summary>
    public enum TextID
    {
        Error,
        Warning,
        NotificationText,
        WindowGoogleLogin_Title,
        FriendInvitation,
        Amount_HardCurrency,
        Amount_SoftCurrency,
        Amount_PartsCurrency,
        Window_notenoughCurrency_title,
        Window_notenoughCurrency_body,
        BtnCancel,
        BtnBuy,
        BtnAuction,
        InternetNotConnected,
        App_OK
    }
}
