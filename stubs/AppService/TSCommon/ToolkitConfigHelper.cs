// Stand-in for the vendor's product-link helper (TSCommon.ToolkitConfigHelper, and the obfuscated
// TSCommon.__nca5b25da1ca0d18ff8ad9751, which forwards to it): opens the product web page for a link
// type in the browser, at <WebSite>/link/<type>?pid=<PID>[&from=<source>], the site and product ids
// taken from the configuration in use (AppConfig.Current, the program's appConfig).
using System;
using AppService;
using TS.Common.Helper;

namespace TSCommon
{
    public enum ProductLinkType
    {
        Upgrade,
        RegisterFAQ,
        CustomerCenter,
        Support,
        RegisterOrderQuery,
        ThanksHome,
        BuyProduct,
        ProductOnlineStore,
        RecoveryMode,
        RepairTips,
        ShareLink
    }

    public class ToolkitConfigHelper
    {
        private static readonly ToolkitConfigHelper instance = new ToolkitConfigHelper();

        public static ToolkitConfigHelper Instance()
        {
            return instance;
        }

        private string Link(ProductLinkType type, string source)
        {
            string link = AppConfig.Current.WebSite.TrimEnd('/') + "/link/" + type + "?pid=" + GetPID();
            return string.IsNullOrEmpty(source) ? link : link + "&from=" + Uri.EscapeDataString(source);
        }

        public void JumpLink(ProductLinkType type, string source)
        {
            WebSiteHelper.OpenWebSite(Link(type, source));
        }

        public int GetPID()
        {
            return AppConfig.Current.PID;
        }

        public int GetMainPID()
        {
            return AppConfig.Current.MainPID;
        }
    }

    public static class __nca5b25da1ca0d18ff8ad9751
    {
        public static ToolkitConfigHelper Instance()
        {
            return ToolkitConfigHelper.Instance();
        }
    }

    public static class MainAssemblyHelper
    {
        public static bool IsNXZ
        {
            get { return AppConfig.Current != null && string.Equals(AppConfig.Current.Site, "NXZ", StringComparison.OrdinalIgnoreCase); }
        }
    }
}
