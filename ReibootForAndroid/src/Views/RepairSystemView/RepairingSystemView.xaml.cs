/*
 * Drives the firmware repair page: once the device is confirmed to be in download mode, it
 * verifies the downloaded firmware by CRC, decrypts it, unpacks it with 7-Zip and starts the
 * repair, moving one progress bar through fixed ranges along the way. Verification runs on a Task;
 * decryption, unpacking and the repair start run on a BackgroundWorker launched from that Task's
 * continuation, while System.Timers timers advance or poll the bar. RepairModeListen receives
 * repair state changes from RepairManager while the page is loaded and settles success, failure or
 * disconnect. On a disconnect it sets bStopRepairFlag, which the background chain checks between
 * stages, and closes the timers it shares with that chain. Every outcome re-enables navigation
 * before moving to a success, fail or selection page, and TryClose keeps the user from leaving
 * before then.
 */
using DeviceService;
using DownloadDemo.Helper;
using ReibootForAndroid.Controls;
using ReibootForAndroid.Manager;
using ReibootForAndroid.ViewModel;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Timer = System.Timers.Timer;
using MessageBoxButton = TS.UI.Controls.MessageBoxButton;

namespace ReibootForAndroid.Views.RepairSystemView
{
    /// <summary>
    /// RepairingSystemView.xaml 的交互逻辑
    /// </summary>
    public partial class RepairingSystemView : PageBase
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("RepairingSystemView");

        /// <summary>
        /// View model behind the bar; its RepairPbValue runs 0 to 100 twice, first for preparation
        /// (verify, decrypt, unzip) and then again for the device's own repair progress.
        /// </summary>
        RepairingSystemViewModel vm;
        /// <summary>
        /// Timer that moves the bar by itself during verification and unzipping. The background
        /// chain and the disconnect handler both stop it, and whichever gets there first sets it to
        /// null, so each user checks for null first.
        /// </summary>
        Timer m_timer;

        /// <summary>
        /// One-second poll of the device's repair progress, created only after StartRepair succeeds
        /// and closed on success, failure, timeout or disconnect.
        /// </summary>
        Timer m_timer_repair;
        RepairDownloadViewModel repairDownloadViewModel;
        /// <summary>
        /// Set once StartRepair succeeds; after that, a disconnect late in the repair is tolerated
        /// instead of ending it.
        /// </summary>
        bool bRealRepair;
        /// <summary>
        /// Set by the disconnect branch of RepairModeListen; the background chain returns at its
        /// next check of this flag, so later stages do not run.
        /// </summary>
        bool bStopRepairFlag;
        /// <summary>
        /// Guards the disconnect branch, so the dialog and the navigation to the fail page happen
        /// at most once per load.
        /// </summary>
        bool bDisconnectMsg;// 断线的提示窗口
        public RepairingSystemView()
        {
            InitializeComponent();
            // The view model comes from the IoC container, so its state, including RepairPbValue,
            // is whatever it is there and is reset in PageBase_Loaded.
            vm = AppService.Core.IoC.Get<RepairingSystemViewModel>();
            // The progress text shows the view model's RepairPbValue.
            DataContext = vm;
            ShowStatus = true;
                        CanEnable = false;

            // Supplies the firmware record (CRC, file name, key inputs) and the path of the
            // downloaded file.
            repairDownloadViewModel = AppService.Core.IoC.Get<RepairDownloadViewModel>();
            // Crypto.OnDecryptProgress holds one callback, so the page constructed last receives
            // the decrypt progress.
            Crypto.OnDecryptProgress = OnDecryptProgress;
        }

        /// <summary>
        /// Maps decrypt progress onto the 20 to 55 band of the bar: 0 gives 20, 40 gives about 34,
        /// 100 gives about 55. Values at or above 55 are dropped so this callback cannot overwrite
        /// the 55 that the unzip stage sets.
        /// </summary>
        private void OnDecryptProgress(int value)
        {
            double val = 20 + value * 0.35;
            if (val < 55)
            {
                vm.RepairPbValue = val;
            }
        }

