// Stand-in for the upgrade server (the real one can't be had here). It answers the requests that
// the program's update check (ACME.Web.UpdateHelper) sends, from the releases it is given at
// start, on 127.0.0.1 only:
//   POST /api/UpdateManage/software  SoftwareInfo  -> code 0 (no update); or code 1, data = CheckUpdateResult
//   GET  /download/{n}/{file name}   the file of release n (the DownloadURL of its answers)
// Every answer is {code, msg, time, data}; an unreadable request gets code -1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace UpdateServer
{
    /// <summary>
    /// One release the stand-in holds: Tag is the TagString of the build.
    /// </summary>
    public class Release
    {
        public string FilePath;
        public Version Version;
        public string Tag;
        public int OEMHigh;
        public int[] OEMLow;
        public bool Force;
    }

    public class Server
    {
        readonly List<Release> releases;
        WebApplication app;

        public int Port { get; private set; }

        public Server(IEnumerable<Release> releases)
        {
            this.releases = releases.ToList();
        }

        /// <summary>
        /// Starts listening on 127.0.0.1:port (0 takes a free port; Port tells which).
        /// </summary>
        public void Start(int port)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port));
            app = builder.Build();
            app.MapPost("/api/UpdateManage/software", ctx => Answer(ctx, Check));
            app.MapGet("/download/{n:int}/{name}", (int n, string name) =>
                n >= 0 && n < releases.Count && Path.GetFileName(releases[n].FilePath) == name
                    ? Results.File(Path.GetFullPath(releases[n].FilePath), "application/octet-stream")
                    : Results.NotFound());
            app.StartAsync().GetAwaiter().GetResult();
            Port = new Uri(app.Urls.First()).Port;
        }

        /// <summary>
        /// Blocks until Ctrl+C or SIGTERM, then stops.
        /// </summary>
        public void WaitForShutdown()
        {
            app.WaitForShutdown();
        }

        public void Stop()
        {
            app.StopAsync().GetAwaiter().GetResult();
            app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        async Task Answer(HttpContext ctx, Func<JsonNode, object[]> handle)
        {
            object[] codeMsgData;
            try
            {
                var req = JsonNode.Parse(await new StreamReader(ctx.Request.Body).ReadToEndAsync());
                codeMsgData = handle(req);
            }
            catch (Exception ex)
            {
                codeMsgData = new object[] { -1, ex.Message, null };
            }
            Console.WriteLine($"{ctx.Request.Path} -> code {codeMsgData[0]} {codeMsgData[1]}");
            ctx.Response.ContentType = "application/json; charset=utf-8";
            await ctx.Response.WriteAsync(JsonSerializer.Serialize(new Dictionary<string, object>
            {
                ["code"] = codeMsgData[0],
                ["msg"] = codeMsgData[1],
                ["time"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                ["data"] = codeMsgData[2],
            }));
        }

        /// <summary>
        /// The newest release for the posted tag and OEM ids: code 1 with it when it is newer than
        /// the posted version, else code 0.
        /// </summary>
        object[] Check(JsonNode req)
        {
            string tag = (string)req["TagString"];
            int high = (int)req["OEMHigh"];
            var low = req["OEMLow"].AsArray().Select(x => (int)x).ToArray();
            Version posted = Parse((string)req["Version"]);
            var newest = releases.Where(r => string.Equals(r.Tag, tag, StringComparison.OrdinalIgnoreCase)
                    && r.OEMHigh == high && r.OEMLow.Intersect(low).Any())
                .OrderByDescending(r => r.Version).FirstOrDefault();
            if (newest == null || (posted != null && newest.Version <= posted))
                return new object[] { 0, "no update", null };
            byte[] file = File.ReadAllBytes(newest.FilePath);
            return new object[] { 1, "update", new Dictionary<string, object>
            {
                ["HasUpdate"] = true,
                ["MustForceUpdate"] = newest.Force,
                ["AvailableVersion"] = newest.Version.ToString(),
                ["DownloadURL"] = $"download/{releases.IndexOf(newest)}/{Path.GetFileName(newest.FilePath)}",
                ["FileSize"] = file.LongLength,
                ["MD5"] = Convert.ToHexStringLower(MD5.HashData(file)),
                ["SHA1"] = Convert.ToHexStringLower(SHA1.HashData(file)),
            } };
        }

        /// <summary>
        /// A version with its missing parts as 0, so 1.2 and 1.2.0.0 are equal; null when unreadable.
        /// </summary>
        public static Version Parse(string s)
        {
            Version v;
            if (!Version.TryParse(s, out v))
                return null;
            return new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
        }
    }
}
