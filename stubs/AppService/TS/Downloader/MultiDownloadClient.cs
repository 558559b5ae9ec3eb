// Stand-in for the vendor's downloader (TS.Downloader.MultiDownloadClient): HTTP GET of a page, and a
// file download into a folder with reconnects and a timeout that reports through
// DownloadFileCompleted. HostMap rewrites the start of an address (scheme and host) to another base,
// so that a fixed address in the program can be pointed at this machine; it starts from the
// environment variable TS_DOWNLOADER_HOSTMAP ("from=to" entries separated by ';').
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace TS.Downloader
{
    public class MultiDownloadClient
    {
        private static readonly HttpClient client = new HttpClient() { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        public static readonly Dictionary<string, string> HostMap = ReadHostMap(Environment.GetEnvironmentVariable("TS_DOWNLOADER_HOSTMAP"));

        public event AsyncCompletedEventHandler DownloadFileCompleted;

        public int AutoReconnectTimes { get; set; }

        /// <summary>Milliseconds allowed for each attempt.</summary>
        public int Timeout { get; set; } = 30000;

        public string FilePath { get; private set; }

        public static async Task<string> GetHtmlContent(string url, int timeoutMs)
        {
            using (CancellationTokenSource cts = new CancellationTokenSource(timeoutMs))
            using (HttpResponseMessage response = await client.GetAsync(MapUrl(url), cts.Token))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync(cts.Token);
            }
        }

        /// <summary>
        /// Downloads in the background to the folder, under the file name of the address, trying
        /// once more for each of AutoReconnectTimes, then raises DownloadFileCompleted.
        /// </summary>
        public void DownloadFileAsync(string url, string folder)
        {
            Task.Run(async () =>
            {
                Exception error = null;
                string path = Path.Combine(folder, Path.GetFileName(new Uri(url).LocalPath));
                for (int attempt = 0; attempt <= AutoReconnectTimes; attempt++)
                {
                    try
                    {
                        Directory.CreateDirectory(folder);
                        using (CancellationTokenSource cts = new CancellationTokenSource(Timeout))
                        {
                            byte[] data = await client.GetByteArrayAsync(MapUrl(url), cts.Token);
                            File.WriteAllBytes(path, data);
                        }
                        FilePath = path;
                        error = null;
                        break;
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
                DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(error, false, null));
            });
        }

        private static string MapUrl(string url)
        {
            foreach (KeyValuePair<string, string> pair in HostMap)
            {
                if (url.StartsWith(pair.Key, StringComparison.OrdinalIgnoreCase))
                {
                    return pair.Value + url.Substring(pair.Key.Length);
                }
            }
            return url;
        }

        private static Dictionary<string, string> ReadHostMap(string setting)
        {
            Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string entry in (setting ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = entry.IndexOf('=');
                if (equals > 0)
                {
                    map[entry.Substring(0, equals).Trim()] = entry.Substring(equals + 1).Trim();
                }
            }
            return map;
        }
    }
}
