/*
 * Page that waits for the selected device to enter download mode before the repair. On load it
 * subscribes to repair-mode changes and starts the view model's download-mode check. A single
 * device in download mode, seen at load or through an event, starts a background wait. That wait
 * navigates to the repairing page only if the device stays in that condition until the timeout.
 * Several devices produce a one-time warning. Unload sets the back flag, which stops any wait, and
 * removes the subscription.
 */
using AppService.Core;
using log4net;
using ReibootForAndroid.Controls;
using ReibootForAndroid.Manager;
using ReibootForAndroid.ViewModel;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using TS.UI.Presentations;
using TSCommon;

namespace ReibootForAndroid.Views.RepairSystemView
{
    /// <summary>
    /// RepairEnterDownloadView.xaml 的交互逻辑
    /// </summary>
    public partial class RepairEnterDownloadView : PageBase
    {
        private static readonly ILog logger = LogManager.GetLogger("MainFunctions");
        /// <summary>
        /// bPageChanged prevents a second navigation, bMultiDeviceMsg keeps the warning to one
        /// showing until it is reset, and bBacked tells the background wait that the page has gone.
        /// </summary>
        bool bPageChanged;
        RepairingSystemViewModel vm;
        private bool bMultiDeviceMsg;
        AppService.Component.ILanguageService lanService;
        bool bBacked;
        public RepairEnterDownloadView()
        {
            InitializeComponent();
            vm = IoC.Get<RepairingSystemViewModel>();
            lanService = IoC.Get<AppService.Component.ILanguageService>();

            this.ShowStatus = true;
            this.CanNavigate = true;
            this.BackParam = "/ReibootForAndroid;component/Views/RepairSystemView/RepairDownloadFinishView.xaml";
        }

        /// <summary>
        /// A new command is built on every read; it opens the help link for entering download mode.
        /// </summary>
        public RelayCommand DownloadModeHelpCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    textDownloadModeHelp_Click();
                });
            }
        }
        private void textDownloadModeHelp_Click()
        {
            ToolkitConfigHelper.Instance().JumpLink(ProductLinkType.RecoveryMode, "DownloadModel");
        }

        private void EnterDownload_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The flags are reset on every load, so a page that is loaded again starts from a
            // clean state.
            bBacked = false;
            RepairManager.GetInstance().RepairModePropertyChanged += DownloadModeListen;
            bPageChanged = false;
            bMultiDeviceMsg = false;
            vm.StartCheckDownloading();
            // More than one device in download mode shows the warning. Exactly one builds a state
            // event from the count and passes it to DownloadModeListen, so it takes the same path
            // as a live event. Zero leaves the page waiting for events.
            int modeCount = vm.GetDownloadingModeCount();
            if (modeCount > 1)
            {
                Execute.OnUIThread(() =>
                {
                    if (!bMultiDeviceMsg)
                    {
                        bMultiDeviceMsg = true;
                        OkMessageDialogCustom.ShowMessage((string)System.Windows.Application.Current.FindResource("main_multi_device_and_emulator"), "",
                            TS.UI.Controls.MessageBoxButton.OK,
                            System.Windows.MessageBoxImage.Warning);
                    }
                });
            }
            else if (1 == modeCount)
            {
                RepairState repairState = new RepairState();
                repairState.State = (RepairService.RepairDeviceState)modeCount;
                RepairModeEventArg repairArg = new RepairModeEventArg(repairState);
                DownloadModeListen(this, repairArg);
            }
        }
        private void DownloadModeListen(object sender, RepairModeEventArg e)
        {
            // Nothing happens unless the current device reports NO_CONNECT. Among those events,
            // only IN_DOWNLOAD_MODE and states above it are acted on.
            RepairService.RepairDeviceState state = e.StateInfo.State;
            if (DeviceService.DeviceState.NO_CONNECT == DeviceManager.GetInstance().CurrentDevice.State)
            {
                if (RepairService.RepairDeviceState.IN_DOWNLOAD_MODE == state)
                {
                    // Reset so a later multi-device state can show the warning again.
                    bMultiDeviceMsg = false;
                    int startTime = Environment.TickCount;
                    int iTimeOut = 8;
                    logger.Info("Detect Download but need wait...");
                    bool bFail = false;
                    // Polls every 500 ms and fails as soon as the device connects, the
                    // download-mode count is not exactly 1, or the page unloads. Only reaching the
                    // 8 second timeout ends the loop without failure, which is about 16 polls of a
                    // stable device before navigation.
                    Task task = new Task(() =>
                    {
                        while (true)
                        {
                            if (DeviceService.DeviceState.NO_CONNECT != DeviceManager.GetInstance().CurrentDevice.State)
                            {
                                logger.Info("State != NO_CONNECT...");
                                bFail = true;
                                break;
                            }
                            else
                            {
                                int modeCount = vm.GetDownloadingModeCount();
                                if (1 != modeCount)
                                {
                                    logger.Info("Downloading Count: " + modeCount.ToString());
                                    bFail = true;
                                    break;
                                }

                                if (bBacked)
                                {
                                    logger.Info("User clicked back button.");
                                    bFail = true;
                                    break;
                                }

                                if ((Environment.TickCount - startTime) >= (iTimeOut * 1000))
                                {
                                    logger.Info("TimeOut reached...");
                                    break;
                                }
                                System.Threading.Thread.Sleep(500);
                            }
                        }

                    });
                    // The continuation runs off the UI thread, so the report and navigation are
                    // sent to the UI thread. bPageChanged stops a second successful wait from
                    // navigating again.
                    task.ContinueWith((p) =>
                    {
                        if(bFail)
                        {
                            return;
                        }
                        Execute.OnUIThread(() =>
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AndroidRepair, GAction.DeviceIntoDownloadMode, "");
                            if (bPageChanged)
                                return;

                            bPageChanged = true;
                            NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/RepairSystemView/RepairingSystemView.xaml", Frame);
                        });
                    });
                    task.Start();
                }
                else if (RepairService.RepairDeviceState.IN_DOWNLOAD_MODE < state)
                {
                    Execute.OnUIThread(() =>
                    {
                        if (!bMultiDeviceMsg)
                        {
                            bMultiDeviceMsg = true;
                            OkMessageDialogCustom.ShowMessage((string)System.Windows.Application.Current.FindResource("main_multi_device_and_emulator"), "",
                                TS.UI.Controls.MessageBoxButton.OK,
                                System.Windows.MessageBoxImage.Warning);
                        }
                    });
                }
            }
        }

        private void EnterDownload_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting bBacked ends any running wait as a failure. Unsubscribing keeps events from
            // reaching the page after it leaves; Loaded subscribes again.
            bBacked = true;
            RepairManager.GetInstance().RepairModePropertyChanged -= DownloadModeListen;
        }
    }
}
