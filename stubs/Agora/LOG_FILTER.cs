// Stand-in for the Agora voice SDK (agora_gaming_rtc.LOG_FILTER): how much the engine logs.
namespace agora_gaming_rtc
{
    public enum LOG_FILTER
    {
        OFF = 0
    }
}
