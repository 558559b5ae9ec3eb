// Stand-in for the product web site's link pages: GET /link/<name>?pid=<pid>&from=<source> answers a
// plain page that names the link and its query and says that purchase is not available here.
using System.Net;
using System.Text;

namespace Server
{
    internal sealed class LinkApi : IApiPart
    {
        private const string LinkPath = "/link/";

        public bool Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            if (context.Request.HttpMethod != "GET" || !path.StartsWith(LinkPath))
            {
                return false;
            }
            string name = WebUtility.HtmlEncode(WebUtility.UrlDecode(path.Substring(LinkPath.Length)));
            string pid = WebUtility.HtmlEncode(context.Request.QueryString["pid"] ?? "");
            string from = WebUtility.HtmlEncode(context.Request.QueryString["from"] ?? "");
            byte[] page = Encoding.UTF8.GetBytes($"<!DOCTYPE html><html><head><title>{name}</title></head><body><h1>{name}</h1>"
                + $"<p>pid: {pid}<br>from: {from}</p><p>Purchase is not available here.</p></body></html>");
            context.Response.ContentType = "text/html; charset=utf-8";
            context.Response.ContentLength64 = page.Length;
            context.Response.OutputStream.Write(page, 0, page.Length);
            return true;
        }
    }
}
