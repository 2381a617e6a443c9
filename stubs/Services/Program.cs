// Start of the stand-in for the game's servers (member service, purchase validation service and
// spreadsheet web service), written for this project. See ServicesServer.
//
//   dotnet run --project stubs/Services -- [--port N]
//
// --port N            port on 127.0.0.1 (default 5080)
// STUBS_DATA_DIR      where the server keeps its players and link codes (default ./StubsData)
// GAME_RESOURCES_DIR  the game's Resources folder (default: found by walking up to the folder that
//                     holds Resources and Game.sln)
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Services
{
    public static class Program
    {
        public const int DefaultPort = 5080;

        public static int Main(string[] args)
        {
            int port = DefaultPort;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length)
                {
                    if (!int.TryParse(args[++i], out port) || port <= 0 || port > 65535)
                    {
                        Console.Error.WriteLine("Bad --port value: " + args[i]);
                        return 2;
                    }
                }
                else if (args[i].StartsWith("--port=", StringComparison.Ordinal))
                {
                    if (!int.TryParse(args[i].Substring("--port=".Length), out port) || port <= 0 || port > 65535)
                    {
                        Console.Error.WriteLine("Bad --port value: " + args[i]);
                        return 2;
                    }
                }
                else
                {
                    Console.Error.WriteLine("Usage: Services [--port N]");
                    return 2;
                }
            }

            var dataDir = Environment.GetEnvironmentVariable("STUBS_DATA_DIR");
            if (string.IsNullOrEmpty(dataDir))
            {
                dataDir = "StubsData";
            }

            var resourcesDir = FindResourcesDir();
            if (resourcesDir == null)
            {
                Console.Error.WriteLine("[services] No Resources folder found (set GAME_RESOURCES_DIR); sheets will answer errors.");
            }

            var server = new ServicesServer(port, dataDir, resourcesDir);
            server.Log = line => Console.WriteLine(line);

            try
            {
                server.Start();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[services] Cannot listen on " + server.BaseUrl + ": " + e.Message);
                return 1;
            }

            Console.WriteLine("[services] Listening on " + server.BaseUrl + " (data: " + server.DataDir + ", resources: " + (server.ResourcesDir ?? "none") + ")");

            // SIGTERM (kill) and SIGINT (Ctrl+C) end the wait; the server is then stopped here.
            var stopped = new ManualResetEventSlim(false);
            Action<PosixSignalContext> onSignal = context =>
            {
                context.Cancel = true;
                stopped.Set();
            };
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, onSignal))
            using (PosixSignalRegistration.Create(PosixSignal.SIGINT, onSignal))
            {
                stopped.Wait();
            }

            server.Stop();
            Console.WriteLine("[services] Stopped");
            return 0;
        }

        /// <summary>
        /// GAME_RESOURCES_DIR if set; otherwise the Resources folder next to Game.sln, looked for
        /// upward from the current folder and then from the program's own folder.
        /// </summary>
        public static string FindResourcesDir()
        {
            var fromEnv = Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR");
            if (!string.IsNullOrEmpty(fromEnv))
            {
                return Path.GetFullPath(fromEnv);
            }

            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                var dir = new DirectoryInfo(start);
                while (dir != null)
                {
                    if (Directory.Exists(Path.Combine(dir.FullName, "Resources"))
                        && File.Exists(Path.Combine(dir.FullName, "Game.sln")))
                    {
                        return Path.Combine(dir.FullName, "Resources");
                    }
                    dir = dir.Parent;
                }
            }
            return null;
        }
    }
}
