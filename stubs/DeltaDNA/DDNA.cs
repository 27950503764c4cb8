// Stand-in for the DeltaDNA analytics SDK (DeltaDNA.DDNA): nothing is sent to the collect service; once
// started, the SDK keeps the events it is given, with their parameters, in memory.
using System.Collections.Generic;

namespace DeltaDNA
{
    public class DDNA
    {
        static readonly DDNA s_instance = new DDNA();

        readonly List<KeyValuePair<string, EventBuilder>> m_events = new List<KeyValuePair<string, EventBuilder>>();
        readonly DDNASettings m_settings = new DDNASettings();
        string m_userId;

        DDNA()
        {
        }

        public static DDNA Instance
        {
            get { return s_instance; }
        }

        public string ClientVersion { get; set; }

        public DDNASettings Settings
        {
            get { return m_settings; }
        }

        public bool IsInitialised { get; private set; }

        public void StartSDK(string environmentKey, string collectUrl, string engageUrl, string userId)
        {
            m_userId = userId;
            IsInitialised = true;
        }

        public void RecordEvent(string eventName, EventBuilder eventParams)
        {
            if (IsInitialised)
            {
                m_events.Add(new KeyValuePair<string, EventBuilder>(eventName, eventParams));
            }
        }
    }
}
