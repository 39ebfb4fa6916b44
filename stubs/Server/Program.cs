// Stands in for the game's servers when run on its own: serves the data folder beside it and the
// theme store API on 127.0.0.1, port from the first argument or env SOLITAIRE_SERVER_PORT (9001).
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SOLITAIRE_SERVER_PORT");
            string url = StoreServer.Start(string.IsNullOrEmpty(port) ? 9001 : int.Parse(port));
            Console.WriteLine("serving " + StoreServer.dataPath + " at " + url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
