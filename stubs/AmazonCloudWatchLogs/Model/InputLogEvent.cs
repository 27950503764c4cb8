// Stand-in for the AWS SDK's Amazon.CloudWatchLogs.Model.InputLogEvent (CloudWatch Logs upload): one log
// message and its time.
using System;

namespace Amazon.CloudWatchLogs.Model
{
    public class InputLogEvent
    {
        public string Message { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
