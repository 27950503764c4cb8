// Stand-in for the Agora voice SDK (agora_gaming_rtc.RtcStats): figures of a voice session, handed to
// OnLeaveChannel.
namespace agora_gaming_rtc
{
    public struct RtcStats
    {
        public uint duration;
        public uint txBytes;
        public uint rxBytes;
        public ushort txKBitRate;
        public ushort rxKBitRate;
    }
}
