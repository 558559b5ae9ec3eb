// Stand-in for the vendor's web services (account, discount and firmware APIs, link pages): runs
// StandInServer on http://127.0.0.1:<port>/ until the process is stopped (Ctrl+C).
// Usage: dotnet run --project stubs/Server -- <port> <data folder>
using System;
using System.IO;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            string dataDir = args.Length > 1 ? args[1] : ".";
            var server = new StandInServer(Console.Out);
            server.Start(port, dataDir);
            Console.WriteLine($"Stand-in server listening on http://127.0.0.1:{port}/ (data folder {Path.GetFullPath(dataDir)})");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
