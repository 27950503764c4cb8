namespace ELNONEX.Net.Protocol
{
    /// <summary>
    /// The code field of a server response body: 0 is success, 4000 an invalid request.
    /// </summary>
    public enum StatusCode
    {
        STATUS_OK = 0,
        STATUS_INVALID_REQUEST = 4000,
    }
}
