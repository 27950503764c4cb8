// Stand-in for the Facebook SDK for Unity (Facebook.Unity.IAppRequestResult): the outcome of an app
// request (invite) dialog.
namespace Facebook.Unity
{
    public interface IAppRequestResult : IResult
    {
    }
}
