/*
 * Pings every PvP server and keeps the one with the lowest positive ping as both the current and
 * the home server. OnStart replaces the ping service with a new instance and sends all pings at
 * once, passing each server name as callback data. OnPingDone counts the replies. On the last one
 * it saves the choice, reports the region, restarts repeated pinging and completes the task.
 */
using ELNONEX;
using ELNONEX.Event;
using System;
using UnityEngine;

namespace ELNONEX.Init
{
    public class SelectClosestServerStartupTask : StartupTask
    {
        private int m_pingsLeft;
        private int m_pingMin = int.MaxValue;
        private string m_pingMinServer;

        public SelectClosestServerStartupTask(StartupTask[] depends = null) : base(depends)
        {

        }
        public SelectClosestServerStartupTask(StartupTask depend = null) : base(depend)
        {

        }

        protected override void OnStart()
        {
            Service.CountlyService countlyService = ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>();
            countlyService.SendResourcesCheckingStart("select-closest-server");

            var servers = ELNONEX.Utils.Services.Get<CreateMatchService>().GetPvpServerDataList();

            m_pingsLeft = servers.Count;
            m_pingMin = Int32.MaxValue;
            // The first server is the fallback: if no reply has a positive ping, it is the one
            // that gets saved.
            m_pingMinServer = servers[0].name;

            ELNONEX.Utils.Services.Reset<PingService>();
            ELNONEX.Utils.Services.Set(new PingService());
            PingService pingService = ELNONEX.Utils.Services.Get<PingService>();
            for(int i = 0; i < servers.Count; i++)
            {
                pingService.Ping(servers[i].ping, OnPingDone, servers[i].name);
            }
            // The first-load flag is cleared and saved right away, before any ping reply has
            // arrived.
            ServiceLocator<GameSettingsService>.Instance.IsFirstLoad = false;
            ServiceLocator<GameSettingsService>.Instance.Save();
        }

        protected override void OnReset()
        {

        }

        protected override bool OnUpdate()
        {
            return state == TaskState.Completed;
        }

        protected override void OnDestroy()
        {

        }

        private void OnPingDone(int ping, object data)
        {
            m_pingsLeft--;

            // Non-positive ping values never win. Because the test is <=, a tie goes to the later
            // reply: replies A=80, B=0, C=80 leave C chosen.
            if (ping > 0 && ping <= m_pingMin)
            {
                m_pingMin = ping;
                m_pingMinServer = (string)data;
            }

            // Completion depends on counting every reply, so a server whose callback never fires
            // keeps the task running.
            if(m_pingsLeft == 0)
            {
                ServiceLocator<GameSettingsService>.Instance.Data.PvpServer = m_pingMinServer;
                ServiceLocator<GameSettingsService>.Instance.Data.PvpHomeServer = m_pingMinServer;
                ServiceLocator<GameSettingsService>.Instance.Save();
                ELNONEX.HTTPRequests.UpdateServerRegionRequest.Send(m_pingMinServer);

                if (ELNONEX.Utils.Services.Has<PingService>())
                {
                    ELNONEX.Utils.Services.Get<PingService>().StopRepeatedPing();
                    string ping_server = ELNONEX.Utils.Services.Get<CreateMatchService>().GetCurrentPingServerAddress();
                    if (!String.IsNullOrEmpty(ping_server))
                    {
                        // The repeating ping targets the match service's current ping server
                        // address with an argument of 5, and is skipped when that address is null
                        // or empty.
                        ELNONEX.Utils.Services.Get<PingService>().StartRepeatingPing(ping_server, 5);
                    }
                }

                Service.CountlyService countlyService = ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>();
                countlyService.SendResourcesCheckingFinish("select-closest-server");

                ChangeState(TaskState.Completed);
            }
        }

        private void RestartInit()
        {
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.EVENT_RESTART_INIT);
        }
    }
}
