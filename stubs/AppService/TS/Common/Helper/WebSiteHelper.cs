// Stand-in for the vendor's web helpers (TS.Common.Helper): WebSiteHelper opens an address in the
// default browser. EmbeddedPurchaseHelper belongs to billing, which is not rebuilt: embedded purchase
// is hidden, so the web store link is used.
using System;
using System.Diagnostics;

namespace TS.Common.Helper
{
    public static class WebSiteHelper
    {
        public static void OpenWebSite(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Trace.WriteLine("OpenWebSite " + url + ": " + ex.Message);
            }
        }
    }

    public static class EmbeddedPurchaseHelper
    {
        public static bool IsNeedHideEmbeddedPurchase
        {
            get { return true; }
        }
    }
}
