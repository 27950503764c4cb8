// Stand-in for the AWS SDK's Amazon.RegionEndpoint (CloudWatch Logs upload): names a region; the
// stand-in client reaches no region.
namespace Amazon
{
    public class RegionEndpoint
    {
        RegionEndpoint(string systemName)
        {
            SystemName = systemName;
        }

        public string SystemName { get; private set; }

        public static RegionEndpoint GetBySystemName(string systemName)
        {
            return new RegionEndpoint(systemName);
        }
    }
}
