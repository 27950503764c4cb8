// Stand-in for the game's servers (which can't be had): the routes of the Game backend
// (matchmaking mm/* and matchmaker/*, challenges, economy, cards, matches, leaderboards, players,
// ftue, and the dedicated server's server/matches/*), answered from and into the in-memory state.
// Matchmaking and challenges push their progress to the players' RTA lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class GameApi
    {
        private readonly StandInServer m_server;

        public GameApi(StandInServer server)
        {
            m_server = server;
        }

        private GameServerState State
        {
            get { return m_server.State; }
        }

        public void Register()
        {
            m_server.Map("GET", "mm/info", GetMatchmakingInfo);
            m_server.Map("GET", "matchmaker/info", GetMatchmakingInfo);
            m_server.Map("POST", "mm/me", SetMatchmakingMe);
            m_server.Map("POST", "mm/quick", r => StartMatchmaking(r, "quick"));
            m_server.Map("POST", "mm/ranked", r => StartMatchmaking(r, "ranked"));
            m_server.Map("GET", "mm/quick/stats", r => MatchmakingStats(r, "quick"));
            m_server.Map("GET", "mm/ranked/stats", r => MatchmakingStats(r, "ranked"));
            m_server.Map("POST", "mm/ready", MatchmakingReady);
            m_server.Map("POST", "mm/cancel", CancelMatchmaking);
            m_server.Map("POST", "mm/team/invite", TeamInvite);
            m_server.Map("POST", "mm/team/respond", TeamRespond);
            m_server.Map("POST", "mm/team/leave", TeamLeave);
            m_server.Map("POST", "mm/team/remove", TeamRemove);
            m_server.Map("GET", "mm/team/{invitedBy}", TeamInfo);

            m_server.Map("POST", "matchmaker/quick", DirectMatch);
            m_server.Map("POST", "matchmaker/rooms", DirectMatch);
            m_server.Map("POST", "matchmaker/events/{eventId}", DirectMatch);
            m_server.Map("GET", "matchmaker/player_count/{arenaId}", PlayerCount);
            m_server.Map("GET", "matchmaker/challenges", GetMyChallenges);
            m_server.Map("GET", "matchmaker/challenges/{id}", GetChallengeById);

            m_server.Map("POST", "challenges/my", CreateChallenge);
            m_server.Map("POST", "challenges/my/{key}", UpdateChallenge);
            m_server.Map("DELETE", "challenges/my/{key}", CancelChallenge);
            m_server.Map("GET", "challenges", GetOpenChallenges);
            m_server.Map("GET", "challenges/{key}", GetChallenge);
            m_server.Map("POST", "challenges/joined/{key}", JoinChallenge);
            m_server.Map("DELETE", "challenges/joined/{key}", LeaveChallenge);
            m_server.Map("POST", "challenges/invites/{key}", InviteToChallenge);
            m_server.Map("DELETE", "challenges/invites/{key}", DeclineChallenge);
            m_server.Map("POST", "challenges/players/{key}", UpdateChallengePlayers);
            m_server.Map("POST", "challenges/subscribed/{key}", r => Subscribe(r, true));
            m_server.Map("DELETE", "challenges/subscribed/{key}", r => Subscribe(r, false));

            m_server.Map("POST", "economy/inventory/{sku}", BuyInventory);
            m_server.Map("POST", "economy/gacha/{sku}", OpenGacha);
            m_server.Map("POST", "economy/cars/upgrade/{unitId}", UpgradeCar);
            m_server.Map("POST", "economy/cars/sell/{itemId}", SellCar);
            m_server.Map("POST", "economy/cars/repair/{unitId}", RepairCar);
            m_server.Map("POST", "economy/garage/buy_slot", BuyGarageSlot);
            m_server.Map("POST", "economy/purchase", ExchangeCurrency);
            m_server.Map("POST", "economy/arenas/unlock", UnlockArena);
            m_server.Map("POST", "economy/chests/{position}/{action}", ChestAction);
            m_server.Map("POST", "economy/minigame/{mode}/{action}", MiniGameCoins);

            m_server.Map("POST", "cards/decks", ExpandCardDecks);
            m_server.Map("POST", "cards/{sku}", UpgradeCard);
            m_server.Map("POST", "cards/{sku}/use", r => UseCard(r, true));
            m_server.Map("DELETE", "cards/{sku}/use", r => UseCard(r, false));

            m_server.Map("GET", "matches/arenas", GetArenas);
            m_server.Map("POST", "matches/streak/end", EndStreak);
            m_server.Map("POST", "matches/streak/save", SaveStreak);
            m_server.Map("POST", "matches/cars/{carId}", UseCar);
            m_server.Map("POST", "matches/events/tickets", GetTickets);

            m_server.Map("GET", "leaderboards/list", ListLeaderboards);
            m_server.Map("GET", "leaderboards/friends/{name}", FriendsLeaderboard);
            m_server.Map("GET", "leaderboards/friends/event/{eventId}", EventLeaderboard);
            m_server.Map("GET", "leaderboards/events/{eventId}", EventLeaderboard);
            m_server.Map("GET", "leaderboards/top/events/{eventId}", EventLeaderboard);
            m_server.Map("GET", "leaderboards/players/event/{eventId}", EventPlayersLeaderboard);
            m_server.Map("GET", "leaderboards/{name}", Leaderboard);

            m_server.Map("POST", "players/in_match", SetInMatch);
            m_server.Map("POST", "players/nudge", Nudge);
            m_server.Map("GET", "players/replays", r => Replays(r, false));
            m_server.Map("POST", "players/replays", r => Replays(r, true));
            m_server.Map("GET", "players/invites", r => Invites(r, false));
            m_server.Map("POST", "players/invites", r => Invites(r, true));
            m_server.Map("POST", "players/referral_code", UseReferralCode);

            m_server.Map("POST", "ftue/progress", FtueProgress);
            m_server.Map("POST", "ftue/reset", FtueReset);
            m_server.Map("POST", "ftue/career", FtueCareer);

            m_server.Map("POST", "server/matches/start", ServerMatchStart);
            m_server.Map("POST", "server/matches/end", ServerMatchEnd);
        }

        // ------------------------------------------------------------------ matchmaking

        private JsonObject QueueEntryOf(long userId)
        {
            return State.MatchmakingQueue.FirstOrDefault(e => StandInJson.Longs(e["players"]).Contains(userId));
        }

        private JsonNode GetMatchmakingInfo(ApiRequest request)
        {
            // The dedicated server asks without a session: it gets the locations alone.
            JsonObject entry = request.Account == null ? null : QueueEntryOf(request.Account.UserId);
            return new JsonObject
            {
                ["locations"] = StandInJson.Array(State.Locations),
                ["defaultLocation"] = State.Locations.Count > 0 ? StandInJson.Str(State.Locations[0]["name"]) : string.Empty,
                ["pendingDomain"] = entry == null ? string.Empty : StandInJson.Str(entry["matchDomain"]),
            };
        }

        /// <summary>mm/me sets the player's matchmaking region or whether he takes challenges, and
        /// tells the users who follow him.</summary>
        private JsonNode SetMatchmakingMe(ApiRequest request)
        {
            Account account = request.RequireAccount();
            var status = new JsonObject();
            string region = StandInJson.Str(request.BodyValue("region"));
            if (region != null)
            {
                account.MatchmakingRegion = region;
                account.Data["matchmaking_region"] = region;
                status["matchmaking_region"] = region;
            }
            if (request.BodyValue("disableChallenges") != null)
            {
                bool disable = StandInJson.Bool(request.BodyValue("disableChallenges"));
                account.Data["disable_challenges"] = disable;
                status["disable_challenges"] = disable;
            }
            if (status.Count > 0)
            {
                m_server.Realtime.PushStatus(account, status);
            }
            return true;
        }

        private static JsonObject PlayerData(JsonNode data, Account account)
        {
            var result = data is JsonObject ? (JsonObject)data.DeepClone() : new JsonObject();
            if (result["SelectCarId"] == null)
            {
                result["SelectCarId"] = StandInJson.Int(account.Data["client__selectedCarId"]);
            }
            if (result["PlayerName"] == null)
            {
                result["PlayerName"] = account.DisplayName;
            }
            if (result["SelectedTopperSku"] == null)
            {
                result["SelectedTopperSku"] = StandInJson.Str(account.Data["client__selectedTopperSku"], string.Empty);
            }
            if (result["SelectedWheelSku"] == null)
            {
                result["SelectedWheelSku"] = StandInJson.Str(account.Data["client__selectedWheelSku"], string.Empty);
            }
            return result;
        }

        /// <summary>Queues the player (and the teammates of his matchmaking team), tells them
        /// matchmaking_started, then matches the queue.</summary>
        private JsonNode StartMatchmaking(ApiRequest request, string kind)
        {
            Account account = request.RequireAccount();
            if (QueueEntryOf(account.UserId) != null)
            {
                throw ApiError.BadRequest("already_matchmaking", "the player is already matchmaking");
            }
            int wager = StandInJson.Int(request.BodyValue("wager"));
            string matchType = kind == "quick" && wager > 0 ? "wager" : kind;
            var players = new List<long> { account.UserId };
            var playerData = new JsonObject { [account.UserId.ToString(CultureInfo.InvariantCulture)] = PlayerData(request.BodyValue("hostData"), account) };
            JsonObject team;
            if (State.Teams.TryGetValue(account.UserId, out team))
            {
                foreach (JsonObject member in ((JsonArray)team["members"]).OfType<JsonObject>())
                {
                    long memberId = StandInJson.Long(member["userId"]);
                    Account mate = State.Get(memberId);
                    if (memberId != account.UserId && mate != null)
                    {
                        players.Add(memberId);
                        playerData[memberId.ToString(CultureInfo.InvariantCulture)] = PlayerData(member["data"], mate);
                    }
                }
            }
            string location = StandInJson.Str(request.BodyValue("location"), string.Empty);
            int teamSize = Math.Max(1, StandInJson.Int(request.BodyValue("teamSize"), 2));
            var entry = new JsonObject
            {
                ["matchDomain"] = "mm-" + State.NewId(),
                ["matchType"] = matchType,
                ["location"] = location,
                ["teamSize"] = teamSize,
                ["wager"] = wager,
                ["eventId"] = StandInJson.Int(request.BodyValue("eventId")),
                ["players"] = StandInJson.Array(players.Select(p => (JsonNode)p)),
                ["playerData"] = playerData,
                ["queued"] = GameServerState.Now(),
            };
            State.MatchmakingQueue.Add(entry);
            var started = new JsonObject
            {
                ["location"] = location,
                ["matchDomain"] = entry["matchDomain"].DeepClone(),
                ["playerGroup"] = StandInJson.Array(players.Select(p => (JsonNode)p)),
                ["teamSize"] = teamSize,
                ["wager"] = wager,
                ["matchType"] = matchType,
            };
            foreach (long player in players)
            {
                m_server.Push(player, "me", "matchmaking_started", started);
            }
            MatchQueue();
            return new JsonObject { ["matchDomain"] = entry["matchDomain"].DeepClone() };
        }

        private static string QueueKind(JsonObject entry)
        {
            return string.Join("|", entry["matchType"], entry["location"], entry["teamSize"], entry["wager"], entry["eventId"]);
        }

        /// <summary>Makes a pending match of queued players of one kind once there are
        /// PlayersPerMatch of them (at most two teams' worth), and asks each to get ready.</summary>
        private void MatchQueue()
        {
            foreach (var group in State.MatchmakingQueue.Where(e => e["matchId"] == null).GroupBy(QueueKind).ToList())
            {
                int teamSize = StandInJson.Int(group.First()["teamSize"], 2);
                var chosen = new List<JsonObject>();
                int count = 0;
                foreach (JsonObject entry in group)
                {
                    int size = ((JsonArray)entry["players"]).Count;
                    if (count + size > teamSize * 2)
                    {
                        continue;
                    }
                    chosen.Add(entry);
                    count += size;
                }
                if (count < Math.Min(m_server.PlayersPerMatch, teamSize * 2) || count == 0)
                {
                    continue;
                }
                string matchId = "match-" + State.NewId();
                var sides = new JsonArray { new JsonArray(), new JsonArray() };
                var ready = new JsonObject();
                foreach (JsonObject entry in chosen)
                {
                    var side = (JsonArray)sides[((JsonArray)sides[0]).Count + StandInJson.Longs(entry["players"]).Count <= teamSize ? 0 : 1];
                    foreach (long player in StandInJson.Longs(entry["players"]))
                    {
                        side.Add(new JsonObject { ["userId"] = player, ["data"] = entry["playerData"][player.ToString(CultureInfo.InvariantCulture)].DeepClone() });
                        ready[player.ToString(CultureInfo.InvariantCulture)] = false;
                    }
                    entry["matchId"] = matchId;
                }
                var match = new JsonObject
                {
                    ["matchId"] = matchId,
                    ["sides"] = sides,
                    ["ready"] = ready,
                    ["domains"] = StandInJson.Array(chosen.Select(e => e["matchDomain"])),
                };
                State.PendingMatches[matchId] = match;
                var pending = new JsonObject { ["matchId"] = matchId, ["sides"] = sides.DeepClone() };
                foreach (var player in ready)
                {
                    m_server.Push(long.Parse(player.Key, CultureInfo.InvariantCulture), "me", "matchmaking_match_pending", pending);
                }
            }
        }

        /// <summary>A player of a pending match is ready; when all are, each gets matchmaking_match
        /// with the dedicated server's host and port.</summary>
        private JsonNode MatchmakingReady(ApiRequest request)
        {
            Account account = request.RequireAccount();
            string matchId = StandInJson.Str(request.BodyValue("matchId"), string.Empty);
            JsonObject match;
            if (!State.PendingMatches.TryGetValue(matchId, out match))
            {
                throw ApiError.BadRequest("bad_match", "no such pending match");
            }
            var ready = (JsonObject)match["ready"];
            string me = account.UserId.ToString(CultureInfo.InvariantCulture);
            if (ready[me] == null)
            {
                throw ApiError.BadRequest("bad_match", "the player is not in this match");
            }
            ready[me] = true;
            var players = ready.Select(p => long.Parse(p.Key, CultureInfo.InvariantCulture)).ToList();
            foreach (long player in players)
            {
                m_server.Push(player, "me", "matchmaking_player_ready", new JsonObject { ["matchId"] = matchId, ["playerId"] = account.UserId });
            }
            if (ready.All(p => StandInJson.Bool(p.Value)))
            {
                string gameSessionId = "gamesession-" + State.NewId();
                var playerSessions = players.ToDictionary(player => player, player => "psess-" + player + "-" + State.NewId());
                if (m_server.PlaceGameSession != null)
                {
                    m_server.PlaceGameSession(gameSessionId, playerSessions.Values.ToArray());
                }
                match["host"] = m_server.DedicatedServerHost;
                match["port"] = m_server.DedicatedServerPort;
                match["gameSessionId"] = gameSessionId;
                State.PendingMatches.Remove(matchId);
                var domains = StandInJson.Array(((JsonArray)match["domains"]).Select(d => d)).Select(d => StandInJson.Str(d)).ToList();
                State.MatchmakingQueue.RemoveAll(e => domains.Contains(StandInJson.Str(e["matchDomain"])));
                State.Matches.Add(match);
                if (m_server.DedicatedServerPort == 0)
                {
                    m_server.Log("warning: matchmaking_match sent with no dedicated server port set (StandInServer.DedicatedServerPort)");
                }
                foreach (long player in players)
                {
                    m_server.Push(player, "me", "matchmaking_match", new JsonObject
                    {
                        ["matchId"] = matchId,
                        ["host"] = m_server.DedicatedServerHost,
                        ["port"] = m_server.DedicatedServerPort,
                        ["sides"] = match["sides"].DeepClone(),
                        ["gameData"] = new JsonObject { ["gameSessionId"] = gameSessionId },
                        ["playerData"] = new JsonObject { ["playerSessionId"] = playerSessions[player] },
                    });
                }
            }
            return new JsonObject { ["valid"] = true };
        }

        private JsonNode MatchmakingStats(ApiRequest request, string kind)
        {
            int teamSize = request.QueryInt("tsize", 2);
            string location = request.QueryValue("loc", string.Empty);
            var waiting = State.MatchmakingQueue.Where(e => StandInJson.Str(e["matchType"]) == kind && StandInJson.Int(e["teamSize"]) == teamSize && StandInJson.Str(e["location"]) == location).ToList();
            long now = GameServerState.Now();
            int avgWait = waiting.Count == 0 ? 0 : (int)(waiting.Average(e => now - StandInJson.Long(e["queued"])) / 1000);
            return new JsonObject { ["waitingPlayers"] = waiting.Sum(e => ((JsonArray)e["players"]).Count), ["avgWaitTime"] = avgWait };
        }

        private JsonNode CancelMatchmaking(ApiRequest request)
        {
            Account account = request.RequireAccount();
            string domain = StandInJson.Str(request.BodyValue("matchDomain"));
            JsonObject entry = State.MatchmakingQueue.FirstOrDefault(e => StandInJson.Str(e["matchDomain"]) == domain && StandInJson.Longs(e["players"]).Contains(account.UserId));
            if (entry == null)
            {
                throw ApiError.BadRequest("not_matchmaking", "the player is not matchmaking");
            }
            State.MatchmakingQueue.Remove(entry);
            string matchId = StandInJson.Str(entry["matchId"]);
            var notify = StandInJson.Longs(entry["players"]);
            JsonObject match;
            if (matchId != null && State.PendingMatches.TryGetValue(matchId, out match))
            {
                State.PendingMatches.Remove(matchId);
                notify = ((JsonObject)match["ready"]).Select(p => long.Parse(p.Key, CultureInfo.InvariantCulture)).ToList();
                foreach (string other in ((JsonArray)match["domains"]).Select(d => StandInJson.Str(d)))
                {
                    JsonObject otherEntry = State.MatchmakingQueue.FirstOrDefault(e => StandInJson.Str(e["matchDomain"]) == other);
                    if (otherEntry != null)
                    {
                        otherEntry.Remove("matchId");
                    }
                }
            }
            foreach (long player in notify)
            {
                m_server.Push(player, "me", "matchmaking_canceled", new JsonObject { ["userId"] = account.UserId });
            }
            MatchQueue();
            return true;
        }

        // ------------------------------------------------------------------ matchmaking teams

        private JsonNode TeamInvite(ApiRequest request)
        {
            Account account = request.RequireAccount();
            var team = new JsonObject
            {
                ["invitedBy"] = account.UserId,
                ["location"] = StandInJson.Str(request.BodyValue("location"), string.Empty),
                ["matchType"] = StandInJson.Str(request.BodyValue("matchType"), "quick"),
                ["teamSize"] = StandInJson.Int(request.BodyValue("teamSize"), 2),
                ["wager"] = StandInJson.Int(request.BodyValue("wager")),
                ["eventId"] = StandInJson.Int(request.BodyValue("eventId")),
                ["members"] = new JsonArray { new JsonObject { ["userId"] = account.UserId, ["data"] = PlayerData(request.BodyValue("playerData"), account) } },
                ["invited"] = StandInJson.Array(StandInJson.Longs(request.BodyValue("teammates")).Select(t => (JsonNode)t)),
            };
            JsonObject old;
            if (State.Teams.TryGetValue(account.UserId, out old))
            {
                var members = (JsonArray)team["members"];
                foreach (JsonObject member in ((JsonArray)old["members"]).OfType<JsonObject>().Where(m => StandInJson.Long(m["userId"]) != account.UserId))
                {
                    members.Add(member.DeepClone());
                }
            }
            State.Teams[account.UserId] = team;
            var invitation = new JsonObject
            {
                ["invitedBy"] = account.UserId,
                ["location"] = team["location"].DeepClone(),
                ["teamSize"] = team["teamSize"].DeepClone(),
                ["wager"] = team["wager"].DeepClone(),
                ["matchType"] = team["matchType"].DeepClone(),
            };
            foreach (long invited in StandInJson.Longs(team["invited"]))
            {
                m_server.Push(invited, "me", "matchmaking_team_invitation", invitation);
            }
            return true;
        }

        private List<long> TeamMembers(JsonObject team)
        {
            return ((JsonArray)team["members"]).Select(m => StandInJson.Long(m["userId"])).ToList();
        }

        private JsonNode TeamRespond(ApiRequest request)
        {
            Account account = request.RequireAccount();
            long invitedBy = StandInJson.Long(request.BodyValue("invitedBy"));
            JsonObject team;
            if (!State.Teams.TryGetValue(invitedBy, out team) || !StandInJson.Longs(team["invited"]).Contains(account.UserId))
            {
                throw ApiError.BadRequest("bad_invitation", "no such team invitation");
            }
            var invited = (JsonArray)team["invited"];
            invited.Remove(invited.First(i => StandInJson.Long(i) == account.UserId));
            var payload = new JsonObject { ["userId"] = account.UserId, ["invitedBy"] = invitedBy };
            if (!StandInJson.Bool(request.BodyValue("accept")))
            {
                foreach (long member in TeamMembers(team))
                {
                    m_server.Push(member, "me", "matchmaking_team_rejected", payload);
                }
                return true;
            }
            if (TeamMembers(team).Count >= StandInJson.Int(team["teamSize"], 2))
            {
                throw ApiError.BadRequest("team_full", "the team is full");
            }
            ((JsonArray)team["members"]).Add(new JsonObject { ["userId"] = account.UserId, ["data"] = PlayerData(request.BodyValue("playerData"), account) });
            foreach (long member in TeamMembers(team))
            {
                m_server.Push(member, "me", "matchmaking_team_joined", payload);
            }
            return true;
        }

        private JsonNode TeamLeave(ApiRequest request)
        {
            Account account = request.RequireAccount();
            long invitedBy = StandInJson.Long(request.BodyValue("invitedBy"));
            JsonObject team;
            if (!State.Teams.TryGetValue(invitedBy, out team) || !TeamMembers(team).Contains(account.UserId))
            {
                throw ApiError.BadRequest("bad_invitation", "the player is not in this team");
            }
            List<long> members = TeamMembers(team);
            if (invitedBy == account.UserId)
            {
                State.Teams.Remove(invitedBy);
                foreach (long member in members.Where(m => m != account.UserId))
                {
                    m_server.Push(member, "me", "matchmaking_team_canceled", new JsonObject { ["invitedBy"] = invitedBy });
                }
                return true;
            }
            var list = (JsonArray)team["members"];
            list.Remove(list.First(m => StandInJson.Long(m["userId"]) == account.UserId));
            foreach (long member in members)
            {
                m_server.Push(member, "me", "matchmaking_team_left", new JsonObject { ["userId"] = account.UserId, ["invitedBy"] = invitedBy });
            }
            return true;
        }

        private JsonNode TeamRemove(ApiRequest request)
        {
            Account account = request.RequireAccount();
            long userId = StandInJson.Long(request.BodyValue("userId"));
            JsonObject team;
            if (!State.Teams.TryGetValue(account.UserId, out team) || !TeamMembers(team).Contains(userId))
            {
                throw ApiError.BadRequest("bad_invitation", "no such teammate");
            }
            List<long> members = TeamMembers(team);
            var list = (JsonArray)team["members"];
            list.Remove(list.First(m => StandInJson.Long(m["userId"]) == userId));
            foreach (long member in members)
            {
                m_server.Push(member, "me", "matchmaking_team_removed", new JsonObject { ["userId"] = userId, ["invitedBy"] = account.UserId });
            }
            return true;
        }

        private JsonNode TeamInfo(ApiRequest request)
        {
            request.RequireAccount();
            long invitedBy;
            long.TryParse(request.Value("invitedBy"), out invitedBy);
            JsonObject team;
            if (!State.Teams.TryGetValue(invitedBy, out team))
            {
                throw ApiError.BadRequest("bad_invitation", "no such team");
            }
            return new JsonObject
            {
                ["invitedBy"] = invitedBy,
                ["teamSize"] = team["teamSize"].DeepClone(),
                ["teammates"] = team["members"].DeepClone(),
            };
        }

        /// <summary>The older matchmaker routes send the player straight to the dedicated server.</summary>
        private JsonNode DirectMatch(ApiRequest request)
        {
            request.RequireAccount();
            return new JsonObject
            {
                ["host"] = m_server.DedicatedServerHost,
                ["port"] = m_server.DedicatedServerPort,
                ["matchKey"] = "match-" + State.NewId(),
                ["ttl"] = 60,
            };
        }

        private JsonNode PlayerCount(ApiRequest request)
        {
            return State.Accounts.Values.Count(a => a.Online);
        }

        // ------------------------------------------------------------------ challenges

        private static JsonObject ChallengePlayer(Account account, string team)
        {
            return new JsonObject { ["userId"] = account.UserId, ["displayname"] = account.DisplayName, ["team"] = team, ["ready"] = false };
        }

        private JsonObject FindChallenge(string key)
        {
            JsonObject challenge;
            if (!State.Challenges.TryGetValue(key, out challenge))
            {
                throw ApiError.BadRequest("bad_challenge", "no such challenge");
            }
            return challenge;
        }

        /// <summary>A challenge as the challenges/* routes answer it, a room: its settings (data) beside its players.</summary>
        private static JsonObject Room(JsonObject challenge)
        {
            var room = (JsonObject)challenge.DeepClone();
            foreach (var setting in (JsonObject)challenge["data"])
            {
                room[setting.Key] = setting.Value == null ? null : setting.Value.DeepClone();
            }
            return room;
        }

        private static List<long> ChallengeMembers(JsonObject challenge)
        {
            var members = new List<long> { StandInJson.Long(challenge["creator"]["userId"]) };
            members.AddRange(((JsonArray)challenge["invitees"]).Select(i => StandInJson.Long(i["userId"])));
            members.AddRange(StandInJson.Longs(challenge["subscribers"]));
            return members.Distinct().ToList();
        }

        private void PushChallenge(JsonObject challenge, JsonObject payload)
        {
            string key = StandInJson.Str(challenge["key"]);
            foreach (long member in ChallengeMembers(challenge))
            {
                m_server.Push(member, "challenge", key, payload);
            }
        }

        private JsonNode CreateChallenge(ApiRequest request)
        {
            Account account = request.RequireAccount();
            long id = State.NewId();
            string key = "c" + id.ToString(CultureInfo.InvariantCulture);
            var data = new JsonObject
            {
                ["host"] = string.Empty,
                ["port"] = 0,
                ["matchKey"] = key,
                ["isOpenChallenge"] = StandInJson.Bool(request.BodyValue("isOpenChallenge")) || StandInJson.Str(request.BodyValue("access")) == "public",
                ["teamSize"] = StandInJson.Int(request.BodyValue("teamSize"), 2),
                ["mapId"] = StandInJson.Int(request.BodyValue("mapId")),
                ["matchDuration"] = StandInJson.Int(request.BodyValue("matchDuration")),
                ["team1Bots"] = StandInJson.Int(request.BodyValue("team1Bots")),
                ["team2Bots"] = StandInJson.Int(request.BodyValue("team2Bots")),
                ["access"] = StandInJson.Str(request.BodyValue("access"), "private"),
                ["quickFriendsMatchChannelName"] = StandInJson.Str(request.BodyValue("quickFriendsMatchChannelName"), string.Empty),
                ["quickFriendsMatchTeamSizeText"] = StandInJson.Str(request.BodyValue("quickFriendsMatchTeamSizeText"), string.Empty),
            };
            var challenge = new JsonObject
            {
                ["id"] = id,
                ["key"] = key,
                ["arenaId"] = StandInJson.Int(request.BodyValue("arenaId")),
                ["location"] = StandInJson.Str(request.BodyValue("location"), account.MatchmakingRegion ?? string.Empty),
                ["creator"] = ChallengePlayer(account, StandInJson.Str(request.BodyValue("team"), "2")),
                ["created"] = GameServerState.Now(),
                ["started"] = 0,
                ["canceled"] = 0,
                ["invitees"] = new JsonArray(),
                ["invited"] = StandInJson.Array(StandInJson.Longs(request.BodyValue("userIds")).Select(u => (JsonNode)u)),
                ["subscribers"] = new JsonArray(),
                ["data"] = data,
            };
            State.Challenges[key] = challenge;
            foreach (long invited in StandInJson.Longs(challenge["invited"]))
            {
                m_server.Push(invited, "me", "challenge_invitation", new JsonObject { ["userId"] = account.UserId, ["key"] = key });
            }
            return Room(challenge);
        }

        /// <summary>challenges/my/{key}: the creator changes the settings, or starts the match
        /// (state "started"): every member gets challenge_started with the dedicated server.</summary>
        private JsonNode UpdateChallenge(ApiRequest request)
        {
            Account account = request.RequireAccount();
            JsonObject challenge = FindChallenge(request.Value("key"));
            if (StandInJson.Long(challenge["creator"]["userId"]) != account.UserId)
            {
                throw ApiError.BadRequest("not_creator", "only the creator changes a challenge");
            }
            var data = (JsonObject)challenge["data"];
            var body = request.Body as JsonObject ?? new JsonObject();
            var update = new JsonObject { ["event"] = "challenge_updated" };
            if (StandInJson.Int(body["teamSize"]) > 0)
            {
                data["teamSize"] = StandInJson.Int(body["teamSize"]);
                update["team_size"] = StandInJson.Int(body["teamSize"]);
            }
            if (StandInJson.Int(body["arenaId"]) > 0)
            {
                challenge["arenaId"] = StandInJson.Int(body["arenaId"]);
            }
            if (StandInJson.Int(body["mapId"]) > 0)
            {
                data["mapId"] = StandInJson.Int(body["mapId"]);
                update["map_id"] = StandInJson.Int(body["mapId"]);
            }
            if (StandInJson.Int(body["matchDuration"]) > 0)
            {
                data["matchDuration"] = StandInJson.Int(body["matchDuration"]);
                update["match_duration"] = StandInJson.Int(body["matchDuration"]);
            }
            if (body["team1Bots"] != null && body["team2Bots"] != null && StandInJson.Int(body["teamSize"]) > 0)
            {
                data["team1Bots"] = StandInJson.Int(body["team1Bots"]);
                data["team2Bots"] = StandInJson.Int(body["team2Bots"]);
                update["team1_bots"] = StandInJson.Int(body["team1Bots"]);
                update["team2_bots"] = StandInJson.Int(body["team2Bots"]);
            }
            string access = StandInJson.Str(body["access"], string.Empty);
            if (access.Length > 0)
            {
                data["access"] = access;
                data["isOpenChallenge"] = access == "public";
            }
            if (StandInJson.Str(body["state"], string.Empty) == "started")
            {
                challenge["started"] = GameServerState.Now();
                data["host"] = m_server.DedicatedServerHost;
                data["port"] = m_server.DedicatedServerPort;
                string key = StandInJson.Str(challenge["key"]);
                PushChallenge(challenge, new JsonObject { ["event"] = "challenge_started", ["host"] = m_server.DedicatedServerHost, ["port"] = m_server.DedicatedServerPort });
                foreach (long member in ChallengeMembers(challenge))
                {
                    m_server.Push(member, "me", "challenge_started", new JsonObject
                    {
                        ["challengeKey"] = key,
                        ["host"] = m_server.DedicatedServerHost,
                        ["port"] = m_server.DedicatedServerPort,
                        ["playerData"] = new JsonObject { ["playerSessionId"] = "psess-" + member + "-" + State.NewId() },
                    });
                }
                return new JsonObject { ["name"] = "started", ["description"] = string.Empty };
            }
            PushChallenge(challenge, update);
            return new JsonObject { ["name"] = "updated", ["description"] = string.Empty };
        }

        private JsonNode CancelChallenge(ApiRequest request)
        {
            Account account = request.RequireAccount();
            JsonObject challenge = FindChallenge(request.Value("key"));
            if (StandInJson.Long(challenge["creator"]["userId"]) != account.UserId)
            {
                throw ApiError.BadRequest("not_creator", "only the creator cancels a challenge");
            }
            challenge["canceled"] = GameServerState.Now();
            PushChallenge(challenge, new JsonObject { ["event"] = "challenge_canceled" });
            return Room(challenge);
        }

        private JsonNode GetOpenChallenges(ApiRequest request)
        {
            request.RequireAccount();
            string location = request.QueryValue("location");
            return StandInJson.Array(State.Challenges.Values.Where(c =>
                StandInJson.Bool(c["data"]["isOpenChallenge"]) && StandInJson.Long(c["started"]) == 0 && StandInJson.Long(c["canceled"]) == 0
                && (string.IsNullOrEmpty(location) || StandInJson.Str(c["location"]) == location)).Select(Room));
        }

        private JsonNode GetChallenge(ApiRequest request)
        {
            request.RequireAccount();
            return Room(FindChallenge(request.Value("key")));
        }

        private JsonNode GetMyChallenges(ApiRequest request)
        {
            Account account = request.RequireAccount();
            return StandInJson.Array(State.Challenges.Values.Where(c => StandInJson.Long(c["canceled"]) == 0
                && (ChallengeMembers(c).Contains(account.UserId) || StandInJson.Longs(c["invited"]).Contains(account.UserId))));
        }

        private JsonNode GetChallengeById(ApiRequest request)
        {
            request.RequireAccount();
            long id;
            long.TryParse(request.Value("id"), out id);
            JsonObject challenge = State.Challenges.Values.FirstOrDefault(c => StandInJson.Long(c["id"]) == id);
            if (challenge == null)
            {
                throw ApiError.NotFound("challenge");
            }
            return challenge.DeepClone();
        }

        private JsonNode JoinChallenge(ApiRequest request)
        {
            Account account = request.RequireAccount();
            JsonObject challenge = FindChallenge(request.Value("key"));
            if (StandInJson.Long(challenge["canceled"]) != 0)
            {
                throw ApiError.BadRequest("challenge_canceled");
            }
            if (StandInJson.Long(challenge["started"]) != 0)
            {
                throw ApiError.BadRequest("challenge_started");
            }
            var invitees = (JsonArray)challenge["invitees"];
            JsonNode existing = invitees.FirstOrDefault(i => StandInJson.Long(i["userId"]) == account.UserId);
            string team = StandInJson.Str(request.BodyValue("team"));
            if (existing == null)
            {
                if (invitees.Count + 1 >= StandInJson.Int(challenge["data"]["teamSize"], 2) * 2)
                {
                    throw ApiError.BadRequest("over_capacity", "the challenge is full");
                }
                if (team == null)
                {
                    int red = invitees.Count(i => StandInJson.Str(i["team"]) == "1");
                    int blue = invitees.Count(i => StandInJson.Str(i["team"]) != "1") + 1;
                    team = blue <= red ? "2" : "1";
                }
                invitees.Add(ChallengePlayer(account, team));
            }
            else
            {
                existing["ready"] = StandInJson.Bool(request.BodyValue("ready"));
            }
            var invited = (JsonArray)challenge["invited"];
            JsonNode invitation = invited.FirstOrDefault(i => StandInJson.Long(i) == account.UserId);
            if (invitation != null)
            {
                invited.Remove(invitation);
            }
            PushChallenge(challenge, new JsonObject { ["event"] = "challenge_joined", ["userId"] = account.UserId, ["team"] = team ?? StandInJson.Str(existing["team"]) });
            return Room(challenge);
        }

        private JsonNode LeaveChallenge(ApiRequest request)
        {
            Account account = request.RequireAccount();
            JsonObject challenge = FindChallenge(request.Value("key"));
            var invitees = (JsonArray)challenge["invitees"];
            JsonNode existing = invitees.FirstOrDefault(i => StandInJson.Long(i["userId"]) == account.UserId);
            if (existing != null)
            {
                PushChallenge(challenge, new JsonObject { ["event"] = "challenge_left", ["userId"] = account.UserId });
                invitees.Remove(existing);
            }
            return Room(challenge);
        }

        private JsonNode InviteToChallenge(ApiRequest request)
        {
            Account account = request.RequireAccount();
            JsonObject challenge = FindChallenge(request.Value("key"));
            var invited = (JsonArray)challenge["invited"];
            foreach (long userId in StandInJson.Longs(request.BodyValue("userIds")))
            {
                if (!StandInJson.Longs(invited).Contains(userId))
                {
                    invited.Add(userId);
                }
                m_server.Push(userId, "me", "challenge_invitation", new JsonObject { ["userId"] = account.UserId, ["key"] = StandInJson.Str(challenge["key"]) });
            }
            return true;
        }

        private JsonNode DeclineChallenge(ApiRequest request)
        {
            Account account = request.RequireAccount();
            JsonObject challenge = FindChallenge(request.Value("key"));
            var invited = (JsonArray)challenge["invited"];
            JsonNode invitation = invited.FirstOrDefault(i => StandInJson.Long(i) == account.UserId);
            if (invitation != null)
            {
                invited.Remove(invitation);
            }
            PushChallenge(challenge, new JsonObject { ["event"] = "challenge_declined", ["userId"] = account.UserId });
            return Room(challenge);
        }

        private JsonNode UpdateChallengePlayers(ApiRequest request)
        {
            request.RequireAccount();
            JsonObject challenge = FindChallenge(request.Value("key"));
            var invitees = (JsonArray)challenge["invitees"];
            var updates = request.BodyValue("updates") as JsonArray ?? new JsonArray();
            foreach (JsonObject update in updates.OfType<JsonObject>())
            {
                long userId = StandInJson.Long(update["userId"]);
                JsonNode player = invitees.FirstOrDefault(i => StandInJson.Long(i["userId"]) == userId);
                if (StandInJson.Long(challenge["creator"]["userId"]) == userId)
                {
                    player = challenge["creator"];
                }
                if (player == null)
                {
                    continue;
                }
                if (StandInJson.Bool(update["dismiss"]))
                {
                    PushChallenge(challenge, new JsonObject { ["event"] = "player_dismissed", ["userId"] = userId });
                    invitees.Remove(player);
                }
                else if (update["team"] != null)
                {
                    player["team"] = StandInJson.Str(update["team"]);
                    PushChallenge(challenge, new JsonObject { ["event"] = "team_changed", ["userId"] = userId, ["team"] = StandInJson.Str(update["team"]) });
                }
            }
            return Room(challenge);
        }

        private JsonNode Subscribe(ApiRequest request, bool subscribe)
        {
            Account account = request.RequireAccount();
            JsonObject challenge = FindChallenge(request.Value("key"));
            var subscribers = (JsonArray)challenge["subscribers"];
            JsonNode existing = subscribers.FirstOrDefault(s => StandInJson.Long(s) == account.UserId);
            if (subscribe && existing == null)
            {
                subscribers.Add(account.UserId);
            }
            else if (!subscribe && existing != null)
            {
                subscribers.Remove(existing);
            }
            return true;
        }

        // ------------------------------------------------------------------ economy

        private static int Price(JsonObject item, string currency)
        {
            return StandInJson.Int(item["data"] == null ? null : item["data"][currency]);
        }

        /// <summary>Buys amount units of a catalogue item, paying its data price in the currency.</summary>
        private JsonNode BuyInventory(ApiRequest request)
        {
            Account account = request.RequireAccount();
            JsonObject item = State.FindItem(request.Value("sku"));
            if (item == null)
            {
                throw ApiError.NotFound("item");
            }
            string currency = request.QueryValue("currency", "soft_currency");
            int amount = Math.Max(1, request.QueryInt("amount", 1));
            int cost = Price(item, currency) * amount;
            int balance = StandInJson.Pay(account, currency, cost);
            JsonObject unit = State.AddUnits(account, item, amount);
            return new JsonObject { ["balance"] = balance, ["cost"] = cost, ["unit"] = StandInJson.Int(unit["unitId"]) };
        }

        /// <summary>Opens a gacha (chest) item: pays its price and grants one of its content items,
        /// weighted, as the gift the client reads back from the chest gift list.</summary>
        private JsonNode OpenGacha(ApiRequest request)
        {
            Account account = request.RequireAccount();
            string sku = request.Value("sku");
            JsonObject item = State.FindItem(sku);
            if (item == null)
            {
                throw ApiError.NotFound("gacha");
            }
            string currency = Price(item, "hard_currency") > 0 ? "hard_currency" : "soft_currency";
            int cost = Price(item, currency);
            StandInJson.Pay(account, currency, cost);
            JsonArray changes = ChestContents(item);
            JsonObject gift = GeneralApi.GiveGift(m_server, account, "chest_gacha", changes, new JsonObject { ["gacha_level"] = sku });
            return new JsonObject
            {
                ["cost"] = cost,
                ["currency"] = currency,
                ["gift"] = new JsonObject { ["category"] = "chest_gacha", ["changes"] = changes.DeepClone() },
                ["claimed"] = "false",
                ["discardChanges"] = new JsonArray(),
                ["won"] = StandInJson.Str(gift["id"]),
            };
        }

        private JsonObject FindUnit(Account account, int unitId, out JsonObject item)
        {
            foreach (var holding in account.Inventory)
            {
                JsonObject unit = holding.Value.FirstOrDefault(u => StandInJson.Int(u["unitId"]) == unitId);
                if (unit != null)
                {
                    item = State.FindItem(holding.Key);
                    return unit;
                }
            }
            item = null;
            return null;
        }

        /// <summary>Levels a car unit up for the cost of its item's level prices (data.upgrade_cost
        /// per level, else 0) in soft currency.</summary>
        private JsonNode UpgradeCar(ApiRequest request)
        {
            Account account = request.RequireAccount();
            JsonObject item;
            JsonObject unit = FindUnit(account, int.Parse(request.Value("unitId"), CultureInfo.InvariantCulture), out item);
            if (unit == null)
            {
                throw ApiError.NotFound("car");
            }
            var unitData = (JsonObject)unit["data"];
            int level = StandInJson.Int(unitData["level"], 1);
            int cost = Price(item, "upgrade_cost") * level;
            StandInJson.Pay(account, "soft_currency", cost);
            unitData["level"] = level + 1;
            return new JsonObject { ["cost"] = cost, ["leveled_up"] = level + 1 };
        }

        private JsonNode SellCar(ApiRequest request)
        {
            Account account = request.RequireAccount();
            int id = int.Parse(request.Value("itemId"), CultureInfo.InvariantCulture);
            JsonObject item;
            JsonObject unit = FindUnit(account, id, out item);
            if (unit == null)
            {
                item = State.FindItem(id);
                List<JsonObject> units;
                if (item == null || !account.Inventory.TryGetValue(id, out units) || units.Count == 0)
                {
                    throw ApiError.NotFound("car");
                }
                unit = units[0];
            }
            string currency = StandInJson.Str(request.BodyValue("currency"), "soft_currency");
            int price = currency == "parts_currency" ? Price(item, "sell_parts_currency") : Price(item, "selling_price");
            account.Inventory[StandInJson.Int(item["id"])].Remove(unit);
            if (account.Inventory[StandInJson.Int(item["id"])].Count == 0)
            {
                account.Inventory.Remove(StandInJson.Int(item["id"]));
            }
            account.Data[currency] = StandInJson.Int(account.Data[currency]) + price;
            return true;
        }

        /// <summary>Repairs a car unit: at once for hard currency with ?instant=1, else it is
        /// repaired after the repair wait (one hour).</summary>
        private JsonNode RepairCar(ApiRequest request)
        {
            Account account = request.RequireAccount();
            JsonObject item;
            JsonObject unit = FindUnit(account, int.Parse(request.Value("unitId"), CultureInfo.InvariantCulture), out item);
            if (unit == null)
            {
                throw ApiError.NotFound("car");
            }
            var unitData = (JsonObject)unit["data"];
            long now = GameServerState.Now();
            if (request.QueryInt("instant", 0) > 0)
            {
                StandInJson.Pay(account, "hard_currency", Price(item, "repair_cost"));
                unitData["damage"] = 0;
                unitData.Remove("repair_done");
                return new JsonObject { ["status"] = "ready", ["time_remaining"] = 0 };
            }
            long done = StandInJson.Long(unitData["repair_done"]);
            if (done == 0)
            {
                done = now + 60 * 60 * 1000;
                unitData["repair_done"] = done;
            }
            if (now >= done)
            {
                unitData["damage"] = 0;
                unitData.Remove("repair_done");
                return new JsonObject { ["status"] = "ready", ["time_remaining"] = 0 };
            }
            return new JsonObject { ["status"] = "repairing", ["time_remaining"] = (int)((done - now) / 1000) };
        }

        /// <summary>Buys the next garage slot at the price of garage_slot_prices_new for that count.</summary>
        private JsonNode BuyGarageSlot(ApiRequest request)
        {
            Account account = request.RequireAccount();
            int slots = StandInJson.Int(account.Data["garage_slots"], 2);
            int price = 0;
            string currency = "hard_currency";
            string text;
            if (State.AppData.TryGetValue("garage_slot_prices_new", out text))
            {
                var prices = JsonNode.Parse(text)["prices"] as JsonArray;
                JsonNode entry = prices == null ? null : prices.FirstOrDefault(p => StandInJson.Int(p["count"]) == slots + 1);
                if (entry != null)
                {
                    price = StandInJson.Int(entry["price"]);
                    currency = StandInJson.Str(entry["currency"], currency);
                }
            }
            StandInJson.Pay(account, currency, price);
            account.Data["garage_slots"] = slots + 1;
            return new JsonObject { ["cost"] = price, ["currency"] = currency, ["slot"] = slots + 1 };
        }

        /// <summary>Exchanges currencies at the price tiers of the economy_conversions section
        /// ({pay_with: {product: [{startAmount, multiplyBy, divideBy}]}}: the last tier the amount
        /// reaches prices it at amount * multiplyBy / divideBy), or 100 coins a gold bill without it.</summary>
        private JsonNode ExchangeCurrency(ApiRequest request)
        {
            Account account = request.RequireAccount();
            string payWith = StandInJson.Str(request.BodyValue("pay_with"), "hard_currency");
            string product = StandInJson.Str(request.BodyValue("product"), "soft_currency");
            int amount = Math.Max(0, StandInJson.Int(request.BodyValue("amount")));
            int cost = payWith == "hard_currency" ? amount / 100 : amount * 100;
            string text;
            if (State.AppData.TryGetValue("economy_conversions", out text))
            {
                JsonNode pay = JsonNode.Parse(text)[payWith];
                JsonArray tiers = pay == null ? null : pay[product] as JsonArray;
                JsonNode tier = tiers == null ? null : tiers.LastOrDefault(t => amount >= StandInJson.Int(t["startAmount"])) ?? tiers.FirstOrDefault();
                if (tier != null)
                {
                    cost = amount * StandInJson.Int(tier["multiplyBy"]) / Math.Max(1, StandInJson.Int(tier["divideBy"], 1));
                }
            }
            int balance = StandInJson.Pay(account, payWith, cost);
            int total = StandInJson.Int(account.Data[product]) + amount;
            account.Data[product] = total;
            return new JsonObject { ["purchased"] = amount, ["total"] = total, ["cost"] = cost, ["balance"] = balance };
        }

        /// <summary>A coin mini game's entry fee ("entry") or its winner's coins ("win"): both entry fees less the
        /// system's share, as the mode's MiniGameSettings give them.</summary>
        private JsonNode MiniGameCoins(ApiRequest request)
        {
            Account account = request.RequireAccount();
            string text;
            JsonNode setting = null;
            if (State.AppData.TryGetValue("MiniGameSettings", out text))
            {
                setting = (JsonNode.Parse(text)["datas"] as JsonArray ?? new JsonArray()).FirstOrDefault(d => StandInJson.Str(d["ID"]) == request.Value("mode"));
            }
            if (setting == null)
            {
                throw ApiError.BadRequest("bad_mode", "no such mini game");
            }
            int fee = StandInJson.Int(setting["EntryFee"]);
            if (request.Value("action") == "entry")
            {
                return new JsonObject { ["balance"] = StandInJson.Pay(account, "soft_currency", fee) };
            }
            int total = StandInJson.Int(account.Data["soft_currency"]) + fee * 2 * (100 - StandInJson.Int(setting["SystemFeePercent"])) / 100;
            account.Data["soft_currency"] = total;
            return new JsonObject { ["balance"] = total };
        }

        /// <summary>Unlocks the first locked arena whose entry level the player has reached.</summary>
        private JsonNode UnlockArena(ApiRequest request)
        {
            Account account = request.RequireAccount();
            var unlocked = account.Data["unlocked_arenas"] as JsonArray;
            if (unlocked == null)
            {
                unlocked = new JsonArray();
                account.Data["unlocked_arenas"] = unlocked;
            }
            JsonObject arena = State.Arenas.FirstOrDefault(a => !unlocked.Any(u => StandInJson.Int(u) == StandInJson.Int(a["id"]))
                && !(a["permissions"] as JsonArray ?? new JsonArray()).Any(p => StandInJson.Str(p) == "play"));
            if (arena == null)
            {
                throw ApiError.BadRequest("already_unlocked");
            }
            unlocked.Add(StandInJson.Int(arena["id"]));
            return true;
        }

        // ------------------------------------------------------------------ chest slots

        /// <summary>The player's chest slots, profile data lock_chests: {size, Chests: [{sku, state,
        /// curWin, maxWin, unlock_time}]}, state one of empty, locked, unlocking; unlock_time is when an
        /// unlocking chest opens (ms since the epoch), so an unlocked chest is one whose time has passed.</summary>
        public static JsonObject ChestSlots(GameServerState state, Account account)
        {
            var slots = account.Data["lock_chests"] as JsonObject;
            if (slots == null)
            {
                int size = 4;
                string text;
                if (state.AppData.TryGetValue("locked_chests_settings", out text))
                {
                    size = Math.Max(1, StandInJson.Int(JsonNode.Parse(text)["min_size"], size));
                }
                var chests = new JsonArray();
                for (int i = 0; i < size; i++)
                {
                    chests.Add(new JsonObject { ["sku"] = string.Empty, ["state"] = "empty", ["curWin"] = 0, ["maxWin"] = 0, ["unlock_time"] = 0 });
                }
                slots = new JsonObject { ["size"] = size, ["Chests"] = chests };
                account.Data["lock_chests"] = slots;
            }
            return slots;
        }

        /// <summary>Puts a chest into the first empty slot; false when all slots are full.</summary>
        public static bool GiveChest(GameServerState state, Account account, string sku)
        {
            JsonNode slot = ((JsonArray)ChestSlots(state, account)["Chests"]).FirstOrDefault(c => StandInJson.Str(c["state"]) == "empty");
            if (slot == null)
            {
                return false;
            }
            slot["sku"] = sku;
            slot["state"] = "locked";
            slot["unlock_time"] = 0;
            return true;
        }

        /// <summary>economy/chests/{position}/{action}: "unlock" starts the chest's unlock time
        /// (one chest at a time), "instant" unlocks it now for hard currency by the minutes left,
        /// "open" turns an unlocked chest into a "chest_gacha" gift of its contents and empties the slot.</summary>
        private JsonNode ChestAction(ApiRequest request)
        {
            Account account = request.RequireAccount();
            var chests = (JsonArray)ChestSlots(State, account)["Chests"];
            int position = int.Parse(request.Value("position"), CultureInfo.InvariantCulture);
            if (position < 0 || position >= chests.Count)
            {
                throw ApiError.BadRequest("bad_position", "no such chest slot");
            }
            JsonNode slot = chests[position];
            string slotState = StandInJson.Str(slot["state"]);
            long now = GameServerState.Now();
            JsonObject item = State.FindItem(StandInJson.Str(slot["sku"], string.Empty));
            if (slotState == "unlocking" && now >= StandInJson.Long(slot["unlock_time"]))
            {
                slotState = "unlocked";
            }
            switch (request.Value("action"))
            {
                case "unlock":
                    if (slotState != "locked")
                    {
                        throw ApiError.BadRequest("bad_chest_state", "the chest is " + slotState);
                    }
                    if (chests.Any(c => StandInJson.Str(c["state"]) == "unlocking" && now < StandInJson.Long(c["unlock_time"])))
                    {
                        throw ApiError.BadRequest("already_unlocking", "another chest is unlocking");
                    }
                    int seconds = item == null ? 0 : StandInJson.Int(item["data"]["time_to_unlock_sec"]);
                    slot["state"] = "unlocking";
                    slot["unlock_time"] = now + seconds * 1000L;
                    break;
                case "instant":
                    if (slotState != "locked" && slotState != "unlocking")
                    {
                        throw ApiError.BadRequest("bad_chest_state", "the chest is " + slotState);
                    }
                    long left = slotState == "locked" ? (item == null ? 0 : StandInJson.Int(item["data"]["time_to_unlock_sec"]) * 1000L) : StandInJson.Long(slot["unlock_time"]) - now;
                    double perMinute = 0;
                    string text;
                    if (State.AppData.TryGetValue("locked_chests_settings", out text))
                    {
                        JsonNode settings = JsonNode.Parse(text);
                        perMinute = settings["instant_unlock_cost_per_minute"] == null ? 0 : double.Parse(settings["instant_unlock_cost_per_minute"].ToJsonString(), CultureInfo.InvariantCulture);
                    }
                    StandInJson.Pay(account, "hard_currency", (int)Math.Floor((long)Math.Ceiling(left / 1000.0) / 60 * perMinute));
                    slot["state"] = "unlocking";
                    slot["unlock_time"] = now;
                    break;
                case "open":
                    if (slotState != "unlocked")
                    {
                        throw ApiError.BadRequest("bad_chest_state", "the chest is " + slotState);
                    }
                    GeneralApi.GiveGift(m_server, account, "chest_gacha", ChestContents(item), new JsonObject { ["gacha_level"] = StandInJson.Str(slot["sku"]) });
                    slot["sku"] = string.Empty;
                    slot["state"] = "empty";
                    slot["unlock_time"] = 0;
                    break;
                default:
                    throw ApiError.BadRequest("bad_action", "unknown chest action");
            }
            return ChestSlots(State, account).DeepClone();
        }

        /// <summary>A chest's contents: its content_soft_currency and one weighted pick of its
        /// content_item skus.</summary>
        private static JsonArray ChestContents(JsonObject item)
        {
            var changes = new JsonArray();
            if (item == null || item["data"] == null)
            {
                return changes;
            }
            var candidates = (item["data"]["content_item"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().ToList();
            if (candidates.Count > 0)
            {
                int total = candidates.Sum(c => Math.Max(1, StandInJson.Int(c["weight"], 1)));
                int roll = new Random().Next(total);
                foreach (JsonObject candidate in candidates)
                {
                    roll -= Math.Max(1, StandInJson.Int(candidate["weight"], 1));
                    if (roll < 0)
                    {
                        changes.Add(new JsonObject { ["kind"] = "inventory_inc", ["target"] = StandInJson.Str(candidate["sku"]), ["data"] = "1" });
                        break;
                    }
                }
            }
            int soft = StandInJson.Int(item["data"]["content_soft_currency"]);
            if (soft > 0)
            {
                changes.Add(new JsonObject { ["kind"] = "profile_inc", ["target"] = "soft_currency", ["data"] = soft.ToString(CultureInfo.InvariantCulture) });
            }
            return changes;
        }

        // ------------------------------------------------------------------ cards

        /// <summary>The player's card decks, profile data card_decks: {size, Models: {&lt;car model&gt;:
        /// {card_0 .. card_3}}}.</summary>
        private static JsonObject CardDecks(Account account)
        {
            var decks = account.Data["card_decks"] as JsonObject;
            if (decks == null)
            {
                decks = new JsonObject { ["size"] = 1, ["Models"] = new JsonObject() };
                account.Data["card_decks"] = decks;
            }
            if (!(decks["Models"] is JsonObject))
            {
                decks["Models"] = new JsonObject();
            }
            return decks;
        }

        private JsonNode ExpandCardDecks(ApiRequest request)
        {
            Account account = request.RequireAccount();
            JsonObject decks = CardDecks(account);
            decks["size"] = StandInJson.Int(decks["size"], 1) + 1;
            return decks.DeepClone();
        }

        /// <summary>Upgrades an owned skill card: spends the unit amount its next level needs
        /// (data.upgrade_cards) and raises the unit's level.</summary>
        private JsonNode UpgradeCard(ApiRequest request)
        {
            Account account = request.RequireAccount();
            JsonObject item = State.FindItem(request.Value("sku"));
            List<JsonObject> units;
            if (item == null || !account.Inventory.TryGetValue(StandInJson.Int(item["id"]), out units) || units.Count == 0)
            {
                throw ApiError.NotFound("card");
            }
            JsonObject unit = units[0];
            int level = StandInJson.Int(unit["data"]["level"], 1);
            // The level tables of cards_all_data, by the card's upgrade_type: the cards its level
            // takes, and the price of the next level.
            string text;
            JsonNode table = State.AppData.TryGetValue("cards_all_data", out text) ? JsonNode.Parse(text)[StandInJson.Str(item["data"]["upgrade_type"], string.Empty)] : null;
            JsonArray levels = table == null ? null : table["data"] as JsonArray;
            JsonNode current = levels == null ? null : levels.FirstOrDefault(l => StandInJson.Int(l["level"]) == level);
            JsonNode next = levels == null ? null : levels.FirstOrDefault(l => StandInJson.Int(l["level"]) == level + 1);
            int need = current != null ? StandInJson.Int(current["cards_to_upgrade"]) : Math.Max(0, Price(item, "upgrade_cards"));
            if (levels != null && next == null)
            {
                throw ApiError.BadRequest("max_level");
            }
            if (StandInJson.Int(unit["amount"]) < need + 1)
            {
                throw ApiError.BadRequest("not_enough_cards");
            }
            if (next != null)
            {
                StandInJson.Pay(account, StandInJson.Str(next["upgrade_cost_type"], "soft_currency"), StandInJson.Int(next["upgrade_cost"]));
            }
            unit["amount"] = StandInJson.Int(unit["amount"]) - need;
            unit["data"]["level"] = level + 1;
            return true;
        }

        /// <summary>Equips an owned skill card at a position (card_0 .. card_3) of the deck of its
        /// car model (the item's data.target_model), or takes it off every deck.</summary>
        private JsonNode UseCard(ApiRequest request, bool equip)
        {
            Account account = request.RequireAccount();
            string sku = request.Value("sku");
            var models = (JsonObject)CardDecks(account)["Models"];
            foreach (var model in models.Select(m => m.Value).OfType<JsonObject>().ToList())
            {
                foreach (string slot in model.Where(c => StandInJson.Str(c.Value) == sku).Select(c => c.Key).ToList())
                {
                    model[slot] = string.Empty;
                }
            }
            if (equip)
            {
                JsonObject item = State.FindItem(sku);
                if (item == null || !account.Inventory.ContainsKey(StandInJson.Int(item["id"])))
                {
                    throw ApiError.NotFound("card");
                }
                string target = StandInJson.Str(item["data"]["target_model"], string.Empty);
                var deck = models[target] as JsonObject;
                if (deck == null)
                {
                    deck = new JsonObject { ["card_0"] = string.Empty, ["card_1"] = string.Empty, ["card_2"] = string.Empty, ["card_3"] = string.Empty };
                    models[target] = deck;
                }
                deck["card_" + StandInJson.Int(request.BodyValue("position"))] = sku;
            }
            return true;
        }

        // ------------------------------------------------------------------ matches

        /// <summary>The arenas with "play" permission for those the player unlocked.</summary>
        private JsonNode GetArenas(ApiRequest request)
        {
            var unlocked = request.Account == null ? null : request.Account.Data["unlocked_arenas"] as JsonArray;
            var result = new JsonArray();
            foreach (JsonObject arena in State.Arenas)
            {
                var view = (JsonObject)arena.DeepClone();
                if (unlocked != null && unlocked.Any(u => StandInJson.Int(u) == StandInJson.Int(arena["id"])))
                {
                    var permissions = view["permissions"] as JsonArray ?? new JsonArray();
                    if (!permissions.Any(p => StandInJson.Str(p) == "play"))
                    {
                        permissions.Add("play");
                    }
                    view["permissions"] = permissions;
                }
                result.Add(view);
            }
            return result;
        }

        private JsonNode EndStreak(ApiRequest request)
        {
            Account account = request.RequireAccount();
            account.Data["streak_data"] = new JsonObject();
            return true;
        }

        private JsonNode SaveStreak(ApiRequest request)
        {
            Account account = request.RequireAccount();
            var streak = account.Data["streak_data"] as JsonObject ?? new JsonObject();
            streak["saved"] = GameServerState.Now();
            account.Data["streak_data"] = streak;
            return true;
        }

        private JsonNode UseCar(ApiRequest request)
        {
            Account account = request.RequireAccount();
            int carId = int.Parse(request.Value("carId"), CultureInfo.InvariantCulture);
            foreach (var holding in account.Inventory)
            {
                JsonObject item = State.FindItem(holding.Key);
                if (item != null && item["data"] != null && StandInJson.Int(item["data"]["car_id"], -1) == carId)
                {
                    foreach (JsonObject unit in holding.Value)
                    {
                        unit["data"]["times_used"] = StandInJson.Int(unit["data"]["times_used"]) + 1;
                    }
                }
            }
            return true;
        }

        /// <summary>Tournament tickets: refilled one per refill_seconds of events_config up to max_tickets.</summary>
        private JsonNode GetTickets(ApiRequest request)
        {
            Account account = request.RequireAccount();
            int max = 5;
            int refill = 3600;
            string text;
            if (State.AppData.TryGetValue("events_config", out text))
            {
                JsonNode config = JsonNode.Parse(text);
                max = StandInJson.Int(config["max_tickets"], max);
                refill = Math.Max(1, StandInJson.Int(config["refill_seconds"], refill));
            }
            long now = GameServerState.Now() / 1000;
            int total = StandInJson.Int(account.Data["event_tickets"], max);
            long last = StandInJson.Long(account.Data["event_tickets_time"], now);
            int refilled = (int)Math.Min(max, total + (now - last) / refill);
            if (refilled != total)
            {
                last = now;
            }
            account.Data["event_tickets"] = refilled;
            account.Data["event_tickets_time"] = last;
            return new JsonObject { ["total"] = refilled, ["max"] = max, ["nextRefill"] = refilled >= max ? 0 : (int)(last + refill - now), ["refillSeconds"] = refill };
        }

        // ------------------------------------------------------------------ leaderboards

        private JsonNode ListLeaderboards(ApiRequest request)
        {
            return StandInJson.Array(State.Leaderboards);
        }

        private static JsonObject Ranker(Account account, int rank, string valueField)
        {
            return new JsonObject
            {
                ["userid"] = account.UserId,
                ["name"] = account.DisplayName,
                ["rank"] = rank,
                ["score"] = StandInJson.Int(account.Data["score"]),
                ["won"] = StandInJson.Int(account.Data[valueField.StartsWith("event_") ? valueField : "won"]),
                ["lost"] = StandInJson.Int(account.Data["lost"]),
                ["value"] = StandInJson.Int(account.Data[valueField]),
                ["tier"] = StandInJson.Str(account.Data["event_tier"], string.Empty),
            };
        }

        private static List<Account> Ranked(IEnumerable<Account> accounts, string valueField)
        {
            return accounts.OrderByDescending(a => StandInJson.Int(a.Data[valueField])).ThenByDescending(a => StandInJson.Int(a.Data["won"])).ThenBy(a => a.UserId).ToList();
        }

        private static JsonObject Board(List<Account> ranked, Account me, string valueField, int topOffset, int topMax, int before, int after)
        {
            int myIndex = me == null ? -1 : ranked.IndexOf(me);
            var board = new JsonObject
            {
                ["me"] = myIndex < 0 ? null : Ranker(me, myIndex, valueField),
                ["top"] = StandInJson.Array(ranked.Skip(topOffset).Take(topMax).Select((a, i) => (JsonNode)Ranker(a, topOffset + i, valueField))),
                ["before"] = StandInJson.Array(myIndex < 0 ? new List<JsonNode>() : ranked.Take(myIndex).Skip(Math.Max(0, myIndex - before)).Select(a => (JsonNode)Ranker(a, ranked.IndexOf(a), valueField)).ToList()),
                ["after"] = StandInJson.Array(myIndex < 0 ? new List<JsonNode>() : ranked.Skip(myIndex + 1).Take(after).Select(a => (JsonNode)Ranker(a, ranked.IndexOf(a), valueField)).ToList()),
                ["friends"] = new JsonArray(),
            };
            return board;
        }

        private static string ValueField(string name)
        {
            return name != null && name.Contains("coins") ? "weekly_won_coins" : "weekly_score";
        }

        /// <summary>The board's id as the game counts them: 1 the top winners, 2 the weekly coins.</summary>
        private static int BoardId(string name)
        {
            return ValueField(name) == "weekly_won_coins" ? 2 : 1;
        }

        private JsonNode Leaderboard(ApiRequest request)
        {
            string name = request.Value("name");
            string field = ValueField(name);
            List<Account> ranked = Ranked(State.Accounts.Values, field);
            JsonObject board = Board(ranked, request.Account, field, request.QueryInt("topOffset", 0), request.QueryInt("topMax", 20), request.QueryInt("maxBeforeMe", 10), request.QueryInt("maxAfterMe", 10));
            board["leaderboard"] = new JsonObject { ["id"] = BoardId(name), ["name"] = name };
            return board;
        }

        private JsonNode FriendsLeaderboard(ApiRequest request)
        {
            Account account = request.RequireAccount();
            string field = ValueField(request.Value("name"));
            var circle = account.Friends.Select(State.Get).Where(a => a != null).Concat(new[] { account });
            List<Account> ranked = Ranked(circle, field);
            JsonObject board = Board(ranked, account, field, 0, ranked.Count, 0, 0);
            board["leaderboard"] = new JsonObject { ["id"] = BoardId(request.Value("name")), ["name"] = request.Value("name") };
            return board;
        }

        private static string EventField(string eventId)
        {
            return "event_" + eventId + "_won";
        }

        private JsonNode EventLeaderboard(ApiRequest request)
        {
            Account account = request.RequireAccount();
            string field = EventField(request.Value("eventId"));
            bool friendsOnly = request.Path.StartsWith("leaderboards/friends/");
            IEnumerable<Account> accounts = friendsOnly ? account.Friends.Select(State.Get).Where(a => a != null).Concat(new[] { account }) : State.Accounts.Values;
            List<Account> ranked = Ranked(accounts, field);
            JsonObject board = Board(ranked, account, field, 0, request.QueryInt("topMax", 100), 0, 0);
            if (friendsOnly)
            {
                board["friends"] = board["top"].DeepClone();
            }
            return new JsonObject { ["me"] = board["me"] == null ? null : board["me"].DeepClone(), ["top"] = board["top"].DeepClone(), ["friends"] = board["friends"].DeepClone() };
        }

        private JsonNode EventPlayersLeaderboard(ApiRequest request)
        {
            request.RequireAccount();
            string field = EventField(request.Value("eventId"));
            List<Account> ranked = Ranked(State.Accounts.Values, field);
            var players = StandInJson.IdList(request.QueryValue("users")).Select(State.Get).Where(a => a != null)
                .Select(a => (JsonNode)new JsonObject
                {
                    ["userid"] = a.UserId,
                    ["tier"] = StandInJson.Str(a.Data["event_tier"], string.Empty),
                    ["rank"] = ranked.IndexOf(a),
                    ["won"] = StandInJson.Int(a.Data[field]),
                });
            return new JsonObject { ["players"] = StandInJson.Array(players) };
        }

        // ------------------------------------------------------------------ players

        private JsonNode SetInMatch(ApiRequest request)
        {
            Account account = request.RequireAccount();
            account.InMatch = StandInJson.Bool(request.BodyValue("inMatch"));
            m_server.Realtime.PushStatus(account, new JsonObject { ["in_match"] = account.InMatch });
            return new JsonObject { ["valid"] = true, ["fieldErrors"] = null };
        }

        private JsonNode Nudge(ApiRequest request)
        {
            Account account = request.RequireAccount();
            foreach (long userId in StandInJson.Longs(request.BodyValue("users")))
            {
                m_server.Push(userId, "me", "nudge", new JsonObject { ["userId"] = account.UserId, ["displayName"] = account.DisplayName });
            }
            return true;
        }

        /// <summary>Replay shares: each share (POST) earns share_replay_reward's reward up to its daily limit.</summary>
        private JsonNode Replays(ApiRequest request, bool share)
        {
            return Rewarded(request, share, "share_replay_reward", "replays", "total_shared");
        }

        private JsonNode Invites(ApiRequest request, bool share)
        {
            return Rewarded(request, share, "invite_reward", "invites", "total_invites");
        }

        private JsonNode Rewarded(ApiRequest request, bool share, string section, string counter, string totalName)
        {
            Account account = request.RequireAccount();
            int dailyLimit = 3;
            int reward = 0;
            string text;
            if (State.AppData.TryGetValue(section, out text))
            {
                JsonNode settings = JsonNode.Parse(text);
                dailyLimit = StandInJson.Int(settings["daily_limit"], dailyLimit);
                reward = StandInJson.Int(settings["reward"], StandInJson.Int(settings["soft_currency"]));
            }
            string day = DateTime.UtcNow.ToString("yyyy-MM-dd");
            if (StandInJson.Str(account.Data[counter + "_day"]) != day)
            {
                account.Data[counter + "_day"] = day;
                account.Data[counter + "_today"] = 0;
            }
            int today = StandInJson.Int(account.Data[counter + "_today"]);
            int earned = 0;
            if (share)
            {
                today++;
                account.Data[counter + "_today"] = today;
                account.Data[counter + "_total"] = StandInJson.Int(account.Data[counter + "_total"]) + 1;
                if (today <= dailyLimit)
                {
                    earned = reward;
                    account.Data["soft_currency"] = StandInJson.Int(account.Data["soft_currency"]) + reward;
                }
            }
            return new JsonObject
            {
                ["daily_limit"] = dailyLimit,
                ["earned_bonus"] = 0,
                ["earned_reward"] = earned,
                [totalName] = today,
            };
        }

        private JsonNode UseReferralCode(ApiRequest request)
        {
            Account account = request.RequireAccount();
            string code = StandInJson.Str(request.BodyValue("code"), string.Empty);
            Account referrer = State.Accounts.Values.FirstOrDefault(a => a != account && string.Equals(StandInJson.Str(a.Data["referral_code"]), code, StringComparison.OrdinalIgnoreCase));
            if (referrer == null)
            {
                throw ApiError.BadRequest("bad_referral_code");
            }
            if (StandInJson.Long(account.Data["referred_by"]) != 0)
            {
                throw ApiError.BadRequest("already_referred");
            }
            account.Data["referred_by"] = referrer.UserId;
            m_server.Push(account.UserId, "me", "used_referral_code", new JsonObject { ["referred_by"] = referrer.UserId });
            string text;
            JsonNode reward = State.AppData.TryGetValue("referral_rewards", out text) ? JsonNode.Parse(text)["referrer"] : null;
            var changes = new JsonArray();
            foreach (var currency in new[] { ("bills", "hard_currency"), ("coins", "soft_currency") })
            {
                if (StandInJson.Int(reward?[currency.Item1]) > 0)
                {
                    changes.Add(new JsonObject { ["kind"] = "profile_inc", ["target"] = currency.Item2, ["data"] = StandInJson.Int(reward[currency.Item1]).ToString() });
                }
            }
            GeneralApi.GiveGift(m_server, referrer, "new_referral", changes, new JsonObject { ["user"] = account.UserId });
            return new JsonObject { ["displayname"] = referrer.DisplayName, ["userId"] = referrer.UserId };
        }

        // ------------------------------------------------------------------ ftue

        /// <summary>One tutorial step done (or a jump to skipTo); the bills won are added to the soft currency.</summary>
        private JsonNode FtueProgress(ApiRequest request)
        {
            Account account = request.RequireAccount();
            int progress = StandInJson.Int(account.Data["ftue_progress"]);
            int skipTo = StandInJson.Int(request.BodyValue("skipTo"), -1);
            progress = skipTo >= 0 ? skipTo : progress + 1;
            account.Data["ftue_progress"] = progress;
            account.Data["soft_currency"] = StandInJson.Int(account.Data["soft_currency"]) + Math.Max(0, StandInJson.Int(request.BodyValue("billsWon")));
            return new JsonObject { ["ftue_progress"] = progress };
        }

        private JsonNode FtueReset(ApiRequest request)
        {
            Account account = request.RequireAccount();
            account.Data["ftue_progress"] = 0;
            return new JsonObject { ["ftue_progress"] = 0 };
        }

        private JsonNode FtueCareer(ApiRequest request)
        {
            Account account = request.RequireAccount();
            int xp = 0;
            string text;
            if (State.AppData.TryGetValue("CareerModeSettings", out text))
            {
                xp = StandInJson.Int(JsonNode.Parse(text)["xp"]);
            }
            account.Data["xp"] = StandInJson.Int(account.Data["xp"]) + xp;
            StandInJson.RaiseLevel(State, account);
            return true;
        }

        // ------------------------------------------------------------------ dedicated server

        /// <summary>The dedicated server reports a match start; answers the match id.</summary>
        private JsonNode ServerMatchStart(ApiRequest request)
        {
            long id = State.NewId();
            var match = request.Body is JsonObject ? (JsonObject)request.Body.DeepClone() : new JsonObject();
            match["id"] = id;
            match["startedAt"] = GameServerState.Now();
            State.Matches.Add(match);
            // A wager arena's entry fee (in gold when it has a gold fee, as StadiumDataService reads it) is taken from
            // each player as the match begins.
            JsonObject wager = State.Arenas.FirstOrDefault(a => StandInJson.Int(a["id"]) == StandInJson.Int(match["arenaId"]) && StandInJson.Str(a["category"]) == "wager");
            int hardFee = wager == null ? 0 : StandInJson.Int(wager["data"]["hard_currency_fee"]);
            string currency = hardFee > 0 ? "hard_currency" : "soft_currency";
            int fee = hardFee > 0 ? hardFee : wager == null ? 0 : StandInJson.Int(wager["data"]["entry_fee"]);
            foreach (string team in new[] { "team1", "team2" })
            {
                var players = match[team] == null ? null : match[team]["players"] as JsonArray;
                if (players == null)
                {
                    continue;
                }
                foreach (JsonNode player in players)
                {
                    Account account = State.Get(StandInJson.Long(player["userId"]));
                    if (account != null)
                    {
                        account.InMatch = true;
                        account.Data[currency] = StandInJson.Int(account.Data[currency]) - fee;
                    }
                }
            }
            return new JsonObject { ["id"] = id };
        }

        /// <summary>The dedicated server reports a match end: each player's won/lost, score and
        /// time played are counted and he is out of the match.</summary>
        private JsonNode ServerMatchEnd(ApiRequest request)
        {
            long matchId = StandInJson.Long(request.BodyValue("matchId"));
            JsonObject match = State.Matches.FirstOrDefault(m => StandInJson.Long(m["id"]) == matchId);
            if (match != null)
            {
                match["end"] = request.Body.DeepClone();
            }
            int goals1 = StandInJson.Int(request.BodyValue("goals1"));
            int goals2 = StandInJson.Int(request.BodyValue("goals2"));
            int eventId = StandInJson.Int(request.BodyValue("eventId"));
            var stats = request.BodyValue("playerStats") as JsonArray ?? new JsonArray();
            foreach (JsonObject stat in stats.OfType<JsonObject>())
            {
                Account account = State.Get(StandInJson.Long(stat["userId"]));
                if (account == null)
                {
                    continue;
                }
                account.InMatch = false;
                int team = TeamOf(match, account.UserId);
                bool won = team == 1 ? goals1 > goals2 : team == 2 ? goals2 > goals1 : false;
                bool lost = team == 1 ? goals1 < goals2 : team == 2 ? goals2 < goals1 : false;
                if (StandInJson.Bool(stat["dropped"]))
                {
                    won = false;
                    lost = true;
                }
                account.Data["won"] = StandInJson.Int(account.Data["won"]) + (won ? 1 : 0);
                account.Data["lost"] = StandInJson.Int(account.Data["lost"]) + (lost ? 1 : 0);
                int points = StandInJson.Int(stat["skillPoints"]);
                account.Data["score"] = StandInJson.Int(account.Data["score"]) + points;
                account.Data["weekly_score"] = StandInJson.Int(account.Data["weekly_score"]) + points;
                account.Data["time_played"] = StandInJson.Int(account.Data["time_played"]) + StandInJson.Int(stat["duration"]);
                if (won && !string.IsNullOrEmpty(State.WinChestSku))
                {
                    GiveChest(State, account, State.WinChestSku);
                }
                if (eventId > 0 && won)
                {
                    string field = EventField(eventId.ToString(CultureInfo.InvariantCulture));
                    account.Data[field] = StandInJson.Int(account.Data[field]) + 1;
                }
            }
            return true;
        }

        private static int TeamOf(JsonObject match, long userId)
        {
            if (match == null)
            {
                return 0;
            }
            for (int team = 1; team <= 2; team++)
            {
                var players = match["team" + team] == null ? null : match["team" + team]["players"] as JsonArray;
                if (players != null && players.Any(p => StandInJson.Long(p["userId"]) == userId))
                {
                    return team;
                }
            }
            return 0;
        }
    }
}
