/*
 * An xUnit class fixture writes 300,000 seeded random bytes to a temp file, lists it as a release
 * one major version above the running build, and starts a Server on it. Each test instance points
 * UpdateHelper's static host fields at that server's port before any test runs, so all tests share
 * that mutable static state. The tests cover four cases: a newer release is offered, an equal
 * version is not, a closed port gives NET_FAIL, and a download arrives with the advertised size
 * and MD5.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading.Tasks;
using ACME.Rex;
using ACME.Web;
using UpdateServer;
using Xunit;

namespace ACME.Tests
{
    /// <summary>
    /// Job 1, the PC software update check, through UpdateHelper as App and UpdatePC call it, against
    /// the upgrade server stand-in on a free loopback port holding one release newer than this build.
    /// </summary>
    public class UpdateCheckTests : IClassFixture<UpdateCheckTests.NewerRelease>
    {
        public class NewerRelease : IDisposable
        {
            public readonly string Dir = Directory.CreateTempSubdirectory("acme-update").FullName;
            public readonly Release Release;
            public readonly Server Server;

            public NewerRelease()
            {
                var file = Path.Combine(Dir, "ElriFen.dll");
                var bytes = new byte[300000];
                // The fixed seed gives the same file content on every run.
                new Random(7).NextBytes(bytes);
                File.WriteAllBytes(file, bytes);
                var v = UpdateHelper.GetSoftwareInfo().Version;
                Release = new Release
                {
                    FilePath = file,
                    Version = new Version(v.Major + 1, 0, 0, 0),
                    Tag = BuildProperties.OEMTag,
                    OEMHigh = BuildProperties.OEMCustomIdHigh,
                    OEMLow = new[] { (int)BuildProperties.OEMCustomIdLow[0] },
                };
                Server = new Server(new[] { Release });
                // Port 0 lets the OS choose a free port, which the test constructor reads back
                // through Server.Port.
                Server.Start(0);
            }

            public void Dispose()
            {
                // The server is stopped before the directory holding its release file is removed.
                Server.Stop();
                Directory.Delete(Dir, true);
            }
        }

        readonly NewerRelease fixture;

        public UpdateCheckTests(NewerRelease fixture)
        {
            this.fixture = fixture;
            // xUnit builds a new instance for each test, so this undoes the repointing done by the
            // NET_FAIL test.
            PointAt(fixture.Server.Port);
        }

        static void PointAt(int port)
        {
            UpdateHelper.host = "http://127.0.0.1:" + port;
            // The slash form is kept in step with host.
            UpdateHelper.hostWithSlash = UpdateHelper.host + "/";
        }

        [Fact]
        public void A_newer_release_is_offered_with_its_version_and_file()
        {
            var result = UpdateHelper.GetUpdateInfo(UpdateHelper.GetSoftwareInfo());
            Assert.Equal(CheckUpdateValue.SUCCESS, result.Result);
            Assert.True(result.HasUpdate);
            Assert.Equal(fixture.Release.Version, result.AvailableVersion);
            Assert.EndsWith("/ElriFen.dll", result.DownloadURL);
        }

        [Fact]
        public void The_same_version_gives_no_update()
        {
            var info = UpdateHelper.GetSoftwareInfo();
            info.Version = fixture.Release.Version;
            var result = UpdateHelper.GetUpdateInfo(info);
            Assert.Equal(CheckUpdateValue.SUCCESS, result.Result);
            Assert.False(result.HasUpdate);
        }

        [Fact]
        public void Nothing_listening_gives_NET_FAIL()
        {
            // Binding port 0 and then stopping yields a port that was just free, so the check
            // meets a refused connection.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            PointAt(port);

            var result = UpdateHelper.GetUpdateInfo(UpdateHelper.GetSoftwareInfo());
            Assert.Equal(CheckUpdateValue.NET_FAIL, result.Result);
            Assert.False(result.HasUpdate);
        }

        [Fact]
        public async Task DownloadNewer_fetches_the_whole_file()
        {
            var info = UpdateHelper.GetSoftwareInfo();
            var result = UpdateHelper.GetUpdateInfo(info);
            // The download target is set only after the check, so GetUpdateInfo sees the unchanged
            // info.
            info.ExePath = fixture.Dir;
            // UpdatePC checks the file at the path DownloadNewer writes to.
            string expect = info.ExePath + "\\" + info.TempExeName;
            var done = new TaskCompletionSource<Exception>();
            // TrySetResult ignores any later completion call instead of throwing.
            var helper = new UpdateHelper { DownloadCompleted = e => done.TrySetResult(e.Error) };

            Assert.Equal(CheckUpdateValue.WAITING, helper.DownloadNewer(info, result));
            // The ten-second delay turns a download that never completes into a failed assertion
            // instead of a hang.
            Assert.Same(done.Task, await Task.WhenAny(done.Task, Task.Delay(10000)));
            Assert.Null(await done.Task);
            byte[] got = File.ReadAllBytes(expect);
            File.Delete(expect);
            Assert.Equal(result.FileSize, got.Length);
            // The expected hash is compared as lower-case hex, matching the form in result.MD5.
            Assert.Equal(result.MD5, Convert.ToHexStringLower(MD5.HashData(got)));
        }
    }
}
