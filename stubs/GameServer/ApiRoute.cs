// Stand-in for the game's servers (which can't be had): one route of the stand-in API, a method and
// a path pattern such as "challenges/joined/{key}" with the handler that answers it.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class ApiRoute
    {
        public string Method { get; }
        public string[] Segments { get; }
        public Func<ApiRequest, JsonNode> Handler { get; }

        public ApiRoute(string method, string pattern, Func<ApiRequest, JsonNode> handler)
        {
            Method = method;
            Segments = pattern.Trim('/').Split('/');
            Handler = handler;
        }

        public bool Match(string method, string[] pathSegments, ApiRequest request)
        {
            if (Method != method || pathSegments.Length != Segments.Length)
            {
                return false;
            }
            for (int i = 0; i < Segments.Length; i++)
            {
                string segment = Segments[i];
                if (segment.StartsWith("{"))
                {
                    continue;
                }
                if (segment != pathSegments[i])
                {
                    return false;
                }
            }
            for (int i = 0; i < Segments.Length; i++)
            {
                if (Segments[i].StartsWith("{"))
                {
                    request.Values[Segments[i].Trim('{', '}')] = Uri.UnescapeDataString(pathSegments[i]);
                }
            }
            return true;
        }
    }
}
