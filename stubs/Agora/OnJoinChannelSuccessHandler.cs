// Stand-in for the Agora voice SDK: the callback for a joined voice channel.
namespace agora_gaming_rtc
{
    public delegate void OnJoinChannelSuccessHandler(string channelName, uint uid, int elapsed);
}
