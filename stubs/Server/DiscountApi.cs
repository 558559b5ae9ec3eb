// Stand-in for the vendor's activity (discount) service: GET /api/v1/activity/config/<pid> answers
// {"Status":200,"Body":<activity>} from <data folder>/activities/<pid>.json, and
// {"Status":404,"Body":null} when that product has no activity. GET /activities/<file> serves a file of
// that folder, such as an activity's image.
using System.IO;
using System.Net;
using System.Text.Json;

namespace Server
{
    internal sealed class DiscountApi : IApiPart
    {
        private const string ConfigPath = "/api/v1/activity/config/";
        private const string FilePath = "/activities/";

        private readonly string _folder;

        public DiscountApi(string dataDir)
        {
            _folder = Path.Combine(dataDir, "activities");
        }

        public bool Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            if (context.Request.HttpMethod == "GET" && path.StartsWith(FilePath))
            {
                string image = Path.Combine(_folder, Path.GetFileName(WebUtility.UrlDecode(path.Substring(FilePath.Length))));
                if (!File.Exists(image))
                {
                    context.Response.StatusCode = 404;
                    return true;
                }
                byte[] data = File.ReadAllBytes(image);
                context.Response.ContentLength64 = data.Length;
                context.Response.OutputStream.Write(data, 0, data.Length);
                return true;
            }
            if (context.Request.HttpMethod != "GET" || !path.StartsWith(ConfigPath))
            {
                return false;
            }
            string file = Path.Combine(_folder, Path.GetFileName(path.Substring(ConfigPath.Length)) + ".json");
            if (File.Exists(file))
            {
                StandInServer.WriteJson(context, new { Status = 200, Body = JsonDocument.Parse(File.ReadAllText(file)).RootElement });
            }
            else
            {
                StandInServer.WriteJson(context, new { Status = 404, Body = (object)null });
            }
            return true;
        }
    }
}
