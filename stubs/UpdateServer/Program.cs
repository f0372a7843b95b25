// Stand-in for the upgrade server (the real one can't be had here): the command line.
//   UpdateServer [--port 8150] --release FILE VERSION TAG OEMHIGH OEMLOW[,OEMLOW...] [--force] [--release ...]
// --force belongs to the --release before it. Listens on 127.0.0.1 until Ctrl+C (or SIGTERM).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UpdateServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8150;
            var releases = new List<Release>();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port":
                        port = int.Parse(args[++i]);
                        break;
                    case "--release":
                        releases.Add(new Release
                        {
                            FilePath = args[++i],
                            Version = Server.Parse(args[++i]) ?? throw new ArgumentException("bad version " + args[i]),
                            Tag = args[++i],
                            OEMHigh = ParseInt(args[++i]),
                            OEMLow = args[++i].Split(',').Select(ParseInt).ToArray(),
                        });
                        break;
                    case "--force":
                        releases.Last().Force = true;
                        break;
                    default:
                        Console.Error.WriteLine("usage: UpdateServer [--port 8150] --release FILE VERSION TAG OEMHIGH OEMLOW[,OEMLOW...] [--force] ...");
                        return 2;
                }
            }
            var server = new Server(releases);
            server.Start(port);
            foreach (var r in releases)
                Console.WriteLine($"release {r.Version} tag {r.Tag} OEM {r.OEMHigh}/{string.Join(",", r.OEMLow)}: {r.FilePath}");
            Console.WriteLine($"upgrade server stand-in on http://127.0.0.1:{server.Port}; Ctrl+C stops it");
            server.WaitForShutdown();
            return 0;
        }

        /// <summary>
        /// Decimal, or hex with 0x.
        /// </summary>
        static int ParseInt(string s)
        {
            return s.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? Convert.ToInt32(s.Substring(2), 16) : int.Parse(s);
        }
    }
}
