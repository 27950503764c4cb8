// The starts, as the launcher plays them: the client's scenes against the game-server stand-in.
using ELNONEX;
using ELNONEX.Utils;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void ClientStartLoadsMainGameAndEntersInitLoadingState()
        {
            Host.Reset();
            var server = GameServer.StandInServer.Start();
            try
            {
                server.ApplyClientSettings();
                Launcher.Scenes.Register();
                Host.LoadScene("InitScene");
                for (int frame = 0; frame < 120 && !server.RequestLog.Exists(r => r.Path.EndsWith("/catalog.txt")); ++frame)
                {
                    Host.Step();
                }

                // RiEngine.Start registered the services and loaded the language file, whose callback entered
                // InitLoadingState; its first start-up task asked the stand-in for the bundle catalogue.
                Assert.IsType<InitLoadingState>(RiEngine.Instance.StateMgr.CurrentState);
                Assert.True(Services.Has<ELNONEX.HTTPRequests.HttpRequestManager>());
                Assert.Contains(server.RequestLog, r => r.Path.EndsWith("/catalog.txt"));
            }
            finally
            {
                server.Stop();
                Host.Reset();
            }
        }
    }
}
