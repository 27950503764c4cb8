// Stand-in for the AWS SDK's instance metadata (CloudWatch Logs upload): the id of the machine the
// server runs on; off a cloud instance, the machine's name.
namespace Amazon
{
    public static class InstanceMetadata
    {
        public static string InstanceID
        {
            get { return System.Environment.MachineName; }
        }
    }
}
