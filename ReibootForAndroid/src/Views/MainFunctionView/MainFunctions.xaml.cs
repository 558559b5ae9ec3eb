/*
 * Drives the main device-tools page. It maps the connected device's state to a display mode,
 * enables only the buttons that fit that mode, and runs the reboot operations: enter or leave
 * fastboot, enter recovery, leave download mode, and clean cache. Device and repair-mode events
 * from the DeviceManager and RepairManager singletons reach DoUIChange and DownloadModeListen,
 * which apply a mode through UpdateControls on the UI thread; UpdateViewByState re-reads the
 * device state after each operation. Most operations set iOperating, lock the page in mode 4, run
 * a command on a background Task, then poll in a continuation until a timeout before showing a
 * result dialog. iDeviceMode and iOperating are shared between the UI thread and those tasks, and
 * TryClose and the language handler read them.
 */
using AppService;
using AppService.Component;
using DeviceService;
using log4net;
using Microsoft.Win32;
using ReibootForAndroid.Controls;
using ReibootForAndroid.Dialog;
using ReibootForAndroid.Helper;
using ReibootForAndroid.Manager;
using ReibootForAndroid.PopupWindow;
using ReibootForAndroid.ViewModel;
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using TS.UI.Presentations;
using MessageBoxButton = TS.UI.Controls.MessageBoxButton;
using MessageBoxResult = TS.UI.Controls.MessageBoxResult;

namespace ReibootForAndroid.Views.MainFunctionView
{
    public partial class MainFunctions : PageBase
    {
        /// <summary>
        /// When true, the next device event whose state is not OnlyOneDevice shows the five-second
        /// connecting screen before any mode is applied. ShowConnecting's continuation clears it
        /// and UpdateControls(0) sets it again, so each connection that follows an empty state gets
        /// the screen once.
        /// </summary>
        private bool bNeedShowConnecting = true;

        /// <summary>
        /// Runs adb and fastboot command lines. Each call returns output and error text through out
        /// parameters, and this page scans only the error text for failure phrases.
        /// </summary>
        private IPublicMethod methodService;

        private ILanguageService lanService;

        private string m_CurBrand;

        /// <summary>
        /// Shared repair view model. This page uses it to count devices in download mode and to
        /// start leaving that mode.
        /// </summary>
        private RepairingSystemViewModel vm;

        /// <summary>
        /// This page sets AlreadyFastboot and RebootOnly on it just before it navigates to the
        /// clean-cache page.
        /// </summary>
        private CleanCacheViewModel vmClean;

        /// <summary>
        /// An AutoFunction value of 1 makes PageBase_Loaded start an exit from download mode
        /// without a click.
        /// </summary>
        private DownloadGuideViewModel vmDownload;

        /// <summary>
        /// Display mode last applied: -1 connecting screen, 0 no usable device, 1 device in Normal,
        /// UsbDebugOff or NoAuthorised state, 2 fastboot, 3 download mode, 4 operation running.
        /// Both event handlers ignore events while it is -1 or 4.
        /// </summary>
        private int iDeviceMode;

        /// <summary>
        /// Operation in progress: 0 none, 1 entering fastboot, 2 leaving fastboot, 3 entering
        /// recovery, 4 leaving download mode. It selects the progress text on a language change and
        /// makes TryClose ask before closing.
        /// </summary>
        private int iOperating;

        private static readonly ILog logger = LogManager.GetLogger("MainFunctions");

        /// <summary>
        /// Resolves the services and view models from the container, subscribes to device,
        /// repair-mode and language events, and starts the repair view model. DataContext is the
        /// page itself, so XAML bindings reach CurBrand and JumpConnectFailViewCommand.
        /// </summary>
        public MainFunctions()
        {
            this.InitializeComponent();
            base.DataContext = this;
            this.methodService = AppService.Core.IoC.Get<IPublicMethod>();
            this.vm = AppService.Core.IoC.Get<RepairingSystemViewModel>();
            this.vmClean = AppService.Core.IoC.Get<CleanCacheViewModel>();
            this.vmDownload = AppService.Core.IoC.Get<DownloadGuideViewModel>();
            this.lanService = AppService.Core.IoC.Get<ILanguageService>();
            // Both handlers send their control updates through Execute.OnUIThread, so they do not
            // depend on the thread that raises the event.
            DeviceManager.GetInstance().DeviceModePropertyChanged += DoUIChange;
            RepairManager.GetInstance().RepairModePropertyChanged += DownloadModeListen;
            this.lanService.LanguageChangedEvent += this.LanguageService_LanguageChanged;
            // The repair view model is initialised before its download-mode check starts;
            // GetDownloadingModeCount, used throughout this page, reads that view model.
            this.vm.InitRepair(false);
            this.vm.StartCheckDownloading();
        }

        /// <summary>
        /// Manufacturer of the current device. It is set only when mode 1 is applied with device
        /// info present, and the setter raises change notification for the bound view.
        /// </summary>
        public string CurBrand
        {
            get
            {
                return this.m_CurBrand;
            }
            private set
            {
                this.m_CurBrand = value;
                base.OnNotifyPropertyChanged("CurBrand");
            }
        }

        /// <summary>
        /// Refreshes the texts this page took from the language service, because they were stored
        /// as plain strings and do not follow a language switch on their own. Mode 1 sets no state
        /// text, so it has no branch here.
        /// </summary>
        private void LanguageService_LanguageChanged(object sender, EventArgs e)
        {
            if (this.iDeviceMode == -1)
            {
                this.textOperateNow.Text = this.lanService.GetString("main_device_connecting");
            }
            else if (this.iDeviceMode == 0)
            {
                this.textDeviceState.Text = this.lanService.GetString("main_connect_your_device");
            }
            else if (this.iDeviceMode == 2)
            {
                this.textDeviceState.Text = this.lanService.GetString("main_device_connect_ok_fastboot");
            }
            else if (this.iDeviceMode == 3)
            {
                this.textDeviceState.Text = this.lanService.GetString("main_device_connect_ok_download");
            }
            // The operation checks run after the mode checks, so a running operation's progress
            // text replaces anything written to textOperateNow above.
            if (this.iOperating == 1)
            {
                this.textOperateNow.Text = this.lanService.GetString("main_enter_fastboot1");
                return;
            }
            if (this.iOperating == 2)
            {
                this.textOperateNow.Text = this.lanService.GetString("main_exit_fastboot1");
                return;
            }
            if (this.iOperating == 3)
            {
                this.textOperateNow.Text = this.lanService.GetString("main_enter_recovery1");
                return;
            }
            if (this.iOperating == 4)
            {
                this.textOperateNow.Text = this.lanService.GetString("main_exit_download1");
            }
        }

