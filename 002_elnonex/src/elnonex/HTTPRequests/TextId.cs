namespace ELNONEX.HTTPRequests
{
    /// <summary>
    /// Ids of the request error and result texts in the language file.
    /// </summary>
    public enum TextId
    {
        TITLE_ERROR,
        BODY_ERROR_MSG,
        MSG_ERROR,
        TIME_OUT_TITLE,
        TIME_OUT_MSG,
        MSG_INVITE_SENT,
        TITLE_PURCHASE_FAILED,
        MSG_PURCHASE_FAILED
    }
}
