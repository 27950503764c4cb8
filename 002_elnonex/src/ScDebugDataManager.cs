/// <summary>
/// Values set from the debug panel's test components for the code that reads them (robot clients,
/// match set-up). Registered by SCDebugUI when the panel is first created; the robots' match type
/// starts at quick (the first choice of UnitTest_AddRobot's list), every other value at its type's
/// default, and a PlayerTeamSize of 0 means unset.
/// </summary>
public class ScDebugDataManager
{
    private NetworkDataManager.MatchMakingType m_robotMatchType = NetworkDataManager.MatchMakingType.QUICK;
    private int m_robotTeamCount;
    private int m_playerTeamSize;
    private int m_practiceAiNumber;
    private int m_practiceTime;
    private bool m_remotePlayerSimulate;
    private bool m_isShowPhysic;
    private string m_createMatchTime;
    private string m_localIp;
    private int m_localPort;

    public ScDebugDataManager()
    {
    }

    public NetworkDataManager.MatchMakingType RobotMatchType
    {
        get { return m_robotMatchType; }
        set { m_robotMatchType = value; }
    }

    public int RobotTeamCount
    {
        get { return m_robotTeamCount; }
        set { m_robotTeamCount = value; }
    }

    public int PlayerTeamSize
    {
        get { return m_playerTeamSize; }
        set { m_playerTeamSize = value; }
    }

    public int PracticeAiNumber
    {
        get { return m_practiceAiNumber; }
        set { m_practiceAiNumber = value; }
    }

    public int PracticeTime
    {
        get { return m_practiceTime; }
        set { m_practiceTime = value; }
    }

    public bool RemotePlayerSimulate
    {
        get { return m_remotePlayerSimulate; }
        set { m_remotePlayerSimulate = value; }
    }

    public bool IsShowPhysic
    {
        get { return m_isShowPhysic; }
        set { m_isShowPhysic = value; }
    }

    public string CreateMatchTime
    {
        get { return m_createMatchTime; }
        set { m_createMatchTime = value; }
    }

    public string LocalIp
    {
        get { return m_localIp; }
        set { m_localIp = value; }
    }

    public int LocalPort
    {
        get { return m_localPort; }
        set { m_localPort = value; }
    }
}