        /// <summary>
        /// Applies a display mode: records it in iDeviceMode, shows the matching status texts, and
        /// enables the buttons valid in that mode. It touches controls, so it must run on the UI
        /// thread. Example: mode 2 enables only Exit Fastboot, Clean Cache and Repair System, while
        /// mode 4 leaves only Repair System enabled.
        /// </summary>
        private void UpdateControls(int iMode)
        {
            this.iDeviceMode = iMode;
            this.textDeviceUnrecognize.Visibility = ((iMode == 0) ? Visibility.Visible : Visibility.Collapsed);
            // The single-device text shows in modes 1, 2 and 3.
            this.textOnlyOneDevice.Visibility = ((iMode == 0 || iMode == 4) ? Visibility.Collapsed : Visibility.Visible);
            this.textDeviceConnected.Visibility = ((iMode == 1) ? Visibility.Visible : Visibility.Collapsed);
            // Hidden rather than Collapsed keeps the state text's layout space in modes 1 and 4.
            if (iMode == 4 || iMode == 1)
            {
                this.textDeviceState.Visibility = Visibility.Hidden;
            }
            else
            {
                this.textDeviceState.Visibility = Visibility.Visible;
            }
            if (iMode == 0)
            {
                this.textDeviceState.Text = System.Windows.Application.Current.FindResource("main_connect_your_device").ToString();
            }
            else if (iMode == 1)
            {
                // Each link in the chain is checked, so a device without parsed info keeps the
                // previous brand.
                if (DeviceManager.GetInstance().CurrentDevice != null && DeviceManager.GetInstance().CurrentDevice.Info != null && DeviceManager.GetInstance().CurrentDevice.Info.Manufacture != null)
                {
                    this.CurBrand = DeviceManager.GetInstance().CurrentDevice.Info.Manufacture;
                }
            }
            else if (iMode == 2)
            {
                this.textDeviceState.Text = System.Windows.Application.Current.FindResource("main_device_connect_ok_fastboot").ToString();
            }
            else if (iMode == 3)
            {
                this.textDeviceState.Text = System.Windows.Application.Current.FindResource("main_device_connect_ok_download").ToString();
            }
            // Mode 0 enables every button, which leaves each handler to run its own state checks
            // when no device is recognised; modes 1 to 3 enable only the actions that start from
            // that state.
            this.btnEnterFastboot.IsEnabled = iMode < 2;
            this.btnExitFastboot.IsEnabled = iMode == 0 || iMode == 2;
            this.btnEnterRecovery.IsEnabled = iMode < 2;
            this.btnExitRecovery.IsEnabled = iMode < 2;
            this.btnRepairSystem.IsEnabled = true;
            this.btnCleanCache.IsEnabled = iMode < 3;
            this.btnEnterDownload.IsEnabled = iMode < 2;
            this.btnExitDownload.IsEnabled = iMode == 0 || iMode == 3;
            // Going back to mode 0 re-arms the connecting screen for the next device.
            if (iMode == 0)
            {
                this.bNeedShowConnecting = true;
            }
        }

