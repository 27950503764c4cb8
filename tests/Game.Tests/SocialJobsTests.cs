// The lobby's social jobs (friends, chat, profiles, news center and announcements, share code, challenges and room links), played from the lobby against the game-server stand-in.
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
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
            // Fetches the social view through the UI manager by its prefab path; the tab screen
            // template is private, so it is read by reflection.
            var social = MainUiManager.Instance.GetView<ELNONEX.UI.Views.SocialUIView>(ELNONEX.UI.Tasks.SocialUITask.UI_PREFAB_PATH);
            var tabScreen = (TabScreen)typeof(ELNONEX.UI.Views.SocialUIView).GetField("m_tabScreenTemplate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(social);
            // One empty BaseTab per tab index 0 to 3, named Tab0 to Tab3, stands in for the art
            // that is not present.
            for (int tab = 0; tab < 4; ++tab)
            {
                // SetParent with false keeps the new object's local position, rotation and scale
                // as they are instead of adjusting them to keep its world position.
                new GameObject("Tab" + tab).AddComponent<BaseTab>().transform.SetParent(tabScreen.transform, false);
            }
            // The tabs are added after the tab screen has set up its toggles, so its private
            // ResetToggles is invoked to make it take in the new children.
            typeof(TabScreen).GetMethod("ResetToggles", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tabScreen, null);
        }

        /// <summary>
        /// Reads a private instance field looked up on the owner's runtime type. A private field
        /// declared only on a base class is not found, so GetField returns null and the call
        /// throws. The cast throws if the field holds another type.
        /// </summary>
        static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        [Fact]
        public void AnotherPlayersProfileOpenedFromTheFriendsScreenShowsTheirStats()
        {
            // A ranked event runs, and the rival has played 16 matches in it, won 12, at level 3.
            long now = GameServer.GameServerState.Now();
            // The event's window runs from 60000 before Now to 3600000 after it: a minute back and
            // an hour ahead when counted in milliseconds. So it is running while the test plays.
            var tournament = new JsonObject { ["id"] = 81, ["starttime"] = now - 60000, ["endtime"] = now + 3600000, ["translated"] = new JsonObject { ["name"] = "Cup" } };
            long rival = GameRun.Server.AddGuest("profile-rival", 2);
            GameRun.Server.Read(s =>
            {
                s.Events.Add(tournament);
                JsonObject data = s.Get(rival).Data;
                // With 12 won and 4 lost the profile should show 16 matches and 12 / 16 = 0.75,
                // printed as 75.00% with two decimals.
                data["won"] = 12;
                data["lost"] = 4;
                data["level"] = 3;
                data["event_tier"] = "tier_7";
                data["client__Country"] = "FR";
                return s;
            });
            try
            {
                Assert.NotNull(GameRun.StartInLobby("profile-viewer"));
                GiveSocialScreenItsTabs();
                // Opening the friends screen starts its requests. The rival is tapped only once
                // the HTTP manager has none left in flight, so the profile's requests are not
                // mixed with the screen's own.
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_HUD_FriendsButtonClicked);
                // The player taps the rival once the screen has settled.
                Assert.True(GameRun.StepUntil(() => !Services.Get<ELNONEX.HTTPRequests.HttpRequestManager>().IsProcessingRequests(), 300));
                Services.Get<EventManager>().SendEvent(EGameEvents.Friend_OnViewProfileClicked, rival);
                // The profile counts as loaded once any ProfileUI has a non-empty total-matches
                // text. Single below then also checks that exactly one profile is open.
                Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<ProfileUI>().Any(p => Field<UnityEngine.UI.Text>(p, "m_textTotalMatches").text != string.Empty), 300));

                ProfileUI profile = Object.FindObjectsOfType<ProfileUI>().Single();
                UnityEngine.UI.InputField name = Field<UnityEngine.UI.InputField>(profile, "m_inputPlayerName");
                Assert.Equal(GameRun.Server.Read(s => s.Get(rival).DisplayName), name.text);
                // The name field is for display only when the profile belongs to another player.
                Assert.False(name.interactable);
                Assert.Equal("FR", Field<UnityEngine.UI.Text>(profile, "m_textCountry").text);
                Assert.Equal("16", Field<UnityEngine.UI.Text>(profile, "m_textTotalMatches").text);
                Assert.Equal("75.00%", Field<UnityEngine.UI.Text>(profile, "m_textWinPercentage").text);
                Assert.Equal("3", Field<UnityEngine.UI.Text>(profile, "m_textLevel").text);
                // Then the favourite car (the rival's one car), and after it the stats rows.
                Assert.True(GameRun.StepUntil(() => Field<Transform>(profile, "m_statsUiRoot").childCount > 0, 300));
                Assert.Equal("Car 1 ", Field<UnityEngine.UI.Text>(profile, "m_textFaveCar").text);
            }
            finally
            {
                GameRun.Reset();
                GameRun.Server.Read(s => s.Events.Remove(tournament));
            }
        }

        [Fact]
        public void FriendSearchByNameListsThePlayersFound()
        {
            GameRun.Server.AddGuest("blaze-one", 2);
            GameRun.Server.AddGuest("blaze-two", 2);
            // Both display names contain "blaze" only when case is ignored, while the search text
            // is lower-case.
            GameRun.Server.Read(s => s.FindByDevice("blaze-one").Profile["appDisplayName"] = "Blaze");
            GameRun.Server.Read(s => s.FindByDevice("blaze-two").Profile["appDisplayName"] = "BlazeRunner");
            try
            {
                Assert.NotNull(GameRun.StartInLobby("blaze-seeker"));
                GiveSocialScreenItsTabs();
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_HUD_FriendsButtonClicked);
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_Friend_AddFriendClicked);
                ELNONEX.UI.FriendsUiInvitePage page = Object.FindObjectsOfType<ELNONEX.UI.FriendsUiInvitePage>().Single();
                // The player types a name and taps search, as the prefab binds the button.
                Field<UnityEngine.UI.Text>(page, "m_searchInputText").text = "blaze";
                page.OnSearchBtnClick();

                Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<ELNONEX.UI.FriendSearchUnit>().Length == 2, 300));
                // FindObjectsOfType returns objects in no defined order, so the names are sorted
                // before they are compared with the expected pair.
                Assert.Equal(new[] { "Blaze", "BlazeRunner" }, Object.FindObjectsOfType<ELNONEX.UI.FriendSearchUnit>().Select(u => Field<UnityEngine.UI.Text>(u, "m_friendName").text).OrderBy(n => n));
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void FriendOnlineOnTheStandInReadsOnlineAndPrivateChatWithThemOpens()
        {
            long me = GameRun.Server.AddGuest("online-me", 2);
            long friend = GameRun.Server.AddGuest("online-buddy", 2);
            GameRun.Server.Read(s =>
            {
                s.Get(me).Friends.Add(friend);
                s.Get(friend).Friends.Add(me);
                // The friend's client (another process) is on its realtime line.
                s.Get(friend).Online = true;
                return s;
            });
            try
            {
                Assert.NotNull(GameRun.StartInLobby("online-me"));
                GiveSocialScreenItsTabs();
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_HUD_FriendsButtonClicked);
                // Online status reaches the client some time after the friends screen opens, so
                // the test steps until the checker reports Online for the friend.
                Assert.True(GameRun.StepUntil(() => Services.Get<ELNONEX.Service.OnlineStatusChecker>().GetUserStatus(friend) == ELNONEX.Service.OnlineStatusChecker.UserStatus.Online, 300));
                // The friend's last activity is the time the status came (the server's time, in milliseconds).
                long now = Services.Get<ELNONEX.Networking.Realtime.RTAService>().GetServerEpocTime();
                // The access time must fall in the last minute of the realtime service's server
                // time; both values count in milliseconds.
                Assert.InRange(Services.Get<ELNONEX.Service.OnlineStatusChecker>().GetAccessTime(friend), now - 60000, now);

                // The friend's chat button, as the prefab binds it: the private room opens.
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_Friend_JoinChatRoom, friend);
                var friendsView = MainUiManager.Instance.GetView<ELNONEX.UI.Views.FriendsUIView>(ELNONEX.UI.Tasks.SocialUITask.FRIEND_UI_PREFAB_PATH);
                // The private room id is the two user ids with the smaller first, joined by an
                // underscore. For ids 12 and 7 it is "7_12", whichever player opens it.
                Assert.True(GameRun.StepUntil(() => friendsView.GetRoomID() == System.Math.Min(me, friend) + "_" + System.Math.Max(me, friend), 300));
            }
            finally
            {
                // The friend's online flag is cleared before the reset, so no later test sees this
                // guest as online.
                GameRun.Server.Read(s => s.Get(friend).Online = false);
                GameRun.Reset();
            }
        }

        [Fact]
        public void FriendRequestArrivingInTheLobbyIsShownInTheNewsCenterAndAcceptingItMakesBothFriends()
        {
            try
            {
                Assert.NotNull(GameRun.StartInLobby("news-to"));
                long me = GameRun.Server.Read(s => s.FindByDevice("news-to").UserId);
                long sender = GameRun.Server.AddGuest("news-from", 2);
                // The other player's client (another process) asks; the stand-in keeps the request and tells this player.
                string senderName = GameRun.Server.Read(s =>
                {
                    s.FriendRequests.Add(new JsonObject { ["sender"] = sender, ["recipient"] = me, ["timestamp"] = GameServer.GameServerState.NowText() });
                    return s.Get(sender).DisplayName;
                });
                GameRun.Server.Push(me, "me", "new_friend_invitation", new JsonObject { ["userId"] = sender, ["displayName"] = senderName });

                // A news-center row counts as shown once it is active and its name text is filled.
                // Single then checks that there is exactly one such row.
                Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<NewsCenterFriendRequestUI>().Any(r => r.gameObject.activeInHierarchy && Field<UnityEngine.UI.Text>(r, "m_textName").text != string.Empty), 300));
                NewsCenterFriendRequestUI request = Object.FindObjectsOfType<NewsCenterFriendRequestUI>().Single();
                Assert.Equal(senderName, Field<UnityEngine.UI.Text>(request, "m_textName").text);

                // The player taps accept: both are friends on the stand-in.
                UIEventListener.Get(Field<UnityEngine.UI.Button>(request, "m_buttonAccept").gameObject).OnPointerClick(null);
                Assert.True(GameRun.StepUntil(() => GameRun.Server.Read(s => s.Get(me).Friends.Contains(sender) && s.Get(sender).Friends.Contains(me)), 300));

                // The player opens the friends screen: its friend list, the page it shows first, has the new friend's row.
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_HUD_FriendsButtonClicked);
                Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<ELNONEX.UI.FriendUnit>().Any(u => u.gameObject.activeInHierarchy && Field<UnityEngine.UI.Text>(u, "m_friendName").text == senderName), 300));
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void AnnouncementButtonShowsTheStandInsNewsAndClosingItCountsTheView()
        {
            var news = new JsonObject
            {
                ["id"] = 31,
                ["language"] = "en",
                ["category"] = "event",
                ["timestamp"] = "2026-01-01T00:00:00.000Z",
                ["data"] = new JsonObject { ["max_views"] = 3, ["version"] = 0 },
                ["translated"] = new JsonObject { ["message"] = "Double coins weekend" },
            };
            GameRun.Server.Read(s => { s.News.Add(news); return s; });
            try
            {
                Assert.NotNull(GameRun.StartInLobby("news-reader"));
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_Lobby_AnnouncementClicked);
                Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<ELNONEX.UI.AnnouncementUi>().Length == 1, 120));
                ELNONEX.UI.AnnouncementUi announcement = Object.FindObjectsOfType<ELNONEX.UI.AnnouncementUi>()[0];
                Assert.Equal("Double coins weekend", Field<UnityEngine.UI.Text>(announcement, "Message").text);

                // The close button, as the prefab binds it.
                announcement.OnClose();
                Assert.True(GameRun.StepUntil(() => GameRun.Server.Read(s => s.FindByDevice("news-reader").NewsViews.ContainsKey(31)), 300));
                // One open and one close record exactly one view for news id 31, under its
                // max_views of 3.
                Assert.Equal(1, GameRun.Server.Read(s => s.FindByDevice("news-reader").NewsViews[31]));
            }
            finally
            {
                // The news item is removed after the reset so that it is not shown to later
                // players.
                GameRun.Reset();
                GameRun.Server.Read(s => s.News.Remove(news));
            }
        }

        [Fact]
        public void GoingToTheBackgroundSchedulesTheReturnRemindersAndComingBackCancelsThem()
        {
            try
            {
                Assert.NotNull(GameRun.StartInLobby("notify-guest"));
                // Pausing the host plays the application being sent to the background; the
                // reminders are scheduled right away, without a frame being stepped.
                Host.SetPaused(true);
                // Each reminder's delay is read in hours; the test requires 23, 47 and 71 to be
                // among them, and does not fix how many there are.
                var delays = Velnotia.Notifications.AndroidNotifications.Scheduled.Select(n => n.delay.TotalHours).ToList();
                Assert.Contains(23.0, delays);
                Assert.Contains(47.0, delays);
                Assert.Contains(71.0, delays);

                // On resume every pending reminder is cancelled, so the scheduled list must be
                // empty.
                Host.SetPaused(false);
                Assert.Empty(Velnotia.Notifications.AndroidNotifications.Scheduled);
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void ShareCodeScreenShowsThePlayersCodeAndAQrCodeEncodingIt()
        {
            try
            {
                Assert.NotNull(GameRun.StartInLobby("share-guest"));
                Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_ShareCodeClicked);
                // Lobby_GetCurrentState returns the lobby's current task as the event's response;
                // right after the click it must already be the share-code task.
                Assert.Equal(ELNONEX.StateManagement.LobbyState.ETask.SHARECODE, Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_GetCurrentState).Response);
                var view = MainUiManager.Instance.GetView<ELNONEX.UI.Views.ShareCodeView>(ELNONEX.UI.Tasks.ShareCodeTask.UI_PREFAB_PATH);
                ShareCodeUIElements elements = Field<ShareCodeUIElements>(view, "m_uiElements");
                // The QR texture is built some frames after the screen opens, so the test waits
                // for it before reading any text.
                Assert.True(GameRun.StepUntil(() => elements.RawImageQRCode.texture != null, 120));

                long me = GameRun.Server.Read(s => s.FindByDevice("share-guest").UserId);
                string code = GameRun.Server.Read(s => (string)s.FindByDevice("share-guest").Data["referral_code"]);
                Assert.Equal(code, elements.TextInviteCode.text);
                // The texture read back as a camera would: its QR code holds the source, the player and the code.
                var texture = (Texture2D)elements.RawImageQRCode.texture;
                // Only the red channel of each pixel is used as the 8-bit luminance of that pixel.
                byte[] luminance = texture.GetPixels32().Select(p => p.r).ToArray();
                // Gray8 means one byte per pixel, so the array must hold width times height bytes,
                // as GetPixels32 gives.
                var source = new ZXing.RGBLuminanceSource(luminance, texture.width, texture.height, ZXing.RGBLuminanceSource.BitmapFormat.Gray8);
                // HybridBinarizer turns the grey image into black and white by local thresholds,
                // and QRCodeReader decodes the symbol from that; it throws or returns null if no
                // code is found.
                ZXing.Result scanned = new ZXing.QrCode.QRCodeReader().decode(new ZXing.BinaryBitmap(new ZXing.Common.HybridBinarizer(source)));
                // The payload is a fixed prefix, the user id and the referral code, separated by
                // dollar signs. For user 42 with code K9 it would be INVITE_CODE$42$K9.
                Assert.Equal("INVITE_CODE$" + me + "$" + code, scanned.Text);
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void ScannedInviteCodeRedeemsTheReferralUnlessThePlayerWasReferredWhenItAsksForFriendship()
        {
            long referrer = GameRun.Server.AddGuest("referrer", 2);
            long referredBefore = GameRun.Server.AddGuest("referred-before", 2);
            string code = GameRun.Server.Read(s =>
            {
                // This guest is marked as already referred by the referrer, which takes it down
                // the second branch below.
                s.Get(referredBefore).Data["referred_by"] = referrer;
                return (string)s.Get(referrer).Data["referral_code"];
            });
            // The scanned text is built in the same format the share-code test reads out of the QR
            // image.
            string scanned = "INVITE_CODE$" + referrer + "$" + code;
            try
            {
                // On the share code screen the camera reads the referrer's code: the code is redeemed, and the screen
                // offers no second scan.
                Assert.NotNull(GameRun.StartInLobby("referred-now"));
                long me = GameRun.Server.Read(s => s.FindByDevice("referred-now").UserId);
                Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_ShareCodeClicked);
                var view = MainUiManager.Instance.GetView<ELNONEX.UI.Views.ShareCodeView>(ELNONEX.UI.Tasks.ShareCodeTask.UI_PREFAB_PATH);
                ShareCodeUIElements elements = Field<ShareCodeUIElements>(view, "m_uiElements");
                // The scan button is shown only once the share-code screen is ready, so the scan
                // is sent after it appears.
                Assert.True(GameRun.StepUntil(() => elements.GoButtonScan.activeSelf, 120));
                // Lobby_QRScanned carries the decoded text, as the camera would deliver it.
                Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_QRScanned, scanned);
                // Redeeming writes the referrer's id into referred_by on the scanning player's
                // server data.
                Assert.True(GameRun.StepUntil(() => GameRun.Server.Read(s => GameServer.StandInJson.Long(s.Get(me).Data["referred_by"])) == referrer, 300));
                // Once a code has been redeemed, the scan button is hidden.
                Assert.True(GameRun.StepUntil(() => !elements.GoButtonScan.activeSelf, 120));

                // A player referred before: the same code asks its owner for friendship instead.
                Assert.NotNull(GameRun.StartInLobby("referred-before"));
                Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_QRScanned, scanned);
                // For a player who was referred before, the same code only leaves a friend request
                // from that player to the code's owner; referred_by is left as it was.
                Assert.True(GameRun.StepUntil(() => GameRun.Server.Read(s => s.FriendRequests.Any(r => GameServer.StandInJson.Long(r["sender"]) == referredBefore && GameServer.StandInJson.Long(r["recipient"]) == referrer)), 300));
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void FriendReferredInTheLobbyIsListedOnTheFriendBonusTabAndTheGiftOfTheirLevelUpReachesTheBalance()
        {
            long referred = GameRun.Server.AddGuest("bonus-referred", 2);
            try
            {
                int served = GameRun.Server.RequestLog.Count;
                Assert.NotNull(GameRun.StartInLobby("bonus-referrer"));
                long me = GameRun.Server.Read(s => s.FindByDevice("bonus-referrer").UserId);
                // The gift is given only after the client has asked for its gift list and has no
                // request left in flight. That way the new gift reaches it as a live arrival and
                // not in the first list.
                Assert.True(GameRun.StepUntil(() => GameRun.Server.RequestLog.Skip(served).Any(r => r.Path.Contains("gifts/list")) && !Services.Get<ELNONEX.HTTPRequests.HttpRequestManager>().IsProcessingRequests(), 300));
                // When the gifts waiting at start are in, the friend's client (another process) redeems the player's code: the
                // stand-in gives the player the new_referral gift of referral_rewards' 10 bills, which the game claims as it
                // arrives, into its balance.
                GameRun.Server.Read(s =>
                {
                    // The friend's referred_by is set to this player, as redeeming the code would
                    // do.
                    s.Get(referred).Data["referred_by"] = me;
                    var bills = new JsonArray { new JsonObject { ["kind"] = "profile_inc", ["target"] = "hard_currency", ["data"] = "10" } };
                    return GameServer.GeneralApi.GiveGift(GameRun.Server, s.Get(me), "new_referral", bills, new JsonObject { ["user"] = referred });
                });
                // The gift is claimed as it arrives, so the local gold goes from 0 to 10 without
                // any tap.
                Assert.True(GameRun.StepUntil(() => Services.Get<PlayerManager>().GetLocalPlayer().Gold == 10, 300));
                Assert.True(GameRun.Server.Read(s => s.Get(me).Gifts.All(g => (bool)g["claimed"])));
                // The friend plays on: 100 xp take them to level 2, whose reward row pays the referrer 5 gold.
                JsonObject gift = GameRun.Server.Read(s =>
                {
                    GameServer.StandInJson.ApplyChange(s, s.Get(referred), new JsonObject { ["target"] = "xp", ["data"] = "100" });
                    return s.Get(me).Gifts.Single(g => (string)g["category"] == "referral_levelup");
                });

                // The friend-bonus tab lists the friend and offers the gift; its claim button, as the prefab binds it.
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_HUD_AchievementPressed, null);
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_ACHIEVEMENTS_ToggleFriendBonus, null);
                var view = Object.FindObjectsOfType<ELNONEX.UI.Views.AchievementsView>().Single();
                // The list is read once; the wait below sees rows that are added to this same list
                // object later.
                var rows = Field<System.Collections.Generic.List<ELNONEX.UI.SingleFriendBonusView>>(view, "m_friendBonusItem");
                Assert.True(GameRun.StepUntil(() => rows.Count == 1, 300));
                Assert.Equal(referred, rows[0].GetUserID());
                // The claim button carries the gift's id as its event data, and that data is sent
                // with the claim event, as a tap would send it.
                object claim = Field<RIButtonAction>(rows[0], "m_claimButton").EventData;
                Assert.Equal((int)gift["id"], claim);
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_ACHIEVEMENTS_FriendBonusClaimClicked, claim);

                // The level-up gift pays 5, so the gold goes from 10 to 15. The next check reads
                // the same total on the server.
                Assert.True(GameRun.StepUntil(() => Services.Get<PlayerManager>().GetLocalPlayer().Gold == 15, 300));
                Assert.Equal(15, GameRun.Server.Read(s => (int)s.Get(me).Data["hard_currency"]));
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void LatestLinesOfThePublicChannelShowInTheHudMiniChat()
        {
            long rival = GameRun.Server.AddGuest("mini-rival", 2);
            // Chat history keeps its text Base64-encoded UTF-8 and each sender as USER_ followed
            // by the user id; both lines share the same timestamp.
            var lines = new[] { "kick-off soon", "see you on the pitch" }.Select(text => new JsonObject
            {
                ["sender"] = "USER_" + rival,
                ["text"] = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text)),
                ["Timestamp"] = GameServer.GameServerState.Now(),
            }).ToList();
            GameRun.Server.Read(s =>
            {
                // The public channel's history may not exist yet, so it is created before the
                // lines are added.
                if (!s.ChatHistory.ContainsKey("Live_Public"))
                {
                    s.ChatHistory["Live_Public"] = new System.Collections.Generic.List<JsonObject>();
                }
                s.ChatHistory["Live_Public"].AddRange(lines);
                return s;
            });
            try
            {
                Assert.NotNull(GameRun.StartInLobby("mini-reader"));
                // The HUD's two mini chat lines (the launcher's art).
                var hudLines = Object.FindObjectsOfType<ELNONEX.UI.Views.MainHudView>().Single().MiniChatMessageViews;
                // The second HUD line holds the newer message and the first holds the one before
                // it.
                Assert.True(GameRun.StepUntil(() => hudLines[1].GetText() == "see you on the pitch", 300));
                Assert.Equal("kick-off soon", hudLines[0].GetText());
                // The sender name shown carries a colon and a space after the display name.
                Assert.Equal(GameRun.Server.Read(s => s.Get(rival).DisplayName) + ": ", hudLines[1].GetName());
                Assert.Equal(rival, hudLines[1].GetUserId());
            }
            finally
            {
                GameRun.Reset();
                // RemoveAll with lines.Contains removes just these two objects by reference and
                // leaves other tests' lines in place.
                GameRun.Server.Read(s => s.ChatHistory["Live_Public"].RemoveAll(lines.Contains));
            }
        }

        [Fact]
        public void ChatMicAsksForSpeechRecognitionAndRecordsNothingWhileItIsNotAllowed()
        {
            // A listener of its own counts the recording event; it is destroyed in the finally
            // block so it does not outlive the test.
            var recording = new ELNONEX.Event.EventListener();
            int recordings = 0;
            try
            {
                Assert.NotNull(GameRun.StartInLobby("mic-guest"));
                GiveSocialScreenItsTabs();
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_HUD_ChatPressed, "Live_Public");
                // The chat view opens on the channel named in the event, and the test waits until
                // an active view reports Live_Public.
                Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<ELNONEX.UI.Views.NewChatUiView>().Any(v => v.gameObject.activeSelf && v.CurrentChnnelId == "Live_Public"), 120));
                // Each ON_MICRO_CLICKED raised adds one to the count; the handler returns null.
                recording.ListenForEvent((int)EGameEvents.ON_MICRO_CLICKED, data => { ++recordings; return null; });

                // The mic button, as the prefab binds it: the device's recogniser is asked, and refuses.
                Services.Get<EventManager>().SendEvent(EGameEvents.ON_MICRO_ON_CLICKED);
                // The speech recognizer's authorization is Denied, and with that SpeechToText
                // refuses to record.
                Assert.Equal(KKSpeech.AuthorizationStatus.Denied, KKSpeech.SpeechRecognizer.GetAuthorizationStatus());
                Assert.False(Services.Get<ELNONEX.Service.SpeechToText>().CanRecord());
                // Zero means the mic press raised no recording event at all.
                Assert.Equal(0, recordings);
            }
            finally
            {
                recording.Destroy();
                GameRun.Reset();
            }
        }

        [Fact]
        public void FriendRequestSentFromTheSocialScreenIsListedForTheOtherGuest()
        {
            var logged = new System.Collections.Generic.List<string>();
            // Each log line is kept as its LogType name, a colon and the message, so a line logged
            // as an exception starts with "Exception".
            Application.LogCallback onLog = (condition, stackTrace, type) => logged.Add(type + ": " + condition);
            try
            {
                long otherId = GameRun.Server.AddGuest("friend-to", 2);
                Assert.NotNull(GameRun.StartInLobby("friend-from"));
                long senderId = GameRun.Server.Read(s => s.FindByDevice("friend-from").UserId);
                GiveSocialScreenItsTabs();
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_HUD_FriendsButtonClicked);
                var friendsView = MainUiManager.Instance.GetView<ELNONEX.UI.Views.FriendsUIView>(ELNONEX.UI.Tasks.SocialUITask.FRIEND_UI_PREFAB_PATH);
                // The friends view must already be shown and active right after the click, before
                // any frame is stepped.
                Assert.True(friendsView.IsShow && friendsView.gameObject.activeSelf);
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_Social_PlayerPopupAddFriendClicked, otherId);
                // Exactly one request from the sender to the other guest must exist; a second one
                // would also fail the check.
                Assert.True(GameRun.StepUntil(() => GameRun.Server.Read(s => s.FriendRequests.Count(r => (long)r["sender"] == senderId && (long)r["recipient"] == otherId)) == 1, 300));

                // Logging is captured only from here on, so only the second client's start and tab
                // opening are checked.
                Application.logMessageReceived += onLog;
                Assert.NotNull(GameRun.StartInLobby("friend-to"));
                // The second client must first hold the received request, and then have no HTTP
                // request in flight, before its screen is opened.
                Assert.True(GameRun.StepUntil(() => Services.Get<FriendsService>().GetReceivedFriendRequest().Any(r => r.sender.userId == senderId), 300));
                Assert.True(GameRun.StepUntil(() => !Services.Get<ELNONEX.HTTPRequests.HttpRequestManager>().IsProcessingRequests(), 300));

                // With no event running (the rank data is answered with defaults), the requests tab lists the sender;
                // entering the lobby and opening the tab log no exception.
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_HUD_FriendsButtonClicked);
                // One frame lets the friends screen set up before its tab is pressed; opened marks
                // where the tab's own log lines begin.
                Host.Step();
                int opened = logged.Count;
                // The requests tab is pressed through its Button's onClick, which is how the
                // prefab binds it.
                Object.FindObjectsOfType<RIButtonAction>().Single(b => b.name == "TabRequests").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                string senderName = GameRun.Server.Read(s => s.Get(senderId).DisplayName);
                Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<ELNONEX.UI.FriendRequestUnit>().Any(u => u.gameObject.activeInHierarchy && Field<UnityEngine.UI.Text>(u, "m_requestName").text == senderName), 300));
                // The test waits for this logged line among those written after the tab was
                // pressed; the next check requires that no line in the capture is an exception.
                Assert.True(GameRun.StepUntil(() => logged.Skip(opened).Any(line => line.Contains("Illegal Event id = 0")), 300));
                Assert.DoesNotContain(logged, line => line.StartsWith("Exception"));
            }
            finally
            {
                // The log handler is detached before the reset so it stops collecting once the
                // test is over.
                Application.logMessageReceived -= onLog;
                GameRun.Reset();
            }
        }

        [Fact]
        public void ChatLineSentOnThePublicChannelReachesTheChannelMaskedAndIsReadByTheNextPlayer()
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
                // Typing raises the field's change event (which masks a listed word) and the send button its own, as
                // the prefab binds them.
                chatView.m_inputField.text = "hello idiot lobby";
                Services.Get<EventManager>().SendEvent(EGameEvents.ON_MESSAGE_CHANGE);
                Services.Get<EventManager>().SendEvent(EGameEvents.ON_SEND_BUTTON_CLICKED);
                Assert.True(GameRun.StepUntil(() => GameRun.Server.Read(s => s.ChatHistory.ContainsKey("Live_Public") && s.ChatHistory["Live_Public"].Count > 0), 300));

                Assert.NotNull(GameRun.StartInLobby("chat-to"));
                // The next player reads the line with the listed word replaced by one star per
                // letter: five letters give five stars. Trim drops any surrounding whitespace.
                Assert.True(GameRun.StepUntil(() => { var c = Services.Get<ChatManager>().GetChannel("Live_Public"); return Enumerable.Range(0, c.GetNumMessages()).Any(i => c.GetMessage(i).userId == senderId && c.GetMessage(i).message.Trim() == "hello ***** lobby"); }, 300));
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void ChatLineSentByAnotherPlayerWhileTheChatScreenIsOpenAppearsOnIt()
        {
            long rival = GameRun.Server.AddGuest("chat-rival", 2);
            try
            {
                Assert.NotNull(GameRun.StartInLobby("chat-watcher"));
                GiveSocialScreenItsTabs();
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_HUD_ChatPressed, "Live_Public");
                Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<ELNONEX.UI.Views.NewChatUiView>().Any(v => v.gameObject.activeSelf && v.CurrentChnnelId == "Live_Public"), 120));
                var chatView = Object.FindObjectsOfType<ELNONEX.UI.Views.NewChatUiView>().Single();

                // The rival's client (another process) joins the channel on the chat line and says a line.
                using (var rivalLine = new System.Net.Sockets.TcpClient("127.0.0.1", GameRun.Server.ChatPort))
                {
                    var writer = new System.IO.StreamWriter(rivalLine.GetStream()) { AutoFlush = true };
                    // The lines follow the IRC protocol, each ending in CR LF: a nick, a user
                    // registration, joining the channel and a message to it.
                    writer.Write("NICK USER_" + rival + "\r\nUSER u 0 * :u\r\nJOIN #Live_Public\r\nPRIVMSG #Live_Public :goal of the week\r\n");
                    // The chat view's private list of message views must gain one whose data has
                    // the rival's id and the sent text.
                    Assert.True(GameRun.StepUntil(() => Field<System.Collections.Generic.List<ChatMessageUiView>>(chatView, "m_chatUIList").Any(m => m.SrcMessageData.msg.Trim() == "goal of the week" && m.SrcMessageData.userId == rival), 300));
                }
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
                // A new guest's profile name is Guest followed by its user id.
                Assert.Equal("Guest" + GameRun.Server.Read(s => s.FindByDevice("rename-guest").UserId), nameField.text);

                // The field's end-edit, as the prefab binds it.
                int served = GameRun.Server.RequestLog.Count;
                nameField.text = "Striker_7";
                // The focus-lost handler is what sends the new name, as the field's end-edit in
                // the prefab calls it.
                profile.OnInputPlayerNameFocusLost();

                // The server took the name, and the profile screen read the profile back.
                Assert.True(GameRun.StepUntil(() => GameRun.Server.RequestLog.Skip(served).SkipWhile(r => !r.Path.EndsWith("/profiles/me/username")).Any(r => r.Method == "GET" && r.Path.EndsWith("/profiles/me") && string.IsNullOrEmpty(r.Query)), 300));
                Assert.Equal("Striker_7", GameRun.Server.Read(s => s.FindByDevice("rename-guest").DisplayName));
                // The local player's name is updated from that read-back.
                Assert.Equal("Striker_7", Services.Get<PlayerManager>().GetLocalPlayer().Name);
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void FriendChallengedFromTheSocialScreenIsInvitedAndAcceptingJoinsTheChallengersRoom()
        {
            try
            {
                long challenger = GameRun.Server.AddGuest("challenge-from", 2);
                long friend = GameRun.Server.AddGuest("challenge-to", 2);
                GameRun.Server.Read(s =>
                {
                    s.Get(challenger).Friends.Add(friend);
                    s.Get(friend).Friends.Add(challenger);
                    // The challenger gets a name of its own before the client starts; the
                    // invitation popup later shows it.
                    s.Get(challenger).Profile["appDisplayName"] = "Challenger";
                    // The friend plays in the same region (a challenge across regions asks first).
                    s.Get(friend).MatchmakingRegion = "local";
                    s.Get(friend).Data["matchmaking_region"] = "local";
                    return s;
                });
                Assert.NotNull(GameRun.StartInLobby("challenge-from"));
                // The challenge is sent only after the local profile reports the local region.
                Assert.True(GameRun.StepUntil(() => Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.matchmaking_region == "local", 300));
                GiveSocialScreenItsTabs();
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_HUD_FriendsButtonClicked);
                // The popup's challenge button, as the prefab binds it, carries the friend's id.
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_Social_PlayerPopupChallengeClicked, friend);
                Assert.True(GameRun.StepUntil(() => CurrentTask() == ELNONEX.StateManagement.LobbyState.ETask.CREATE_MATCH, 300));
                string key = Services.Get<CreateMatchService>().GetMatchKey();
                JsonObject invitation = null;
                Assert.True(GameRun.StepUntil(() => (invitation = InvitationTo(friend, key)) != null, 300));

                // The friend's client (another process) is told while in the lobby: the invitation shows, and OK joins.
                Assert.NotNull(GameRun.StartInLobby("challenge-to"));
                GameRun.Server.Push(friend, "me", "challenge_invitation", invitation);
                Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<InviteRoomPopup>().Any(p => p.gameObject.activeInHierarchy), 300));
                InviteRoomPopup popup = Object.FindObjectsOfType<InviteRoomPopup>().Single();
                Assert.Equal("Challenger", popup.ProfileUserName.text);
                // Pressing OK joins the challenger's room, so the create-match task reopens with
                // the same key.
                popup.OnClickOK();
                Assert.True(GameRun.StepUntil(() => CurrentTask() == ELNONEX.StateManagement.LobbyState.ETask.CREATE_MATCH, 300));
                Assert.Equal(key, Services.Get<CreateMatchService>().GetMatchKey());
                Assert.Contains(friend, GameRun.Server.Read(s => ((JsonArray)s.Challenges[key]["invitees"]).Select(i => GameServer.StandInJson.Long(i["userId"])).ToList()));
            }
            finally
            {
                GameRun.Reset();
            }
        }

        [Fact]
        public void RoomLinkMadeByTheOwnerOpensTheRoomScreenOfAnotherGuestWhoJoinsIt()
        {
            try
            {
                GameRun.Server.AddGuest("link-owner", 2);
                GameRun.Server.AddGuest("link-joiner", 2);
                // The room jobs ask for a name of one's own first.
                GameRun.Server.Read(s => s.FindByDevice("link-owner").Profile["appDisplayName"] = "Owner");
                GameRun.Server.Read(s => s.FindByDevice("link-joiner").Profile["appDisplayName"] = "Joiner");
                Assert.NotNull(GameRun.StartInLobby("link-owner"));
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_Lobby_CreateMatchClicked);
                Assert.True(GameRun.StepUntil(() => CurrentTask() == ELNONEX.StateManagement.LobbyState.ETask.CREATE_MATCH, 300));
                string key = Services.Get<CreateMatchService>().GetMatchKey();
                // The link is built from the room's key with the game's own URL maker.
                string link = ELNONEX.Common.LaunchUrl.MakeRoomUrl(key);

                // The other guest opens the link: the device hands it to the scene's deep link receiver.
                Assert.NotNull(GameRun.StartInLobby("link-joiner"));
                long joiner = GameRun.Server.Read(s => s.FindByDevice("link-joiner").UserId);
                // A new receiver object is created in the scene, and the link is passed to its
                // handler as the device would hand it over.
                new GameObject("UnityDeeplinks").AddComponent<UnityDeeplinks>().onDeeplink(link);
                Assert.True(GameRun.StepUntil(() => CurrentTask() == ELNONEX.StateManagement.LobbyState.ETask.CREATE_MATCH, 300));
                Assert.Equal(key, Services.Get<CreateMatchService>().GetMatchKey());
                Assert.Contains(joiner, GameRun.Server.Read(s => ((JsonArray)s.Challenges[key]["invitees"]).Select(i => GameServer.StandInJson.Long(i["userId"])).ToList()));
                // After it is handled the stored launch URL is empty again, so the link is not
                // acted on a second time.
                Assert.Null(UnityDeeplinks.LaunchUrl);
            }
            finally
            {
                GameRun.Reset();
            }
        }

        /// <summary>The challenge_invitation the stand-in sent the user for the room, or null.</summary>
        static JsonObject InvitationTo(long userId, string key)
        {
            // The sent list is read under a lock on the list object itself.
            lock (GameRun.Server.Realtime.Sent)
            {
                // LastOrDefault picks the latest invitation that matches both the user and the
                // room key, so an older one for another room is skipped.
                JsonObject sent = GameRun.Server.Realtime.Sent.LastOrDefault(m => (string)m["topic"] == "challenge_invitation" && GameServer.StandInJson.Long(m["userId"]) == userId && (string)m["payload"]["key"] == key);
                // A JsonNode can belong to only one parent, so the payload is deep-cloned before
                // it is handed on to another push.
                return sent == null ? null : (JsonObject)sent["payload"].DeepClone();
            }
        }

        static ELNONEX.StateManagement.LobbyState.ETask CurrentTask()
        {
            // The response is cast straight to the task enum, so a response of any other type
            // throws here.
            return (ELNONEX.StateManagement.LobbyState.ETask)Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_GetCurrentState).Response;
        }

        [Fact]
        public void InviteIntoARoomTheServerNoLongerHoldsShowsTheServersErrorAndNotThatTheInviteWasSent()
        {
            try
            {
                long friend = GameRun.Server.AddGuest("invite-gone-friend", 2);
                GameRun.Server.AddGuest("invite-gone-owner", 2);
                GameRun.Server.Read(s => s.FindByDevice("invite-gone-owner").Profile["appDisplayName"] = "Owner");
                Assert.NotNull(GameRun.StartInLobby("invite-gone-owner"));
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_Lobby_CreateMatchClicked);
                Assert.True(GameRun.StepUntil(() => CurrentTask() == ELNONEX.StateManagement.LobbyState.ETask.CREATE_MATCH, 300));
                // The room closes on the server before the owner's invite reaches it.
                GameRun.Server.Read(s => s.Challenges.Remove(Services.Get<CreateMatchService>().GetMatchKey()));
                // Popups that are already open are noted, so the wait below looks only for a new
                // one.
                var shown = Object.FindObjectsOfType<DialoguePopup>().Where(p => p.gameObject.activeInHierarchy).ToList();
                Services.Get<CreateMatchService>().InvitePlayerInMyRoom(friend);
                Assert.True(GameRun.StepUntil(() => Object.FindObjectsOfType<DialoguePopup>().Any(p => p.gameObject.activeInHierarchy && !shown.Contains(p)), 300));
                // Thirty more frames give any later status message time to appear.
                GameRun.StepUntil(() => false, 30);
                string sent = LocalizationManager.Localize((int)ELNONEX.HTTPRequests.TextId.MSG_INVITE_SENT);
                // The invite-sent text is taken from localization, and no active status message
                // may show it.
                Assert.DoesNotContain(Object.FindObjectsOfType<StatusNotifMessage>(), m => m.gameObject.activeInHierarchy && m.m_textMessage.text == sent);
            }
            finally
            {
                GameRun.Reset();
            }
        }
    }
}
