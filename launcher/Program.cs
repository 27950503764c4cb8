// dotnet run --project launcher -- client [frames]   |   dotnet run --project launcher -- server [frames] [-startPort N -endPort N ...]
// The server reads its own flags from the process command line, as it does under Unity.
using System;

namespace Launcher
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string mode = args.Length > 0 ? args[0] : "client";
            int frames = args.Length > 1 && int.TryParse(args[1], out int n) ? n : 3000;
            if (mode == "server")
            {
                Scenes.Play("ServerPortBench", frames);
            }
            else
            {
                Scenes.Play("InitScene", frames);
            }
            return 0;
        }
    }
}
