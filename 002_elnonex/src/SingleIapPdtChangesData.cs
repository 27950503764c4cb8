/// <summary>
/// One product change whose PostProcess parses data into m_data. "25" gives 25 and unparsable text
/// gives 0, while null leaves m_data untouched.
/// </summary>
[System.Serializable]
public class SingleIapPdtChangesData
{
    public string kind;

    public string target;

    public string data;

    public int m_data;

    public SingleIapPdtChangesData()
    {
    }

    public void PostProcess()
    {
        if (this.data != null && !int.TryParse(this.data, out this.m_data))
        {
            this.m_data = 0;
        }
    }
}
