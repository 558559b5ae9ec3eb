// Stand-in for the vendor's web services: a plain HttpListener host on 127.0.0.1 that hands each
// request to its parts (AccountApi, DiscountApi, FirmwareApi, LinkApi) and logs it. Tests start it in-process on a free port.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;

namespace Server
{
    /// <summary>
    /// One API of the stand-in server. Handle answers the request and returns true when the
    /// request is one of its own.
    /// </summary>
    public interface IApiPart
    {
        bool Handle(HttpListenerContext context);
    }

    public sealed class StandInServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly TextWriter _log;
        private IApiPart[] _parts;

        public StandInServer(TextWriter log)
        {
            _log = log;
        }

        public void Start(int port, string dataDir)
        {
            // One entry per part; the data folder is for the parts that answer from files.
            _parts = new IApiPart[]
            {
                new AccountApi(_log),
                new DiscountApi(dataDir),
                new FirmwareApi(dataDir),
                new LinkApi(),
            };
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Task.Run(Listen);
        }

        public void Stop()
        {
            _listener.Close();
        }

        public void Dispose()
        {
            Stop();
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            _log.WriteLine($"{context.Request.HttpMethod} {context.Request.RawUrl}");
            try
            {
                if (!_parts.Any(part => part.Handle(context)))
                {
                    context.Response.StatusCode = 404;
                }
            }
            catch (Exception ex)
            {
                _log.WriteLine(ex);
                context.Response.StatusCode = 500;
            }
            finally
            {
                context.Response.Close();
            }
        }

        /// <summary>
        /// The request's JSON body.
        /// </summary>
        public static JsonElement ReadJson(HttpListenerContext context)
        {
            using (var document = JsonDocument.Parse(context.Request.InputStream))
            {
                return document.RootElement.Clone();
            }
        }

        public static void WriteJson(HttpListenerContext context, object value)
        {
            var bytes = JsonSerializer.SerializeToUtf8Bytes(value);
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
