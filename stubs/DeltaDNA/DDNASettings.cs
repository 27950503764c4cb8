// Stand-in for the DeltaDNA analytics SDK: the SDK's settings.
namespace DeltaDNA
{
    public class DDNASettings
    {
        public bool DebugMode { get; set; }
    }
}
