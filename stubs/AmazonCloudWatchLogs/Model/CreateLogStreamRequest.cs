// Stand-in for the AWS SDK's Amazon.CloudWatchLogs.Model.CreateLogStreamRequest (CloudWatch Logs
// upload): the stream to make in a log group.
namespace Amazon.CloudWatchLogs.Model
{
    public class CreateLogStreamRequest
    {
        public CreateLogStreamRequest(string logGroupName, string logStreamName)
        {
            LogGroupName = logGroupName;
            LogStreamName = logStreamName;
        }

        public string LogGroupName { get; set; }
        public string LogStreamName { get; set; }
    }
}
