// Stand-in for the Agora voice SDK: the callback for a warning or an error of the engine.
namespace agora_gaming_rtc
{
    public delegate void OnSDKWarningOrErrorHandler(int code, string message);
}
