/*
 * Page shown after a failed repair. Retry returns to the download mode page, first asking the user
 * to leave download mode if the device is still in it. A rich-text command opens the customer
 * center link.
 */
using AppService.Component;
using DeviceService;
using ReibootForAndroid.Dialog;
using ReibootForAndroid.Manager;
using RepairService;
using System.Windows;
using System.Windows.Input;
using TS.UI.Presentations;
using TSCommon;

namespace ReibootForAndroid.Views.RepairSystemView
{
    /// <summary>
    /// RepairFailView.xaml 的交互逻辑
    /// </summary>
    public partial class RepairFailView : PageBase
    {
        private ILanguageService lanService;
        public RepairFailView()
        {
            InitializeComponent();
            this.ShowStatus = true;
            this.CanNavigate = true;
            lanService = AppService.Core.IoC.Get<ILanguageService>();
            this.BackParam = "/ReibootForAndroid;component/Views/RepairSystemView/RepairMainView.xaml";
        }

        private void rf_RetryBtn_Click(object sender, RoutedEventArgs e)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AndroidRepair, GAction.RepairFailedTryAgain, "");
            // When the download-mode count is at least the IN_DOWNLOAD_MODE value and the current
            // device is NO_CONNECT, the exit dialog must set m_bDetectOK before the retry goes
            // ahead. Closing it without that leaves the user on this page.
            if (RepairManager.GetInstance().GetDownloadingModeCount() >= (int)RepairDeviceState.IN_DOWNLOAD_MODE
                && DeviceState.NO_CONNECT == DeviceManager.GetInstance().CurrentDevice.State)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AndroidRepair, GAction.RepairFailedInDownloadMode, "");
                var exitDownloadDialog = new ExitDownloadModeDialog
                {
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                exitDownloadDialog.ShowDialog();
                if (!exitDownloadDialog.m_bDetectOK)
                {
                    return;
                }
            }
            NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/RepairSystemView/RepairEnterDownloadView.xaml", Frame);
        }

        /// <summary>
        /// Returns a new command on each read, bound to the customer center link.
        /// </summary>
        public RelayCommand JumpLinkCustomerCenter
        {
            get
            {
                return new RelayCommand(p =>
                {
                    RichText_Click();
                });
            }
        }

        private void RichText_Click()
        {
            ToolkitConfigHelper.Instance().JumpLink(ProductLinkType.CustomerCenter, string.Empty);
        }

        private void PageBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every load, so the repair device is re-initialized with false each time the
            // page is shown.
            RepairManager.GetInstance().InitRepairDevice(false);
        }
    }
}
