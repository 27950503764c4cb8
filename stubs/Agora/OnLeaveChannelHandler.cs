// Stand-in for the Agora voice SDK: the callback for a left voice channel.
namespace agora_gaming_rtc
{
    public delegate void OnLeaveChannelHandler(RtcStats stats);
}
