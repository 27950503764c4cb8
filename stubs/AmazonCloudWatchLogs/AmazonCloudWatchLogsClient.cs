// Stand-in for the AWS SDK's Amazon.CloudWatchLogs.AmazonCloudWatchLogsClient (CloudWatch Logs upload):
// nothing is uploaded; the client keeps, per log group and stream, the events it was given.
using System.Collections.Generic;
using System.Net;
using Amazon.CloudWatchLogs.Model;

namespace Amazon.CloudWatchLogs
{
    public class AmazonCloudWatchLogsClient
    {
        readonly Dictionary<string, List<InputLogEvent>> m_streams = new Dictionary<string, List<InputLogEvent>>();
        int m_nextSequenceToken = 1;

        public AmazonCloudWatchLogsClient(RegionEndpoint region)
        {
            Region = region;
        }

        public RegionEndpoint Region { get; private set; }

        static string StreamKey(string logGroupName, string logStreamName)
        {
            return logGroupName + "/" + logStreamName;
        }

        public CreateLogStreamResponse CreateLogStream(CreateLogStreamRequest request)
        {
            string key = StreamKey(request.LogGroupName, request.LogStreamName);
            if (m_streams.ContainsKey(key))
            {
                // An existing stream gives BadRequest here; the AWS SDK throws
                // ResourceAlreadyExistsException instead.
                return new CreateLogStreamResponse(HttpStatusCode.BadRequest);
            }
            m_streams[key] = new List<InputLogEvent>();
            return new CreateLogStreamResponse(HttpStatusCode.OK);
        }

        public PutLogEventsResponse PutLogEvents(PutLogEventsRequest request)
        {
            List<InputLogEvent> events;
            if (!m_streams.TryGetValue(StreamKey(request.LogGroupName, request.LogStreamName), out events))
            {
                // A missing stream gives BadRequest and no token here; the AWS SDK throws
                // ResourceNotFoundException.
                return new PutLogEventsResponse(HttpStatusCode.BadRequest, null);
            }
            events.AddRange(request.LogEvents);
            return new PutLogEventsResponse(HttpStatusCode.OK, (m_nextSequenceToken++).ToString());
        }
    }
}
