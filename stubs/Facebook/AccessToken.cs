// Stand-in for the Facebook SDK for Unity (Facebook.Unity.AccessToken): a signed-in user's token. No
// one signs in to the stand-in, so there is never a current token.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public class AccessToken
    {
        AccessToken()
        {
        }

        public static AccessToken CurrentAccessToken
        {
            get { return null; }
        }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }
}
