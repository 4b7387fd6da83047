// Stand-in for the game's server: the console entry point; serves until killed or Ctrl+C.
using System;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (Server server = Server.Start(args.Length > 0 ? int.Parse(args[0]) : 8080))
            {
                Console.WriteLine("GameServer listening on 127.0.0.1:" + server.Port);
                server.WaitForShutdown();
            }
        }
    }
}
