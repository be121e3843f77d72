// Stands in for the game server, its billing and its sign-in: a loopback process for local runs and tests.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = ReadPort(args, 0, "GAME_SERVER_PORT");
            var tcpPort = ReadPort(args, 1, "GAME_SERVER_TCP_PORT");
            using var server = new Server(port, tcpPort);
            server.Start();
            Console.WriteLine($"Game server stand-in: http {server.BaseUrl} tcp {server.TcpPort}");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.Wait();
        }

        private static int ReadPort(string[] args, int index, string variable)
        {
            var value = args.Length > index ? args[index] : Environment.GetEnvironmentVariable(variable);
            return int.TryParse(value, out var port) ? port : 0;
        }
    }
}
