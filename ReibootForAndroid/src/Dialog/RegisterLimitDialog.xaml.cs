/*
 * Dialog that offers Register or Upgrade. The constructor picks the notice template by site and a
 * logo by toolkit mode. Register closes the window and shows the register UI. Upgrade refreshes
 * the discount code, reports the action stored by SetAction, sets a flag and routes through
 * OpenBuyPage. That method is also static and public, so other windows can reuse it. SetAction has
 * to be called before the user clicks Upgrade, or the report carries the enum's default value.
 */
using AppService.Component;
using AppService.Core;
using CommonRegister.Helpers;
using ReibootForAndroid.Helper;
using ReibootForAndroid.Manager;
using System;
using System.Windows;
using System.Windows.Controls;
using TS.UI.Controls;
using TSCommon;
using TSEmbeddedPurchase.Helpers;
using TS.Common.Helper;

namespace ReibootForAndroid.Dialog
{
    /// <summary>
    /// Interaction logic for RegisterLimitDialog.xaml
    /// </summary>
    public partial class RegisterLimitDialog : ModernWindow
    {
        private ILanguageService lanService;
        /// <summary>
        /// Reported on Upgrade; only SetAction writes it.
        /// </summary>
        private GAction GA_action;

        public RegisterLimitDialog()
        {
            lanService = IoC.Get<ILanguageService>();
            InitializeComponent();
            // The site is upper-cased before comparing, so "net" or "Net" also selects the NET
            // template.
            if (AppService.TSApplication.appConfig.Site.ToUpper() == "NET")
            {
                DataTemplate temp = (DataTemplate)FindResource("PART_TemplateNET");
                if (temp != null)
                {
                    PART_Notify.ContentTemplate = temp;
                }
            }
            else
            {
                DataTemplate temp = (DataTemplate)FindResource("PART_Template");
                if (temp != null)
                {
                    PART_Notify.ContentTemplate = temp;
                }
            }
            // Only one logo is switched to visible, chosen by whether the app was started in
            // toolkit mode.
            if (StartupParameterHelper.Instance.IsToolkit)
            {
                logo2.Visibility = Visibility.Visible;
            }
            else
            {
                logo1.Visibility = Visibility.Visible;
            }
        }

        private void btn_Register_Click(object sender, RoutedEventArgs e)
        {
            // The limit dialog is closed first, so it is gone before the register UI is shown.
            Close();
            NewRegisterBuyHelper.ShowRegister();
        }

        private void btn_Upgrade_Click(object sender, RoutedEventArgs e)
        {
            // The order is: refresh the discount code, report, mark that an operation happened,
            // then open the buy page.
            DiscountCodeHelper.Instance.RefreshDiscountCode();
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Buy, this.GA_action, "");
            DiscountCodeHelper.Instance.IsHasOperation = true;
            OpenBuyPage(this);
        }

        /// <summary>
        /// Opens the buy page as Buy Now does; a dialog given is closed before the purchase dialog
        /// opens.
        /// </summary>
        public static void OpenBuyPage(Window dialog)
        {
            // Only the three listed sites (matched after upper-casing) can reach the embedded
            // purchase dialog; every other site goes straight to the online store link.
            if (AppService.TSApplication.appConfig.Site.ToUpper() == "TSCN" || AppService.TSApplication.appConfig.Site.ToUpper() == "NXZ" || AppService.TSApplication.appConfig.Site.ToUpper() == "TSCN TOOLKIT")
            {
                if (!EmbeddedPurchaseHelper.IsNeedHideEmbeddedPurchase)
                {
                    try
                    {
                        // The null-conditional lets callers pass null when there is no window to
                        // close. An exception from any of these three calls is swallowed, so
                        // nothing is shown and the caller carries on.
                        dialog?.Close();
                        TSResourceResetHelper.SetProductMinPid(TSCommon.ToolkitConfigHelper.Instance().GetPID());
                        TSChinesePurchaseBaseHelper.ShowPurchaseDialog();
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // The passed dialog is not closed in this branch or in the else branch below;
                    // only the embedded-purchase path closes it.
                    TSCommon.ToolkitConfigHelper.Instance().JumpLink(ProductLinkType.ProductOnlineStore, string.Empty);
                }
            }
            else
            {
                TSCommon.ToolkitConfigHelper.Instance().JumpLink(ProductLinkType.ProductOnlineStore, string.Empty);
            }
        }

        private void ModernWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the exact culture name "ar-AE" switches to right-to-left; every other culture
            // gets left-to-right.
            if (lanService.GetString("CultureName") == "ar-AE")
            {
                NotifyRegisterContent.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            else
            {
                NotifyRegisterContent.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }
        }

        public void SetAction(GAction action)
        {
            this.GA_action = action;
        }
    }
}
