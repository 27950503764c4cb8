/*
 * Keeps one challenge record (ResponseData) and reads or edits it by player id, returning defaults
 * such as 0, false, empty or null when no record is set. The record comes either from
 * SetChallengeData or from InitFakeData. InitFakeData builds it locally and fills the creator and
 * the invitees through asynchronous PlayerManager profile lookups. It counts down m_initCount
 * until both branches finish, then calls back. Players are found through GetPlayerData, which
 * checks the creator first and then the invitees; team strings "1" and "2" map to Red and Blue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ELNONEX;
using static ELNONEX.HTTPRequests.CreateChallenge;
using static ELNONEX.HTTPRequests.GetProfile;
using static ELNONEX.HTTPRequests.SendMatchMakerTeamInfo;
using ELNONEX.Utils;
using ri.MainGame;

public class ChallengeDataCtrl 
{
    /// <summary>
    /// The single record that every getter and setter works on. While it is null, setters do
    /// nothing and getters return 0, false, empty or null.
    /// </summary>
    private ResponseData     m_challengeData;
    /// <summary>
    /// Countdown of outstanding InitFakeData branches: one for the creator profile and one for the
    /// invitees. CheckInitFakeDataComplete fires the stored callback when it reaches zero.
    /// </summary>
    private int              m_initCount;
    private Action           OnInitFakeDataCompleted;

    public ChallengeDataCtrl() {

    }

    public ResponseData GetChallengeData() {
        return m_challengeData;
    }

    /// <summary>
    /// Stores the reference as given, so later setters here modify the caller's object.
    /// </summary>
    public void SetChallengeData(ResponseData srcData) {
        m_challengeData = srcData;
    }

    /// <summary>
    /// Builds a record without a server round trip: team size 2, key equal to the creator id as
    /// text (creator 42 gives key "42"), and creator and teammates filled from profile lookups. The
    /// callback runs once both branches report back, in whichever order the lookups finish. It
    /// fires only when creatorId is positive, because SetCreator reports back only then.
    /// </summary>
    public void InitFakeData(long creatorId,
                             TeammatesData[] teammates = null,
                             Action          OnInitFakeDataCompleted = null) {
        this.OnInitFakeDataCompleted = OnInitFakeDataCompleted;

        m_challengeData          = new ResponseData();
        m_challengeData.teamSize = 2;
        // Set before any lookup starts, so that a lookup answering at once still decrements the
        // right count.
        m_initCount              = 2;

        SetKey(creatorId.ToString()); 
        SetCreator(creatorId, () => {
            CheckInitFakeDataComplete();
        });

        if (teammates != null) {
            SetInvitee(teammates, () => {
                CheckInitFakeDataComplete();
            });
        }
        else {
            // Without teammates the invitee branch finishes at once, but the array is still
            // assigned so that the loops over invitees elsewhere do not meet null.
            m_challengeData.invitees = new ResponsePlayerData[0];
            CheckInitFakeDataComplete();
        }
    }

    public void ResetFakeData() {
        m_challengeData = null;
    }

    private void CheckInitFakeDataComplete() {
        m_initCount--;
        if (m_initCount == 0) {
            if (OnInitFakeDataCompleted != null) {
                OnInitFakeDataCompleted();
            }
        }
    }

    public void SetKey(string key) {
        if (m_challengeData != null) {
            m_challengeData.key = key;
        }
    }

    /// <summary>
    /// Does nothing, not even OnComplete, when there is no record or creatorId is not positive.
    /// </summary>
    public void SetCreator(long creatorId, Action OnComplete = null) {
        if ((m_challengeData != null) && (creatorId > 0)) {
            // A blank creator is placed first so that reads such as GetPlayerData have an object
            // to check while the profile request is pending. Its userId stays at the default until
            // the callback replaces the whole entry.
            m_challengeData.creator = new ResponsePlayerData();
            Services.Get<PlayerManager>().GetProfile(creatorId, delegate(ProfileDataRoot profile) {
                m_challengeData.creator             = new ResponsePlayerData();
                m_challengeData.creator.userId      = profile.userId;
                m_challengeData.creator.displayname = profile.appDisplayName;
                // Fake data puts every player on team "2", which GetPlayerTeamType reports as
                // Blue, and marks each one ready.
                m_challengeData.creator.team        = "2";
                m_challengeData.creator.ready       = true;
                if (OnComplete != null) {
                    OnComplete();
                }
            });
        }
    }

    /// <summary>
    /// Allocates one slot per teammate and fills each slot from its own profile lookup. Slots stay
    /// null until their lookup returns, and OnComplete runs after the last one, whatever the order.
    /// An empty array completes immediately.
    /// </summary>
    public void SetInvitee(TeammatesData[] teammates, Action OnComplete = null) {
        if (m_challengeData != null) {
            m_challengeData.invitees     = new ResponsePlayerData[teammates.Length];
            int inviteesCount            = m_challengeData.invitees.Length;
            if (inviteesCount == 0) {
                if (OnComplete != null) {
                    OnComplete();
                }
                return;
            }
            for (int c = 0; c < m_challengeData.invitees.Length; c++) {
                // Copies the loop variable so that each callback writes its own slot; a closure
                // over c would see the value left after the loop ended.
                int index                = c;
                Services.Get<PlayerManager>().GetProfile(teammates[index].userId,
                                                                        delegate(ProfileDataRoot profile) {
                    m_challengeData.invitees[index]             = new ResponsePlayerData();
                    m_challengeData.invitees[index].userId      = profile.userId;
                    m_challengeData.invitees[index].displayname = profile.appDisplayName;
                    m_challengeData.invitees[index].team        = "2";
                    m_challengeData.invitees[index].ready       = true;
                    // Shared captured counter: with 3 teammates it goes 3→2→1→0, and only the
                    // callback that reaches 0 calls OnComplete.
                    inviteesCount--;
                    if (inviteesCount == 0) {
                        if (OnComplete != null) {
                            OnComplete();
                        }
                    }
                });
            }
        }
    }

    /// <summary>
    /// Appends a new entry only if no player with that id exists. Because GetPlayerData also checks
    /// the creator, the creator's id counts as existing and only logs a warning. The array is
    /// copied into a list and back, giving a new array one entry longer.
    /// </summary>
    public void AddInvitee(long playerId, string team, bool ready) {
        if (m_challengeData != null) {
            ResponsePlayerData data = GetPlayerData(playerId);
            if (data == null) {
                data             = new ResponsePlayerData();
                data.userId      = playerId;
                data.team        = team;
                data.ready       = ready;
                List<ResponsePlayerData> newInvitees = new List<ResponsePlayerData>(m_challengeData.invitees);
                newInvitees.Add(data);
                m_challengeData.invitees             = newInvitees.ToArray();
            }
            else {
                RiDebug.LogWarning("[CreateMatch] invitee exists. id=" + playerId);
            }
        }
        else {
            RiDebug.LogError("############## We don't have m_challengeData data yet.!!!!");
        }
    }

    /// <summary>
    /// The host is never removed. Only the first invitee with a matching id is dropped; if none
    /// matches, the array is rebuilt with the same contents.
    /// </summary>
    public void RemoveInvitee(long playerId) {
        if (m_challengeData != null) {
            if (IsHost(playerId) == false) {
                List<ResponsePlayerData> invitees = new List<ResponsePlayerData>(m_challengeData.invitees);
                for (int i = 0; i < invitees.Count; i++) {
                    if (invitees[i].userId == playerId) {
                        invitees.RemoveAt(i);
                        break;
                    }
                }
                m_challengeData.invitees = invitees.ToArray();
            }
        }
        else {
            RiDebug.LogError("############## We don't have m_challengeData data yet.!!!!");
        }
    }

    /// <summary>
    /// Compares against the creator's id; returns false when no record is set.
    /// </summary>
    public bool IsHost(long playerId) {
        if (m_challengeData != null) {
            return (m_challengeData.creator.userId == playerId);
        }
        return false;
    }

    /// <summary>
    /// Returns an empty string when the player is unknown or there is no record.
    /// </summary>
    public string GetPlayerTeam(long playerId) {
        ResponsePlayerData data = GetPlayerData(playerId);
        if (data != null) { 
            return data.team;
        }
        return string.Empty;
    }

    /// <summary>
    /// Maps the team string: "1" → Red, "2" → Blue. An empty string, an unknown player or any other
    /// string gives NONE.
    /// </summary>
    public TeamType GetPlayerTeamType(long playerId)
    {
        string team = GetPlayerTeam(playerId);
        if (string.IsNullOrEmpty(team))
        {
            return TeamType.NONE;
        }

        if (team.Equals("1"))
        {
            return TeamType.Red;
        }

        if (team.Equals("2"))
        {
            return TeamType.Blue;
        }

        return TeamType.NONE;
    }

    /// <summary>
    /// Changes only an existing entry; an unknown player id logs the same error as a missing
    /// record.
    /// </summary>
    public void SetPlayerTeam(long playerId, string newTeam) {
        ResponsePlayerData data = GetPlayerData(playerId);
        if (data != null) {
            data.team = newTeam;
        }
        else {
            RiDebug.LogError("############## We don't have m_challengeData data yet.!!!!");
        }
    }

    /// <summary>
    /// Counts the creator and the invitees whose team string equals team exactly. For example,
    /// after InitFakeData with two teammates everyone is on "2", so GetNumTeamPlayers("2") is 3 and
    /// GetNumTeamPlayers("1") is 0.
    /// </summary>
    public int GetNumTeamPlayers(string team) {
        int count = 0;
        if (m_challengeData != null) {
            if (m_challengeData.creator.team.Equals(team)) {
                count++;
            }
            for (int c = 0; c < m_challengeData.invitees.Length; c++) {
                if (m_challengeData.invitees[c].team.Equals(team)) {
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Lookup by user id used by most per-player methods: creator first, then invitees in array
    /// order. It returns the live entry, so changing the result changes the record.
    /// </summary>
    public ResponsePlayerData GetPlayerData(long playerId) {
        if (m_challengeData != null) {
            if (m_challengeData.creator.userId == playerId) {
                return m_challengeData.creator;
            }
            for (int c = 0; c < m_challengeData.invitees.Length; c++) {
                if (m_challengeData.invitees[c].userId == playerId) {
                    return m_challengeData.invitees[c];
                }
            }
        }
        return null;
    }

    public void SetMapId(int mapId) {
        if (m_challengeData != null) {
            m_challengeData.mapId = mapId;
        }
    }

    public int GetMapId() {
        if (m_challengeData != null) {
            return m_challengeData.mapId;
        }
        return 0;
    }

    public void SetMatchDuration(int duration) {
        if (m_challengeData != null) {
            m_challengeData.matchDuration = duration;
        }
    }

    public int GetMatchDuration() {
        if (m_challengeData != null) {
            return m_challengeData.matchDuration;
        }
        return 0;
    }

    public void SetHost(string host) {
        if (m_challengeData != null) {
            m_challengeData.host = host;
        }
    }

    public void SetPort(int port) {
        if (m_challengeData != null) {
            m_challengeData.port = port;
        }
    }

    public void SetTeamSize(int teamSize) {
        if (m_challengeData != null) {
            m_challengeData.teamSize = teamSize;
        }
    }

    /// <summary>
    /// Resolved in priority order. A nonzero PlayerTeamSize from ScDebugDataManager wins when that
    /// service is registered; next comes the stored record's teamSize; last, the matchmaking type
    /// decides. For example, with no override and no record, a private match gives 3 and any other
    /// type gives 2.
    /// </summary>
    public int GetTeamSize() {
        if (Services.Has<ScDebugDataManager>() && Services.Get<ScDebugDataManager>().PlayerTeamSize != 0) {
            return Services.Get<ScDebugDataManager>().PlayerTeamSize;
        }

        if (m_challengeData != null) {
            return m_challengeData.teamSize;
        }

        if (Services.Get<NetworkDataManager>().CurrentMatchMakingType == NetworkDataManager.MatchMakingType.PRIVATE)
        {
            // For private match, team size default is 3 
            return 3;
        }

        return 2;
    }

    public void SetTeam1Bots(int numBots) {
        if (m_challengeData != null) {
            m_challengeData.team1Bots = numBots;
        }
    }

    public int GetTeam1Bots() {
        if (m_challengeData != null) {
            return m_challengeData.team1Bots;
        }
        return 0;
    }

    public void SetTeam2Bots(int numBots) {
        if (m_challengeData != null) {
            m_challengeData.team2Bots = numBots;
        }
    }

    public int GetTeam2Bots() {
        if (m_challengeData != null) {
            return m_challengeData.team2Bots;
        }
        return 0;
    }

    public string GetMatchKey() {
        if (m_challengeData != null) {
            return m_challengeData.key;
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns 0 when there is no record or no creator yet.
    /// </summary>
    public long GetCreatorId() {
        if ((m_challengeData != null) && (m_challengeData.creator != null)) {
            return m_challengeData.creator.userId;
        }
        return 0;
    }

    public void SetReady(long playerId, bool ready) {
        ResponsePlayerData data = GetPlayerData(playerId);
        if (data != null) {
            data.ready = ready;
        }
    }

    public bool GetReady(long playerId) {
        ResponsePlayerData data = GetPlayerData(playerId);
        if (data != null) {
            return data.ready;
        }
        return false;
    }

    /// <summary>
    /// With no stored record, any incoming data counts as changed; otherwise the comparison is left
    /// to ResponseData.IsDirty.
    /// </summary>
    public bool IsDirty(ResponseData newData) {
        if (m_challengeData == null) {
            return true;
        }
        return m_challengeData.IsDirty(newData);
    }

    /// <summary>
    /// Returns only the invitees' ids, in array order, without the creator. Returns null, not an
    /// empty array, when there is no record or no invitee array.
    /// </summary>
    public long[] GetTeamPlayer() {
        long[] teamPlayerIds = null;

        if (m_challengeData != null
            && m_challengeData.invitees != null) {
            teamPlayerIds = new long[m_challengeData.invitees.Length];

            for (int i = 0; i < m_challengeData.invitees.Length; i++) {
                teamPlayerIds[i] = m_challengeData.invitees[i].userId;
            }
        }

        return teamPlayerIds;
    }
}
