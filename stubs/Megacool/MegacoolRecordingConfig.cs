// Stand-in for the Megacool SDK (MegacoolRecordingConfig): the settings of one recording and its id.
public class MegacoolRecordingConfig
{
    public MegacoolRecordingConfig(int? maxFrames, string recordingId)
    {
        MaxFrames = maxFrames;
        RecordingId = recordingId;
    }

    public int? MaxFrames { get; set; }
    public string RecordingId { get; set; }
}
