/*
 * Picks a free TCP port from a range for a dedicated server, binds a listener to it, publishes the
 * port and then loads the DedicatedServer scene. Awake keeps the object alive across scene loads
 * and installs a process-wide certificate check for outgoing HTTPS. Start first reads command-line
 * flags into a static GameLiftSetting and turns its port strings into a range. It then probes for
 * a port and hands it to ProcessReady. If the range is inverted or every port in it is taken, the
 * app quits instead of loading the scene.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Aws.GameLift.Server;
using Aws.GameLift.Server.Model;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ServerPortBench : MonoBehaviour
{
    private TcpListener m_listener;
    private bool m_quitApp = false;

    /// <summary>
    /// Created lazily by SetupCommandLineArgs and static, so every instance shares it and it
    /// outlives this object; other code reads it through GameLiftSetting.
    /// </summary>
    private static GameLiftSetting m_gameLiftSetting;
    public static GameLiftSetting GameLiftSetting
    {
        get { return m_gameLiftSetting; }
    }

    /// <summary>
    /// A name mismatch or a missing certificate is rejected outright. For other errors the chain is
    /// rebuilt with online revocation checks over the whole chain, once for each chain status that
    /// is not RevocationStatusUnknown, and the result fails if any rebuild fails. A chain whose
    /// only problem is unknown revocation status therefore passes.
    /// </summary>
    public bool AwsRemoteCertificateValidationCallback(System.Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        bool isOk = true;
        if ((sslPolicyErrors & (SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateNotAvailable)) != SslPolicyErrors.None)
        {
            return false;
        }
        // If there are errors in the certificate chain, look at each error to determine the cause.
        if (sslPolicyErrors != SslPolicyErrors.None)
        {
            for (int i = 0; i < chain.ChainStatus.Length; i++)
            {
                if (chain.ChainStatus[i].Status != X509ChainStatusFlags.RevocationStatusUnknown)
                {
                    chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                    chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                    chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
                    bool chainIsValid = chain.Build((X509Certificate2)certificate);
                    if (!chainIsValid)
                    {
                        isOk = false;
                    }
                }
            }
        }
        return isOk;
    }

    public void Awake()
    {
        // Keeps this object, and the listener it holds, alive when ProcessReady loads the
        // DedicatedServer scene.
        GameObject.DontDestroyOnLoad(this);
        // ServicePointManager's callback is global, so it applies to every HTTPS request made
        // through it in this process, not only to requests from this class.
        ServicePointManager.ServerCertificateValidationCallback = this.AwsRemoteCertificateValidationCallback;
        
    }

    private void Start()
    {
        // Defaults used when a flag is missing or its value does not parse as an int.
        int startPort = 3000;
        int endPort = 5000;

        // Must run before the range is read, since it creates m_gameLiftSetting and fills in its
        // port strings.
        SetupCommandLineArgs();

        var startPortStr = m_gameLiftSetting != null ? m_gameLiftSetting.CONF_START_PORT : string.Empty;
        var endPortStr = m_gameLiftSetting != null ? m_gameLiftSetting.CONF_END_PORT: string.Empty;

        int v = 0;
        if(int.TryParse(startPortStr, out v))
            startPort = v;
        if(int.TryParse(endPortStr, out v))
            endPort = v;

        if(startPort > endPort)
        {
            RiDebug.LogError(string.Format("Error : Invalid Port range. startPort : {0}, endPort : {1}", startPort, endPort));
            m_quitApp = true;
        }

        // Random.Range with ints excludes its upper bound, hence endPort + 1: with 3000 and 5000
        // the pick is any port from 3000 to 5000 inclusive.
        int port = UnityEngine.Random.Range(startPort, endPort + 1);
        bool successfulBind = false;
        int firstTriedPort = port;

        // Probes upward from the random pick, wraps to startPort after endPort, and stops once it
        // is back at the first port. Example with range 3000 to 3002 and a first pick of 3001: it
        // tries 3001, 3002 and 3000, and arriving at 3001 again means no free ports.
        while(!successfulBind)
        {
            try
            {
                m_listener = new TcpListener(IPAddress.Any, port);
                m_listener.Start();
                successfulBind = true;
            }
            catch(Exception)
            {
                Debug.Log("Occupied port: " + port);
                port = port + 1;

                if(port > endPort)
                {
                    port = startPort;
                }

                if(port == firstTriedPort)
                {
                    RiDebug.LogError("No free ports.");
                    m_quitApp = true;
                    break;
                }
            }
        }

        if(m_quitApp)
        {
            QuitApp();
        }
        else
        {            

            if(m_gameLiftSetting != null)
            {
                // Records the chosen port in the shared settings. The log below shows the app key
                // as **** and shows nothing when the key is empty.
                m_gameLiftSetting.CONF_PVP_PORT = port.ToString();
                RiDebug.LogWarning(String.Format("Using Server Settings: Start Port = {0}, End Port = {1}, LogsGroup ={2}, Api Url = {3}, Sc-Api Url = {4}, Api Key = {5}, Host Name = {6} ",
                    m_gameLiftSetting.CONF_START_PORT,
                    m_gameLiftSetting.CONF_END_PORT,
                    m_gameLiftSetting.CONF_GAMELIFT_LOGGROUP,
                    m_gameLiftSetting.CONF_GENERAL_API_URL,
                    m_gameLiftSetting.CONF_SC_API_URL,
                    string.IsNullOrEmpty(m_gameLiftSetting.CONF_APP_KEY) ? string.Empty : "****",
                    m_gameLiftSetting.CONF_PVP_HOSTNAME));
            }
            ProcessReady(port);
        }
    }

    private void ProcessReady(int port)
    {
        RiDebug.LogWarning("ProcessReady.  Selected port: " + port);
        // These statics carry the port to code that runs later. ServerStartup.ProcessReady hands
        // GameLiftPort to GameLift, and without this assignment that port keeps its default of
        // 6966.
        ELNONEX.ServerStartup.GameLiftPort = port;        
        ELNONEX.HTTPRequests.HttpRequestManager.SERVER_PVP_PORT = port;
        // Only a null hostname falls back to Dns.GetHostName; an empty -hostName value is kept as
        // given.
        if (m_gameLiftSetting != null)
        {
            // Without -hostName the server is reached at this machine's name.
            ELNONEX.HTTPRequests.HttpRequestManager.SERVER_HOST_NAME = m_gameLiftSetting.CONF_PVP_HOSTNAME ?? Dns.GetHostName();
            // The server's own requests go to the APIs it was started with.
            if (!string.IsNullOrEmpty(m_gameLiftSetting.CONF_GENERAL_API_URL))
            {
                Environment.SetEnvironmentVariable("GAME_API_URL", m_gameLiftSetting.CONF_GENERAL_API_URL);
            }
            if (!string.IsNullOrEmpty(m_gameLiftSetting.CONF_SC_API_URL))
            {
                Environment.SetEnvironmentVariable("GAME_SC_API_URL", m_gameLiftSetting.CONF_SC_API_URL);
            }
        }
        // LoadScene's default single mode replaces the current scene, which is why Awake marks
        // this object DontDestroyOnLoad.
        SceneManager.LoadScene("DedicatedServer");
    }

    private void QuitApp()
    {
        Application.Quit();
    }

    /// <summary>
    /// Scans every process argument for known flags, and each handler takes the argument right
    /// after its flag as the value, so -startPort 4000 sets CONF_START_PORT to "4000". A flag given
    /// twice keeps its last value, and unknown arguments are skipped. The two AWS key flags set
    /// environment variables instead of settings fields.
    /// </summary>
    private void SetupCommandLineArgs()
    {
        if (m_gameLiftSetting == null)
        {
            m_gameLiftSetting = new GameLiftSetting();
        }

        Dictionary<string, Action<string[], int>> dict = new Dictionary<string, Action<string[], int>>
        {
            {"-startPort", (string[] args, int pos) =>
                {
                    m_gameLiftSetting.CONF_START_PORT = args[pos + 1];
                }},

            {"-endPort", (string[] args, int pos) =>
                {
                    m_gameLiftSetting.CONF_END_PORT = args[pos + 1];
                }},

            {"-apisUrl", (string[] args, int pos) =>
                {
                    m_gameLiftSetting.CONF_GENERAL_API_URL = args[pos + 1];
                }},

            {"-scApisUrl", (string[] args, int pos) =>
                {
                    m_gameLiftSetting.CONF_SC_API_URL = args[pos + 1];
                }},

            {"-appKey", (string[] args, int pos) =>
                {
                    m_gameLiftSetting.CONF_APP_KEY = args[pos + 1];
                }},

            {"-logsRegion", (string[] args, int pos) =>
                {
                    m_gameLiftSetting.CONF_GAMELIFT_LOGREGION = args[pos + 1];
                }},

            {"-logsGroup", (string[] args, int pos) =>
                {
                    m_gameLiftSetting.CONF_GAMELIFT_LOGGROUP = args[pos + 1];
                }},

            {"-hostName", (string[] args, int pos) =>
                {
                    m_gameLiftSetting.CONF_PVP_HOSTNAME = args[pos + 1];
                }},

            {"-awsKeyId", (string[] args, int pos) =>
                {
                    Environment.SetEnvironmentVariable("AWS_ACCESS_KEY_ID", args[pos + 1]);
                }},

            {"-awsKeySecret", (string[] args, int pos) =>
                {
                    Environment.SetEnvironmentVariable("AWS_SECRET_ACCESS_KEY", args[pos + 1]);
                }},
        };


        var cmdArgs = Environment.GetCommandLineArgs();

        for (int i = 0; i < cmdArgs.Length; i++)
        {
            if (dict.ContainsKey(cmdArgs[i]))
            {
                dict[cmdArgs[i]](cmdArgs, i);
            }
        }
    }
}