        /// <summary>
        /// Handles device-state changes. Events are dropped while an operation runs (mode 4) or the
        /// connecting screen shows (mode -1); the UpdateViewByState call at the end of each of
        /// those re-reads the state instead. After mode 0, the first event whose state is not
        /// OnlyOneDevice shows the connecting screen rather than a mode.
        /// </summary>
        private void DoUIChange(object sender, DeviceModeEventArg e)
        {
            if (this.iDeviceMode != 4 && this.iDeviceMode != -1)
            {
                if (DeviceManager.GetInstance().CurrentDevice.State != DeviceState.OnlyOneDevice && this.bNeedShowConnecting)
                {
                    this.ShowConnecting();
                    return;
                }
                // Normal, UsbDebugOff and NoAuthorised all map to mode 1, Fastboot to mode 2, and
                // every other state to mode 0. Mode 3 comes only from DownloadModeListen or
                // UpdateViewByState.
                AppService.Core.Execute.OnUIThread(delegate
                {
                    if (DeviceManager.GetInstance().CurrentDevice.State == DeviceState.Normal || DeviceManager.GetInstance().CurrentDevice.State == DeviceState.UsbDebugOff || DeviceManager.GetInstance().CurrentDevice.State == DeviceState.NoAuthorised)
                    {
                        this.UpdateControls(1);
                    }
                    else if (DeviceManager.GetInstance().CurrentDevice.State == DeviceState.Fastboot)
                    {
                        this.UpdateControls(2);
                    }
                    else
                    {
                        this.UpdateControls(0);
                    }
                    // System version, brand and model are reported only for a device in the Normal
                    // state.
                    if (DeviceManager.GetInstance().CurrentDevice.State == DeviceState.Normal)
                    {
                        DeviceInfoWrapper deviceInfo = DeviceManager.GetInstance().CurrentDevice.Info;
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Device, GAction.SystemVersion, deviceInfo.SysVersion);
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Device, GAction.Brand, deviceInfo.Manufacture);
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Device, GAction.Model, deviceInfo.ProductModel);
                    }
                });
            }
        }

        private bool IsFastbootMode()
        {
            return DeviceManager.GetInstance().CurrentDevice.State == DeviceState.Fastboot;
        }

        /// <summary>
        /// True only when the repair view model counts at least one download-mode device and the
        /// device manager state is OnlyOneDevice. The exit-download loop treats false as the device
        /// having left download mode.
        /// </summary>
        private bool IsDownloadingMode()
        {
            return 0 < this.vm.GetDownloadingModeCount() && DeviceManager.GetInstance().CurrentDevice.State == DeviceState.OnlyOneDevice;
        }

        /// <summary>
        /// Handles repair-mode changes. It acts only while the device manager state is
        /// OnlyOneDevice and neither an operation nor the connecting screen is active. A positive
        /// StateInfo.State shows mode 3, after the connecting screen if it is armed; zero or less
        /// falls back to mode 2 if in fastboot, otherwise mode 0.
        /// </summary>
        private void DownloadModeListen(object sender, RepairModeEventArg e)
        {
            if (this.iDeviceMode != 4 && this.iDeviceMode != -1)
            {
                if (DeviceManager.GetInstance().CurrentDevice.State == DeviceState.OnlyOneDevice)
                {
                    AppService.Core.Execute.OnUIThread(delegate
                    {
                        if (e.StateInfo.State > 0)
                        {
                            if (this.bNeedShowConnecting)
                            {
                                this.ShowConnecting();
                                return;
                            }
                            this.UpdateControls(3);
                        }
                        else if (this.IsFastbootMode())
                        {
                            this.UpdateControls(2);
                        }
                        else
                        {
                            this.UpdateControls(0);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Re-derives the display mode from the current device state. It runs after every operation
        /// and after the connecting screen, because events that arrived during those were dropped.
        /// The mapping matches DoUIChange, except that OnlyOneDevice becomes mode 3 when the repair
        /// view model counts any download-mode device. Example: OnlyOneDevice with a count of 1
        /// gives mode 3, and with a count of 0 gives mode 0.
        /// </summary>
        private void UpdateViewByState()
        {
            AppService.Core.Execute.OnUIThread(delegate
            {
                if (DeviceManager.GetInstance().CurrentDevice.State == DeviceState.Normal || DeviceManager.GetInstance().CurrentDevice.State == DeviceState.UsbDebugOff || DeviceManager.GetInstance().CurrentDevice.State == DeviceState.NoAuthorised)
                {
                    this.UpdateControls(1);
                }
                else if (DeviceManager.GetInstance().CurrentDevice.State == DeviceState.Fastboot)
                {
                    this.UpdateControls(2);
                }
                else if (DeviceManager.GetInstance().CurrentDevice.State == DeviceState.OnlyOneDevice)
                {
                    if (this.vm.GetDownloadingModeCount() > 0)
                    {
                        this.UpdateControls(3);
                    }
                    else
                    {
                        this.UpdateControls(0);
                    }
                }
                else
                {
                    this.UpdateControls(0);
                }
            });
        }

        /// <summary>
        /// Reboots a Normal device into the bootloader. The UI-thread checks run in order: brand
        /// block, USB-debug guide, authorisation dialog, a required Normal state, then the brand
        /// block again. Then the adb command runs on a background task and a continuation waits up
        /// to 25 s for the fastboot state.
        /// </summary>
        private void btnEnterFastboot_Click(object sender, RoutedEventArgs e)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.HomeFeature, GAction.ClickEnterFastboot);
            // This first brand check runs only when the state is not OnlyOneDevice and device info
            // is present; it runs before the dialogs below.
            if (DeviceManager.GetInstance().CurrentDevice.State != DeviceState.OnlyOneDevice && DeviceManager.GetInstance().CurrentDevice.Info != null)
            {
                string userbrand = DeviceManager.GetInstance().CurrentDevice.Info.Manufacture;
                // Upper-casing the brand makes the comparison ignore case.
                userbrand = userbrand.ToUpper();
                MainFunctions.logger.Info("Enter fastboot, device brand is " + userbrand);
                if (userbrand == "SAMSUNG")
                {
                    OkMessageDialogCustom.ShowMessage(this.lanService.GetString("main_samsung_cannot_enter_fastboot"), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }
            if (DeviceManager.GetInstance().CurrentDevice.State == DeviceState.UsbDebugOff)
            {
                USBDebugGuideView usbDebugGuide = new USBDebugGuideView(DeviceManager.GetInstance().CurrentDevice.Info.Manufacture);
                usbDebugGuide.Owner = App.Current.MainWindow;
                usbDebugGuide.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                usbDebugGuide.ShowDialog();
                // When m_bDetectOK stays false after the guide closes, the click ends without
                // rebooting.
                if (!usbDebugGuide.m_bDetectOK)
                {
                    return;
                }
            }
            if (DeviceManager.GetInstance().CurrentDevice.State == DeviceState.NoAuthorised)
            {
                AuthorizeDialog guide = new AuthorizeDialog();
                guide.Owner = Application.Current.MainWindow;
                guide.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                guide.ShowDialog();
                if (!guide.m_bDetectOK)
                {
                    return;
                }
            }
            // Only a Normal device continues past the dialogs; any other state ends with the
            // no-device message.
            if (DeviceManager.GetInstance().CurrentDevice.State != DeviceState.Normal)
            {
                OkMessageDialogCustom.ShowMessage(System.Windows.Application.Current.FindResource("main_no_device_connect").ToString(), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (DeviceManager.GetInstance().CurrentDevice.Info != null)
            {
                string brand = DeviceManager.GetInstance().CurrentDevice.Info.Manufacture;
                brand = brand.ToUpper();
                MainFunctions.logger.Info("Enter fastboot, device brand is " + brand);
                if (brand == "SAMSUNG")
                {
                    OkMessageDialogCustom.ShowMessage(this.lanService.GetString("main_samsung_cannot_enter_fastboot"), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }
            // Captured by both task delegates: 0 means no known error, 1 means adb reported no
            // device, 2 means adb saw more than one device. The continuation starts only after the
            // first task finishes, so it reads the final value.
            int iFail = 0;
            // Shows the progress view and locks the page in mode 4 before the command starts, so
            // device events are ignored during the reboot.
            AppService.Core.Execute.OnUIThread(delegate
            {
                this.iOperating = 1;
                this.panel_device.Visibility = Visibility.Hidden;
                this.panel_operate.Visibility = Visibility.Visible;
                this.textOperateNow.Text = System.Windows.Application.Current.FindResource("main_enter_fastboot1").ToString();
                this.progress_gif.Visibility = Visibility.Visible;
                this.UpdateControls(4);
            });
            Task checkTask = new Task(delegate
            {
                string result;
                string error;
                // Only the error text is inspected; the output text is not used.
                this.methodService.AdbCmd(" reboot bootloader", out result, out error);
                if (error.Length > 0)
                {
                    MainFunctions.logger.Error("Enter Fastboot: " + error);
                }
                // The error text is upper-cased so the phrase checks below ignore case.
                error = error.ToUpper();
                if (error.Contains("DEVICE NOT FOUND"))
                {
                    iFail = 1;
                    return;
                }
                if (error.Contains("MORE THAN ONE DEVICE"))
                {
                    iFail = 2;
                }
            });
            checkTask.ContinueWith(delegate (Task p)
            {
                // Polls every 100 ms until the device shows as fastboot or 25 s pass, with one
                // last check at the deadline. A nonzero iFail skips the loop, so iEnterSuccess
                // stays 0. Example: fastboot seen after 8 s gives success; still Normal at 25.1 s
                // gives failure.
                int iTimeStart = Environment.TickCount;
                int iEnterSuccess = 0;
                while (iFail == 0)
                {
                    if (this.IsFastbootMode())
                    {
                        iEnterSuccess = 1;
                        break;
                    }
                    if (Environment.TickCount - iTimeStart > 25000)
                    {
                        if (this.IsFastbootMode())
                        {
                            iEnterSuccess = 1;
                            break;
                        }
                        break;
                    }
                    else
                    {
                        Thread.Sleep(100);
                    }
                }
                // Cleared on the background thread before any result is shown, so TryClose stops
                // asking while the result dialog is open.
                this.iOperating = 0;
                if (iEnterSuccess == 1)
                {
                    AppService.Core.Execute.OnUIThread(delegate
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.HomeFeature, GAction.EnterFastbootFinish);
                        this.textOperateNow.Text = System.Windows.Application.Current.FindResource("main_enter_fastboot2").ToString();
                        this.progress_gif.Visibility = Visibility.Hidden;
                        BitmapImage bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.UriSource = new Uri("/ReibootForAndroid;component/Themes/Image/icon/icon_success.png", UriKind.RelativeOrAbsolute);
                        bitmapImage.EndInit();
                        this.imgOperateNow.Source = bitmapImage;
                        this.imgOperateNow.Visibility = Visibility.Visible;
                        OkMessageDialogCustom.ShowMessage(System.Windows.Application.Current.FindResource("main_msg_enter_fastboot_success").ToString());
                        this.imgOperateNow.Visibility = Visibility.Hidden;
                        this.panel_operate.Visibility = Visibility.Hidden;
                        this.panel_device.Visibility = Visibility.Visible;
                        // Re-applies the mode from the device state, since device events were
                        // ignored while the page was in mode 4.
                        this.UpdateViewByState();
                    });
                    return;
                }
                if (iEnterSuccess == 0)
                {
                    AppService.Core.Execute.OnUIThread(delegate
                    {
                        // A multi-device error shows only its message, with no fail icon or text.
                        // Device-not-found and a timeout both take the generic failure path.
                        if (iFail == 2)
                        {
                            OkMessageDialogCustom.ShowMessage((string)System.Windows.Application.Current.FindResource("main_multi_device_and_emulator"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else
                        {
                            this.textOperateNow.Text = System.Windows.Application.Current.FindResource("main_enter_fastboot3").ToString();
                            this.progress_gif.Visibility = Visibility.Hidden;
                            BitmapImage bitmapImage = new BitmapImage();
                            bitmapImage.BeginInit();
                            bitmapImage.UriSource = new Uri("/ReibootForAndroid;component/Themes/Image/icon/icon_fail.png", UriKind.RelativeOrAbsolute);
                            bitmapImage.EndInit();
                            this.imgOperateNow.Source = bitmapImage;
                            this.imgOperateNow.Visibility = Visibility.Visible;
                            OkMessageDialogCustom.ShowMessage(System.Windows.Application.Current.FindResource("main_msg_enter_fastboot_fail").ToString(), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        this.imgOperateNow.Visibility = Visibility.Hidden;
                        this.panel_operate.Visibility = Visibility.Hidden;
                        this.panel_device.Visibility = Visibility.Visible;
                        this.UpdateViewByState();
                    });
                }
            });
            checkTask.Start();
        }

        /// <summary>
        /// Reboots a device from fastboot back to the system using the fastboot tool instead of
        /// adb. Unregistered copies first pass the free-use gate below, and only a successful exit
        /// uses one of the free exits.
        /// </summary>
        private void btnExitFastboot_Click(object sender, RoutedEventArgs e)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.HomeFeature, GAction.ClickExitFastboot);
            if (!this.IsFastbootMode())
            {
                OkMessageDialogCustom.ShowMessage(System.Windows.Application.Current.FindResource("main_no_device_connect").ToString(), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // Stays empty for registered copies and for sites with no counter; an empty path later
            // skips the counter update.
            string strRegPath = "";
            if (!CommonRegister.Helpers.NewRegisterBuyHelper.IsRegisted)
            {
                bool bNeedBuy = false;
                // TS/TSCN and GALTANIX get 5 free exits. They are counted in AlreadyUse under the
                // site path plus DeviceLimit in the current user's registry, created as "0" on
                // first use. NET gets no free use, and any other site has no limit. Example: after
                // five successful exits AlreadyUse is 5, 5 >= 5, and the purchase dialog shows
                // instead.
                if (TSApplication.appConfig.Site.ToUpper() == "TS" || TSApplication.appConfig.Site.ToUpper() == "TSCN")
                {
                    strRegPath = "Peldabex\\ReibootForAndroid\\";
                    int iMax = 5;
                    int useCount = 0;
                    if (RegistryHelper.IsRegistryExist(Registry.CurrentUser, strRegPath, "DeviceLimit"))
                    {
                        // int.Parse throws if the stored value is not a plain integer.
                        useCount = int.Parse(RegistryHelper.GetRegistryData(Registry.CurrentUser, strRegPath + "DeviceLimit", "AlreadyUse"));
                    }
                    else
                    {
                        // The first run creates the counter at 0, so useCount stays 0 and this
                        // exit is allowed.
                        RegistryHelper.SetRegistryData(Registry.CurrentUser, strRegPath + "DeviceLimit", "AlreadyUse", "0");
                    }
                    if (useCount >= iMax)
                    {
                        bNeedBuy = true;
                    }
                }
                else if (TSApplication.appConfig.Site.ToUpper() == "GALTANIX")
                {
                    strRegPath = "GaltaNix\\ReibootForAndroid\\";
                    int iMax2 = 5;
                    int useCount2 = 0;
                    if (RegistryHelper.IsRegistryExist(Registry.CurrentUser, strRegPath, "DeviceLimit"))
                    {
                        useCount2 = int.Parse(RegistryHelper.GetRegistryData(Registry.CurrentUser, strRegPath + "DeviceLimit", "AlreadyUse"));
                    }
                    else
                    {
                        RegistryHelper.SetRegistryData(Registry.CurrentUser, strRegPath + "DeviceLimit", "AlreadyUse", "0");
                    }
                    if (useCount2 >= iMax2)
                    {
                        bNeedBuy = true;
                    }
                }
                else if (TSApplication.appConfig.Site.ToUpper() == "NET")
                {
                    bNeedBuy = true;
                }
                if (bNeedBuy)
                {
                    // The purchase dialog replaces the operation; the ExitFastbootBuy action is
                    // set on it before it opens.
                    RegisterLimitDialog limitDialog = new RegisterLimitDialog();
                    limitDialog.SetAction(GAction.ExitFastbootBuy);
                    limitDialog.Owner = App.Current.MainWindow;
                    limitDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    limitDialog.ShowDialog();
                    return;
                }
            }
            // Uses the same iFail codes as btnEnterFastboot_Click.
            int iFail = 0;
            AppService.Core.Execute.OnUIThread(delegate
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.HomeFeature, GAction.StartExitFastboot);
                this.iOperating = 2;
                this.panel_device.Visibility = Visibility.Hidden;
                this.panel_operate.Visibility = Visibility.Visible;
                this.textOperateNow.Text = System.Windows.Application.Current.FindResource("main_exit_fastboot1").ToString();
                this.progress_gif.Visibility = Visibility.Visible;
                this.UpdateControls(4);
            });
            Task checkTask = new Task(delegate
            {
                string result;
                string error;
                this.methodService.FastbootCmd(" reboot", out result, out error);
                if (error.Length > 0)
                {
                    MainFunctions.logger.Error("Exit Fastboot: " + error);
                }
                error = error.ToUpper();
                if (error.Contains("DEVICE NOT FOUND"))
                {
                    iFail = 1;
                    return;
                }
                if (error.Contains("MORE THAN ONE DEVICE"))
                {
                    iFail = 2;
                }
            });
            checkTask.ContinueWith(delegate (Task p)
            {
                // Waits up to 5 s, polling every 100 ms, for the device to leave the Fastboot
                // state. Any other state counts as success, including a device that has
                // disconnected.
                int iTimeStart = Environment.TickCount;
                int iExitSuccess = 0;
                while (iFail == 0)
                {
                    if (!this.IsFastbootMode())
                    {
                        iExitSuccess = 1;
                        break;
                    }
                    if (Environment.TickCount - iTimeStart > 5000)
                    {
                        if (!this.IsFastbootMode())
                        {
                            iExitSuccess = 1;
                            break;
                        }
                        break;
                    }
                    else
                    {
                        Thread.Sleep(100);
                    }
                }
                this.iOperating = 0;
                if (iExitSuccess == 1)
                {
                    AppService.Core.Execute.OnUIThread(delegate
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.HomeFeature, GAction.ExitFastbootFinish);
                        // Re-reads the counter, adds one and writes it back. Example: AlreadyUse 4
                        // becomes 5, and the next unregistered click then opens the purchase
                        // dialog.
                        if (strRegPath.Length > 0)
                        {
                            int useCount3 = int.Parse(RegistryHelper.GetRegistryData(Registry.CurrentUser, strRegPath + "DeviceLimit", "AlreadyUse"));
                            useCount3++;
                            RegistryHelper.SetRegistryData(Registry.CurrentUser, strRegPath + "DeviceLimit", "AlreadyUse", useCount3.ToString());
                        }
                        this.textOperateNow.Text = System.Windows.Application.Current.FindResource("main_exit_fastboot2").ToString();
                        this.progress_gif.Visibility = Visibility.Hidden;
                        BitmapImage bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.UriSource = new Uri("/ReibootForAndroid;component/Themes/Image/icon/icon_success.png", UriKind.RelativeOrAbsolute);
                        bitmapImage.EndInit();
                        this.imgOperateNow.Source = bitmapImage;
                        this.imgOperateNow.Visibility = Visibility.Visible;
                        OkMessageDialogCustom.ShowMessage(System.Windows.Application.Current.FindResource("main_msg_exit_fastboot_success").ToString());
                        this.imgOperateNow.Visibility = Visibility.Hidden;
                        this.panel_operate.Visibility = Visibility.Hidden;
                        this.panel_device.Visibility = Visibility.Visible;
                        this.UpdateViewByState();
                    });
                    return;
                }
                if (iExitSuccess == 0)
                {
                    AppService.Core.Execute.OnUIThread(delegate
                    {
                        this.textOperateNow.Text = System.Windows.Application.Current.FindResource("main_exit_fastboot3").ToString();
                        this.progress_gif.Visibility = Visibility.Hidden;
                        BitmapImage bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.UriSource = new Uri("/ReibootForAndroid;component/Themes/Image/icon/icon_fail.png", UriKind.RelativeOrAbsolute);
                        bitmapImage.EndInit();
                        this.imgOperateNow.Source = bitmapImage;
                        this.imgOperateNow.Visibility = Visibility.Visible;
                        // Unlike the enter path, the fail icon also shows for multi-device errors;
                        // only the message differs.
                        if (iFail == 2)
                        {
                            OkMessageDialogCustom.ShowMessage((string)System.Windows.Application.Current.FindResource("main_multi_device_and_emulator"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else
                        {
                            OkMessageDialogCustom.ShowMessage((string)System.Windows.Application.Current.FindResource("main_msg_exit_fastboot_fail"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        this.imgOperateNow.Visibility = Visibility.Hidden;
                        this.panel_operate.Visibility = Visibility.Hidden;
                        this.panel_device.Visibility = Visibility.Visible;
                        this.UpdateViewByState();
                    });
                }
            });
            checkTask.Start();
        }

        /// <summary>
        /// Reboots a Normal device into recovery with adb. It shows the same USB-debug and
        /// authorisation dialogs as entering fastboot, but has no brand block and no purchase gate.
        /// </summary>
        private void btnEnterRecovery_Click(object sender, RoutedEventArgs e)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.HomeFeature, GAction.ClickEnterRecovery);
            if (DeviceManager.GetInstance().CurrentDevice.State == DeviceState.UsbDebugOff)
            {
                USBDebugGuideView usbDebugGuide = new USBDebugGuideView(DeviceManager.GetInstance().CurrentDevice.Info.Manufacture);
                usbDebugGuide.Owner = App.Current.MainWindow;
                usbDebugGuide.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                usbDebugGuide.ShowDialog();
                if (!usbDebugGuide.m_bDetectOK)
                {
                    return;
                }
            }
            if (DeviceManager.GetInstance().CurrentDevice.State == DeviceState.NoAuthorised)
            {
                AuthorizeDialog guide = new AuthorizeDialog();
                guide.Owner = Application.Current.MainWindow;
                guide.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                guide.ShowDialog();
                if (!guide.m_bDetectOK)
                {
                    return;
                }
            }
            if (DeviceManager.GetInstance().CurrentDevice.State != DeviceState.Normal)
            {
                OkMessageDialogCustom.ShowMessage(System.Windows.Application.Current.FindResource("main_no_device_connect").ToString(), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            int iFail = 0;
            AppService.Core.Execute.OnUIThread(delegate
            {
                this.iOperating = 3;
                this.panel_device.Visibility = Visibility.Hidden;
                this.panel_operate.Visibility = Visibility.Visible;
                this.textOperateNow.Text = System.Windows.Application.Current.FindResource("main_enter_recovery1").ToString();
                this.progress_gif.Visibility = Visibility.Visible;
                this.UpdateControls(4);
            });
            Task checkTask = new Task(delegate
            {
                string result;
                string error;
                this.methodService.AdbCmd(" reboot recovery", out result, out error);
                if (error.Length > 0)
                {
                    MainFunctions.logger.Error("Enter Recovery: " + error);
                }
                error = error.ToUpper();
                if (error.Contains("DEVICE NOT FOUND"))
                {
                    iFail = 1;
                    return;
                }
                if (error.Contains("MORE THAN ONE DEVICE"))
                {
                    iFail = 2;
                }
            });
            checkTask.ContinueWith(delegate (Task p)
            {
                // No device state is polled here. With no adb error, the loop waits 10 s and then
                // reports success; any adb error (nonzero iFail) skips the wait and reports
                // failure.
                int iTimeStart = Environment.TickCount;
                int iEnterSuccess = 0;
                while (iFail == 0)
                {
                    if (Environment.TickCount - iTimeStart > 10000)
                    {
                        iEnterSuccess = 1;
                        break;
                    }
                    else
                    {
                        Thread.Sleep(100);
                    }
                }
                this.iOperating = 0;
                if (iEnterSuccess == 1)
                {
                    AppService.Core.Execute.OnUIThread(delegate
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.HomeFeature, GAction.EnterRecoveryFinish);
                        this.textOperateNow.Text = System.Windows.Application.Current.FindResource("main_enter_recovery2").ToString();
                        this.progress_gif.Visibility = Visibility.Hidden;
                        BitmapImage bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.UriSource = new Uri("/ReibootForAndroid;component/Themes/Image/icon/icon_success.png", UriKind.RelativeOrAbsolute);
                        bitmapImage.EndInit();
                        this.imgOperateNow.Source = bitmapImage;
                        this.imgOperateNow.Visibility = Visibility.Visible;
                        OkMessageDialogCustom.ShowMessage(System.Windows.Application.Current.FindResource("main_msg_enter_recovery_success").ToString());
                        this.imgOperateNow.Visibility = Visibility.Hidden;
                        this.panel_operate.Visibility = Visibility.Hidden;
                        this.panel_device.Visibility = Visibility.Visible;
                        this.UpdateViewByState();
                    });
                    return;
                }
                if (iEnterSuccess == 0)
                {
                    AppService.Core.Execute.OnUIThread(delegate
                    {
                        // A multi-device error shows only its message; otherwise the fail icon
                        // appears and the main_enter_recovery3 text is used for both the label and
                        // the dialog.
                        if (iFail == 2)
                        {
                            OkMessageDialogCustom.ShowMessage((string)System.Windows.Application.Current.FindResource("main_multi_device_and_emulator"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else
                        {
                            this.textOperateNow.Text = System.Windows.Application.Current.FindResource("main_enter_recovery3").ToString();
                            this.progress_gif.Visibility = Visibility.Hidden;
                            BitmapImage bitmapImage = new BitmapImage();
                            bitmapImage.BeginInit();
                            bitmapImage.UriSource = new Uri("/ReibootForAndroid;component/Themes/Image/icon/icon_fail.png", UriKind.RelativeOrAbsolute);
                            bitmapImage.EndInit();
                            this.imgOperateNow.Source = bitmapImage;
                            this.imgOperateNow.Visibility = Visibility.Visible;
                            OkMessageDialogCustom.ShowMessage(System.Windows.Application.Current.FindResource("main_enter_recovery3").ToString(), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                        this.imgOperateNow.Visibility = Visibility.Hidden;
                        this.panel_operate.Visibility = Visibility.Hidden;
                        this.panel_device.Visibility = Visibility.Visible;
                        this.UpdateViewByState();
                    });
                }
            });
            checkTask.Start();
        }

        private void btnExitRecovery_Click(object sender, RoutedEventArgs e)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.HomeFeature, GAction.ClickExitRecovery);
            // Opens the separate leave-recovery page; nothing here checks the device state first.
            NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/ExitRecoveryModeView/ExitRecoveryMode.xaml", Frame);
        }

        private void btnEnterDownload_Click(object sender, RoutedEventArgs e)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.HomeFeature, GAction.ClickEnterDownload);
            // Opens the guide page for entering download mode.
            NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/MainFunctionView/DownloadGuideView.xaml", Frame);
        }

        /// <summary>
        /// Leaves download mode through the repair view model. The wait and the success test depend
        /// on how many download-mode devices the view model counts.
        /// </summary>
        private void btnExitDownload_Click(object sender, RoutedEventArgs e)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.HomeFeature, GAction.ClickExitDownload);
            // With no download-mode device counted, a manual click first shows instructions with a
            // continue button, and a None result cancels. PageBase_Loaded passes the page as
            // sender, which skips this prompt.
            if (this.vm.GetDownloadingModeCount() == 0 && sender != this && MessageBoxResult.None == OkMessageDialogCustom.ShowMessageEx(this.lanService.GetString("main_msg_before_exit_download"), "", MessageBoxButton.OK, MessageBoxImage.Asterisk, this.lanService.GetString("btn_continue")))
            {
                return;
            }
            // More than one download-mode device ends the click with the multi-device message.
            if (this.vm.GetDownloadingModeCount() > 1)
            {
                OkMessageDialogCustom.ShowMessage(System.Windows.Application.Current.FindResource("main_multi_device_and_emulator").ToString(), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // A count of 1 sets bSamsung and waits up to 5 s for the download-mode count to drop.
            // A count of 0, after the user chose continue, waits up to 10 s for the device manager
            // state to leave OnlyOneDevice.
            int iTimeOut = 10000;
            bool bSamsung = false;
            if (this.vm.GetDownloadingModeCount() == 1)
            {
                iTimeOut = 5000;
                bSamsung = true;
            }
            string strRegPath = "";
            // Same free-use gate as leaving fastboot, but counted separately under DeviceLimit1,
            // so each of the two features has its own five free uses.
            if (!CommonRegister.Helpers.NewRegisterBuyHelper.IsRegisted)
            {
                bool bNeedBuy = false;
                if (TSApplication.appConfig.Site.ToUpper() == "TS" || TSApplication.appConfig.Site.ToUpper() == "TSCN")
                {
                    strRegPath = "Peldabex\\ReibootForAndroid\\";
                    int iMax = 5;
                    int useCount = 0;
                    if (RegistryHelper.IsRegistryExist(Registry.CurrentUser, strRegPath, "DeviceLimit1"))
                    {
                        useCount = int.Parse(RegistryHelper.GetRegistryData(Registry.CurrentUser, strRegPath + "DeviceLimit1", "AlreadyUse"));
                    }
                    else
                    {
                        RegistryHelper.SetRegistryData(Registry.CurrentUser, strRegPath + "DeviceLimit1", "AlreadyUse", "0");
                    }
                    if (useCount >= iMax)
                    {
                        bNeedBuy = true;
                    }
                }
                else if (TSApplication.appConfig.Site.ToUpper() == "GALTANIX")
                {
                    strRegPath = "GaltaNix\\ReibootForAndroid\\";
                    int iMax2 = 5;
                    int useCount2 = 0;
                    if (RegistryHelper.IsRegistryExist(Registry.CurrentUser, strRegPath, "DeviceLimit1"))
                    {
                        useCount2 = int.Parse(RegistryHelper.GetRegistryData(Registry.CurrentUser, strRegPath + "DeviceLimit1", "AlreadyUse"));
                    }
                    else
                    {
                        RegistryHelper.SetRegistryData(Registry.CurrentUser, strRegPath + "DeviceLimit1", "AlreadyUse", "0");
                    }
                    if (useCount2 >= iMax2)
                    {
                        bNeedBuy = true;
                    }
                }
                else if (TSApplication.appConfig.Site.ToUpper() == "NET")
                {
                    bNeedBuy = true;
                }
                if (bNeedBuy)
                {
                    RegisterLimitDialog limitDialog = new RegisterLimitDialog();
                    limitDialog.SetAction(GAction.DownloadbootBuy);
                    limitDialog.Owner = App.Current.MainWindow;
                    limitDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    limitDialog.ShowDialog();
                    return;
                }
            }
            // iOperating 4 selects the exit-download progress text if the language changes during
            // the wait.
            AppService.Core.Execute.OnUIThread(delegate
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.HomeFeature, GAction.StartExitDownload);
                this.iOperating = 4;
                this.panel_device.Visibility = Visibility.Hidden;
                this.panel_operate.Visibility = Visibility.Visible;
                this.textOperateNow.Text = System.Windows.Application.Current.FindResource("main_exit_download1").ToString();
                this.progress_gif.Visibility = Visibility.Visible;
                this.UpdateControls(4);
            });
            Task checkTask = new Task(delegate
            {
                // The boolean result is only logged; the polling below decides success.
                bool bOK = this.vm.ExitDownloadingModeNow();
                MainFunctions.logger.Info("ExitDownloadingModeNow: " + (bOK ? "true" : "false"));
            });
            checkTask.ContinueWith(delegate (Task p)
            {
                // Polls every 100 ms until the exit test for the chosen path holds or iTimeOut
                // passes. There is no iFail here, so at least one check always runs.
                int iTimeStart = Environment.TickCount;
                bool bSuccessExit = false;
                while (true)
                {
                    if (bSamsung && !this.IsDownloadingMode())
                    {
                        bSuccessExit = true;
                        break;
                    }
                    if (!bSamsung && DeviceManager.GetInstance().CurrentDevice.State != DeviceState.OnlyOneDevice)
                    {
                        bSuccessExit = true;
                        break;
                    }
                    if (Environment.TickCount - iTimeStart > iTimeOut)
                    {
                        break;
                    }
                    Thread.Sleep(100);
                }
                if (bSuccessExit)
                {
                    AppService.Core.Execute.OnUIThread(delegate
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.HomeFeature, GAction.ExitDownloadFinish);
                        // The free-use counter is charged only on success, as when leaving
                        // fastboot.
                        if (strRegPath.Length > 0)
                        {
                            int useCount3 = int.Parse(RegistryHelper.GetRegistryData(Registry.CurrentUser, strRegPath + "DeviceLimit1", "AlreadyUse"));
                            useCount3++;
                            RegistryHelper.SetRegistryData(Registry.CurrentUser, strRegPath + "DeviceLimit1", "AlreadyUse", useCount3.ToString());
                        }
                        // iOperating is cleared on the UI thread inside each result branch, so
                        // TryClose keeps asking until a result is being shown.
                        this.iOperating = 0;
                        this.textOperateNow.Text = System.Windows.Application.Current.FindResource("main_exit_download2").ToString();
                        this.progress_gif.Visibility = Visibility.Hidden;
                        BitmapImage bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.UriSource = new Uri("/ReibootForAndroid;component/Themes/Image/icon/icon_success.png", UriKind.RelativeOrAbsolute);
                        bitmapImage.EndInit();
                        this.imgOperateNow.Source = bitmapImage;
                        this.imgOperateNow.Visibility = Visibility.Visible;
                        OkMessageDialogCustom.ShowMessage(System.Windows.Application.Current.FindResource("main_msg_exit_download_success").ToString());
                        this.imgOperateNow.Visibility = Visibility.Hidden;
                        this.panel_operate.Visibility = Visibility.Hidden;
                        this.panel_device.Visibility = Visibility.Visible;
                        this.UpdateViewByState();
                    });
                    return;
                }
                if (!bSuccessExit)
                {
                    AppService.Core.Execute.OnUIThread(delegate
                    {
                        // A timeout opens the exit-download dialog in special mode 1 instead of a
                        // plain failure message, and the page is restored after that dialog
                        // closes.
                        ExitDownloadModeDialog msgbox = new ExitDownloadModeDialog();
                        msgbox.SetSpecialMode(1);
                        msgbox.Owner = App.Current.MainWindow;
                        msgbox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        msgbox.ShowDialog();
                        this.iOperating = 0;
                        this.imgOperateNow.Visibility = Visibility.Hidden;
                        this.panel_operate.Visibility = Visibility.Hidden;
                        this.panel_device.Visibility = Visibility.Visible;
                        this.UpdateViewByState();
                    });
                }
            });
            checkTask.Start();
        }

        /// <summary>
        /// Starts the clean-cache flow. Normal, Fastboot, UsbDebugOff and NoAuthorised devices may
        /// continue, and unregistered copies always get the purchase dialog, with no free uses. The
        /// clean-cache page receives AlreadyFastboot and, for the two listed brands, RebootOnly.
        /// </summary>
        private void btnCleanCache_Click(object sender, RoutedEventArgs e)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.HomeFeature, GAction.ClickSystemCleanCache);
            if (DeviceManager.GetInstance().CurrentDevice.State != DeviceState.Normal && !this.IsFastbootMode() && DeviceManager.GetInstance().CurrentDevice.State != DeviceState.UsbDebugOff && DeviceManager.GetInstance().CurrentDevice.State != DeviceState.NoAuthorised)
            {
                OkMessageDialogCustom.ShowMessage(System.Windows.Application.Current.FindResource("main_no_device_connect").ToString(), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (!CommonRegister.Helpers.NewRegisterBuyHelper.IsRegisted)
            {
                RegisterLimitDialog limitDialog = new RegisterLimitDialog();
                limitDialog.SetAction(GAction.SystemCleanBuy);
                limitDialog.Owner = App.Current.MainWindow;
                limitDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                limitDialog.ShowDialog();
                return;
            }
            if (DeviceManager.GetInstance().CurrentDevice.State == DeviceState.UsbDebugOff)
            {
                USBDebugGuideView usbDebugGuide = new USBDebugGuideView(DeviceManager.GetInstance().CurrentDevice.Info.Manufacture);
                usbDebugGuide.Owner = App.Current.MainWindow;
                usbDebugGuide.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                usbDebugGuide.ShowDialog();
                if (!usbDebugGuide.m_bDetectOK)
                {
                    return;
                }
            }
            if (DeviceManager.GetInstance().CurrentDevice.State == DeviceState.NoAuthorised)
            {
                AuthorizeDialog guide = new AuthorizeDialog();
                guide.Owner = Application.Current.MainWindow;
                guide.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                guide.ShowDialog();
                if (!guide.m_bDetectOK)
                {
                    return;
                }
            }
            // A device already in fastboot skips the reboot, and the clean-cache page starts from
            // there.
            if (this.IsFastbootMode())
            {
                this.vmClean.AlreadyFastboot = true;
                NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/CleanSystemCacheView/CleanCacheView.xaml", Frame);
                return;
            }
            this.vmClean.AlreadyFastboot = false;
            string brand = DeviceManager.GetInstance().CurrentDevice.Info.Manufacture;
            brand = brand.ToUpper();
            // For these two brands this page does not reboot to the bootloader. It only checks
            // that a single device is connected and hands off with RebootOnly set.
            if (brand == "SAMSUNG" || brand == "XIAOMI")
            {
                string result;
                string error;
                this.methodService.AdbCmd(" devices", out result, out error);
                result = result.ToUpper();
                // Counts device lines in the adb device list by comparing the first and last
                // positions of the device-state suffix. Two listed devices give different
                // positions and stop the flow, and one gives equal positions. None gives -1 for
                // both, which also passes.
                int iStart = result.IndexOf("\tDEVICE\r\n");
                int iLast = result.LastIndexOf("\tDEVICE\r\n");
                if (iStart != iLast)
                {
                    OkMessageDialogCustom.ShowMessage((string)System.Windows.Application.Current.FindResource("main_multi_device_and_emulator"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                this.vmClean.RebootOnly = true;
                NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/CleanSystemCacheView/CleanCacheView.xaml", Frame);
                return;
            }
            else
            {
                // Every other brand is rebooted to the bootloader here, and then either the
                // clean-cache page or the failure page opens.
                this.vmClean.RebootOnly = false;
                // UpdateControls(4) leaves Repair System enabled, so it is disabled on its own
                // below. iOperating stays 0, so TryClose does not ask during this reboot.
                this.UpdateControls(4);
                this.textOperateNow.Text = "";
                this.btnRepairSystem.IsEnabled = false;
                this.panel_operate.Visibility = Visibility.Visible;
                this.progress_gif.Visibility = Visibility.Visible;
                int iFail = 0;
                Task checkTask = new Task(delegate
                {
                    string result;
                    string error;
                    this.methodService.AdbCmd(" reboot bootloader", out result, out error);
                    error = error.ToUpper();
                    if (error.Contains("DEVICE NOT FOUND"))
                    {
                        iFail = 1;
                        return;
                    }
                    if (error.Contains("MORE THAN ONE DEVICE"))
                    {
                        iFail = 2;
                    }
                });
                // No state is polled: the next page is chosen from the adb error alone as soon as
                // the command returns. Device-not-found opens the failure page, multiple devices
                // show a message, and anything else opens the clean-cache page.
                checkTask.ContinueWith(delegate (Task p)
                {
                    AppService.Core.Execute.OnUIThread(delegate
                    {
                        if (iFail == 1)
                        {
                            NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/CleanSystemCacheView/CleanCacheFail.xaml", Frame);
                        }
                        else if (iFail == 2)
                        {
                            OkMessageDialogCustom.ShowMessage((string)System.Windows.Application.Current.FindResource("main_multi_device_and_emulator"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else
                        {
                            NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/CleanSystemCacheView/CleanCacheView.xaml", Frame);
                        }
                        this.panel_operate.Visibility = Visibility.Hidden;
                        this.progress_gif.Visibility = Visibility.Hidden;
                        this.UpdateViewByState();
                    });
                });
                checkTask.Start();
            }

        }

        private void btnRepairSystem_Click(object sender, RoutedEventArgs e)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.HomeFeature, GAction.ClickAndroidRepair);
            // Opens the system-repair page with no device check; its button stays enabled in every
            // mode UpdateControls applies.
            NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/RepairSystemView/RepairMainView.xaml", Frame);
        }

        /// <summary>
        /// Each read returns a new command with no can-execute check, which opens the
        /// connection-help page.
        /// </summary>
        public RelayCommand JumpConnectFailViewCommand
        {
            get
            {
                return new RelayCommand(delegate (object p)
                {
                    this.btn_help_link_Click();
                }, null);
            }
        }

        private void btn_help_link_Click()
        {
            NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/MainFunctionView/ConnectFail.xaml", Frame);
        }

        /// <summary>
        /// Shows a five-second connecting screen with every button disabled, then restores the
        /// device panel and re-derives the mode. iDeviceMode becomes -1 at once on the calling
        /// thread, so events arriving during the wait are dropped by the guards in DoUIChange and
        /// DownloadModeListen.
        /// </summary>
        private void ShowConnecting()
        {
            this.iDeviceMode = -1;
            AppService.Core.Execute.OnUIThread(delegate
            {
                this.panel_device.Visibility = Visibility.Hidden;
                this.panel_operate.Visibility = Visibility.Visible;
                this.progress_gif.Visibility = Visibility.Visible;
                this.textDeviceUnrecognize.Visibility = Visibility.Hidden;
                this.textDeviceState.Visibility = Visibility.Hidden;
                this.textOperateNow.Text = this.lanService.GetString("main_device_connecting");
                this.btnEnterFastboot.IsEnabled = false;
                this.btnExitFastboot.IsEnabled = false;
                this.btnEnterRecovery.IsEnabled = false;
                this.btnExitRecovery.IsEnabled = false;
                this.btnRepairSystem.IsEnabled = false;
                this.btnCleanCache.IsEnabled = false;
                this.btnEnterDownload.IsEnabled = false;
                this.btnExitDownload.IsEnabled = false;
            });
            Task task = new Task(delegate
            {
                Thread.Sleep(5000);
            });
            task.ContinueWith(delegate (Task p)
            {
                // Cleared before the panel is restored, so the next device event maps its state
                // directly; a later UpdateControls(0) arms the screen again.
                this.bNeedShowConnecting = false;
                AppService.Core.Execute.OnUIThread(delegate
                {
                    this.textOperateNow.Text = "";
                    this.panel_device.Visibility = Visibility.Visible;
                    this.panel_operate.Visibility = Visibility.Hidden;
                    this.progress_gif.Visibility = Visibility.Hidden;
                    this.textDeviceUnrecognize.Visibility = Visibility.Visible;
                    this.textDeviceState.Visibility = Visibility.Visible;
                });
                // Runs on the continuation's thread; UpdateViewByState moves to the UI thread
                // itself and replaces mode -1 with the real mode.
                this.UpdateViewByState();
            });
            task.Start();
        }

        /// <summary>
        /// When the download guide's view model has AutoFunction set to 1, loading this page starts
        /// leaving download mode at once. The flag is reset first, so a later load does not repeat
        /// it, and passing the page as sender skips the confirmation prompt.
        /// </summary>
        private void PageBase_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.vmDownload.AutoFunction == 1)
            {
                this.vmDownload.AutoFunction = 0;
                this.btnExitDownload_Click(this, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Asks before closing while iOperating marks an operation in progress. Yes sets
        /// CanNavigate and allows the close, and No keeps the page open. When idle, it returns true
        /// without touching CanNavigate.
        /// </summary>
        public override bool TryClose()
        {
            if (this.iOperating != 0)
            {
                if (MessageBoxResult.Yes == YesNoMessageDialogCustom.ShowMessage(this.lanService.GetString("repair_download_downloading_close"), "", MessageBoxButton.YesNo, MessageBoxImage.Question))
                {
                    base.CanNavigate = true;
                    MainFunctions.logger.Info("Close App！");
                }
                else
                {
                    MainFunctions.logger.Info("No Close！");
                    return false;
                }
            }
            return true;
        }
    }
}
