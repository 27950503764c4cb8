// Stand-in for the game's servers (which can't be had): one entry of the stand-in's request log,
// so tests can read back which requests the client made.
namespace GameServer
{
    public class ServedRequest
    {
        public string Method { get; set; }
        public string Path { get; set; }
        public string Query { get; set; }
        public string Body { get; set; }
        public long UserId { get; set; }
        public int Status { get; set; }

        public override string ToString()
        {
            return Method + " " + Path + (string.IsNullOrEmpty(Query) ? string.Empty : "?" + Query) + " -> " + Status;
        }
    }
}
