// Stand-in for the game server's process: `dotnet run --project stubs/GameServer [dataFolder] [port]`
// starts the server stand-in, prints its address and each request, and runs until Ctrl-C or SIGTERM.
using System.Runtime.InteropServices;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "server-data");
            int port = args.Length > 1 ? int.Parse(args[1]) : 0;
            using (var server = new Server(folder, port))
            {
                server.Output = Console.Out;
                server.Start();
                Console.WriteLine("Game server stand-in on " + server.Address + " (data: " + Path.GetFullPath(folder) + ")");

                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.Set(); }))
                {
                    stop.Wait();
                }
            }
            Console.WriteLine("Game server stand-in stopped");
            return 0;
        }
    }
}
