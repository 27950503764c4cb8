// Stand-in for the AWS SDK's Amazon.CloudWatchLogs.Model.PutLogEventsResponse (CloudWatch Logs upload).
using System.Net;

namespace Amazon.CloudWatchLogs.Model
{
    public class PutLogEventsResponse
    {
        /// <summary>
        /// Internal here, unlike the SDK class, which has a public parameterless constructor and
        /// public setters.
        /// </summary>
        internal PutLogEventsResponse(HttpStatusCode httpStatusCode, string nextSequenceToken)
        {
            HttpStatusCode = httpStatusCode;
            NextSequenceToken = nextSequenceToken;
        }

        public HttpStatusCode HttpStatusCode { get; private set; }
        public string NextSequenceToken { get; private set; }
    }
}
