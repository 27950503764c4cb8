// Stand-in for the Agora voice SDK (agora_gaming_rtc.CHANNEL_PROFILE): the kind of voice channel.
namespace agora_gaming_rtc
{
    public enum CHANNEL_PROFILE
    {
        GAME_FREE_MODE = 2
    }
}
