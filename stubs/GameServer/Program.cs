// The game server stand-in's start: serves on 127.0.0.1 at the port given as the first argument
// (default 14242) until Ctrl+C or SIGTERM, printing each connection change and request.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace FarmGameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var server = new GameServer(args.Length > 0 ? int.Parse(args[0]) : 14242);
            server.Log = Console.WriteLine;
            server.Start();
            Console.WriteLine("Game server stand-in on 127.0.0.1:{0}, version {1}; Ctrl+C or SIGTERM stops it.", server.Port, server.Version);
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.Set(); });
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}
