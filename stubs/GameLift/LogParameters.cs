// Stand-in for the Amazon GameLift server SDK (fleet host): the log files a process hands to the
// fleet; the stand-in only keeps the list.
using System.Collections.Generic;

namespace Aws.GameLift.Server
{
    public class LogParameters
    {
        public LogParameters(List<string> logPaths)
        {
            LogPaths = logPaths;
        }

        public List<string> LogPaths { get; private set; }
    }
}
