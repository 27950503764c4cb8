/// <summary>
/// Holds configuration values as public string fields, ports included, so any numeric use requires
/// parsing first; nothing is validated here.
/// </summary>
public class GameLiftSetting
{
    public string CONF_GENERAL_API_URL;
    public string CONF_SC_API_URL;
    public string CONF_APP_KEY;
    public string CONF_GAMELIFT_LOGREGION;
    public string CONF_GAMELIFT_LOGGROUP;
    public string CONF_START_PORT;
    public string CONF_END_PORT;
    public string CONF_PVP_HOSTNAME;
    public string CONF_PVP_PORT = "99999";
}
