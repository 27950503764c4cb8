// The lobby's social jobs (friends, chat, name edit), played from the lobby against the game-server stand-in.
using System.Linq;
using System.Reflection;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SocialJobsTests
    {
        /// <summary>The social screen's prefab holds its four tabs (chat, friends, match, system) under its tab screen; the art is not in the tree, so the test gives them.</summary>
        static void GiveSocialScreenItsTabs()
        {
            var social = MainUiManager.Instance.GetView<ELNONEX.UI.Views.SocialUIView>(ELNONEX.UI.Tasks.SocialUITask.UI_PREFAB_PATH);
            var tabScreen = (TabScreen)typeof(ELNONEX.UI.Views.SocialUIView).GetField("m_tabScreenTemplate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(social);
            for (int tab = 0; tab < 4; ++tab)
            {
                new GameObject("Tab" + tab).AddComponent<BaseTab>().transform.SetParent(tabScreen.transform, false);
            }
            typeof(TabScreen).GetMethod("ResetToggles", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tabScreen, null);
        }

        [Fact]
        public void FriendRequestSentFromTheSocialScreenIsListedForTheOtherGuest()
        {
            try
            {
                long otherId = GameRun.Server.AddGuest("friend-to", 2);
                Assert.NotNull(GameRun.StartInLobby("friend-from"));
                long senderId = GameRun.Server.Read(s => s.FindByDevice("friend-from").UserId);
                GiveSocialScreenItsTabs();
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_HUD_FriendsButtonClicked);
                var friendsView = MainUiManager.Instance.GetView<ELNONEX.UI.Views.FriendsUIView>(ELNONEX.UI.Tasks.SocialUITask.FRIEND_UI_PREFAB_PATH);
                Assert.True(friendsView.IsShow && friendsView.gameObject.activeSelf);
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_Social_PlayerPopupAddFriendClicked, otherId);
                Assert.True(GameRun.StepUntil(() => GameRun.Server.Read(s => s.FriendRequests.Count(r => (long)r["sender"] == senderId && (long)r["recipient"] == otherId)) == 1, 300));

                Assert.NotNull(GameRun.StartInLobby("friend-to"));
                Assert.True(GameRun.StepUntil(() => Services.Get<FriendsService>().GetReceivedFriendRequest().Any(r => r.sender.userId == senderId), 300));
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void ChatLineSentOnThePublicChannelReachesTheChannelAndIsReadByTheNextPlayer()
        {
            try
            {
                Assert.NotNull(GameRun.StartInLobby("chat-from"));
                long senderId = GameRun.Server.Read(s => s.FindByDevice("chat-from").UserId);
                Assert.True(GameRun.StepUntil(() => GameRun.Server.Chat.Members("Live_Public").Contains("USER_" + senderId), 300));
                GiveSocialScreenItsTabs();
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_HUD_ChatPressed, "Live_Public");
                Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<ELNONEX.UI.Views.NewChatUiView>().Any(v => v.gameObject.activeSelf && v.CurrentChnnelId == "Live_Public"), 120));
                var chatView = Object.FindObjectsOfType<ELNONEX.UI.Views.NewChatUiView>().Single();
                // Typing raises the field's change event and the send button its own, as the prefab binds them.
                chatView.m_inputField.text = "hello lobby";
                Services.Get<EventManager>().SendEvent(EGameEvents.ON_MESSAGE_CHANGE);
                Services.Get<EventManager>().SendEvent(EGameEvents.ON_SEND_BUTTON_CLICKED);
                Assert.True(GameRun.StepUntil(() => GameRun.Server.Read(s => s.ChatHistory.ContainsKey("Live_Public") && s.ChatHistory["Live_Public"].Count > 0), 300));

                // The other player's client is another process: it starts with no chat manager of the first.
                Services.Reset<ChatManager>();
                Assert.NotNull(GameRun.StartInLobby("chat-to"));
                Assert.True(GameRun.StepUntil(() => { var c = Services.Get<ChatManager>().GetChannel("Live_Public"); return Enumerable.Range(0, c.GetNumMessages()).Any(i => c.GetMessage(i).userId == senderId && c.GetMessage(i).message.Trim() == "hello lobby"); }, 300));
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void NameEnteredOnTheProfileBecomesTheProfileNameOnTheServer()
        {
            try
            {
                Assert.NotNull(GameRun.StartInLobby("rename-guest"));
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_HUD_ProfilePressed);
                Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<ProfileUI>().Length == 1, 120));
                ProfileUI profile = Object.FindObjectsOfType<ProfileUI>()[0];
                var nameField = (UnityEngine.UI.InputField)typeof(ProfileUI).GetField("m_inputPlayerName", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(profile);
                Assert.Equal("Guest" + GameRun.Server.Read(s => s.FindByDevice("rename-guest").UserId), nameField.text);

                // The field's end-edit, as the prefab binds it.
                int served = GameRun.Server.RequestLog.Count;
                nameField.text = "Striker_7";
                profile.OnInputPlayerNameFocusLost();

                // The server took the name, and the profile screen read the profile back.
                Assert.True(GameRun.StepUntil(() => GameRun.Server.RequestLog.Skip(served).SkipWhile(r => !r.Path.EndsWith("/profiles/me/username")).Any(r => r.Method == "GET" && r.Path.EndsWith("/profiles/me") && string.IsNullOrEmpty(r.Query)), 300));
                Assert.Equal("Striker_7", GameRun.Server.Read(s => s.FindByDevice("rename-guest").DisplayName));
                Assert.Equal("Striker_7", Services.Get<PlayerManager>().GetLocalPlayer().Name);
            }
            finally
            {
                GameRun.Reset();
            }
        }
    }
}
