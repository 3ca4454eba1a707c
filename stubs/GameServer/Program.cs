// Stands in for the game's server machines: starts the server stand-in on 127.0.0.1 and keeps it running until Ctrl+C; takes the operator's news lines when its input is piped in.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        /// <summary>The environment variable that gives the port when no argument does.</summary>
        public const string PortVariable = "GAME_SERVER_PORT";
        public const int DefaultPort = 8080;

        /// <summary>GameServer [port]: the port comes from the argument, else GAME_SERVER_PORT, else 8080 (0 = any free port).</summary>
        public static int Main(string[] args)
        {
            int port = DefaultPort;
            string setting = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable(PortVariable);
            if (!string.IsNullOrEmpty(setting) && !int.TryParse(setting, out port))
            {
                Console.Error.WriteLine("GameServer: the port must be a number, not \"" + setting + "\"");
                return 2;
            }

            Server server = new Server();
            server.Log = Console.WriteLine;
            try
            {
                port = server.Start(port);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: cannot listen on 127.0.0.1:" + port + ": " + e.Message);
                return 1;
            }
            Console.WriteLine("GameServer: listening on " + server.Address);
            // The operator's news: with its input piped in, each line "news <text>" is posted to the
            // news ticker and the world chat (the system messages).
            if (Console.IsInputRedirected)
            {
                new Thread(() =>
                {
                    string line;
                    while ((line = Console.ReadLine()) != null)
                    {
                        if (line.StartsWith("news ", StringComparison.Ordinal))
                            server.PostNews(line.Substring(5).Trim());
                    }
                }) { IsBackground = true }.Start();
            }

            ManualResetEventSlim stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}
