// Stand-in for the game's servers (which can't be had): an error the stand-in API answers with,
// in the body the client's HttpRequestError reads: {"code": N, "data": {"name": ..., "description": ...}}.
using System;

namespace GameServer
{
    public class ApiError : Exception
    {
        public int Code { get; }
        public string Name { get; }
        public int HttpStatus { get; }

        public ApiError(int code, string name, string description = null, int httpStatus = 400)
            : base(description ?? name)
        {
            Code = code;
            Name = name;
            HttpStatus = httpStatus;
        }

        public static ApiError BadSession()
        {
            return new ApiError(4010, "bad_session", "no valid X-Authentication session", 401);
        }

        public static ApiError NotFound(string what)
        {
            return new ApiError(4040, "not_found", what + " not found", 404);
        }

        public static ApiError BadRequest(string name, string description = null)
        {
            return new ApiError(4000, name, description, 400);
        }
    }
}
