// Stand-in for the Amazon GameLift server SDK (fleet host): the callbacks and port a server process
// registers with ProcessReady.
using System;
using Aws.GameLift.Server.Model;

namespace Aws.GameLift.Server
{
    public class ProcessParameters
    {
        public ProcessParameters(Action<GameSession> onStartGameSession, Action onProcessTerminate, Func<bool> onHealthCheck, int port, LogParameters logParameters)
        {
            OnStartGameSession = onStartGameSession;
            OnProcessTerminate = onProcessTerminate;
            OnHealthCheck = onHealthCheck;
            Port = port;
            LogParameters = logParameters;
        }

        public Action<GameSession> OnStartGameSession { get; private set; }
        public Action OnProcessTerminate { get; private set; }
        public Func<bool> OnHealthCheck { get; private set; }
        public int Port { get; private set; }
        public LogParameters LogParameters { get; private set; }
    }
}
