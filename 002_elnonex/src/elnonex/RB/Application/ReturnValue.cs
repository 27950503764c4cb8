namespace ELNONEX.RB.Application
{
    /// <summary>
    /// Codes the server answers in the code field of a response body that a request may expect.
    /// </summary>
    public enum ReturnValue
    {
        PROFILE_NOT_EXISTED = 4040,
    }
}
