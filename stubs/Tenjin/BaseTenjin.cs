// Stand-in for the Tenjin install-attribution SDK (BaseTenjin): one app's connection; the stand-in
// reports to no service and keeps how many sessions were started.
public class BaseTenjin
{
    int m_sessions;

    internal BaseTenjin(string apiKey)
    {
        ApiKey = apiKey;
    }

    internal string ApiKey { get; private set; }

    /// <summary>
    /// Starts a session (the first one counts the install).
    /// </summary>
    public void Connect()
    {
        m_sessions++;
    }
}
