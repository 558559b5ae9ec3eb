// Stand-in for the firmware library's downloader (DownloadDemo.Helper.Web): downloads a file over HTTP,
// reporting the percent done through OnProgress and the speed in KB/s (text) through OnSpeed about
// once a second; Stop ends a running download. Download blocks and answers false on failure or stop.
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;

namespace DownloadDemo.Helper
{
    public static class Web
    {
        private static readonly HttpClient client = new HttpClient() { Timeout = Timeout.InfiniteTimeSpan };
        private static CancellationTokenSource cancel;

        public static Action<int> OnProgress { get; set; }
        public static Action<string> OnSpeed { get; set; }

        public static bool Download(string url, string destFile)
        {
            cancel = new CancellationTokenSource();
            CancellationToken token = cancel.Token;
            try
            {
                using (HttpResponseMessage response = client.Send(new HttpRequestMessage(HttpMethod.Get, url), HttpCompletionOption.ResponseHeadersRead, token))
                {
                    response.EnsureSuccessStatusCode();
                    long total = response.Content.Headers.ContentLength ?? -1;
                    using (Stream input = response.Content.ReadAsStream(token))
                    using (FileStream output = File.Create(destFile))
                    {
                        byte[] buffer = new byte[81920];
                        long received = 0, lastReceived = 0;
                        int lastPercent = -1;
                        Stopwatch clock = Stopwatch.StartNew();
                        int read;
                        while ((read = input.ReadAsync(buffer, 0, buffer.Length, token).GetAwaiter().GetResult()) > 0)
                        {
                            output.Write(buffer, 0, read);
                            received += read;
                            int percent = total > 0 ? (int)(received * 100 / total) : lastPercent;
                            if (percent != lastPercent)
                            {
                                lastPercent = percent;
                                OnProgress?.Invoke(percent);
                            }
                            if (clock.ElapsedMilliseconds >= 1000)
                            {
                                OnSpeed?.Invoke(((received - lastReceived) / 1024d / clock.Elapsed.TotalSeconds).ToString("0.0"));
                                lastReceived = received;
                                clock.Restart();
                            }
                        }
                    }
                }
                OnProgress?.Invoke(100);
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Download " + url + ": " + ex.Message);
                if (File.Exists(destFile))
                {
                    File.Delete(destFile);
                }
                return false;
            }
        }

        public static void Stop()
        {
            cancel?.Cancel();
        }
    }
}
