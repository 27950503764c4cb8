// Stand-in for the Megacool SDK (Megacool): screen recording and sharing. The stand-in records
// nothing: it keeps whether a recording was started and the settings given, and a share opens no
// share sheet, so no share, link or sharing event is ever raised.
using System;

public class Megacool
{
    public enum GifColorTableType
    {
        GifColorTableDynamic
    }

    static readonly Megacool s_instance = new Megacool();

    Megacool()
    {
    }

    public static Megacool Instance
    {
        get { return s_instance; }
    }

    public static event Action<MegacoolEvent> OnSentShareOpened;
    public static event Action<MegacoolEvent> OnReceivedShareOpened;
    public static event Action<MegacoolEvent> OnLinkClicked;

    public event Action PossiblyCompletedSharing;
    public event Action DismissedSharing;

    public GifColorTableType GifColorTable { get; set; }
    public MegacoolCaptureMethod CaptureMethod { get; set; }
    public bool KeepCompletedRecordings { get; set; }
    public bool IsRecording { get; private set; }

    public void Start()
    {
    }

    public void ResetIdentity()
    {
    }

    public void setDefaultLastFrameOverlay(string fileName)
    {
    }

    public void StartRecording(MegacoolRecordingConfig config)
    {
        IsRecording = true;
    }

    public void StopRecording()
    {
        IsRecording = false;
    }

    public void DeleteRecording(string recordingId)
    {
    }

    public void Share(MegacoolShareConfig config)
    {
    }
}
