// Stand-in for the AWS SDK's Amazon.CloudWatchLogs.Model.PutLogEventsRequest (CloudWatch Logs upload):
// events for a stream, with the sequence token of the previous put.
using System.Collections.Generic;

namespace Amazon.CloudWatchLogs.Model
{
    public class PutLogEventsRequest
    {
        public PutLogEventsRequest(string logGroupName, string logStreamName, List<InputLogEvent> logEvents)
        {
            LogGroupName = logGroupName;
            LogStreamName = logStreamName;
            LogEvents = logEvents;
        }

        public string LogGroupName { get; set; }
        public string LogStreamName { get; set; }
        public List<InputLogEvent> LogEvents { get; set; }
        public string SequenceToken { get; set; }
    }
}
