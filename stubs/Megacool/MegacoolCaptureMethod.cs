// Stand-in for the Megacool SDK (MegacoolCaptureMethod): how frames would be captured.
public enum MegacoolCaptureMethod
{
    BLIT
}
