/// <summary>
/// Response shape with a result code and a data object holding a single validity flag.
/// </summary>
[System.Serializable]
public class NamingDataRoot
{
    public int code;
    public NamingData data;
}

[System.Serializable]
public class NamingData
{
    public bool valid;
}
