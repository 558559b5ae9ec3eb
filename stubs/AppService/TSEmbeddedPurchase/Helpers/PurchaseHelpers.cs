// Stand-in for the vendor's embedded purchase (TSEmbeddedPurchase.Helpers). Billing is not rebuilt:
// the purchase dialog only says that purchase is not available here, and the minimum product id is
// only stored.
using System.Windows;

namespace TSEmbeddedPurchase.Helpers
{
    public static class TSResourceResetHelper
    {
        public static int ProductMinPid { get; private set; }

        public static void SetProductMinPid(int pid)
        {
            ProductMinPid = pid;
        }
    }

    public static class TSChinesePurchaseBaseHelper
    {
        public static void ShowPurchaseDialog()
        {
            MessageBox.Show("Purchase is not available in this build.");
        }
    }
}
