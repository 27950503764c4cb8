// Stand-in for the Facebook SDK for Unity (Facebook.Unity.IAccessTokenRefreshResult): the outcome of a
// token refresh.
namespace Facebook.Unity
{
    public interface IAccessTokenRefreshResult : IResult
    {
        AccessToken AccessToken { get; }
    }
}
