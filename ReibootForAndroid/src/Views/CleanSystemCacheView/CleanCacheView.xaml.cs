/*
 * Runs a system cache clean as a timed sequence: a 500 ms timer moves the view model's
 * CleanPbValue up by 0.01 per tick toward 1.0, while a background task polls the device state
 * every 500 ms and acts as progress passes 0.4, 0.5 and 1.0. The task erases the cache through
 * fastboot, sends a reboot, and then picks the success, fail or main page on the UI thread. The
 * stop button and TryClose pause the timer and ask for confirmation; on yes they set m_bCancel,
 * which each task loop checks first, so the task returns within one poll.
 */
using log4net;
using AppService;
using AppService.Core;
using ReibootForAndroid.Controls;
using ReibootForAndroid.Manager;
using ReibootForAndroid.ViewModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using TS.UI.Controls;
using DeviceService;
using System.Windows.Input;

namespace ReibootForAndroid.Views.CleanSystemCacheView
{
    /// <summary>
    /// CleanCache.xaml 的交互逻辑
    /// </summary>
    public partial class CleanCacheView : PageBase
    {
        #region private var
        private static readonly ILog logger = LogManager.GetLogger("CleanCacheView");
        /// <summary>
        /// Drives the shown progress; it is set to null once stopped, so later uses check for null.
        /// </summary>
        private System.Timers.Timer m_timer = null;
        /// <summary>
        /// Written on the UI thread by the stop button and TryClose, and read by the clean task
        /// between polls.
        /// </summary>
        private bool m_bCancel = false;
        #endregion

        #region public var
        private IPublicMethod methodService;
        /// <summary>
        /// Holds the progress value, the RebootOnly mode and StopEnable, which the timer, the task
        /// and the buttons read or write.
        /// </summary>
        private CleanCacheViewModel vmClean;
        #endregion

        public CleanCacheView()
        {
            InitializeComponent();
            methodService = IoC.Get<IPublicMethod>();
            vmClean = IoC.Get<CleanCacheViewModel>();
            // The progress bar and the stop button show the view model's values.
            DataContext = vmClean;

            ShowStatus = true;
            CanEnable = false;
            strBackTextID = "main_btn_clean_cache";
        }

        /// <summary>
        /// Clean Cache页面加载事件处理函数，进行相关按钮状态处理,启动清理缓存任务线程
        /// </summary>
        /// <param name="sender">触发事件sender</param>
        /// <param name="e">触发事件参数</param>
        private void CleanCache_Loaded(object sender, RoutedEventArgs e)
        {
            // Navigation stays blocked until the task's continuation or a confirmed TryClose sets
            // it back to true.
            CanNavigate = false;
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemClean, GAction.SystemCleanStart, "");
            m_bCancel = false;
            btn_stop.IsEnabled = true;
            // At 0.01 per 500 ms tick, progress reaches 0.4 after about 40 ticks (20 s), 0.5 after
            // 50 ticks (25 s) and 1.0 after 100 ticks (50 s).
            m_timer = new System.Timers.Timer(500);
            vmClean.CleanPbValue = 0.0;
            // The task starts before the timer, but it only waits on progress, so nothing moves
            // until the timer is enabled below.
            CleanThread();
            m_timer.Elapsed += (x, y) =>
            {
                if (vmClean.CleanPbValue < 1.0)
                {
                    //前进比较平稳
                    vmClean.CleanPbValue += 0.01;
                }
            };
            m_timer.AutoReset = true;
            m_timer.Enabled = true;
            m_timer.Start();
        }



