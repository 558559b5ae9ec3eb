/*
 * Runs DiscountCodeHelper against a local StandInServer that serves activity JSON from a temporary
 * folder, with MultiDownloadClient.HostMap sending the helper's fixed host to it. The test counts
 * requests for the activity config in the server's request log. Three refreshes check three
 * things: no code is kept while the file is absent, the served Image is kept once the file is
 * there, and a later refresh neither requests again nor replaces that code. The static AppConfig,
 * the host mapping and the helper state are restored in finally.
 */
using AppService;
using ReibootForAndroid.Helper;
using Security.Tests.Core;
using Server;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using TS.Downloader;
using Xunit;

namespace Security.Tests.Download
{
    /// <summary>
    /// DiscountCodeHelper against the stand-in activity service, its fixed address mapped to it.
    /// </summary>
    public class DiscountCodeTests
    {
        private const string FixedHost = "https://apiw.peldabex.com";

        [Fact]
        public void RefreshKeepsOnlyTheCodeAnsweredWithStatus200AndThenFetchesNoMore()
        {
            string dir = Path.Combine(Path.GetTempPath(), "discount-" + Guid.NewGuid().ToString("N"));
            string activity = Path.Combine(dir, "activities", "5000.json");
            Directory.CreateDirectory(Path.GetDirectoryName(activity));
            var log = new StringWriter();
            var server = new StandInServer(TextWriter.Synchronized(log));
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Binding to port 0 lets the system pick a free port, which is then released and
            // handed to the server.
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            server.Start(port, dir);
            AppConfig savedConfig = AppConfig.Current;
            // MainPID 5000 is what puts 5000 into the requested path, matching the
            // activities/5000.json file.
            AppConfig.Current = new AppConfig { Site = "TS", PID = 5001, MainPID = 5000 };
            MultiDownloadClient.HostMap.TryGetValue(FixedHost, out string savedHost);
            MultiDownloadClient.HostMap[FixedHost] = "http://127.0.0.1:" + port;
            DiscountCodeHelper helper = DiscountCodeHelper.Instance;
            helper.DiscountCode = null;
            Func<int> requests = () => Regex.Matches(log.ToString(), "GET /api/v1/activity/config/5000").Count;
            try
            {
                // No activity: status 404, none kept.
                helper.RefreshDiscountCode();
                Assert.True(Wait.Until(() => requests() == 1));
                // The refresh completes asynchronously, so the 300 ms pause gives it time to store
                // a code if it were going to.
                Thread.Sleep(300);
                Assert.Null(helper.DiscountCode);

                File.WriteAllText(activity, "{\"Image\":\"http://127.0.0.1:" + port + "/first.png\"}");
                helper.RefreshDiscountCode();
                Assert.True(Wait.Until(() => helper.DiscountCode != null));
                Assert.Equal("http://127.0.0.1:" + port + "/first.png", helper.DiscountCode.Image);

                File.WriteAllText(activity, "{\"Image\":\"http://127.0.0.1:" + port + "/second.png\"}");
                helper.RefreshDiscountCode();
                Thread.Sleep(300);
                // A total of two means the third refresh made no request at all.
                Assert.Equal(2, requests());
                Assert.Equal("http://127.0.0.1:" + port + "/first.png", helper.DiscountCode.Image);
            }
            finally
            {
                helper.DiscountCode = null;
                MultiDownloadClient.HostMap.Remove(FixedHost);
                if (savedHost != null)
                {
                    MultiDownloadClient.HostMap[FixedHost] = savedHost;
                }
                AppConfig.Current = savedConfig;
                server.Stop();
                Directory.Delete(dir, true);
            }
        }
    }
}
