// Stand-in for the Facebook SDK for Unity: the answer to every call that needs a signed-in user, which
// the stand-in never has: an error, no token, no data.
using System.Collections.Generic;

namespace Facebook.Unity
{
    internal class FailedResult : ILoginResult, IAccessTokenRefreshResult, IGraphResult, IAppRequestResult
    {
        internal const string NOT_LOGGED_IN = "not logged in: Facebook sign-in is not available";

        public string Error
        {
            get { return NOT_LOGGED_IN; }
        }

        public IDictionary<string, object> ResultDictionary
        {
            get { return new Dictionary<string, object>(); }
        }

        public string RawResult
        {
            get { return string.Empty; }
        }

        public bool Cancelled
        {
            get { return false; }
        }

        public AccessToken AccessToken
        {
            get { return null; }
        }
    }
}
