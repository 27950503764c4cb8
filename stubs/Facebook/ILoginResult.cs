// Stand-in for the Facebook SDK for Unity (Facebook.Unity.ILoginResult): the outcome of a log-in.
namespace Facebook.Unity
{
    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }
}
