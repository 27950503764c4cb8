// Stand-in for the game's servers (which can't be had): the routes of the General backend (auth,
// accounts, profiles, inventory, appdata, connections, gifts, achievements, chat, iap, push,
// coupons, daily reward), answered from and into the stand-in's in-memory state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// Binds HTTP methods and route templates to handler methods on the StandInServer; no route is
    /// answered until Register has been called. Most handlers read the body or query from the
    /// ApiRequest, get the caller through RequireAccount, and change the GameServerState that the
    /// State property fetches from the server on each access. Failures are thrown as ApiError
    /// values. The gift, achievement, purchase, coupon and calendar check-in routes grant rewards
    /// by passing each change to StandInJson.ApplyChange and return what was applied. Other players
    /// are told of friend and gift events through the server's Push, and most views are returned as
    /// deep clones of the stored JSON.
    /// </summary>
    public class GeneralApi
    {
        private readonly StandInServer m_server;

        public GeneralApi(StandInServer server)
        {
            m_server = server;
        }

        private GameServerState State
        {
            get { return m_server.State; }
        }

        public void Register()
        {
            m_server.Map("POST", "auth/sessions/device/{platform}", DeviceAuth);
            m_server.Map("POST", "auth/sessions/social/{network}", SocialAuth);
            m_server.Map("POST", "accounts/social/{network}", LinkSocial);
            m_server.Map("POST", "accounts/reset", ResetAccount);
            m_server.Map("POST", "accounts/location/me", SetLocation);
            m_server.Map("POST", "accounts/status/follow", Follow);

            m_server.Map("GET", "profiles/me", GetMyProfile);
            m_server.Map("POST", "profiles/me", SetMyProfile);
            m_server.Map("POST", "profiles/me/username", ChangeUserName);
            m_server.Map("GET", "profiles/users", GetUsers);
            m_server.Map("GET", "profiles/users/{userId}", GetUser);
            m_server.Map("GET", "profiles/query", QueryUsers);

            m_server.Map("GET", "inventory/all", GetInventory);
            m_server.Map("GET", "inventory/items", GetInventoryItems);
            m_server.Map("GET", "inventory/users/{userId}", GetUserInventory);

            m_server.Map("GET", "appdata/data", GetAppData);
            m_server.Map("GET", "appdata/news", GetNews);
            m_server.Map("POST", "appdata/news", ViewNews);
            m_server.Map("GET", "appdata/events/calendar", GetEvents);

            m_server.Map("GET", "connections/me", GetFriends);
            m_server.Map("POST", "connections/me", SendFriendRequest);
            m_server.Map("DELETE", "connections/me/{userId}", DeleteFriend);
            m_server.Map("GET", "connections/me/pending", GetPendingFriendRequests);
            m_server.Map("POST", "connections/me/pending/{userId}", RespondToFriendRequest);

            m_server.Map("GET", "gifts/list", GetGifts);
            m_server.Map("POST", "gifts/claim", ClaimGifts);
            m_server.Map("POST", "gifts/discard", DiscardGifts);

            m_server.Map("GET", "achievements/list", GetAchievements);
            m_server.Map("POST", "achievements/unlock", UnlockAchievements);

            m_server.Map("GET", "chat/{channel}", GetChatHistory);

            m_server.Map("GET", "iap/catalog/{store}", GetIapCatalog);
            m_server.Map("POST", "iap/fulfill/{store}", FulfillPurchase);
            m_server.Map("POST", "push/subscriptions", SubscribePush);
            m_server.Map("POST", "coupons/me", RedeemCoupon);
            m_server.Map("POST", "economy/daily_reward/claim", ClaimDailyReward);
        }

        // ------------------------------------------------------------------ views

        public static JsonObject Session(Account account, bool newUser)
        {
            return new JsonObject
            {
                ["sessionToken"] = account.SessionToken,
                ["userId"] = account.UserId.ToString(CultureInfo.InvariantCulture),
                ["newUser"] = newUser,
                ["newAppUser"] = newUser,
                ["serverTime"] = GameServerState.Now(),
                ["name"] = account.DisplayName,
                ["description"] = string.Empty,
                ["details"] = new JsonObject { ["app_url_android"] = string.Empty, ["app_url_ios"] = string.Empty },
            };
        }

        public static JsonObject FriendUser(Account account)
        {
            return new JsonObject
            {
                ["userId"] = account.UserId,
                ["username"] = (string)account.Profile["username"],
                ["email"] = (string)account.Profile["email"],
                ["avatar"] = (string)account.Profile["avatar"],
                ["appDisplayName"] = account.DisplayName,
            };
        }

        /// <summary>A user's status as the online-status and query routes return it.</summary>
        public static JsonObject UserStatus(Account account)
        {
            return new JsonObject
            {
                ["userId"] = account.UserId,
                ["appDisplayName"] = account.DisplayName,
                ["online"] = account.Online,
                ["accessTime"] = account.AccessTime,
                ["data"] = new JsonObject
                {
                    ["in_match"] = account.InMatch,
                    ["disable_challenges"] = StandInJson.Bool(account.Data["disable_challenges"]) ? "true" : "false",
                    ["matchmaking_region"] = account.MatchmakingRegion ?? string.Empty,
                },
            };
        }

        /// <summary>An inventory item with the owner's units when asked for.</summary>
        public static JsonObject ItemView(JsonObject item, Account owner, bool includeOwnerData)
        {
            var view = (JsonObject)item.DeepClone();
            List<JsonObject> units = null;
            if (owner != null)
            {
                owner.Inventory.TryGetValue(StandInJson.Int(item["id"]), out units);
            }
            int amount = units == null ? 0 : units.Sum(u => StandInJson.Int(u["amount"]));
            view["owned"] = amount > 0;
            view["ownedAmount"] = amount;
            if (includeOwnerData)
            {
                view["owner_data"] = StandInJson.Array(units ?? new List<JsonObject>());
            }
            return view;
        }

        private static JsonObject Items(IEnumerable<JsonObject> items, Account owner, bool includeOwnerData)
        {
            return new JsonObject { ["items"] = StandInJson.Array(items.Select(i => ItemView(i, owner, includeOwnerData))) };
        }

        // ------------------------------------------------------------------ auth and accounts

        private JsonNode DeviceAuth(ApiRequest request)
        {
            string deviceId = StandInJson.Str(request.BodyValue("deviceId"));
            if (string.IsNullOrEmpty(deviceId))
            {
                throw ApiError.BadRequest("bad_request", "deviceId is missing");
            }
            Account account = State.FindByDevice(deviceId);
            bool newUser = false;
            if (account == null)
            {
                if (!StandInJson.Bool(request.BodyValue("autoSignup")))
                {
                    throw ApiError.NotFound("account");
                }
                account = State.CreateAccount();
                account.DeviceId = deviceId;
                newUser = true;
            }
            account.SessionToken = Guid.NewGuid().ToString("N");
            return Session(account, newUser);
        }

        private JsonNode SocialAuth(ApiRequest request)
        {
            string token = StandInJson.Str(request.BodyValue("socialToken"));
            if (string.IsNullOrEmpty(token))
            {
                throw ApiError.BadRequest("bad_social_token");
            }
            Account account = State.FindBySocialToken(token);
            bool newUser = false;
            if (account == null)
            {
                if (!StandInJson.Bool(request.BodyValue("autoSignup")))
                {
                    throw ApiError.NotFound("account");
                }
                account = State.CreateAccount();
                account.SocialToken = token;
                newUser = true;
            }
            account.SessionToken = Guid.NewGuid().ToString("N");
            return Session(account, newUser);
        }

        private JsonNode LinkSocial(ApiRequest request)
        {
            Account account = request.RequireAccount();
            string token = StandInJson.Str(request.BodyValue("socialToken"));
            Account other = State.FindBySocialToken(token);
            if (other != null && other != account && StandInJson.Str(request.BodyValue("migrate"), "no") == "no")
            {
                throw ApiError.BadRequest("already_linked", "the social account belongs to another user");
            }
            if (other != null && other != account)
            {
                other.SocialToken = null;
            }
            account.SocialToken = token;
            return true;
        }

        private JsonNode ResetAccount(ApiRequest request)
        {
            Account account = request.RequireAccount();
            Account fresh = State.CreateAccount();
            State.Accounts.Remove(fresh.UserId);
            account.Profile["data"] = fresh.Profile["data"].DeepClone();
            account.Inventory = fresh.Inventory;
            account.Gifts.Clear();
            account.UnlockedAchievements.Clear();
            return true;
        }

        private JsonNode SetLocation(ApiRequest request)
        {
            Account account = request.RequireAccount();
            account.Data["latitude"] = StandInJson.Str(request.BodyValue("latitude"));
            account.Data["longitude"] = StandInJson.Str(request.BodyValue("longitude"));
            return true;
        }

        private JsonNode Follow(ApiRequest request)
        {
            Account account = request.RequireAccount();
            var actions = request.BodyValue("actions") as JsonArray;
            if (actions != null)
            {
                foreach (JsonObject action in actions.OfType<JsonObject>())
                {
                    List<long> users = StandInJson.Longs(action["users"]);
                    if (StandInJson.Str(action["action"]) == "follow")
                    {
                        account.Following.AddRange(users.Where(u => !account.Following.Contains(u)));
                    }
                    else
                    {
                        account.Following.RemoveAll(users.Contains);
                    }
                }
            }
            return true;
        }

        // ------------------------------------------------------------------ profiles

        private JsonNode GetMyProfile(ApiRequest request)
        {
            Account account = request.RequireAccount();
            if (request.QueryValue("fields") == "achievements")
            {
                return AchievementProfile(account);
            }
            return account.Profile.DeepClone();
        }

        private static JsonObject AchievementProfile(Account account)
        {
            return new JsonObject
            {
                ["userId"] = account.UserId,
                ["username"] = (string)account.Profile["username"],
                ["autoUsername"] = (bool)account.Profile["autoUsername"],
                ["appDisplayName"] = account.DisplayName,
                ["accessTime"] = account.AccessTime,
                ["data"] = new JsonObject { ["achievements"] = account.Data["achievements"] == null ? new JsonObject() : account.Data["achievements"].DeepClone() },
            };
        }

        /// <summary>Stores the fields under "data" into the profile's data; a top-level
        /// appDisplayName or username renames the player.</summary>
        private JsonNode SetMyProfile(ApiRequest request)
        {
            Account account = request.RequireAccount();
            var body = request.Body as JsonObject;
            if (body == null)
            {
                throw ApiError.BadRequest("bad_request", "body is missing");
            }
            var data = body["data"] as JsonObject;
            int booked = StandInJson.Int(account.Data["client__lastCheckinMonth"]) == DateTime.Now.Month ? StandInJson.Int(account.Data["client__lastCheckinCount"]) : 0;
            if (data != null)
            {
                foreach (var field in data)
                {
                    account.Data[field.Key] = field.Value == null ? null : field.Value.DeepClone();
                }
                if (data["client__lastCheckinCount"] != null)
                {
                    CheckIn(account, booked);
                }
            }
            foreach (string name in new[] { "appDisplayName", "username", "avatar", "email" })
            {
                string value = StandInJson.Str(body[name]);
                if (value != null)
                {
                    account.Profile[name] = value;
                    if (name == "appDisplayName")
                    {
                        account.Profile["autoAppDisplayName"] = false;
                    }
                    if (name == "username")
                    {
                        account.Profile["autoUsername"] = false;
                    }
                }
            }
            return account.Data.DeepClone();
        }

        /// <summary>A check-in the client books (its count this month rising) on a day not checked in yet: the day's
        /// calendar rewards are granted and the day is kept as the profile's calendar.</summary>
        private void CheckIn(Account account, int booked)
        {
            int count = StandInJson.Int(account.Data["client__lastCheckinCount"]);
            DateTime today = DateTime.Today;
            JsonNode last = account.Data["calendar"]?["lastCheckin"];
            if (count <= booked || StandInJson.Int(account.Data["client__lastCheckinMonth"]) != today.Month
                || (last != null && StandInJson.Int(last["year"]) == today.Year && StandInJson.Int(last["month"]) == today.Month && StandInJson.Int(last["day"]) == today.Day))
            {
                return;
            }
            string text;
            JsonArray rewards = State.AppData.TryGetValue("calendar_" + today.ToString("MM_yyyy"), out text) ? JsonNode.Parse(text)[count.ToString()] as JsonArray : null;
            foreach (JsonObject change in rewards?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
            {
                StandInJson.ApplyChange(State, account, change);
            }
            account.Data["calendar"] = new JsonObject { ["lastCheckin"] = new JsonObject { ["year"] = today.Year, ["month"] = today.Month, ["day"] = today.Day }, ["checkinCounter"] = count };
        }

        /// <summary>profiles/me/username: the name the player chose becomes the name others see
        /// (appDisplayName); answers the profile.</summary>
        private JsonNode ChangeUserName(ApiRequest request)
        {
            Account account = request.RequireAccount();
            string name = StandInJson.Str(request.BodyValue("username"));
            if (string.IsNullOrEmpty(name))
            {
                throw ApiError.BadRequest("bad_request", "username is missing");
            }
            account.Profile["appDisplayName"] = name;
            account.Profile["autoAppDisplayName"] = false;
            return account.Profile.DeepClone();
        }

        /// <summary>profiles/users?ids=1,2&amp;fields=a,b: each user's profile with the asked data
        /// fields, plus the online/in-match status fields.</summary>
        private JsonNode GetUsers(ApiRequest request)
        {
            List<long> ids = StandInJson.IdList(request.QueryValue("ids"));
            string fields = request.QueryValue("fields");
            var result = new JsonArray();
            foreach (long id in ids)
            {
                Account account = State.Get(id);
                if (account != null)
                {
                    result.Add(UserView(account, fields));
                }
            }
            return result;
        }

        private static JsonObject UserView(Account account, string fields)
        {
            JsonObject view = UserStatus(account);
            foreach (var field in account.Profile)
            {
                if (field.Key != "data")
                {
                    view[field.Key] = field.Value == null ? null : field.Value.DeepClone();
                }
            }
            var data = (JsonObject)view["data"];
            IEnumerable<string> names = string.IsNullOrEmpty(fields)
                ? account.Data.Select(f => f.Key).ToList()
                : fields.Split(',').Select(f => f.Trim());
            foreach (string name in names)
            {
                if (name == "in_match" || name == "disable_challenges" || name == "matchmaking_region")
                {
                    continue;
                }
                JsonNode value = account.Data[name];
                data[name] = value == null ? null : value.DeepClone();
            }
            return view;
        }

        private JsonNode GetUser(ApiRequest request)
        {
            long id;
            long.TryParse(request.Value("userId"), out id);
            Account account = State.Get(id);
            if (account == null)
            {
                throw ApiError.NotFound("profile");
            }
            if (request.QueryValue("fields") == "achievements")
            {
                return AchievementProfile(account);
            }
            return UserView(account, request.QueryValue("fields"));
        }

        /// <summary>profiles/query?name=... finds players by display name; ?nearby=... returns the
        /// players who are online (the stand-in keeps no distances).</summary>
        private JsonNode QueryUsers(ApiRequest request)
        {
            Account me = request.RequireAccount();
            string name = request.QueryValue("name");
            IEnumerable<Account> found = State.Accounts.Values.Where(a => a != me);
            if (name != null)
            {
                found = found.Where(a => a.DisplayName.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0
                    || ((string)a.Profile["username"]).IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0);
            }
            else
            {
                found = found.Where(a => a.Online);
            }
            return StandInJson.Array(found.Select(UserStatus));
        }

        // ------------------------------------------------------------------ inventory

        /// <summary>The catalogue items of a tag filter; with a session each carries the player's
        /// units, without one (the dedicated server's requests) the catalogue alone.</summary>
        private JsonNode GetInventory(ApiRequest request)
        {
            Account account = request.Account;
            string tags = request.QueryValue("tags");
            int offset = request.QueryInt("offset", 0);
            int max = request.QueryInt("max", int.MaxValue);
            IEnumerable<JsonObject> items = State.Catalogue.Where(i => GameServerState.MatchesTags(i, tags)).Skip(offset).Take(max);
            return Items(items, account, request.QueryValue("includeOwnerData") == "1");
        }

        private JsonNode GetInventoryItems(ApiRequest request)
        {
            Account account = request.Account;
            var skus = (request.QueryValue("skus") ?? string.Empty).Split(',').Select(s => s.Trim()).ToList();
            IEnumerable<JsonObject> items = State.Catalogue.Where(i => skus.Contains((string)i["sku"], StringComparer.OrdinalIgnoreCase) || skus.Contains((StandInJson.Int(i["id"])).ToString()));
            return Items(items, account, request.QueryValue("includeOwnerData") == "1");
        }

        private JsonNode GetUserInventory(ApiRequest request)
        {
            long id;
            long.TryParse(request.Value("userId"), out id);
            Account owner = State.Get(id);
            if (owner == null)
            {
                throw ApiError.NotFound("user");
            }
            string tags = request.QueryValue("tags");
            IEnumerable<JsonObject> items = State.Catalogue.Where(i => GameServerState.MatchesTags(i, tags) && owner.Inventory.ContainsKey(StandInJson.Int(i["id"])));
            return Items(items, owner, request.QueryValue("includeOwnerData") == "1");
        }

        // ------------------------------------------------------------------ appdata

        /// <summary>appdata/data?names=a,b: each known section's JSON text under its name.</summary>
        private JsonNode GetAppData(ApiRequest request)
        {
            var result = new JsonObject();
            foreach (string name in (request.QueryValue("names") ?? string.Empty).Split(','))
            {
                string text;
                if (State.AppData.TryGetValue(name.Trim(), out text))
                {
                    result[name.Trim()] = text;
                }
            }
            return result;
        }

        private JsonNode GetNews(ApiRequest request)
        {
            Account account = request.RequireAccount();
            var categories = (request.QueryValue("catFilter") ?? string.Empty).Split(',').Where(c => c.Length > 0).ToList();
            var result = new JsonArray();
            foreach (JsonObject news in State.News)
            {
                if (categories.Count > 0 && !categories.Contains(StandInJson.Str(news["category"], string.Empty)))
                {
                    continue;
                }
                var view = (JsonObject)news.DeepClone();
                int views;
                account.NewsViews.TryGetValue(StandInJson.Int(news["id"]), out views);
                view["viewsCount"] = views;
                result.Add(view);
            }
            return result;
        }

        private JsonNode ViewNews(ApiRequest request)
        {
            Account account = request.RequireAccount();
            var views = request.BodyValue("views") as JsonArray;
            if (views != null)
            {
                foreach (JsonObject view in views.OfType<JsonObject>())
                {
                    int id = StandInJson.Int(view["id"]);
                    int count;
                    account.NewsViews.TryGetValue(id, out count);
                    account.NewsViews[id] = count + 1;
                }
            }
            return true;
        }

        /// <summary>Tournament events whose end lies ahead (range now_future), at most max.</summary>
        private JsonNode GetEvents(ApiRequest request)
        {
            long now = GameServerState.Now();
            int max = request.QueryInt("max", 20);
            IEnumerable<JsonObject> events = State.Events;
            if (request.QueryValue("range", "now_future") == "now_future")
            {
                events = events.Where(e => StandInJson.Long(e["endtime"], long.MaxValue) >= now);
            }
            return StandInJson.Array(events.Take(max).Select(e => Participation((JsonObject)e.DeepClone(), request.Account)));
        }

        /// <summary>The asking player's standing in the event: tier (the number of event_tier, 10 the lowest) and wins.</summary>
        private static JsonObject Participation(JsonObject tournament, Account account)
        {
            if (account != null)
            {
                int tier;
                string tierName = StandInJson.Str(account.Data["event_tier"], string.Empty);
                tournament["participationData"] = new JsonObject
                {
                    ["tier"] = int.TryParse(new string(tierName.Where(char.IsDigit).ToArray()), out tier) ? tier : 10,
                    ["wins"] = StandInJson.Int(account.Data["event_" + tournament["id"] + "_won"]),
                };
            }
            return tournament;
        }

        // ------------------------------------------------------------------ friends

        private JsonNode GetFriends(ApiRequest request)
        {
            Account account = request.RequireAccount();
            var result = new JsonArray();
            foreach (long id in account.Friends)
            {
                Account friend = State.Get(id);
                if (friend != null)
                {
                    result.Add(new JsonObject
                    {
                        ["user"] = FriendUser(friend),
                        ["via"] = "game",
                        ["created"] = GameServerState.NowText(),
                        ["accessTime"] = friend.AccessTime,
                    });
                }
            }
            return result;
        }

        private static JsonObject FriendRequestView(GameServerState state, JsonObject friendRequest)
        {
            Account sender = state.Get(StandInJson.Long(friendRequest["sender"]));
            Account recipient = state.Get(StandInJson.Long(friendRequest["recipient"]));
            return new JsonObject
            {
                ["sender"] = sender == null ? null : FriendUser(sender),
                ["recipient"] = recipient == null ? null : FriendUser(recipient),
                ["timestamp"] = StandInJson.Str(friendRequest["timestamp"]),
            };
        }

        private JsonNode GetPendingFriendRequests(ApiRequest request)
        {
            Account account = request.RequireAccount();
            string filter = request.QueryValue("filter");
            IEnumerable<JsonObject> pending = State.FriendRequests.Where(r =>
                (filter != "sent" && StandInJson.Long(r["recipient"]) == account.UserId)
                || (filter != "received" && StandInJson.Long(r["sender"]) == account.UserId));
            return StandInJson.Array(pending.Select(r => FriendRequestView(State, r)));
        }

        private JsonNode SendFriendRequest(ApiRequest request)
        {
            Account account = request.RequireAccount();
            long recipientId = StandInJson.Long(request.BodyValue("recipientId"));
            Account recipient = State.Get(recipientId);
            if (recipient == null || recipient == account)
            {
                throw ApiError.BadRequest("bad_user", "no such user to befriend");
            }
            if (account.Friends.Contains(recipientId))
            {
                throw ApiError.BadRequest("already_friends");
            }
            bool exists = State.FriendRequests.Any(r => StandInJson.Long(r["sender"]) == account.UserId && StandInJson.Long(r["recipient"]) == recipientId);
            if (!exists)
            {
                State.FriendRequests.Add(new JsonObject { ["sender"] = account.UserId, ["recipient"] = recipientId, ["timestamp"] = GameServerState.NowText() });
            }
            m_server.Push(recipientId, "me", "new_friend_invitation", new JsonObject { ["userId"] = account.UserId, ["displayName"] = account.DisplayName });
            return true;
        }

        private JsonNode RespondToFriendRequest(ApiRequest request)
        {
            Account account = request.RequireAccount();
            long senderId;
            long.TryParse(request.Value("userId"), out senderId);
            JsonObject pending = State.FriendRequests.FirstOrDefault(r => StandInJson.Long(r["sender"]) == senderId && StandInJson.Long(r["recipient"]) == account.UserId);
            if (pending == null)
            {
                throw ApiError.BadRequest("bad_invitation", "no pending request from this user");
            }
            State.FriendRequests.Remove(pending);
            Account sender = State.Get(senderId);
            bool accept = StandInJson.Str(request.BodyValue("operation")) == "accept";
            if (accept && sender != null)
            {
                if (!account.Friends.Contains(senderId))
                {
                    account.Friends.Add(senderId);
                }
                if (!sender.Friends.Contains(account.UserId))
                {
                    sender.Friends.Add(account.UserId);
                }
                m_server.Push(senderId, "me", "friend_invitation_accepted", new JsonObject { ["userId"] = account.UserId, ["displayName"] = account.DisplayName });
                m_server.Push(senderId, "me", "friended", new JsonObject { ["userId"] = account.UserId, ["displayName"] = account.DisplayName });
            }
            else
            {
                m_server.Push(senderId, "me", "friend_invitation_rejected", new JsonObject { ["userId"] = account.UserId, ["displayName"] = account.DisplayName });
            }
            return true;
        }

        /// <summary>DELETE connections/me/{userId}: unfriends, or withdraws a pending request either way.</summary>
        private JsonNode DeleteFriend(ApiRequest request)
        {
            Account account = request.RequireAccount();
            long otherId;
            long.TryParse(request.Value("userId"), out otherId);
            Account other = State.Get(otherId);
            int removedRequests = State.FriendRequests.RemoveAll(r =>
                (StandInJson.Long(r["sender"]) == account.UserId && StandInJson.Long(r["recipient"]) == otherId)
                || (StandInJson.Long(r["sender"]) == otherId && StandInJson.Long(r["recipient"]) == account.UserId));
            bool wasFriend = account.Friends.Remove(otherId);
            if (other != null)
            {
                other.Friends.Remove(account.UserId);
                var payload = new JsonObject { ["userId"] = account.UserId, ["displayName"] = account.DisplayName };
                if (wasFriend)
                {
                    m_server.Push(otherId, "me", "unfriended", payload);
                }
                else if (removedRequests > 0)
                {
                    m_server.Push(otherId, "me", "friend_invitation_canceled", payload);
                }
            }
            return true;
        }

        // ------------------------------------------------------------------ gifts

        /// <summary>Gifts not yet claimed or discarded; ?categories=a,b and ?claimed=true|false filter them.</summary>
        private JsonNode GetGifts(ApiRequest request)
        {
            Account account = request.RequireAccount();
            var categories = (request.QueryValue("categories") ?? string.Empty).Split(',').Where(c => c.Length > 0).ToList();
            string claimed = request.QueryValue("claimed", "false");
            IEnumerable<JsonObject> gifts = account.Gifts.Where(g => !StandInJson.Bool(g["discarded"]));
            gifts = gifts.Where(g => StandInJson.Bool(g["claimed"]) == (claimed == "true"));
            if (categories.Count > 0)
            {
                gifts = gifts.Where(g => categories.Contains(StandInJson.Str(g["category"], string.Empty)));
            }
            return StandInJson.Array(gifts);
        }

        /// <summary>Claims gifts by id: {gifts: [the gifts with the changes applied]}.</summary>
        private JsonNode ClaimGifts(ApiRequest request)
        {
            Account account = request.RequireAccount();
            List<long> ids = StandInJson.Longs(request.BodyValue("ids"));
            var result = new JsonArray();
            foreach (JsonObject gift in account.Gifts.Where(g => ids.Contains(StandInJson.Long(g["id"])) && !StandInJson.Bool(g["claimed"]) && !StandInJson.Bool(g["discarded"])).ToList())
            {
                var applied = new JsonArray();
                var changes = gift["changes"] as JsonArray;
                if (changes != null)
                {
                    foreach (JsonObject change in changes.OfType<JsonObject>())
                    {
                        applied.Add(StandInJson.ApplyChange(State, account, change));
                    }
                }
                gift["claimed"] = true;
                var view = (JsonObject)gift.DeepClone();
                view["changes"] = applied;
                result.Add(view);
            }
            return new JsonObject { ["gifts"] = result };
        }

        private JsonNode DiscardGifts(ApiRequest request)
        {
            Account account = request.RequireAccount();
            List<long> ids = StandInJson.Longs(request.BodyValue("ids"));
            var result = new JsonArray();
            foreach (JsonObject gift in account.Gifts.Where(g => ids.Contains(StandInJson.Long(g["id"])) && !StandInJson.Bool(g["claimed"])))
            {
                gift["discarded"] = true;
                result.Add(gift.DeepClone());
            }
            return result;
        }

        /// <summary>Gives a user a gift and tells him on his RTA line (new_gift); for tests and the
        /// server's own rewards.</summary>
        public static JsonObject GiveGift(StandInServer server, Account account, string category, JsonArray changes, JsonObject data = null)
        {
            var gift = new JsonObject
            {
                ["id"] = (int)server.State.NewId(),
                ["category"] = category,
                ["claimed"] = false,
                ["created"] = GameServerState.NowText(),
                ["data"] = data ?? new JsonObject(),
                ["changes"] = changes ?? new JsonArray(),
            };
            account.Gifts.Add(gift);
            server.Push(account.UserId, "me", "new_gift", new JsonObject { ["id"] = gift["id"].DeepClone(), ["category"] = category, ["gift_data"] = gift["data"].DeepClone() });
            return gift;
        }

        /// <summary>Raises an account's level; each level passed whose xp_levels_reward_new row pays the
        /// referrer gives the account's referrer a referral_levelup gift of those bills.</summary>
        public static void LevelUp(StandInServer server, Account account, int level)
        {
            int from = StandInJson.Int(account.Data["level"], 1);
            account.Data["level"] = level;
            Account referrer = server.State.Get(StandInJson.Long(account.Data["referred_by"]));
            if (referrer == null)
            {
                return;
            }
            foreach (JsonNode row in (JsonArray)JsonNode.Parse(server.State.AppData["xp_levels_reward_new"])["levels"])
            {
                int bills = StandInJson.Int(row["referrer_bills"]);
                if (StandInJson.Int(row["level"]) > from && StandInJson.Int(row["level"]) <= level && bills > 0)
                {
                    var change = new JsonObject { ["kind"] = "add", ["target"] = "hard_currency", ["data"] = bills.ToString(CultureInfo.InvariantCulture) };
                    GiveGift(server, referrer, "referral_levelup", new JsonArray { change }, new JsonObject { ["user"] = account.UserId });
                }
            }
        }

        // ------------------------------------------------------------------ achievements

        private JsonNode GetAchievements(ApiRequest request)
        {
            Account account = request.RequireAccount();
            var result = new JsonArray();
            foreach (JsonObject achievement in State.Achievements)
            {
                var view = (JsonObject)achievement.DeepClone();
                string unlocked;
                account.UnlockedAchievements.TryGetValue(StandInJson.Int(achievement["id"]), out unlocked);
                view["unlockedTime"] = unlocked;
                result.Add(view);
            }
            return result;
        }

        /// <summary>Unlocks achievements by id and grants their changes; an id already unlocked
        /// answers already_unlocked.</summary>
        private JsonNode UnlockAchievements(ApiRequest request)
        {
            Account account = request.RequireAccount();
            List<long> ids = StandInJson.Longs(request.BodyValue("ids"));
            var applied = new JsonArray();
            bool any = false;
            foreach (long id in ids)
            {
                JsonObject achievement = State.Achievements.FirstOrDefault(a => StandInJson.Long(a["id"]) == id);
                if (achievement == null)
                {
                    throw ApiError.BadRequest("bad_achievement", "no achievement " + id);
                }
                if (account.UnlockedAchievements.ContainsKey((int)id))
                {
                    continue;
                }
                if (!RequirementsMet(account, StandInJson.Str(achievement["name"])))
                {
                    throw ApiError.BadRequest("requirements_not_met", "achievement " + id);
                }
                any = true;
                account.UnlockedAchievements[(int)id] = GameServerState.NowText();
                var changes = achievement["changes"] as JsonArray;
                if (changes != null)
                {
                    foreach (JsonObject change in changes.OfType<JsonObject>())
                    {
                        applied.Add(StandInJson.ApplyChange(State, account, change));
                    }
                }
            }
            if (!any && ids.Count > 0)
            {
                throw ApiError.BadRequest("already_unlocked");
            }
            return new JsonObject { ["changes"] = applied };
        }

        /// <summary>The appdata achievement's requirements that the profile holds: counts reached, a rank or tier
        /// (1 the best) held at or above it.</summary>
        private bool RequirementsMet(Account account, string name)
        {
            string text;
            JsonArray datas = State.AppData.TryGetValue("achievements", out text) ? JsonNode.Parse(text)["datas"] as JsonArray : null;
            JsonObject requirements = datas?.OfType<JsonObject>().FirstOrDefault(d => StandInJson.Str(d["achievementname"]) == name)?["requirements"] as JsonObject;
            var fields = new Dictionary<string, string>
            {
                ["matches_won"] = "won", ["win_streak"] = "client__maxWonStreak", ["won_car_count"] = "client__wonCarCount",
                ["friend_matches_started"] = "client__friendMatchesStarted", ["car_level_up"] = "client__maxCarLevel",
                ["car_count_level_10"] = "client__Level10CarCount", ["career_level_played"] = "client__careerModePlayedTimes",
                ["rank"] = "client__tournamentRank", ["tier"] = "client__tournamentTier",
            };
            foreach (KeyValuePair<string, JsonNode> requirement in requirements ?? new JsonObject())
            {
                int needed = StandInJson.Int(requirement.Value), held = fields.ContainsKey(requirement.Key) ? StandInJson.Int(account.Data[fields[requirement.Key]]) : needed;
                if (needed != 0 && (requirement.Key == "rank" || requirement.Key == "tier" ? held == 0 || held > needed : held < needed))
                {
                    return false;
                }
            }
            return true;
        }

        // ------------------------------------------------------------------ chat, iap, push, coupons, daily reward

        /// <summary>chat/{channel}?max=n: the channel's last n lines, newest first.</summary>
        private JsonNode GetChatHistory(ApiRequest request)
        {
            string channel = request.Value("channel");
            int max = request.QueryInt("max", 15);
            List<JsonObject> history;
            State.ChatHistory.TryGetValue(channel, out history);
            history = history ?? new List<JsonObject>();
            return new JsonObject
            {
                ["channel"] = channel,
                ["history"] = StandInJson.Array(history.Skip(Math.Max(0, history.Count - max)).Reverse()),
            };
        }

        private JsonNode GetIapCatalog(ApiRequest request)
        {
            return State.IapCatalog.DeepClone();
        }

        /// <summary>A purchase is fulfilled only for a receipt a test registered in
        /// State.ValidReceipts; any other receipt is refused, as the store answers unpaid.</summary>
        private JsonNode FulfillPurchase(ApiRequest request)
        {
            Account account = request.RequireAccount();
            string receipt = StandInJson.Str(request.BodyValue("receipt"));
            string sku = StandInJson.Str(request.BodyValue("sku"));
            if (receipt == null || !State.ValidReceipts.Remove(receipt))
            {
                throw ApiError.BadRequest("bad_receipt", "the receipt was not verified");
            }
            var applied = new JsonArray();
            JsonArray changes;
            if (State.IapProducts.TryGetValue(sku ?? string.Empty, out changes))
            {
                foreach (JsonObject change in changes.OfType<JsonObject>())
                {
                    applied.Add(StandInJson.ApplyChange(State, account, change));
                }
            }
            State.Purchases.Add(new JsonObject { ["userId"] = account.UserId, ["sku"] = sku, ["receipt"] = receipt });
            return new JsonObject { ["changes"] = applied, ["error"] = null };
        }

        private JsonNode SubscribePush(ApiRequest request)
        {
            Account account = request.RequireAccount();
            account.Data["push_token"] = StandInJson.Str(request.BodyValue("token"));
            account.Data["push_disabled"] = StandInJson.Bool(request.BodyValue("disabled"));
            return true;
        }

        private JsonNode RedeemCoupon(ApiRequest request)
        {
            Account account = request.RequireAccount();
            string code = StandInJson.Str(request.BodyValue("code"), string.Empty);
            JsonArray changes;
            if (!State.Coupons.TryGetValue(code, out changes))
            {
                throw ApiError.BadRequest("bad_coupon", "unknown coupon code");
            }
            var used = account.Data["used_coupons"] as JsonArray;
            if (used == null)
            {
                used = new JsonArray();
                account.Data["used_coupons"] = used;
            }
            if (used.Any(u => StandInJson.Str(u) == code))
            {
                throw ApiError.BadRequest("coupon_used", "coupon already used");
            }
            used.Add(code);
            var applied = new JsonArray();
            foreach (JsonObject change in changes.OfType<JsonObject>())
            {
                applied.Add(StandInJson.ApplyChange(State, account, change));
            }
            return new JsonObject { ["changes"] = applied };
        }

        /// <summary>The daily reward of the daily_reward_settings section (hard_currency every
        /// duration minutes; the claim times in seconds, as the game reads them); claiming early answers too_early.</summary>
        private JsonNode ClaimDailyReward(ApiRequest request)
        {
            Account account = request.RequireAccount();
            JsonObject settings = null;
            string text;
            if (State.AppData.TryGetValue("daily_reward_settings", out text))
            {
                settings = JsonNode.Parse(text) as JsonObject;
            }
            int reward = settings == null ? 0 : StandInJson.Int(settings["hard_currency"]);
            long duration = (settings == null ? 1440 : StandInJson.Long(settings["duration"], 1440)) * 60;
            long now = GameServerState.Now() / 1000;
            long last = StandInJson.Long(account.Data["last_reward_claimed"]);
            if (last > 0 && now < last + duration)
            {
                throw ApiError.BadRequest("too_early", "the daily reward is not due yet");
            }
            account.Data["last_reward_claimed"] = now;
            account.Data["hard_currency"] = StandInJson.Int(account.Data["hard_currency"]) + reward;
            return new JsonObject { ["rewarded_hard_currency"] = reward, ["next_reward"] = now + duration };
        }
    }
}
