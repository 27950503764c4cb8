using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.StateManagement
{
    /// <summary>
    /// Runs the lobby screens that must come before the lobby itself, one after another: screens
    /// queued by LobbyState_OnLobbyAbleToProcessTask and, on CheckAction, the level-up screen
    /// while a level reward is pending. A level-up screen is waited for until it closes (one with
    /// rewards ends in its reward screen, which sends no close: it is done once the last level
    /// has caught up); any other queued screen is opened and the queue goes on. When the queue
    /// is empty it sends Lobby_PreTaskFinish and Lobby_PreActionCtrlDone.
    /// </summary>
    public class LobbyPreActionCtrl
    {
        private Queue<LobbyState.ETask> m_tasks = new Queue<LobbyState.ETask>();
        private EventListener m_listener;
        private bool m_isWaitingLevelUp;
        private bool m_isWaitingLevelReward;

        public LobbyPreActionCtrl()
        {
            m_listener = new EventListener();
            m_listener.ListenForEvent(EGameEvents.LobbyState_OnLobbyAbleToProcessTask, OnLobbyAbleToProcessTask);
            m_listener.ListenForEvent(EGameEvents.UI_LevelUp_Close, OnLevelUpClose);
            m_listener.ListenForEvent(EGameEvents.MainGame_Update, OnUpdate);
        }

        /// <summary>
        /// Queues the level-up screen ahead of the rest when a level reward is pending, then runs
        /// the queue.
        /// </summary>
        public void CheckAction()
        {
            m_isWaitingLevelUp = false;

            if (Services.Get<PlayerManager>().GetLocalPlayer().IsShowLevelReward() && !m_tasks.Contains(LobbyState.ETask.LEVELUP))
            {
                Queue<LobbyState.ETask> tasks = new Queue<LobbyState.ETask>();
                tasks.Enqueue(LobbyState.ETask.LEVELUP);
                foreach (LobbyState.ETask task in m_tasks)
                {
                    tasks.Enqueue(task);
                }
                m_tasks = tasks;
            }

            RunNext();
        }

        public void Destroy()
        {
            m_listener.Destroy();
            m_tasks.Clear();
        }

        private EventResult OnLobbyAbleToProcessTask(object eventData)
        {
            m_tasks.Enqueue((LobbyState.ETask)eventData);
            if (!m_isWaitingLevelUp)
            {
                RunNext();
            }
            return null;
        }

        private EventResult OnLevelUpClose(object eventData)
        {
            if (m_isWaitingLevelUp)
            {
                m_isWaitingLevelUp = false;
                m_isWaitingLevelReward = false;
                RunNext();
            }
            return null;
        }

        private EventResult OnUpdate(object eventData)
        {
            if (m_isWaitingLevelReward && !Services.Get<PlayerManager>().GetLocalPlayer().IsShowLevelReward())
            {
                OnLevelUpClose(null);
            }
            return null;
        }

        private void RunNext()
        {
            while (m_tasks.Count > 0)
            {
                LobbyState.ETask task = m_tasks.Dequeue();
                Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_ChangeUITask, task);

                if (task == LobbyState.ETask.LEVELUP || task == LobbyState.ETask.TOURNAMENT_LEVEL_UP)
                {
                    m_isWaitingLevelUp = true;
                    m_isWaitingLevelReward = task == LobbyState.ETask.LEVELUP;
                    return;
                }
            }

            Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_PreTaskFinish);
            Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_PreActionCtrlDone);
        }
    }
}
