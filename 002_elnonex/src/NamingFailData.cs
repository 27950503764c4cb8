/// <summary>
/// Failure response nesting: a code, then fieldErrors, whose only member is a DisplayNameField
/// named Displayname. Failures holds one name string.
/// </summary>
[System.Serializable]
public class NamingFailDataRoot
{
    public int code;
    public NamingFailData data;
}

[System.Serializable]
public class NamingFailData
{
    public FieldErrors fieldErrors;
}

[System.Serializable]
public class FieldErrors
{
    public DisplayNameField Displayname;
}

[System.Serializable]
public class Failures
{
    public string name;
}
