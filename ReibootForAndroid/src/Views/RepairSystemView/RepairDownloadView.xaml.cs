using AppService.Core;
using DownloadDemo.Helper;
using ReibootForAndroid.Database;
using ReibootForAndroid.ViewModel;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace ReibootForAndroid.Views.RepairSystemView
{
    /// <summary>
    /// Asks the firmware service for the firmware of the chosen device and downloads it into the
    /// "firmware" folder beside the program; the view model shows the device, progress and speed.
    /// </summary>
    public partial class RepairDownloadView : PageBase
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("RepairDownloadView");

        RepairDownloadViewModel vm;
        // Set once the page has left the screen, so the ended download no longer navigates.
        bool bLeft;

        public RepairDownloadView()
        {
            InitializeComponent();
            vm = IoC.Get<RepairDownloadViewModel>();
            DataContext = vm;
            ShowStatus = true;
            CanNavigate = true;
            BackParam = "/ReibootForAndroid;component/Views/RepairSystemView/RepairSelectedView.xaml";
        }

        private void PageBase_Loaded(object sender, RoutedEventArgs e)
        {
            bLeft = false;
            vm.OnActive();
            DeviceInfoDB deviceInfo = ViewModelLocator.GetInstance().RepairSelectedViewModel.DeviceInfo;
            Task.Run(() => DownloadFirmware(deviceInfo.model, deviceInfo.csc));
        }

        private void PageBase_Unloaded(object sender, RoutedEventArgs e)
        {
            // Leaving the page (back button) stops a running download.
            bLeft = true;
            vm.StopDownloadCommand.Execute(null);
            vm.OnDeactive();
        }

        private void DownloadFirmware(string model, string region)
        {
            bool bSuccess = false;
            try
            {
                vm.IsWaitting = true;
                Command.Firmware fw = Command.GetLatestFirmware(Properties.Settings.Default.FirmwareServerUrl, model, region);
                vm.IsWaitting = false;
                if (fw == null)
                {
                    logger.Error("no firmware for " + model + " " + region);
                }
                else if (vm.IsDownloading)
                {
                    string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "firmware");
                    Directory.CreateDirectory(folder);
                    vm.FW = fw;
                    vm.FirmwareFullPath = Path.Combine(folder, fw.Filename);
                    // In MB, as the page shows it.
                    vm.DownloadprocessTotleSize = fw.Size / 1024d / 1024d;
                    logger.Info("download " + fw.DownloadUrl + " to " + vm.FirmwareFullPath);
                    bSuccess = Web.Download(fw.DownloadUrl, vm.FirmwareFullPath);
                }
            }
            catch (Exception ex)
            {
                logger.Error("download firmware: " + ex);
                vm.IsWaitting = false;
            }
            // StopDownloadCommand has set IsDownloading to false when the user stopped it.
            bool bStopped = !vm.IsDownloading;
            vm.IsDownloading = false;
            logger.Info("download end, success: " + bSuccess + ", stopped: " + bStopped);
            Execute.OnUIThread(() =>
            {
                if (bLeft)
                {
                    return;
                }
                if (bStopped)
                {
                    BrowseBack();
                }
                else if (bSuccess)
                {
                    NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/RepairSystemView/RepairDownloadFinishView.xaml", this.Frame);
                }
                else
                {
                    NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/RepairSystemView/RepairDownloadFailView.xaml", this.Frame);
                }
            });
        }
    }
}
