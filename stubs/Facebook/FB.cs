// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB), a sign-in service: it initialises, but
// no user ever logs in: log-in, token refresh, Graph API and app request calls answer with the
// not-logged-in error and no token.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            // In this stub it is always false, whereas the SDK reports true after a successful
            // log-in.
            get { return false; }
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
        }

        public static void LogOut()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Answer(callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Answer(callback);
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, UnityEngine.WWWForm formData = null)
        {
            Answer(callback);
        }

        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            Answer(callback);
        }

        static void Answer<T>(FacebookDelegate<T> callback) where T : IResult
        {
            if (callback != null)
            {
                // Each call gets a failed result right away, with no dialog or network request,
                // unlike the SDK.
                callback((T)(IResult)new FailedResult());
            }
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback)
            {
                Answer(callback);
            }
        }
    }
}
