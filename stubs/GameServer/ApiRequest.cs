// Stand-in for the game's servers (which can't be had): one API request as a route handler sees it
// (method, path, query, JSON body, the account of its X-Authentication session, route values).
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class ApiRequest
    {
        public string Method { get; set; }
        public string Path { get; set; }
        public Dictionary<string, string> Query { get; set; } = new Dictionary<string, string>();
        public JsonNode Body { get; set; }
        public Account Account { get; set; }
        public Dictionary<string, string> Values { get; set; } = new Dictionary<string, string>();

        public Account RequireAccount()
        {
            if (Account == null)
            {
                throw ApiError.BadSession();
            }
            return Account;
        }

        public string QueryValue(string name, string defaultValue = null)
        {
            string value;
            return Query.TryGetValue(name, out value) ? value : defaultValue;
        }

        public int QueryInt(string name, int defaultValue)
        {
            int value;
            return int.TryParse(QueryValue(name), out value) ? value : defaultValue;
        }

        public string Value(string name)
        {
            return Values[name];
        }

        public JsonNode BodyValue(string name)
        {
            JsonObject obj = Body as JsonObject;
            return obj == null ? null : obj[name];
        }
    }
}
