/*
 * Response and configuration shapes for tournament events, grouped in regions: event listings with
 * schedule, tiers, rewards and the player's participation; ticket counts and refill timing;
 * rankings for the current player, the top entries and friends; placement payouts; and event
 * config. The classes only hold data, and a few fields have defaults.
 */
using System.Collections.Generic;

namespace ri.Data
{
    /// <summary>
    /// Serves only as a container for the nested types.
    /// </summary>
    public class TournamentResponseData
    {
        #region Server Event
        [System.Serializable]
        public class EventsResponse_Server
        {
            public int code;
            public EventsDataInfo_Server[] data;
        }

        [System.Serializable]
        public class EventsDataInfo_Server
        {
            public int id;
            /// <summary>
            /// Start and end times are stored as long values, while the schedule below stores its
            /// bounds as strings, and nothing here converts between them.
            /// </summary>
            public long starttime;
            public long endtime;
            public EventsChildData_Server data;
            public Dictionary<string, string> translated;
            public EventsReward_Server[] rewards;

            // Player Data
            public EventsParticipation_Server participationData;
        }

        [System.Serializable]
        public class EventsChildData_Server
        {
            public EventsScheduleData_Server[] schedule;

            /// <summary>
            /// The entry fee starts at 1, and tiers starts as an empty array rather than null, so a
            /// loop over an unassigned tiers field runs zero times.
            /// </summary>
            public int entry_fee = 1;
            public EventsTiersData_Server[] tiers = new EventsTiersData_Server[0];
        }

        [System.Serializable]
        public class EventsTiersData_Server
        {
            public int tier;
            public bool drop_tier;
            /// <summary>
            /// Each tier carries two flags and a wins_2_level count.
            /// </summary>
            public bool loss_penalty;

            public int wins_2_level;
        }

        [System.Serializable]
        public class EventsScheduleData_Server
        {
            public string start = string.Empty;
            public string end = string.Empty;
        }


        [System.Serializable]
        public class EventsReward_Server
        {
            /// <summary>
            /// All four reward parts are strings, including data, which is not a nested object.
            /// </summary>
            public string group = string.Empty;
            public string kind = string.Empty;
            public string target = string.Empty;
            public string data = string.Empty;
        }

        [System.Serializable]
        public class EventsParticipation_Server
        {
            /// <summary>
            /// Tier starts at 10, and tier is an int here but a string in the rank entries.
            /// </summary>
            public int tier = 10;
            public int wins;
            public Dictionary<string, object> rewards;
        }
        #endregion

        #region  Server Event Ticket
        [System.Serializable]
        public class EventsResponseTicket_Server
        {
            public int code;
            public EventsDataInfoTicket_Server data;
        }

        [System.Serializable]
        public class EventsDataInfoTicket_Server
        {
            public int total;
            /// <summary>
            /// The ticket maximum starts at 5, while the refill fields are plain ints with no
            /// default.
            /// </summary>
            public int max = 5;
            public int nextRefill;
            public int refillSeconds;
        }
        #endregion

        #region Server Rank
        [System.Serializable]
        public class EventsResponseRank_Server
        {
            public int code;
            public EventsRankData_Server data;
        }

        [System.Serializable]
        public class EventsRankData_Server
        {
            /// <summary>
            /// The current player is a single entry, while top and friends are arrays of the same
            /// type.
            /// </summary>
            public EventsRankPlayerData_Server me;

            public EventsRankPlayerData_Server[] top;
            public EventsRankPlayerData_Server[] friends;
        }

        [System.Serializable]
        public class EventsRankPlayerData_Server
        {
            public int userid;

            public int rank;
            public int value;
            public int won;
            public int lost;
            public int score;
            /// <summary>
            /// The name and tier strings start empty, so display code gets an empty string rather
            /// than null.
            /// </summary>
            public string name = string.Empty;
            public string tier = string.Empty;
        }
        #endregion

        #region  Server Finish
        [System.Serializable]
        public class EventsFinishCurrency_Server
        {
            /// <summary>
            /// Maps a placement to a hard currency amount. The inventory version below maps a
            /// placement to a quantity instead.
            /// </summary>
            public int placement;
            public int hard_currency;
        }

        [System.Serializable]
        public class EventsFinishInventory_Server
        {
            public int placement;
            public int quantity;
        }
        #endregion


        #region Insight Data
        [System.Serializable]
        public class EventsConfigData
        {
            /// <summary>
            /// The config gives max_tickets and refill_seconds with no defaults, separate from the
            /// ticket response fields max and refillSeconds.
            /// </summary>
            public int unlock_playerLevel;
            public int max_tickets;
            public int refill_seconds;
        }
        #endregion
    }
}
