namespace ELNONEX.RB
{
    /// <summary>
    /// Why an entered friend code is refused; sent with FRIEND_CODE_INPUT_ERROR.
    /// </summary>
    public enum InviteCodeErrorType
    {
        SELF_REFER,
        CODE_NOT_FOUND
    }
}
