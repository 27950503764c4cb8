using ELNONEX.Event;
using ELNONEX.Networking.Messages;
using ELNONEX.Utils;

namespace ELNONEX.Networking.Client
{
    /// <summary>
    /// The client's line to the game server of a match: connects with the network layer, polls
    /// it every frame (MainGame_Update) so its messages arrive as game events, and sends the
    /// client's messages.
    /// </summary>
    public class DedicatedClient
    {
        /// <summary>
        /// Milliseconds between network layer updates.
        /// </summary>
        private const int UPDATE_TIME = 15;

        private NetLayer m_netLayer;
        private GameEventListener m_eventListener;

        public DedicatedClient()
        {
            m_netLayer = new NetLayer();
            m_eventListener = new GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.MainGame_Update, OnUpdate);
        }

        public void Init(string address, int port, string connectionKey)
        {
            Services.Get<NetworkDataManager>().ServerIP = address;
            Services.Get<NetworkDataManager>().roleType = NetworkDataManager.RoleType.Client;
            m_netLayer.Init(connectionKey, address, port, UPDATE_TIME);
        }

        private EventResult OnUpdate(object eventData)
        {
            Update();
            return null;
        }

        public void Update()
        {
            m_netLayer.Update();
        }

        public bool IsConnect()
        {
            return m_netLayer.IsConnect();
        }

        public void Disconnect()
        {
            m_netLayer.Stop();
        }

        public int GetLatency()
        {
            return m_netLayer.GetLatency();
        }

        public void SendInputCommand(InputCommand.Data data)
        {
            m_netLayer.SendInputCommand(data);
        }

        public void SendMainGameCreated()
        {
            m_netLayer.SendMainGameCreated();
        }

        public void SendLoadingTransitionFinish()
        {
            m_netLayer.SendLoadingTransitionFinish();
        }

        public void SendSkipReplay()
        {
            m_netLayer.SendSkipReplay();
        }

        public void SendEmojiRequest(ushort index)
        {
            m_netLayer.SendEmoji(index);
        }

        /// <summary>
        /// Leaving before the match starts ends the player's part in it, for a private room and a
        /// matchmade match alike.
        /// </summary>
        public void SendCancelPrivateMatch()
        {
            m_netLayer.SendCancelMatch();
        }

        public void SendCancelQuickMatch()
        {
            m_netLayer.SendCancelMatch();
        }

        public void SendTryAgainCustomMatch()
        {
            m_netLayer.SendTryAgainMatch();
        }

        public void SendAddAIForCustomMatch()
        {
            m_netLayer.SendAddAIforMatch();
        }

        public void SendDebugWin(ri.MainGame.TeamType team)
        {
            m_netLayer.SendDebugWin(team);
        }
    }
}
