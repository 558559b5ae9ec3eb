/*
 * Page shown when the firmware download fails. Its retry button first checks connectivity. When
 * the network is down it shows a localized notice and stays on this page; otherwise it browses
 * back with the download page's path as the back parameter.
 */
using AppService.Component;
using AppService.Core;
using ReibootForAndroid.Controls;
using ReibootForAndroid.Helper.Network;
using System.Windows;
using System.Windows.Input;

namespace ReibootForAndroid.Views.RepairSystemView
{
    /// <summary>
    /// RepairDownloadFailView.xaml 的交互逻辑
    /// </summary>
    public partial class RepairDownloadFail : PageBase
    {
        private ILanguageService lanService;
        public RepairDownloadFail()
        {
            InitializeComponent();
            this.ShowStatus = true;
            this.CanNavigate = true;

            lanService = IoC.Get<ILanguageService>();
            // The generic back action returns to the device selection page rather than to the
            // failed download.
            this.BackParam = "/ReibootForAndroid;component/Views/RepairSystemView/RepairSelectedView.xaml";
        }
        private void Btn_tryAgain_Click(object sender, RoutedEventArgs e)
        {
            Execute.OnUIThread(() =>
            {
                if (!NetworkStatus.IsAvailable)
                {
                    OkMessageDialogCustom.ShowMessage(lanService.GetString("repair_download_download_network"), "", TS.UI.Controls.MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                Execute.OnUIThread(() =>
                {
                    NavigationCommands.BrowseBack.Execute("/ReibootForAndroid;component/Views/RepairSystemView/RepairDownloadView.xaml", Frame);
                });
            });
        }
    }
}
