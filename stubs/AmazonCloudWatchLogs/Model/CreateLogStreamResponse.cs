// Stand-in for the AWS SDK's Amazon.CloudWatchLogs.Model.CreateLogStreamResponse (CloudWatch Logs
// upload).
using System.Net;

namespace Amazon.CloudWatchLogs.Model
{
    public class CreateLogStreamResponse
    {
        internal CreateLogStreamResponse(HttpStatusCode httpStatusCode)
        {
            HttpStatusCode = httpStatusCode;
        }

        public HttpStatusCode HttpStatusCode { get; private set; }
    }
}