        private void PageBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Navigation stays blocked until an outcome is reached; every path that leaves the
            // page sets CanNavigate back to true just before GoToPage.
            CanNavigate = false;
            // Subscribed on each load and removed in PageBase_Unloaded; the two must stay paired,
            // or state events would reach a page that is no longer shown.
            RepairManager.GetInstance().RepairModePropertyChanged += RepairModeListen;
            // The flags are reset here and not in the constructor because the same page instance
            // can be loaded again for another attempt.
            bStopRepairFlag = false;
            bRealRepair = false;
            bDisconnectMsg = false;
            operate_tip.Text = Application.Current.FindResource("repair_check_device_state").ToString();
            // Repair goes ahead only if GetDownloadingModeCount returns exactly 1 and the current
            // device reports DOWNLOADING; in every other case, including zero or several devices,
            // the user is told the device is disconnected and sent to the fail page.
            if (vm.GetDownloadingModeCount() == 1 && DeviceManager.GetInstance().CurrentDevice.State == DeviceState.DOWNLOADING)
            {
                Console.WriteLine("device state is Downloading...");
            }
            else
            {
                AppService.Core.Execute.OnUIThread(() =>
                {
                    logger.Error("begin repair, state: " + vm.GetDownloadingModeCount() + ", " + DeviceManager.GetInstance().CurrentDevice.State);
                    OkMessageDialogCustom.ShowMessage(Application.Current.FindResource("repair_download_device_disconnected").ToString(),
                           "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    CanNavigate = true;
                    NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/RepairSystemView/RepairFailView.xaml", this.Frame);
                });
                return;
            }
            
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AndroidRepair, GAction.VerifyingFirmware, "");
            operate_tip.Text = Application.Current.FindResource("repair_check_dectipt_firmware").ToString();
            // Path of the downloaded encrypted firmware; it is captured once and used by
            // verification, decryption and the error paths that delete it.
            string saveFilePath = repairDownloadViewModel.FirmwareFullPath;

            vm.RepairPbValue = 0;

            // Verification has no real progress, so this timer adds 0.8 each second while the bar
            // is below 19.2, which takes about 24 seconds from 0 and keeps the bar under the 20 at
            // which decryption starts.
            m_timer = new Timer(1000);
            m_timer.Elapsed += delegate(object x, ElapsedEventArgs y)
            {
                if (vm.RepairPbValue < 19.2)
                {
                    vm.RepairPbValue += 0.8;
                }
            };
            m_timer.AutoReset = true;
            m_timer.Enabled = true;
            m_timer.Start();

