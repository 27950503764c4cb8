// Stand-in for the Megacool SDK (MegacoolGifPreview): plays a recording back in the UI. The stand-in
// records nothing, so there is never a recording to play and the preview does not run.
public class MegacoolGifPreview : UnityEngine.MonoBehaviour
{
    public bool IsRunning { get; private set; }

    public void StartPreview(string recordingId)
    {
    }

    public void StopPreview()
    {
        IsRunning = false;
    }
}
