// Stand-in for the Megacool SDK (MegacoolShareConfig): what to share: a recording, data and a link.
using System;
using System.Collections.Generic;

public class MegacoolShareConfig
{
    public string RecordingId { get; set; }
    public Dictionary<string, string> Data { get; set; }
    public Uri Url { get; set; }
}