        /// <summary>
        /// 线程函数，按进度擦除缓存并发送reboot指令，然后更新操作完成界面
        /// </summary>
        private void CleanThread()
        {
            // Read by the continuation: 1 means the device was seen in fastboot and later left it,
            // 2 means progress reached a threshold with fastboot never seen; only 1 changes the
            // page shown.
            int iError = 0;
            bool bFastbootSeen = false;
            // Created unstarted so the continuation can be attached before Start; iError and
            // bFastbootSeen are captured and shared with that continuation.
            Task cleanTask = new Task(() =>
            {
                //wait reboot   
                while (true)
                {
                    if (m_bCancel)
                    {
                        // A cancel while the device is in fastboot reboots it so it is not left
                        // there; in RebootOnly mode no fastboot command is sent.
                        if (!vmClean.RebootOnly && DeviceManager.GetInstance().CurrentDevice.State == DeviceState.FASTBOOT)
                        {
                            string res = "", err = "";
                            methodService.FastbootCmd(" reboot", out res, out err);
                            logger.Info("Reboot");
                        }
                        return;
                    }

                    if (DeviceManager.GetInstance().CurrentDevice.State == DeviceState.FASTBOOT)
                    {
                        bFastbootSeen = true;
                    }

                    // Example: a device seen in fastboot that drops out at progress 0.42 gives
                    // iError 1, and the check below ends the loop; a device never in fastboot by
                    // 0.4 gives iError 2 and leaves at once.
                    if (DeviceManager.GetInstance().CurrentDevice.State != DeviceState.FASTBOOT && vmClean.CleanPbValue >= 0.4)
                    {
                        if (bFastbootSeen)
                        {
                            iError = 1;
                            logger.Info("device may reboot itself or disconnected");
                        }
                        else
                        {
                            iError = 2;
                            break;
                        }
                        
                    }
                    
                    // Checked after the error check, which needs the same progress.
                    if (vmClean.CleanPbValue >= 0.4)
                    {
                        break;
                    }
                    Thread.Sleep(500);
                }

                // A cancel can arrive between the loop's last check and its break, so it is tested
                // again before the erase.
                if (m_bCancel)
                {
                    if (!vmClean.RebootOnly && DeviceManager.GetInstance().CurrentDevice.State == DeviceState.FASTBOOT)
                    {
                        string res = "", err = "";
                        methodService.FastbootCmd(" reboot", out res, out err);
                        logger.Info("Reboot");
                    }
                    return;
                }

                // The erase is sent only outside RebootOnly mode and only while the device is
                // still in fastboot; otherwise the task goes on to the next wait without erasing.
                if (!vmClean.RebootOnly && DeviceManager.GetInstance().CurrentDevice.State == DeviceState.FASTBOOT)
                {
                    string res = "", err = "";
                    methodService.FastbootCmd(" erase cache", out res, out err);
                    logger.Info("Erase cache:" + err);
                }

                //wait erase
                while (true)
                {
                    if (m_bCancel)
                    {
                        if (!vmClean.RebootOnly && DeviceManager.GetInstance().CurrentDevice.State == DeviceState.FASTBOOT)
                        {
                            string res = "", err = "";
                            methodService.FastbootCmd(" reboot", out res, out err);
                            logger.Info("Reboot");
                        }
                        return;
                    }

                    if (DeviceManager.GetInstance().CurrentDevice.State == DeviceState.FASTBOOT)
                    {
                        bFastbootSeen = true;
                    }

                    // Same rules as the first wait with 0.5 as threshold; bFastbootSeen carries
                    // over, so fastboot seen during the first wait counts here too.
                    if (DeviceManager.GetInstance().CurrentDevice.State != DeviceState.FASTBOOT && vmClean.CleanPbValue >= 0.5)
                    {
                        if (bFastbootSeen)
                        {
                            iError = 1;
                            logger.Info("device may reboot itself or disconnected");
                        }
                        else
                        {
                            iError = 2;
                            break;
                        }
                    }
                    // Checked after the error check, which needs the same progress.
                    if (vmClean.CleanPbValue >= 0.5)
                    {
                        break;
                    }
                    Thread.Sleep(500);
                }

                // RebootOnly reboots through adb from normal mode, otherwise through fastboot;
                // each command is skipped when the device is not in the matching state, yet the
                // log line below is still written.
                if (vmClean.RebootOnly)
                {
                    if (DeviceManager.GetInstance().CurrentDevice.State == DeviceState.ADB)
                    {
                        string res = "", err = "";
                        methodService.AdbCmd(" reboot", out res, out err);
                    }
                }
                else
                {
                    if (DeviceManager.GetInstance().CurrentDevice.State == DeviceState.FASTBOOT)
                    {
                        string res = "", err = "";
                        methodService.FastbootCmd(" reboot", out res, out err);
                    }
                }
                
                logger.Info("Send Reboot Cmd");

                while (true)
                {
                    if (m_bCancel)
                    {
                        return;
                    }
                    // Near the end, once the device is out of fastboot, the stop button is
                    // disabled.
                    if (DeviceManager.GetInstance().CurrentDevice.State != DeviceState.FASTBOOT && vmClean.CleanPbValue >= 0.99)
                    {
                        vmClean.StopEnable = false;
                    }

                    if (vmClean.CleanPbValue >= 1.0)
                    {
                        break;
                    }

                    Thread.Sleep(500);

                }
                logger.Info("Clean end...");
            });

            // Runs after the task ends by any path, including each return on cancel, and moves to
            // the UI thread before touching navigation and the timer.
            cleanTask.ContinueWith((p) =>
            {
                AppService.Core.Execute.OnUIThread(() =>
                {
                    CanNavigate = true;

                    if (m_bCancel)
                    {
                        // After a cancel, iError 1 shows the fail page; any other value goes back
                        // to the main page.
                        if (iError == 1)
                        {
                            //设备重启
                            NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/CleanSystemCacheView/CleanCacheFail.xaml", Frame);
                        }
                        else
                        {
                            NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/MainFunctionView/MainFunctions.xaml", Frame);
                        }
                    }
                    else
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemClean, GAction.SystemCleanCompleted, "");
                        // On a cancel the stop handler or TryClose has already disposed the timer,
                        // so this stop applies only to a finished run.
                        if (m_timer != null)
                        {
                            m_timer.Stop();
                            m_timer.Close();
                            m_timer = null;
                        }

                        // A phone that left fastboot before the erase ended has not been cleaned.
                        NavigationCommands.GoToPage.Execute(iError == 1 ? "/ReibootForAndroid;component/Views/CleanSystemCacheView/CleanCacheFail.xaml" : "/ReibootForAndroid;component/Views/CleanSystemCacheView/CleanCacheSuccess.xaml", Frame);
                    }
                    
                });
            });
            cleanTask.Start();
        }

        private void btn_stop_Click(object sender, RoutedEventArgs e)
        {
            logger.Info("click cancel");
            // Pausing the timer freezes progress while the dialog is open, so no threshold is
            // crossed while the user decides.
            if (m_timer != null)
            {
                m_timer.Enabled = false;
            }

            // On yes the timer is disposed and progress stays frozen, so the task leaves its
            // current loop at the next cancel check instead of waiting for a threshold.
            if (YesNoMessageDialogCustom.ShowMessage((string)System.Windows.Application.Current.FindResource("cc_msg_cancel_clean"), "", TS.UI.Controls.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == TS.UI.Controls.MessageBoxResult.Yes)
            {
                vmClean.StopEnable = false;
                logger.Info("yes to cancel");
                m_bCancel = true;

                if (m_timer != null)
                {
                    m_timer.Stop();
                    m_timer.Close();
                    m_timer = null;
                }
            }
            else
            {
                logger.Info("no to cancel");
                m_bCancel = false;

                if (m_timer != null)
                {
                    m_timer.Enabled = true;
                }
            }
        }

        /// <summary>
        /// 尝试关闭UI页面时处理事件
        /// </summary>
        /// <returns>页面是否直接关闭</returns>
        public override bool TryClose()
        {
            // Same confirm-and-cancel flow as the stop button with another message; true, after
            // restoring CanNavigate, lets the page close, while false keeps it open with the timer
            // resumed.
            logger.Info("click close");
            if (m_timer != null)
            {
                m_timer.Enabled = false;
            }
            if (YesNoMessageDialogCustom.ShowMessage(System.Windows.Application.Current.FindResource("repair_download_downloading_close").ToString(), "", TS.UI.Controls.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == TS.UI.Controls.MessageBoxResult.Yes)
            {
                vmClean.StopEnable = false;
                logger.Info("yes to close");
                m_bCancel = true;
                if (m_timer != null)
                {
                    m_timer.Stop();
                    m_timer.Close();
                    m_timer = null;
                }
                CanNavigate = true;
                return true;
            }
            else
            {
                logger.Info("no to close");
                m_bCancel = false;
                if (m_timer != null)
                {
                    m_timer.Enabled = true;
                }
            }
            return false;
        }
    }
}
