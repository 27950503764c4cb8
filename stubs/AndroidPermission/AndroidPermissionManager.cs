// Stand-in for the Android runtime-permission plugin (a device service): every permission counts as granted,
// so each request calls its allow callback at once.
using System;

public class AndroidPermissionManager
{
    public const string RECORD_AUDIO = "android.permission.RECORD_AUDIO";

    static AndroidPermissionManager s_instance;

    public static AndroidPermissionManager Instance
    {
        get { return s_instance ?? (s_instance = new AndroidPermissionManager()); }
    }

    public bool IsPermitted(string permission)
    {
        return true;
    }

    public void DirectToAppSetting()
    {
    }

    public void RequestGameStartPremission(Action onAllow, Action onDeny = null, Action onNeverAskAgain = null)
    {
        Grant(onAllow);
    }

    public void RequestFacebookPremission(Action onAllow, Action onDeny = null, Action onNeverAskAgain = null)
    {
        Grant(onAllow);
    }

    public void RequestQRCodePremission(Action onAllow, Action onDeny = null, Action onNeverAskAgain = null)
    {
        Grant(onAllow);
    }

    public void RequestSpeechToTextPremission(Action onAllow, Action onDeny = null, Action onNeverAskAgain = null)
    {
        Grant(onAllow);
    }

    public void RequestVoiceSystemPremission(Action onAllow, Action onDeny = null, Action onNeverAskAgain = null)
    {
        Grant(onAllow);
    }

    static void Grant(Action onAllow)
    {
        if (onAllow != null)
        {
            onAllow();
        }
    }
}