            // Captured by the verification task and read by its continuation, which runs only
            // after the task has finished and so sees the final value.
            bool bCheckFail = false;
            // The task is created here and started only at the end of this method, after the
            // continuation is attached.
            Task task = new Task(() => 
            {
                logger.Info("CRCCheck begin: " + saveFilePath);
                try
                {
                    // A CRC mismatch and an exception both set bCheckFail and stop the timer, but
                    // only a mismatch deletes the file and sends the user back to the selection
                    // page to download again; an exception goes to the fail page.
                    if (!Utility.CRCCheck(saveFilePath, repairDownloadViewModel.FW.CRC))
                    {
                        bCheckFail = true;
                        if (m_timer != null)
                        {
                            m_timer.Stop();
                            m_timer.Close();
                            m_timer = null;
                        }
                        logger.Error("CRCCheck fail: CRC does not match. Please redownload the file.");
                        // The mismatched file is deleted so the next attempt downloads it again.
                        File.Delete(saveFilePath);
                        AppService.Core.Execute.OnUIThread(() =>
                        {
                            OkMessageDialogCustom.ShowMessage(Application.Current.FindResource("repair_fireware_no_match").ToString(),
                                "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            CanNavigate = true;
                            NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/RepairSystemView/RepairSelectedView.xaml", this.Frame);
                        });
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("CRCCheck exception: " + ex);
                    AppService.Core.Execute.OnUIThread(() =>
                    {
                        CanNavigate = true;
                        NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/RepairSystemView/RepairFailView.xaml", this.Frame);
                    });

                    bCheckFail = true;
                    if (m_timer != null)
                    {
                        m_timer.Stop();
                        m_timer.Close();
                        m_timer = null;
                    }
                }
            });
            // ContinueWith runs whether verification passed or failed, so bCheckFail is what stops
            // the chain after a failure; bStopRepairFlag stops it after a disconnect during
            // verification.
            task.ContinueWith(p =>
            {
                if (bCheckFail)
                {
                    return;
                }

                logger.Info("CRCCheck success");
                if (bStopRepairFlag)
                {
                    return;
                }

                // The timer is only stopped, not closed, because the unzip stage restarts this
                // same instance.
                m_timer.Stop();

                // 解密
                vm.RepairPbValue = 20;

                // Clears any stop request left from an earlier disconnect; the disconnect handler
                // sets it again if the device drops while the bar is in the decrypt band.
                Crypto.SetStopDecrypt(false);
                // Decryption, unpacking and the repair start run on this worker in sequence; each
                // failure path navigates away and returns, so later stages are skipped.
                BackgroundWorker work = new BackgroundWorker();
                work.DoWork += (o, _e) =>
                {
                    Thread.Sleep(100);

                    // The file suffix picks the key: ".enc2" keys come from region, model and
                    // version, ".enc4" keys from version plus LogicValueFactory when BinaryNature
                    // is 1 and LogicValueHome otherwise. Any other suffix deletes the file and
                    // returns to the selection page.
                    if (repairDownloadViewModel.FW.Filename.EndsWith(".enc2"))
                    {
                        Crypto.SetDecryptKey(repairDownloadViewModel.FW.Region, repairDownloadViewModel.FW.Model, repairDownloadViewModel.FW.Version);
                    }
                    else if (repairDownloadViewModel.FW.Filename.EndsWith(".enc4"))
                    {
                        //三方线刷款固件，U盘写入与直接刷机使用的密钥不一样
                        if (repairDownloadViewModel.FW.BinaryNature == 1)//USB
                        {
                            Crypto.SetDecryptKey(repairDownloadViewModel.FW.Version, repairDownloadViewModel.FW.LogicValueFactory);
                        }
                        else//SDcard
                        {
                            Crypto.SetDecryptKey(repairDownloadViewModel.FW.Version, repairDownloadViewModel.FW.LogicValueHome);
                        }
                        
                    }
                    else
                    {
                        if (m_timer != null)
                        {
                            m_timer.Close();
                            m_timer = null;
                        }
                        logger.Error("FW.Filename endsWith failed.");
                        File.Delete(saveFilePath);
                        AppService.Core.Execute.OnUIThread(() =>
                        {
                            OkMessageDialogCustom.ShowMessage(Application.Current.FindResource("repair_fireware_no_match").ToString(),
                                "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            CanNavigate = true;
                            NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/RepairSystemView/RepairSelectedView.xaml", this.Frame);
                        });
                        return;
                    }
                    // The decrypted output sits next to the input with the last extension removed,
                    // so "D:\fw\a.zip.enc2" becomes "D:\fw\a.zip".
                    string destPath = Path.Combine(Path.GetDirectoryName(saveFilePath), Path.GetFileNameWithoutExtension(saveFilePath));
                    //解密固件
                    int ret = 0;
                    try
                    {
                        // A non-zero return deletes the encrypted file and goes to the fail page;
                        // an exception also goes to the fail page but leaves the file where it is.
                        ret = Crypto.Decrypt(saveFilePath, destPath, true);
                        if (ret != 0)
                        {
                            File.Delete(saveFilePath);
                            logger.Error("Decrypt failed: " + ret);
                            AppService.Core.Execute.OnUIThread(() =>
                            {
                                CanNavigate = true;
                                NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/RepairSystemView/RepairFailView.xaml", this.Frame);
                            });
                            return;
                        }
                        else
                        {
                            logger.Info("Decrypt finished");
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Decrypt exception: " + ex);
                        AppService.Core.Execute.OnUIThread(() =>
                        {
                            CanNavigate = true;
                            NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/RepairSystemView/RepairFailView.xaml", this.Frame);
                        });
                        return;
                    }
                    
                    // A disconnect during decryption is handled here, after Decrypt returns.
                    if (bStopRepairFlag)
                    {
                        return;
                    }

                    // Start of the unzip band. The verification handler is still attached but does
                    // nothing now that the bar is above 19.2, so only this new handler moves it:
                    // 0.8 per second from 55 up to at most 100.
                    vm.RepairPbValue = 55;
                    m_timer.Elapsed += delegate(object x, ElapsedEventArgs y)
                    {       
                        if (vm.RepairPbValue < 99.2)
                        {
                            vm.RepairPbValue += 0.8;
                        }
                    };
                    m_timer.AutoReset = true;
                    m_timer.Enabled = true;
                    m_timer.Start();
                    // 解压固件
                    string strDestPath = "";
                    // Runs 7-Zip synchronously on this worker; strDestPath is empty when
                    // extraction did not succeed.
                    ExtractorFirmware(destPath, out strDestPath);

                    logger.Info("Unzip finished");

                    // The disconnect handler may already have closed the timer and cleared the field.
                    if (m_timer != null)
                    {
                        m_timer.Stop();
                        m_timer.Close();
                        m_timer = null;
                    }

                    // Checked after unzipping so a disconnect during extraction stops the repair
                    // from starting.
                    if (bStopRepairFlag)
                    {
                        return;
                    }

                    vm.RepairPbValue = 100;

                    // Two events are sent in order: verification succeeded, then repair begins.
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AndroidRepair, GAction.VerifyingFirmwareSuccess, "");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AndroidRepair, GAction.RepairingDevice, "");

                    AppService.Core.Execute.OnUIThread(() =>
                    {
                        operate_tip.Text = Application.Current.FindResource("repair_device_repairing").ToString();
                    });

                    // The bar is set back to 0 here because from this point it shows the device's
                    // repair progress instead of preparation.
                    vm.InitRepair(false);
                    vm.RepairPbValue = 0;
                    // On success, two pollers start: the timer copies progress to the bar, and a
                    // watchdog task checks that the repair actually begins.
                    if (vm.StartRepair(strDestPath))
                    {
                        bRealRepair = true;
                        m_timer_repair = new Timer(1000);
                        m_timer_repair.Elapsed += delegate(object x, ElapsedEventArgs y)
                        {
                            // Only readings from 1 to 100 reach the bar; 0 and negative readings
                            // are logged, so the bar holds its last good value.
                            int progress = vm.GetRepairingProgress();
                            if (0 < progress && progress <= 100)
                            {
                                vm.RepairPbValue = progress;
                            }
                            else
                            {
                                logger.Error("GetRepairingProgress Exception: " + progress);
                            }
                        };
                        m_timer_repair.AutoReset = true;
                        m_timer_repair.Enabled = true;
                        m_timer_repair.Start();
                        if (bRealRepair)
                        {
                            logger.Info("Checking repair progress...");
                            bool bCheckOK = false;

                            // Watchdog: it polls every 100 ms and passes as soon as progress is
                            // positive or is -10 or -20. After 180000 ms (3 minutes) without
                            // either, it gives up, and the continuation closes the repair timer
                            // and shows the fail page.
                            Task progressCheckTask = new Task(() =>
                            {
                                int startTime = Environment.TickCount;
                                while (true)
                                {
                                    int progress = vm.GetRepairingProgress();
                                    if (progress > 0)
                                    {
                                        bCheckOK = true;
                                        break;
                                    }
                                    if (progress == -10 || progress == -20)
                                    {
                                        // -10是打包文件中没有BootVersion.txt，-20是异常，特殊情况下认为就刷结束，刷机日志中会有刷机失败的信息
                                        bCheckOK = true;
                                        break;
                                    }
                                    if (Environment.TickCount - startTime > 180000)
                                    {
                                        break;
                                    }
                                    Thread.Sleep(100);
                                }
                            });

                            progressCheckTask.ContinueWith(q =>
                            {
                                if (bCheckOK == false)
                                {
                                    logger.Error("Repairing has no progress and timed out!");
                                    AppService.Core.Execute.OnUIThread(() =>
                                    {
                                        if (m_timer_repair != null)
                                        {
                                            m_timer_repair.Stop();
                                            m_timer_repair.Close();
                                            m_timer_repair = null;
                                        }
                                        CanNavigate = true;
                                        NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/RepairSystemView/RepairFailView.xaml", this.Frame);
                                    });
                                    return;
                                }
                                else
                                {
                                    logger.Info("Check pass.");
                                }
                            });
                            progressCheckTask.Start();

                        }
                    }
                    else
                    {
                        logger.Error("StartRepair failed.");
                        AppService.Core.Execute.OnUIThread(() =>
                        {
                            CanNavigate = true;
                            NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/RepairSystemView/RepairFailView.xaml", this.Frame);
                        });
                    }
                };
                work.RunWorkerAsync();
            });
            task.Start();
            
        }

        /// <summary>
        /// Every state is handled on the UI thread; only the waits after a failure run on a
        /// separate task.
        /// </summary>
        private void RepairModeListen(object sender, RepairModeEventArg e)
        {
            AppService.Core.Execute.OnUIThread(() =>
            {
                var state = e.StateInfo.State;
                if (state == RepairModeState.REPAIR_SUCCESS)
                {
                    if (m_timer_repair != null)
                    {
                        m_timer_repair.Stop();
                        m_timer_repair.Close();
                        m_timer_repair = null;
                    }

                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AndroidRepair, GAction.RepairSuccess, "");
                    CanNavigate = true;
                    NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/RepairSystemView/RepairSuccessView.xaml", this.Frame);
                }
                else if (state == RepairModeState.REPAIR_FAIL)
                {
                    // A reported failure is not final at once: progress is polled every 500 ms for
                    // up to 8 seconds, and any reading from 1 to 100 counts as the repair
                    // continuing.
                    int startTime = Environment.TickCount;
                    int iTimeOut = 8; // 失败后再检查8秒

                    logger.Info("Repair failed but need wait...");
                    bool bRetry = false;
                    Task task = new Task(() =>
                    {
                        while (true)
                        {
                            int progress = vm.GetRepairingProgress();
                            if (0 < progress && progress <= 100)
                            {
                                logger.Info("Repair again: " + progress);
                                bRetry = true;
                                break;
                            }
                            if (Environment.TickCount - startTime >= iTimeOut * 1000)
                            {
                                logger.Info("TimeOut reached...");
                                break;
                            }
                            Thread.Sleep(500);
                        }
                    });
                    task.ContinueWith(p =>
                    {
                        if (bRetry)
                        {
                            // The repair resumed, so RepairManager is asked to watch for
                            // completion again and the page stays where it is.
                            RepairManager.GetInstance().StartCheckRepairFinish();
                            
                        }
                        else
                        {
                            AppService.Core.Execute.OnUIThread(() =>
                            {
                                if (m_timer_repair != null)
                                {
                                    m_timer_repair.Stop();
                                    m_timer_repair.Close();
                                    m_timer_repair = null;
                                }
                                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AndroidRepair, GAction.RepairFailed, "");
                                CanNavigate = true;
                                NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/RepairSystemView/RepairFailView.xaml", this.Frame);
                            });
                        }
                    });
                    task.Start();
                }
                else if (state == RepairModeState.REPAIRING)
                {
                    Console.WriteLine("===repairing...");
                }
                else if (state >= RepairModeState.WAITING_FOR_REPAIRING && DeviceManager.GetInstance().CurrentDevice.State == DeviceState.DOWNLOADING)
                {
                    Console.WriteLine("===downloading mode...");
                }
                else
                {
                    int progress = vm.GetRepairingProgress();
                    // For example, a disconnect with the bar at 95 and progress at -1 after the
                    // repair has started is only logged, because the repair is expected to finish
                    // on its own.
                    if (bRealRepair && progress < 0 && vm.RepairPbValue >= 90)	// 线程还不会停
                    {
                        Console.WriteLine("======device disconnect at: " + progress + ", " + vm.RepairPbValue);
                    }
                    else
                    {
                        // Any other state counts as a disconnect: the background chain is told to
                        // stop, both timers are closed, and the user is sent to the fail page
                        // once.
                        bStopRepairFlag = true;
                        if (!bDisconnectMsg)
                        {
                            bDisconnectMsg = true;
                            if (m_timer != null)
                            {
                                m_timer.Stop();
                                m_timer.Close();
                                m_timer = null;
                            }
                            if (m_timer_repair != null)
                            {
                                m_timer_repair.Stop();
                                m_timer_repair.Close();
                                m_timer_repair = null;
                            }

                            // A bar between 20 and 55 means decryption is running, so Crypto is
                            // asked to stop it as well.
                            if (20 <= vm.RepairPbValue && vm.RepairPbValue < 55)
                            {
                                Crypto.SetStopDecrypt(true);
                            }

                            // 已经断线，需要提示设备断线
                            OkMessageDialogCustom.ShowMessage(Application.Current.FindResource("repair_download_device_disconnected").ToString(),
                                "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            CanNavigate = true;
                            NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/RepairSystemView/RepairFailView.xaml", this.Frame);
                        }
                    }
                }
            });
        }
        /// <summary>
        /// The archive is unpacked into a "Peldabex" folder at the root of the drive that holds the
        /// file, so "D:\fw\a.zip" goes to "D:\Peldabex\a". strDestPath is set to that folder only
        /// once 7-Zip has unpacked the file into it without error; otherwise it stays empty, and the
        /// repair then fails. Errors are logged and not thrown.
        /// </summary>
        private void ExtractorFirmware(string file,out string strDestPath)
        {
            // Set first so that every return path, including the exception path, leaves a defined
            // value.
            strDestPath = "";
            string strFirmwareDir = System.IO.Path.Combine(System.IO.Path.GetPathRoot(file), "Peldabex");
            try
            {
                string strDestFirmwareDir = Path.Combine(strFirmwareDir, Path.GetFileNameWithoutExtension(file));
                // CreateDirectory also succeeds when the folder already exists, so a second unpack
                // of the same file writes into the same folder, and -y below overwrites without
                // prompting.
                if (Directory.CreateDirectory(strDestFirmwareDir).Exists && File.Exists(file))
                {
                    string path = Environment.GetFolderPath(Environment.SpecialFolder.Windows, Environment.SpecialFolderOption.None);
                    // 7-Zip is looked up on the drive of the Windows folder, so "C:\Windows" gives
                    // "C:\peldabex\7z\7z.exe".
                    if (path.Length >= 3)
                    {
                        string filename = path.Substring(0, 3) + "peldabex" + "\\7z\\7z.exe";
                        string stdout = "";
                        string stderr = "";
                        // The 7-Zip "x" command extracts with full paths, -y answers yes to every
                        // prompt, and -o sets the output folder; both paths are quoted so spaces
                        // in them are kept.
                        string arguments = " x \"" + file + "\" -y -o\"" + strDestFirmwareDir + "\"";
                        using System.Diagnostics.Process process = new System.Diagnostics.Process
                        {
                            StartInfo =
                            {
                                FileName = filename,
                                Arguments = arguments,
                                CreateNoWindow = true,
                                UseShellExecute = false,
                                RedirectStandardOutput = true,
                                RedirectStandardError = true
                            }
                        };
                        //启动进程
                        process.Start();
                        //从流中读取信息
                        stdout = process.StandardOutput.ReadToEnd();
                        // Both streams are read to the end before WaitForExit, so the output is
                        // complete when it is logged.
                        stderr = process.StandardError.ReadToEnd();
                        process.WaitForExit();
                        logger.Info(stdout);
                        logger.Error(stderr);
                        // Only exit code 0 publishes the folder; a non-zero code leaves
                        // strDestPath empty even if some files were written.
                        if (process.ExitCode == 0)
                        {
                            strDestPath = strDestFirmwareDir;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// Always refuses to close and shows a tip instead, so leaving the page during a repair
        /// only happens through the navigation calls above once CanNavigate is true.
        /// </summary>
        public override bool TryClose()
        {
            // 正在刷机阶段不能返回前一页
            OkMessageDialogCustom.ShowMessage(Application.Current.FindResource("repair_repairing_note_tip").ToString(), "", MessageBoxButton.OK, MessageBoxImage.Information);
            return false;
        }

        private void PageBase_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes the handler added in PageBase_Loaded so RepairManager no longer calls into
            // this page.
            RepairManager.GetInstance().RepairModePropertyChanged -= RepairModeListen;
        }
    }
}
